using UnityEngine;

/// <summary>
/// Inspector hint: the field is shown read-only. Data only; it changes nothing at run time.
/// </summary>
public class DisplayWithoutEditAttribute : PropertyAttribute
{
}

/// <summary>
/// Inspector hint: when the serialized field is edited in the Inspector, the named method of
/// the same object is called, under the given criterion. Data only outside the editor.
/// </summary>
public class OnChangedCallAttribute : PropertyAttribute
{
    public enum RuntimeCriteriaEnum
    {
        /// <summary>Call whenever the new value is set, even when equal to the old one.</summary>
        EqualTo,
        /// <summary>Call only while the game is running.</summary>
        Runtime,
    }

    public readonly string methodName;
    public readonly RuntimeCriteriaEnum criteria;

    public OnChangedCallAttribute(string methodName, RuntimeCriteriaEnum criteria)
    {
        this.methodName = methodName;
        this.criteria = criteria;
    }
}
