/*
 * Read-only GPS data: speed in km/h as a byte, so limited to 0 to 255, latitude and longitude as
 * doubles, plus several string forms and direction letters.
 */
namespace TalsaTix.Devices
{
    public interface IGPS
    {
        byte GPSSebessegKMH { get; }
        double GPSSzelesseg { get; }
        double GPSHosszusag { get; }

        string GPSSzelessegiIrany { get; }
        string GPSHosszusagiIrany { get; }
        string GPSSzelessegString { get; }
        string GPSHosszusagString { get; }
        string GPSSzelessegStringJS { get; }
        string GPSHosszusagStringJS { get; }
    }
}
