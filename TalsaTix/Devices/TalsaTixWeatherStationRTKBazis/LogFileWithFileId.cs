/*
 * Makes the common log-file unpacking produce this namespace's BaseLogPacket entries, whose
 * payloads are therefore this namespace's FullStatusPacket.
 */
using TalsaTix.Communications;

using TalsaTix.Devices.TalsaTixWeatherStationCommon;
using TalsaTix.DatabaseManager.Entities;

namespace TalsaTix.Devices.TalsaTixWeatherStationRTKBazis
{
    public class LogFileWithFileId : TalsaTixWeatherStationCommon.LogFileWithFileId
    {
        public override void FileAdatKibontasWithFileId()
        {
            FileAdatKibontasWithFileId<BaseLogPacket>();
        }
    }
}
