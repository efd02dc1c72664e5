using UnityEngine;

public static class SetPropertyUtil
{
    /// <summary>
    /// Assigns newValue and returns true only when it differs from the current value.
    /// </summary>
    public static bool SetColor(ref Color currentValue, Color newValue)
    {
        if (currentValue.r == newValue.r && currentValue.g == newValue.g && currentValue.b == newValue.b && currentValue.a == newValue.a)
        {
            return false;
        }

        currentValue = newValue;
        return true;
    }
}
