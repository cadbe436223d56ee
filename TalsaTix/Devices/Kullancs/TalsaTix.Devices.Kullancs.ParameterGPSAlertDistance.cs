/*
 * Specialises ParameterNumber for a GPS alert distance setting without adding fields or logic.
 * Each of the three constructors passes its arguments unchanged to the matching base constructor,
 * so any behavior comes from ParameterNumber.
 */
using System.Collections.Generic;

using TalsaTix.Communications;


namespace TalsaTix.Devices.Kullancs
{
    public class ParameterGPSAlertDistance : ParameterNumber
    {
        #region Constructors

        /// <summary>
        /// This form passes minValue and maxValue on to the base for the allowed range.
        /// </summary>
        public ParameterGPSAlertDistance(string name, byte index, string value, ParameterType pt, string labelName, string tooltip, VisualType dt, bool isVisible, long minValue, long maxValue)
            :base(name, index, value, pt, labelName, tooltip, dt, isVisible, minValue, maxValue)
        {

        }

        public ParameterGPSAlertDistance(string name, byte index, string value, ParameterType pt, string labelName, string tooltip, VisualType dt, bool isVisible)
            : base(name, index, value, pt, labelName, tooltip, dt, isVisible)
        {
        }

        /// <summary>
        /// This form hands a list of combo box entries to the base class.
        /// </summary>
        public ParameterGPSAlertDistance(string name, byte index, string value, ParameterType pt, string labelName, string tooltip, VisualType dt, bool isVisible, List<string> comboboxItems)
            :base(name, index, value, pt, labelName, tooltip, dt, isVisible, comboboxItems)
        {
        }

        #endregion Constructors
    }
}
