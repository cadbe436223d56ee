/*
 * Holds one entry, identified by an integer Tipus and carrying an IsGenerated flag. It moves to
 * and from the XML attributes TIPUS and IS_GENERATED and offers copy and equality helpers that
 * HibaItemList relies on.
 */
using TalsaTix.Xml;

namespace TalsaTix.Devices
{
    public class HibaItem
    {
        private int _tipus;
        private bool _isGenerated;

        public HibaItem()
        {
            Tipus = 0;
            IsGenerated = false;
        }

        public HibaItem(int tipus)
        {
            Tipus = tipus;
            IsGenerated = false;
        }

        public HibaItem(XmlExtendedElement item)
        {
            LoadFromXml(item);
        }

        public int Tipus
        {
            get { return _tipus; }
            set
            {
                _tipus = value;
            }
        }

        public bool IsGenerated
        {
            get { return _isGenerated; }
            set
            {
                _isGenerated = value;
            }
        }

        /// <summary>
        /// A null element leaves the fields untouched, so the XML constructor then keeps 0 and
        /// false. A missing TIPUS reads as "0", and a non-numeric one makes int.Parse throw. Only
        /// the exact text "1" makes IsGenerated true.
        /// </summary>
        public void LoadFromXml(XmlExtendedElement item)
        {
            if (item == null)
                return;
            Tipus = int.Parse(XmlExtendedDocument.CheckAttribute(item, "TIPUS", "0"));
            IsGenerated = XmlExtendedDocument.CheckAttribute(item, "IS_GENERATED", "0") == "1" ? true : false;
        }

        public void SaveToXml(XmlExtendedElement item)
        {
            // The path asks for a new HIBA_ITEM element under item, giving one element per entry
            // when HibaItemList.SaveToXml calls this repeatedly. IsGenerated is stored as "1" or
            // "0", which is the form LoadFromXml reads.
            XmlExtendedElement data = item.AddNodeWithPath(string.Format("{0}[new()]", "HIBA_ITEM")) as XmlExtendedElement;
            data.AddNodeWithPath("@TIPUS", Tipus);
            data.AddNodeWithPath("@IS_GENERATED", IsGenerated ? "1" : "0");
        }

        public void Refresh(HibaItem data)
        {
            Tipus = data.Tipus;
            IsGenerated = data.IsGenerated;
        }

        public HibaItem Copy()
        {
            HibaItem result = new HibaItem();
            result.Refresh(this);
            return result;
        }

        public bool IsEqual(HibaItem data)
        {
            if (Tipus != data.Tipus ||
                !(IsGenerated == data.IsGenerated))
                return false;
            return true;
        }
    }
}
