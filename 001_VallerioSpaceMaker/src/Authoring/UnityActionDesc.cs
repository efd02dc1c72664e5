/*
 * Describes a Unity event callback by its referenced id, function name and call state.
 */
using UnityEngine.Events;

namespace Vallerio.SpaceMaker.Authoring
{
    public class UnityActionDesc
    {
        public int RefId { get; set; }

        public string FuncName { get; set; }

        public UnityEventCallState CallState { get; set; }
    }
}
