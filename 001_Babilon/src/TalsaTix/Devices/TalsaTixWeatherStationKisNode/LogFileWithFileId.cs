/*
 * Specializes the common file-id log file so that unpacking its data parses each record as this
 * namespace's BaseLogPacket.
 */
namespace TalsaTix.Devices.TalsaTixWeatherStationKisNode
{
      public class LogFileWithFileId : TalsaTix.Devices.TalsaTixWeatherStationCommon.LogFileWithFileId
      {
            public override void FileAdatKibontasWithFileId()
            {
                  this.FileAdatKibontasWithFileId<BaseLogPacket>();
            }
      }
}
