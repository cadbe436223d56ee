/*
 * A byte parameter shown as a check box that also carries SMS and e-mail flags, held in one
 * DBEszkozFelhasznaloErtesites entry per integer key passed to the constructor. IsSMS and IsEmail
 * combine those entries when read and set all of them when written. The ...Original properties are
 * plain flags that raise change notifications. The value and both flags travel together through
 * XML, and both loading and saving happen only when the parameter is visible, enabled and
 * editable.
 */
namespace TalsaTix.Devices
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using TalsaTix.DatabaseManager.Entities;
    using TalsaTix.Xml;
    using TalsaTix;

    public class ParameterErtesites : ParameterNumber
    {
        protected bool _isSMSOriginal;

        protected bool _isEmailOriginal;

        public ParameterErtesites(string name, byte index, string value, string labelName, string tooltip, bool isVisible, 
            List<int> listErtesitesTipus) :
            base(name, index, value, ParameterType.Byte, labelName, tooltip, VisualType.CheckBox, isVisible)
        {
            this.DictEszkozFelhasznaloErtesites = new Dictionary<int, DBEszkozFelhasznaloErtesites>();
            this.ListParameters = new List<AParameter>();

            foreach (var e in listErtesitesTipus)
            {
                // A repeated key in listErtesitesTipus makes Add throw ArgumentException.
                this.DictEszkozFelhasznaloErtesites.Add(e, new DBEszkozFelhasznaloErtesites { ErtesitesTipus = e });
            }
        }

        public bool IsSMS
        {
            get
            {
                // The result is true only when there is at least one entry and every entry has
                // IsSMS set, so with no entries it is false.
                bool res = false;
                if (DictEszkozFelhasznaloErtesites.Count > 0)
                    res = true;
                foreach (DBEszkozFelhasznaloErtesites ert in DictEszkozFelhasznaloErtesites.Values)
                {
                    res &= ert.IsSMS;
                }
                return res;
            }
            set
            {
                // The setter raises no notification, which is what SMSChanged is for. With no
                // entries it does nothing, so IsSMS still reads false afterwards.
                foreach (DBEszkozFelhasznaloErtesites ert in DictEszkozFelhasznaloErtesites.Values)
                {
                    ert.IsSMS = value;
                }
            }
        }
        public bool IsEmail
        {
            get
            {
                // The same rule as IsSMS applies: false with no entries, otherwise the AND of
                // every entry's IsEmail.
                bool res = false;
                if (DictEszkozFelhasznaloErtesites.Count > 0)
                    res = true;
                foreach (DBEszkozFelhasznaloErtesites ert in DictEszkozFelhasznaloErtesites.Values)
                {
                    res &= ert.IsEmail;
                }
                return res;
            }
            set
            {
                foreach (DBEszkozFelhasznaloErtesites ert in DictEszkozFelhasznaloErtesites.Values)
                {
                    ert.IsEmail = value;
                }
            }
        }

        /// <summary>
        /// PropertyChanged is raised only when the value actually changes, so assigning the same
        /// value raises nothing.
        /// </summary>
        public bool IsSMSOriginal
        {
            get
            {
                return _isSMSOriginal;
            }
            set
            {
                if (value != _isSMSOriginal)
                {
                    _isSMSOriginal = value;
                    OnPropertyChanged("IsSMSOriginal");
                }
            }
        }

        public bool IsEmailOriginal
        {
            get
            {
                return _isEmailOriginal;
            }
            set
            {
                if (value != _isEmailOriginal)
                {
                    _isEmailOriginal = value;
                    OnPropertyChanged("IsEmailOriginal");
                }
            }
        }


        /// <summary>
        /// IsSMS and IsEmail are computed from the entries, so listeners learn of a change only
        /// when these methods are called afterwards.
        /// </summary>
        public void SMSChanged()
        {
            OnPropertyChanged("IsSMS");
        }
        public void EmailChanged()
        {
            OnPropertyChanged("IsEmail");
        }

        public Dictionary<int, DBEszkozFelhasznaloErtesites> DictEszkozFelhasznaloErtesites { get; set; }
        public List<AParameter> ListParameters { get; set; }

        public override AParameter Copy()
        {
            // The constructor creates fresh entries for the same keys, and the copy's
            // ListParameters is a new empty list, not this one's.
            AParameter p = new ParameterErtesites(this.DBName, this.Index, this.Value, this.LabelName, this.ToolTip, this.IsVisible, DictEszkozFelhasznaloErtesites.Keys.ToList())
            {
                MaxValue = MaxValue,
                MinValue = MinValue,
            };
            p.Size = Size;
            p.VisualType = this.VisualType;
            p.IsDeleted = this.IsDeleted;
            p.DefaultValue = this.DefaultValue;
            p.IsDefault = this.IsDefault;
            p.ProgramModulId = this.ProgramModulId;
            p.ParameterGroup = this.ParameterGroup;
            p.IsEnabled = this.IsEnabled;
            p.IsEditable = this.IsEditable;
            ((ParameterErtesites)p).IsSMS = this.IsSMS;
            ((ParameterErtesites)p).IsEmail = this.IsEmail;

            ((ParameterErtesites)p).IsSMSOriginal = this.IsSMSOriginal;
            ((ParameterErtesites)p).IsEmailOriginal = this.IsEmailOriginal;

            ((ParameterErtesites)p).DictEszkozFelhasznaloErtesites = new Dictionary<int, DBEszkozFelhasznaloErtesites>();
            // The dictionary from the constructor is replaced by copies of this instance's
            // entries, keyed by each entry's ErtesitesTipus. The copy's per-key flags therefore
            // come from those copies.
            foreach (DBEszkozFelhasznaloErtesites ert in this.DictEszkozFelhasznaloErtesites.Values)
            {
                ((ParameterErtesites)p).DictEszkozFelhasznaloErtesites.Add(ert.ErtesitesTipus, ert.Copy());
            }
            return p;
        }

        public override void LoadFromXml(XmlExtendedElement element)
        {
            if (element == null)
                return;

            // The guard matches SaveToXml, so a parameter that is not written is never read back
            // and keeps its value.
            if (IsVisible && IsEnabled && IsEditable)
            {
                string s = XmlExtendedDocument.CheckAttribute(element, "VALUE", "");
                long l = 0;

                // The number is clamped to the range. With MinValue 0 and MaxValue 255, "300"
                // becomes "255" and "-4" becomes "0", while in-range text is stored as written.
                bool res = Int64.TryParse(s, out l);

                if (res)
                {
                    if (l < MinValue)
                        this.Value = MinValue.ToString();
                    else
                    if (l > MaxValue)
                        this.Value = MaxValue.ToString();
                    else
                        this.Value = s;
                }
                else
                {
                    // A missing or non-numeric VALUE falls back to DefaultValue.
                    this.Value = this.DefaultValue;
                }
                
                // A missing attribute counts as 0 and any positive integer as true, while
                // non-integer text makes int.Parse throw FormatException.
                this.IsEmail = int.Parse(XmlExtendedDocument.CheckAttribute(element, "IS_EMAIL", "0")) > 0 ? true : false; ;
                this.IsSMS = int.Parse(XmlExtendedDocument.CheckAttribute(element, "IS_SMS", "0")) > 0 ? true : false;
            }
        }

        public override void SaveToXml(XmlExtendedElement parent)
        {
            if (IsVisible && IsEnabled && IsEditable)
            {

                XmlExtendedElement xmlParam = parent.AddNodeWithPath(string.Format("{0}[new()]", XML_NODE_NAME)) as XmlExtendedElement;
                xmlParam.AddNodeWithPath("@NAME", this.DBName);
                xmlParam.AddNodeWithPath("@VALUE", this.Value);
                // Flags are written as "1" or "0", which LoadFromXml reads back through its
                // greater-than-zero test.
                xmlParam.AddNodeWithPath("@IS_EMAIL", this.IsEmail ? "1" : "0");
                xmlParam.AddNodeWithPath("@IS_SMS", this.IsSMS ? "1" : "0");
                xmlParam.AddNodeWithPath("@LABEL", this.LabelName);
            }
        }
    }
}
