/*
 * Saves and restores a UrlAction's URL along with the base behaviour settings. Process gets the
 * UrlAction through TryGetOrAddComponent and applies the values only when that call yields a live
 * component.
 */
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Video;
using Debug = UnityEngine.Debug;


namespace Vallerio.SpaceMaker.Authoring
{
    public class UrlActionComponent : BehaviourComponent
    {
        public string Url;

        public override ComponentType ComponentType { get; } = ComponentType.UrlAction;

        public override void Process(GameObject gameObject)
        {
            var action = gameObject.TryGetOrAddComponent<UrlAction>();

            if (action)
            {
                Solve(action);
            }
        }

        internal UrlActionComponent Build(UrlAction action)
        {
            base.Build(action);

            Url = action.Url;
            return this;
        }

        /// <summary>
        /// Base settings are applied before the URL.
        /// </summary>
        internal void Solve(UrlAction action)
        {
            base.Solve(action);
            action.Url = Url;
        }
    }
}
