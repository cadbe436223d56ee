/*
 * Plugs this node's FullStatusPacket into the shared log-packet logic and passes the constructor
 * arguments through unchanged.
 */
using System;
using TalsaTix.Devices.TalsaTixWeatherStationCommon;

namespace TalsaTix.Devices.TalsaTixWeatherStationNagyNode
{
    public class BaseLogPacket : TalsaTix.Devices.TalsaTixWeatherStationCommon.BaseLogPacket
    {
        public BaseLogPacket(byte type, DateTime dt, int secOffsetExt) : base(type, dt, secOffsetExt)
        {
        }

        protected override void _createILog()
        {
            this._createILog<FullStatusPacket>();
        }
    }
}
