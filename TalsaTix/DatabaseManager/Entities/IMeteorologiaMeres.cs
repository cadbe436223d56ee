/*
 * Read-only view of one timestamped weather measurement: the time it was taken and twelve float
 * readings, with getters only.
 */
using System;

namespace TalsaTix.DatabaseManager.Entities
{
    public interface IMeteorologiaMeres
    {
        DateTime DatumIdoMeres { get; }

        float AirTC { get; }
        float RH { get; }
        float SlrW { get; }
        float T107_C { get; }
        float WS_ms { get; }
        float WindDir { get; }
        float Rain_mm { get; }
        float VW_1 { get; }
        float VW_2 { get; }
        float VW_3 { get; }
        float LWMWet { get; }
        float LWmW { get; }
    }
}
