namespace Vallerio.Settings
{
    /// <summary>
    /// Hosting of the service domain, stored as an int in PlayerPrefs ("EnvUrlType").
    /// </summary>
    public enum DomainType
    {
        AWS,
    }
}
