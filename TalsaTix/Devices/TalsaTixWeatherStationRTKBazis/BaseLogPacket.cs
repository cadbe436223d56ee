/*
 * Log entry type for the RTK base: both constructors only forward to the common base, and
 * _createILog asks it to build each entry's payload as this namespace's FullStatusPacket.
 */
using System;

using TalsaTix.Communications;
using TalsaTix.Devices.TalsaTixWeatherStationCommon;

namespace TalsaTix.Devices.TalsaTixWeatherStationRTKBazis
{
    public class BaseLogPacket : TalsaTixWeatherStationCommon.BaseLogPacket
    {
        public BaseLogPacket() : base()
        {
        }

        public BaseLogPacket(Byte type, DateTime dt, int secOffsetExt) : base(type, dt, secOffsetExt)
        {
        }

        protected override void _createILog()
        {
            _createILog<FullStatusPacket>();
        }
    }
}
