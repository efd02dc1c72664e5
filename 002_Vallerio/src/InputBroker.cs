/*
 * A scene-unique holder for the event that enables or blocks world input.
 */
using VallerioUtils;
using UnityEngine;

public class InputBroker : InSceneUniqueBehaviour, IInputBroker
{
    public static InputBroker Instance(GameObject go)
    {
        return InSceneUniqueBehaviour.Instance<InputBroker>(go);
    }

    Event<bool> IInputBroker.IsWorldInputEnabled { get; set; }
}
