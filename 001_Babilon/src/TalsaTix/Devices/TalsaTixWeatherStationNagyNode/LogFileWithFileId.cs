/*
 * Binds the common file-with-id unpacking to this namespace's BaseLogPacket, so each record
 * unpacked from a file becomes one of those packets.
 */
using TalsaTix.Devices.TalsaTixWeatherStationCommon;

namespace TalsaTix.Devices.TalsaTixWeatherStationNagyNode
{
    public class LogFileWithFileId : TalsaTix.Devices.TalsaTixWeatherStationCommon.LogFileWithFileId
    {
        public override void FileAdatKibontasWithFileId()
        {
            base.FileAdatKibontasWithFileId<BaseLogPacket>();
        }
    }
}
