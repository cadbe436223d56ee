/*
 * Runs the shared file-id unpacking with this node's BaseLogPacket as the generic type.
 */
namespace TalsaTix.Devices.TalsaTixWeatherStationNagyNode
{
    public class LogFileWithFileId : TalsaTix.Devices.TalsaTixWeatherStationCommon.LogFileWithFileId
    {
        public override void FileAdatKibontasWithFileId()
        {
            this.FileAdatKibontasWithFileId<BaseLogPacket>();
        }
    }
}
