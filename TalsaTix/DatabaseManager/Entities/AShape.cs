/*
 * Abstract EntityBase shape whose only member is the SHAPE XML node name.
 */
namespace TalsaTix.DatabaseManager.Entities
{
    using TalsaTix.Classes;
    using TalsaTix.Xml;

    public abstract class AShape : EntityBase
    {
        public const string XML_NODE_NAME = "SHAPE";

        public AShape()
        {
        }
    }

}
