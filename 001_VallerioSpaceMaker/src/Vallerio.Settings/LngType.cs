namespace Vallerio.Settings
{
    /// <summary>
    /// Service language/region, stored as an int in PlayerPrefs ("EnvLngType"); ko is the default (0).
    /// </summary>
    public enum LngType
    {
        ko,
        Con,
    }
}
