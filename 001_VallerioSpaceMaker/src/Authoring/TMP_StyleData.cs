/*
 * Holds a text style's name and its opening and closing definitions as plain strings.
 */
namespace Vallerio.SpaceMaker.Authoring
{
	public class TMP_StyleData
	{
		public string styleName;
		public string styleOpeningDefinition;
		public string styleClosingDefinition;
	}
}
