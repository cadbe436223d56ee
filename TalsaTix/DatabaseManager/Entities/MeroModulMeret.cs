/*
 * Stores a width and height pair for a measuring module, with plain setters, a "width x height"
 * text form and an exact equality check.
 */
using System;

namespace TalsaTix.DatabaseManager.Entities
{
    public class MeroModulMeret
    {
        private Double _szelesseg;
        private Double _magassag;
                     
        public MeroModulMeret()
        {
        }

        public MeroModulMeret(Double szelesseg, Double magassag)
        {
            _szelesseg = szelesseg;
            _magassag = magassag;
        }

        public Double Szelesseg
        {
            get
            {
                return _szelesseg;
            }
            set
            {
                _szelesseg = value; 
            }
        }

        public Double Magassag
        {
            get
            {
                return _magassag;
            }
            set
            {
                _magassag = value; 
            }
        }

        public override string ToString()
        {
            // For example, a width of 2.5 and a height of 4 give "2.5 x 4", using the current
            // culture's number format.
            return String.Format("{0} x {1}", Szelesseg, Magassag);
        }


        public bool IsEqual(MeroModulMeret mmm)
        {
            // Compares both doubles exactly, with no tolerance; a null argument throws
            // NullReferenceException.
            if (Szelesseg != mmm.Szelesseg || Magassag != mmm.Magassag) return false;
            return true;
        }

    }
}
