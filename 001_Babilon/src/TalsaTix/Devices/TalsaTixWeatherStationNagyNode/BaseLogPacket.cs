/*
 * Specializes the common log packet for this device: constructor arguments go straight to the
 * base, and the base builds its log entry as a FullStatusPacket.
 */
using System;

namespace TalsaTix.Devices.TalsaTixWeatherStationNagyNode
{
    public class BaseLogPacket : TalsaTix.Devices.TalsaTixWeatherStationCommon.BaseLogPacket
    {
        #region constructors and destructors

        public BaseLogPacket(byte type, DateTime dt, int secOffsetExt)
            : base(type, dt, secOffsetExt)
        {
        }

        #endregion constructors and destructors

        protected override void _createILog()
        {
            base._createILog<FullStatusPacket>();
        }
    }
}
