/*
 * Declares its own DatumIdo instead of inheriting IDatumIdo, so implementing one interface does
 * not satisfy the other.
 */
using System;

namespace TalsaTix.Interfaces
{
    public interface IDatumIdoGPS
    {
        bool IsGPSValos { get; }
        DateTime DatumIdo { get; }
        string DatumIdoString { get; }
        double GPSSzelesseg { get; }
        double GPSHosszusag { get; }
        string GPSSzelessegStringJS { get; }
        string GPSHosszusagStringJS { get; }
    }
}
