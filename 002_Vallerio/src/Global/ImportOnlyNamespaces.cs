// Namespaces of the maker's libraries that files import without calling anything in them; each
// must exist for the using directive to compile.

// MakeAutoPlayView.
namespace UniToolBox.Runtime
{
}

// ProgramBarView.
namespace DependencyInjector
{
}

// UIBehaviour.
namespace GameObjectExtensions
{
}

// ExplorerAsset.
namespace VallerioExtension
{
}

// ToolBoxView, SubToolBoxTitleView.
namespace Vallerio.SpaceMaker.Util
{
}
