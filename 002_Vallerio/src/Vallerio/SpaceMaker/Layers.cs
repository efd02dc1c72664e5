/*
 * Layer slots 0 to 7, declared in order so each member's int value equals its slot number. Each
 * slot carries a System.ComponentModel Description with a layer name. Where that name is filled in
 * for slots 0 to 2, 4 and 5, it matches Unity's built-in layer at the same index.
 */
using System.ComponentModel;

namespace Vallerio.SpaceMaker
{
    public enum Layers
    {
        [Description("Default")]
        Layer_00,

        [Description("TransparentFX")]
        Layer_01,

        [Description("Ignore Raycast")]
        Layer_02,

        [Description("")]
        Layer_03,

        [Description("Water")]
        Layer_04,

        [Description("UI")]
        Layer_05,

        [Description("Gizmo")]
        Layer_06,

        [Description("Object")]
        Layer_07,
    }
}
