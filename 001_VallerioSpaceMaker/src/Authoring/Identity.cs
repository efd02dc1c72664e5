/*
 * Base type carrying the int id used as a key in the document map; refDocument is kept out of XML.
 */
using System.Xml.Serialization;

namespace Vallerio.SpaceMaker.Authoring
{
    public abstract class Identity
    {
        [XmlIgnore] public Document refDocument;

        public int id;
    }
}
