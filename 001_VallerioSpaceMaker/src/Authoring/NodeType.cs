/*
 * Enums classifying authoring nodes and whether content loads statically or dynamically.
 */
namespace Vallerio.SpaceMaker.Authoring
{
    public enum NodeType
    {
        Scene,
        Asset,
        Object
    }

    public enum LoadType
    {
        Static,
        Dynamic
    }
}
