using UnityEngine;

/// <summary>
/// Inspector hint: the colour field is also shown and edited as an HTML colour string
/// (#RRGGBBAA). Data only; it changes nothing at run time.
/// </summary>
public class ColorHtmlPropertyAttribute : PropertyAttribute
{
}
