/*
 * Serializable enum with implicit values 0–2; the default is Vonal.
 */
using System;

namespace TalsaTix.WPF.Controls
{
    [Serializable]
    public enum ChartViewType
    {
        Vonal,
        Pont,
        Oszlop,
    }
}
