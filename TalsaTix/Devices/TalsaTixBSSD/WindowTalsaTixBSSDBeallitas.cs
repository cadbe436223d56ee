/*
 * Builds the settings window for one kind of device and maps its parameters to grid rows and back.
 * _load receives the device parameter set and the PC-side parameter set, then adds rows for
 * general, per-bit, notification and developer parameters. Two byte-valued mask parameters are
 * unpacked into eight per-bit checkbox parameters each before their rows are built. _save packs
 * those per-bit values back into the two masks. Notification rows are added only when _isSingle is
 * set.
 */
using TalsaTix.DatabaseManager.Entities;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace TalsaTix.Devices.TalsaTixBSSD
{
    /// <summary>
    /// Fills in the _load, _save and _addErtesitesParameter hooks of the base window for this
    /// device's parameter set.
    /// </summary>
    public class WindowTalsaTixBSSDBeallitas : Babilon.Display.Windows.WindowEszkozBeallitasBase
    {
        public WindowTalsaTixBSSDBeallitas(DeviceInformation di)
            : base(di)
        {
        }

        public WindowTalsaTixBSSDBeallitas(List<DeviceInformation> list)
            : base(list)
        {
        }

        /// <summary>
        /// Precondition: ip must be a TalsaTixBSSDParameters, because the `as` cast yields null for
        /// any other type and the first indexer access below would then throw. Rows appear in the
        /// order of these calls.
        /// </summary>
        protected override void _load(AParameters ip, ParametersPC ppc)
        {
            TalsaTixBSSDParameters p = ip as TalsaTixBSSDParameters;

            _addAltalanosParameter(p, p[TalsaTixBSSDParameterName.DEVICE_DISTANCE_SENSOR_ENABLED]);
            _addAltalanosParameter(p, p[TalsaTixBSSDParameterName.DEVICE_SHT_ENABLED]);

            // Each line tests one bit of DEVICE_DS_ENABLED and writes "1" or "0" into the matching
            // per-bit parameter. For example, a mask of "5" (binary 00000101) sets DS_1 and DS_3
            // to "1" and the other six to "0". byte.Parse throws FormatException on non-numeric
            // text and OverflowException above 255.
            p[TalsaTixBSSDParameterName.DEVICE_DS_1_ENABLED].Value = ((byte.Parse(p[TalsaTixBSSDParameterName.DEVICE_DS_ENABLED].Value) & 0x01) > 0 ? 1 : 0).ToString();
            p[TalsaTixBSSDParameterName.DEVICE_DS_2_ENABLED].Value = ((byte.Parse(p[TalsaTixBSSDParameterName.DEVICE_DS_ENABLED].Value) & 0x02) > 0 ? 1 : 0).ToString();
            p[TalsaTixBSSDParameterName.DEVICE_DS_3_ENABLED].Value = ((byte.Parse(p[TalsaTixBSSDParameterName.DEVICE_DS_ENABLED].Value) & 0x04) > 0 ? 1 : 0).ToString();
            p[TalsaTixBSSDParameterName.DEVICE_DS_4_ENABLED].Value = ((byte.Parse(p[TalsaTixBSSDParameterName.DEVICE_DS_ENABLED].Value) & 0x08) > 0 ? 1 : 0).ToString();
            p[TalsaTixBSSDParameterName.DEVICE_DS_5_ENABLED].Value = ((byte.Parse(p[TalsaTixBSSDParameterName.DEVICE_DS_ENABLED].Value) & 0x10) > 0 ? 1 : 0).ToString();
            p[TalsaTixBSSDParameterName.DEVICE_DS_6_ENABLED].Value = ((byte.Parse(p[TalsaTixBSSDParameterName.DEVICE_DS_ENABLED].Value) & 0x20) > 0 ? 1 : 0).ToString();
            p[TalsaTixBSSDParameterName.DEVICE_DS_7_ENABLED].Value = ((byte.Parse(p[TalsaTixBSSDParameterName.DEVICE_DS_ENABLED].Value) & 0x40) > 0 ? 1 : 0).ToString();
            p[TalsaTixBSSDParameterName.DEVICE_DS_8_ENABLED].Value = ((byte.Parse(p[TalsaTixBSSDParameterName.DEVICE_DS_ENABLED].Value) & 0x80) > 0 ? 1 : 0).ToString();

            // These rows are built only after the per-bit values are written above, so each
            // checkbox is created from an unpacked value rather than a stale one.
            _addSpecParameter(p, p[TalsaTixBSSDParameterName.DEVICE_DS_1_ENABLED]);
            _addSpecParameter(p, p[TalsaTixBSSDParameterName.DEVICE_DS_2_ENABLED]);
            _addSpecParameter(p, p[TalsaTixBSSDParameterName.DEVICE_DS_3_ENABLED]);
            _addSpecParameter(p, p[TalsaTixBSSDParameterName.DEVICE_DS_4_ENABLED]);
            _addSpecParameter(p, p[TalsaTixBSSDParameterName.DEVICE_DS_5_ENABLED]);
            _addSpecParameter(p, p[TalsaTixBSSDParameterName.DEVICE_DS_6_ENABLED]);
            _addSpecParameter(p, p[TalsaTixBSSDParameterName.DEVICE_DS_7_ENABLED]);
            _addSpecParameter(p, p[TalsaTixBSSDParameterName.DEVICE_DS_8_ENABLED]);

            // Timing and polling parameters go through the base general-row helper, unchanged.
            _addAltalanosParameter(p, p[TalsaTixBSSDParameterName.DEVICE_PING_TIMEOUT]);
            _addAltalanosParameter(p, p[TalsaTixBSSDParameterName.DEVICE_PING_POLLING_TIME]);
            _addAltalanosParameter(p, p[TalsaTixBSSDParameterName.DEVICE_SENSOR_POLLING_TIME]);
            _addAltalanosParameter(p, p[TalsaTixBSSDParameterName.DEVICE_SMS_CYCLE_TIME]);

            // Same unpacking as for DEVICE_DS_ENABLED, applied to DEVICE_INPUT_ACTIVE_STATE. For
            // example, "128" (0x80) gives INPUT_STATE_8 = "1" and INPUT_STATE_1 through
            // INPUT_STATE_7 = "0".
            p[TalsaTixBSSDParameterName.INPUT_STATE_1].Value = ((byte.Parse(p[TalsaTixBSSDParameterName.DEVICE_INPUT_ACTIVE_STATE].Value) & 0x01) > 0 ? 1 : 0).ToString();
            p[TalsaTixBSSDParameterName.INPUT_STATE_2].Value = ((byte.Parse(p[TalsaTixBSSDParameterName.DEVICE_INPUT_ACTIVE_STATE].Value) & 0x02) > 0 ? 1 : 0).ToString();
            p[TalsaTixBSSDParameterName.INPUT_STATE_3].Value = ((byte.Parse(p[TalsaTixBSSDParameterName.DEVICE_INPUT_ACTIVE_STATE].Value) & 0x04) > 0 ? 1 : 0).ToString();
            p[TalsaTixBSSDParameterName.INPUT_STATE_4].Value = ((byte.Parse(p[TalsaTixBSSDParameterName.DEVICE_INPUT_ACTIVE_STATE].Value) & 0x08) > 0 ? 1 : 0).ToString();
            p[TalsaTixBSSDParameterName.INPUT_STATE_5].Value = ((byte.Parse(p[TalsaTixBSSDParameterName.DEVICE_INPUT_ACTIVE_STATE].Value) & 0x10) > 0 ? 1 : 0).ToString();
            p[TalsaTixBSSDParameterName.INPUT_STATE_6].Value = ((byte.Parse(p[TalsaTixBSSDParameterName.DEVICE_INPUT_ACTIVE_STATE].Value) & 0x20) > 0 ? 1 : 0).ToString();
            p[TalsaTixBSSDParameterName.INPUT_STATE_7].Value = ((byte.Parse(p[TalsaTixBSSDParameterName.DEVICE_INPUT_ACTIVE_STATE].Value) & 0x40) > 0 ? 1 : 0).ToString();
            p[TalsaTixBSSDParameterName.INPUT_STATE_8].Value = ((byte.Parse(p[TalsaTixBSSDParameterName.DEVICE_INPUT_ACTIVE_STATE].Value) & 0x80) > 0 ? 1 : 0).ToString();

            _addSpecParameter(p, p[TalsaTixBSSDParameterName.INPUT_STATE_1]);
            _addSpecParameter(p, p[TalsaTixBSSDParameterName.INPUT_STATE_2]);
            _addSpecParameter(p, p[TalsaTixBSSDParameterName.INPUT_STATE_3]);
            _addSpecParameter(p, p[TalsaTixBSSDParameterName.INPUT_STATE_4]);
            _addSpecParameter(p, p[TalsaTixBSSDParameterName.INPUT_STATE_5]);
            _addSpecParameter(p, p[TalsaTixBSSDParameterName.INPUT_STATE_6]);
            _addSpecParameter(p, p[TalsaTixBSSDParameterName.INPUT_STATE_7]);
            _addSpecParameter(p, p[TalsaTixBSSDParameterName.INPUT_STATE_8]);

            // Communication, network and logging parameters, added in the order they should
            // appear.
            _addAltalanosParameter(p, p[TalsaTixBSSDParameterName.DEVICE_HTTP_USER]);
            _addAltalanosParameter(p, p[TalsaTixBSSDParameterName.DEVICE_HTTP_PASSWD]);
            _addAltalanosParameter(p, p[TalsaTixBSSDParameterName.DEVICE_NAME]);
            _addAltalanosParameter(p, p[TalsaTixBSSDParameterName.DEVICE_RS485C_BAUD]);
            _addAltalanosParameter(p, p[TalsaTixBSSDParameterName.GSM_IP_CIM]);
            _addAltalanosParameter(p, p[TalsaTixBSSDParameterName.GSM_PORT]);
            _addAltalanosParameter(p, p[TalsaTixBSSDParameterName.GSM_TCP_UDP]);
            _addAltalanosParameter(p, p[TalsaTixBSSDParameterName.GSM_APN]);
            _addAltalanosParameter(p, p[TalsaTixBSSDParameterName.GSM_PPP_FELHASZNALO]);
            _addAltalanosParameter(p, p[TalsaTixBSSDParameterName.GSM_PPP_JELSZO]);
            _addAltalanosParameter(p, p[TalsaTixBSSDParameterName.GSM_MAX_HIBA_SZAM]);
            _addAltalanosParameter(p, p[TalsaTixBSSDParameterName.GSM_TOTAL_HIBA_SZAM]);
            _addAltalanosParameter(p, p[TalsaTixBSSDParameterName.GSM_NO_GPRS_DATA_RESTART]);
            _addAltalanosParameter(p, p[TalsaTixBSSDParameterName.GSM_ONLINE]);
            _addAltalanosParameter(p, p[TalsaTixBSSDParameterName.NET_IP_ADDRESS]);
            _addAltalanosParameter(p, p[TalsaTixBSSDParameterName.NET_IP_GATEWAY]);
            _addAltalanosParameter(p, p[TalsaTixBSSDParameterName.NET_IP_MASK]);
            _addAltalanosParameter(p, p[TalsaTixBSSDParameterName.NET_MODE_REG]);
            _addAltalanosParameter(p, p[TalsaTixBSSDParameterName.NET_RTR_REG]);
            _addAltalanosParameter(p, p[TalsaTixBSSDParameterName.NET_RCR_REG]);
            _addAltalanosParameter(p, p[TalsaTixBSSDParameterName.NET_0_PROTOCOL]);
            _addAltalanosParameter(p, p[TalsaTixBSSDParameterName.NET_0_IP]);
            _addAltalanosParameter(p, p[TalsaTixBSSDParameterName.NET_0_PORT]);
            _addAltalanosParameter(p, p[TalsaTixBSSDParameterName.LOG_MAX_COUNT]);
            _addAltalanosParameter(p, p[TalsaTixBSSDParameterName.LOG_CLOSE_PERIOD_TIME]);
            _addAltalanosParameter(p, p[TalsaTixBSSDParameterName.LOG_STATUS_PERIOD_TIME]);

            // Hides the lSMS element, matching the notification rows built by the override below,
            // which use the grid type without an SMS column.
            lSMS.Visibility = Visibility.Hidden;

            // PC-side notification parameters come from ppc, not p. The override of
            // _addErtesitesParameter drops every one of these calls when _isSingle is false.
            _addErtesitesParameter(ppc, ppc[ParameterNamePC.IS_INPUT_1_ALERT]);
            _addErtesitesParameter(ppc, ppc[ParameterNamePC.IS_INPUT_2_ALERT]);
            _addErtesitesParameter(ppc, ppc[ParameterNamePC.IS_INPUT_3_ALERT]);
            _addErtesitesParameter(ppc, ppc[ParameterNamePC.IS_INPUT_4_ALERT]);
            _addErtesitesParameter(ppc, ppc[ParameterNamePC.IS_INPUT_5_ALERT]);
            _addErtesitesParameter(ppc, ppc[ParameterNamePC.IS_INPUT_6_ALERT]);
            _addErtesitesParameter(ppc, ppc[ParameterNamePC.IS_INPUT_7_ALERT]);
            _addErtesitesParameter(ppc, ppc[ParameterNamePC.IS_INPUT_8_ALERT]);
            _addErtesitesParameter(ppc, ppc[ParameterNamePC.IS_INPUT_9_ALERT]);
            _addErtesitesParameter(ppc, ppc[ParameterNamePC.IS_INPUT_10_ALERT]);
            _addErtesitesParameter(ppc, ppc[ParameterNamePC.IS_INPUT_11_ALERT]);
            _addErtesitesParameter(ppc, ppc[ParameterNamePC.IS_INPUT_12_ALERT]);
            _addErtesitesParameter(ppc, ppc[ParameterNamePC.IS_INPUT_13_ALERT]);
            _addErtesitesParameter(ppc, ppc[ParameterNamePC.IS_INPUT_14_ALERT]);
            _addErtesitesParameter(ppc, ppc[ParameterNamePC.IS_INPUT_15_ALERT]);
            _addErtesitesParameter(ppc, ppc[ParameterNamePC.IS_INPUT_16_ALERT]);

            _addErtesitesParameter(ppc, ppc[ParameterNamePC.IS_DS_TEMP_1_ALERT]);
            _addErtesitesParameter(ppc, ppc[ParameterNamePC.IS_DS_TEMP_2_ALERT]);
            _addErtesitesParameter(ppc, ppc[ParameterNamePC.IS_DS_TEMP_3_ALERT]);
            _addErtesitesParameter(ppc, ppc[ParameterNamePC.IS_DS_TEMP_4_ALERT]);
            _addErtesitesParameter(ppc, ppc[ParameterNamePC.IS_DS_TEMP_5_ALERT]);
            _addErtesitesParameter(ppc, ppc[ParameterNamePC.IS_DS_TEMP_6_ALERT]);
            _addErtesitesParameter(ppc, ppc[ParameterNamePC.IS_DS_TEMP_7_ALERT]);
            _addErtesitesParameter(ppc, ppc[ParameterNamePC.IS_DS_TEMP_8_ALERT]);
            _addErtesitesParameter(ppc, ppc[ParameterNamePC.IS_DS_TEMP_9_ALERT]);
            _addErtesitesParameter(ppc, ppc[ParameterNamePC.IS_DS_TEMP_10_ALERT]);
            _addErtesitesParameter(ppc, ppc[ParameterNamePC.IS_DS_TEMP_11_ALERT]);
            _addErtesitesParameter(ppc, ppc[ParameterNamePC.IS_DS_TEMP_12_ALERT]);
            _addErtesitesParameter(ppc, ppc[ParameterNamePC.IS_DS_TEMP_13_ALERT]);
            _addErtesitesParameter(ppc, ppc[ParameterNamePC.IS_DS_TEMP_14_ALERT]);
            _addErtesitesParameter(ppc, ppc[ParameterNamePC.IS_DS_TEMP_15_ALERT]);
            _addErtesitesParameter(ppc, ppc[ParameterNamePC.IS_DS_TEMP_16_ALERT]);

            _addErtesitesParameter(ppc, ppc[ParameterNamePC.IS_SHT_HUM_1_ALERT]);
            _addErtesitesParameter(ppc, ppc[ParameterNamePC.IS_SHT_HUM_2_ALERT]);
            _addErtesitesParameter(ppc, ppc[ParameterNamePC.IS_SHT_TEMP_1_ALERT]);
            _addErtesitesParameter(ppc, ppc[ParameterNamePC.IS_SHT_TEMP_2_ALERT]);
            _addErtesitesParameter(ppc, ppc[ParameterNamePC.IS_DOOR_ALERT]);
            _addErtesitesParameter(ppc, ppc[ParameterNamePC.IS_PING_ALERT]);
            _addErtesitesParameter(ppc, ppc[ParameterNamePC.IS_CHARGE_ERROR_ALERT]);
            _addErtesitesParameter(ppc, ppc[ParameterNamePC.IS_POWER_ERROR_ALERT]);

            // Developer parameters, also taken from the PC-side set.
            _addFejlesztoParameter(ppc, ppc[ParameterNamePC.DATUM_IDO_PONTOSITAS_PERIODUSIDO]);
            _addFejlesztoParameter(ppc, ppc[ParameterNamePC.PING_LOGIC_PERIODUSIDO]);
            _addFejlesztoParameter(ppc, ppc[ParameterNamePC.STATUSZ_KERDEZES_LOGIKA_PERIODUSIDO]);
        }

        /// <summary>
        /// Appends one per-bit checkbox row to gAltalanos. A new auto-height row definition is
        /// inserted at index 0, and the control is placed at Count - 2. Existing children keep
        /// their row indices, so the effect is to append. For example, with 1 row definition, the
        /// first call leaves 2 rows and places the control at row 0; the next call leaves 3 rows
        /// and uses row 1. The last row index always stays below the added controls.
        /// </summary>
        private void _addSpecParameter(IParameters p, AParameter ap)
        {
            // A fresh grid is used per parameter because AddSpecParameters builds a control only
            // when none exists yet.
            MySpecParameterRegistrationGrid mpg = new MySpecParameterRegistrationGrid();
            mpg.AddSpecParameters(p, ap);
            gAltalanos.RowDefinitions.Insert(0, new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
            mpg.SetValue(Grid.RowProperty, gAltalanos.RowDefinitions.Count - 2);
            gAltalanos.Children.Add(mpg);
        }

        /// <summary>
        /// Reverses the unpacking in _load. Each per-bit value is parsed and shifted left by its
        /// index minus one, then ORed into b. For example, DS_1 = "1" and DS_3 = "1" give 1 | (1
        /// &lt;&lt; 2) = 5, stored as "5". Each value must be "0" or "1" so that it lands only in
        /// its own bit. Lookups go through DictParameters keyed by the enum member's name.
        /// </summary>
        protected override void _save()
        {
            byte b = 0;
            // Bit 0 needs no shift.
            b |= byte.Parse(Parameters.DictParameters[TalsaTixBSSDParameterName.DEVICE_DS_1_ENABLED.ToString()].Value);
            b |= (byte)(byte.Parse(Parameters.DictParameters[TalsaTixBSSDParameterName.DEVICE_DS_2_ENABLED.ToString()].Value) << 1);
            b |= (byte)(byte.Parse(Parameters.DictParameters[TalsaTixBSSDParameterName.DEVICE_DS_3_ENABLED.ToString()].Value) << 2);
            b |= (byte)(byte.Parse(Parameters.DictParameters[TalsaTixBSSDParameterName.DEVICE_DS_4_ENABLED.ToString()].Value) << 3);
            b |= (byte)(byte.Parse(Parameters.DictParameters[TalsaTixBSSDParameterName.DEVICE_DS_5_ENABLED.ToString()].Value) << 4);
            b |= (byte)(byte.Parse(Parameters.DictParameters[TalsaTixBSSDParameterName.DEVICE_DS_6_ENABLED.ToString()].Value) << 5);
            b |= (byte)(byte.Parse(Parameters.DictParameters[TalsaTixBSSDParameterName.DEVICE_DS_7_ENABLED.ToString()].Value) << 6);
            b |= (byte)(byte.Parse(Parameters.DictParameters[TalsaTixBSSDParameterName.DEVICE_DS_8_ENABLED.ToString()].Value) << 7);

            // Overwrites the mask parameter, so whatever the checkboxes hold replaces the value
            // read in _load.
            Parameters.DictParameters[TalsaTixBSSDParameterName.DEVICE_DS_ENABLED.ToString()].Value = b.ToString();

            // b must be cleared here; otherwise the DS bits just packed would be ORed into the
            // input mask too.
            b = 0;
            b |= byte.Parse(Parameters.DictParameters[TalsaTixBSSDParameterName.INPUT_STATE_1.ToString()].Value);
            b |= (byte)(byte.Parse(Parameters.DictParameters[TalsaTixBSSDParameterName.INPUT_STATE_2.ToString()].Value) << 1);
            b |= (byte)(byte.Parse(Parameters.DictParameters[TalsaTixBSSDParameterName.INPUT_STATE_3.ToString()].Value) << 2);
            b |= (byte)(byte.Parse(Parameters.DictParameters[TalsaTixBSSDParameterName.INPUT_STATE_4.ToString()].Value) << 3);
            b |= (byte)(byte.Parse(Parameters.DictParameters[TalsaTixBSSDParameterName.INPUT_STATE_5.ToString()].Value) << 4);
            b |= (byte)(byte.Parse(Parameters.DictParameters[TalsaTixBSSDParameterName.INPUT_STATE_6.ToString()].Value) << 5);
            b |= (byte)(byte.Parse(Parameters.DictParameters[TalsaTixBSSDParameterName.INPUT_STATE_7.ToString()].Value) << 6);
            b |= (byte)(byte.Parse(Parameters.DictParameters[TalsaTixBSSDParameterName.INPUT_STATE_8.ToString()].Value) << 7);

            // Same packing, written to DEVICE_INPUT_ACTIVE_STATE.
            Parameters.DictParameters[TalsaTixBSSDParameterName.DEVICE_INPUT_ACTIVE_STATE.ToString()].Value = b.ToString();
        }

        /// <summary>
        /// Replaces the base notification row with the variant that has no SMS column. When
        /// _isSingle is false, nothing is added at all, so the notification grid stays empty.
        /// </summary>
        protected override void _addErtesitesParameter(IParameters p, AParameter ap)
        {
            if (_isSingle)
            {
                TalsaTix.WPF.Controls.MyErtesitesParameterWOSmsRegistrationGrid mpg = new TalsaTix.WPF.Controls.MyErtesitesParameterWOSmsRegistrationGrid();
                mpg.AddParameters(p, ap);
                // Same append-by-inserting-at-zero placement as _addSpecParameter, here on
                // gErtesites.
                gErtesites.RowDefinitions.Insert(0, new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
                mpg.SetValue(Grid.RowProperty, gErtesites.RowDefinitions.Count - 2);
                gErtesites.Children.Add(mpg);
            }
        }

        #region Specialis regisztraciok
        /// <summary>
        /// Registration row that builds only a checkbox control and sizes its label by line count.
        /// It relies on the _label and _control members inherited from MyParameterRegistrationGrid.
        /// </summary>
        public class MySpecParameterRegistrationGrid : TalsaTix.WPF.Controls.MyParameterRegistrationGrid
        {
            public void AddSpecParameters(IParameters parameters, AParameter parameter)
            {
                // Splitting on "\n" with StringSplitOptions.None keeps empty pieces, so a trailing
                // newline still counts as a line. LabelName must not be null, or Split throws.
                string[] words = parameter.LabelName.Split(new string[] { "\n" }, System.StringSplitOptions.None);
                // Allows 30 units of height per label line. For example, "Line A\nLine B" splits
                // into 2 pieces, giving 60.
                _label.ActHeight = words.Length * 30;
                _label.MyText = parameter.LabelName;
                if (!string.IsNullOrEmpty(parameter.ToolTip))
                    _label.ToolTip = parameter.ToolTip;
                // A control is created only on the first call. Later calls on the same instance
                // update the label but leave the existing control and its binding in place.
                if (_control == null)
                {
                    // Only VisualType.CheckBox produces a control. Any other type leaves _control
                    // null, and the row then shows just the label.
                    switch (parameter.VisualType)
                    {
                        case VisualType.CheckBox: _control = new TalsaTix.WPF.Controls.MyParameterRegistrationCheckBox();
                            break;
                        default: break;
                    }
                    if (_control != null)
                    {
                        // The parameter is bound to the control before it is added to Children, so
                        // the control is shown with its parameter already attached.
                        _control.AddParameters(parameters, parameter);
                        (_control as FrameworkElement).SetValue(Grid.ColumnProperty, 1);
                        // The control goes into grid column 1 of this row.
                        Children.Add((_control as FrameworkElement));
                        // The value tooltip is set on the control itself, separate from the label
                        // tooltip set above.
                        if (!string.IsNullOrEmpty(parameter.ValueToolTip))
                            (_control as FrameworkElement).ToolTip = parameter.ValueToolTip;
                    }
                }
            }
        }
        #endregion Specialis regisztraciok
    }
}
