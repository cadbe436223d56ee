/*
 * A one-way WPF value converter maps a ProcesszStatus to the image path of a status icon. Ok gets
 * one icon, CPU and memory faults share an error icon, and NotRunning gets an out-of-service icon.
 */
using Babilon.Display;
using TalsaTix.Classes;
using TalsaTix.WPF.Controls;
using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Newtonsoft.Json;
using TalsaTix.DatabaseManager.Entities;

namespace TalsaTix.Devices.ProcesszFigyelo
{
    #region Nem publikus osztályok

    public class ConverterProcesszStatusIcon : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // A value that is not a ProcesszStatus makes the cast throw, and the empty catch
                // swallows it. Both that case and any unlisted status end in return null.
                switch ((ProcesszStatus)value)
                {
                    case ProcesszStatus.Ok: return "/Images/DeviceInfoItem/statusz_ikon_ok.png";
                    case ProcesszStatus.CPUHiba:
                    case ProcesszStatus.MemoriaHiba: return "/Images/DeviceInfoItem/statusz_ikon_hiba.png";
                    case ProcesszStatus.NotRunning: return "/Images/DeviceInfoItem/statusz_ikon_uzemenkivul.png";
                }
            }
            catch { }
            return null;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returns null for any input, so a binding cannot write back through this converter.
            return null;
        }
    }

    #endregion Nem publikus osztályok
}
