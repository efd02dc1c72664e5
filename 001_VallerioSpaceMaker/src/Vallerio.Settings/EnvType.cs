namespace Vallerio.Settings
{
    /// <summary>
    /// Service environment, stored as an int in PlayerPrefs ("EnvType"); LIVE is the default (0).
    /// </summary>
    public enum EnvType
    {
        LIVE,
        ALPHA,
        DEV,
        DEBUG,
        QA,
        Release,
        Alpha,
        Beta,
    }
}
