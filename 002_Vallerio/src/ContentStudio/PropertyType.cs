/*
 * Property kinds; Transform is the only member and the default value 0.
 */
namespace ContentStudio
{
    public enum PropertyType
    {
        Transform,
    }
}
