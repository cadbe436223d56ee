/*
 * Plugs this namespace's types into the common weather-station log handling: LogFileWithFileId
 * unpacks its file data into BaseLogPacket objects through the generic base method, and each
 * BaseLogPacket creates its inner log record as a FullStatusPacket. The constructors only forward
 * to the common base.
 */
using System;
using Babilon.Display.Utils;
using TalsaTix.Devices.TalsaTixWeatherStationCommon;
using TalsaTix.Utils.Binary.Converters;
using TalsaTix.Utils.Binary.Converters.Converters;

namespace TalsaTix.Devices.TalsaTixWeatherStationRTKBazis
{
    public class LogFileWithFileId : TalsaTix.Devices.TalsaTixWeatherStationCommon.LogFileWithFileId
    {
        public override void FileAdatKibontasWithFileId()
        {
            FileAdatKibontasWithFileId<BaseLogPacket>();
        }
    }

    public class BaseLogPacket : TalsaTix.Devices.TalsaTixWeatherStationCommon.BaseLogPacket
    {
        public BaseLogPacket()
        {
        }

        public BaseLogPacket(byte type, DateTime dt, int secOffsetExt)
            : base(type, dt, secOffsetExt)
        {
        }

        protected override void _createILog()
        {
            _createILog<FullStatusPacket>();
        }
    }
}
