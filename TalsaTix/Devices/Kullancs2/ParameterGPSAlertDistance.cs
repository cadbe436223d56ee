/*
 * Declares a ParameterNumber subtype used for GPS_ALERT_DISTANCE. Its three constructors pass
 * their arguments straight to the matching ParameterNumber constructors (with minimum and maximum,
 * without limits, or with combo box items) and add no behaviour of their own.
 */
using System.Collections.Generic;

namespace TalsaTix.Devices.Kullancs2
{
    public class ParameterGPSAlertDistance : ParameterNumber
    {

        public ParameterGPSAlertDistance(string name, byte index, string value, ParameterType pt, string labelName
                                        , string tooltip, VisualType dt, bool isVisible, long minValue, long maxValue)
            : base(name, index, value, pt, labelName, tooltip, dt, isVisible, minValue, maxValue)
        {
    
        }

        /// <summary>
        /// Kullancs2Parameters uses this overload, with UInt16 type, default "500" and isVisible
        /// false.
        /// </summary>
        public ParameterGPSAlertDistance(string name, byte index, string value, ParameterType pt, string labelName
                                      , string tooltip, VisualType dt, bool isVisible)
            : base(name, index, value, pt, labelName, tooltip, dt, isVisible )
        {
            
        }

        public ParameterGPSAlertDistance(string name, byte index, string value, ParameterType pt, string labelName
                                        , string tooltip, VisualType dt, bool isVisible, List<string> comboboxItems)
            : base(name, index, value, pt, labelName, tooltip, dt, isVisible, comboboxItems)
        {
          
        }
    }
}
