/*
 * Enums for theme processing mode, importer options and version-number component levels.
 */
namespace Vallerio.SpaceMaker.Authoring
{
    public enum ExecuteMode
    {
        Export,
        Import,
        Restore
    }

    public enum ImporterOptions
    {
        Default,
        InactiveScene
    }

    public enum VersionState
    {
        Major,
        Minor,
        Patch,
        Build,
        None
    }
}
