/*
 * Specializes the common log packet so that its inner log entry is created as FullStatusPacket;
 * the constructor only passes type, time and second offset to the base.
 */
using TalsaTix.Devices.TalsaTixWeatherStationCommon;

namespace TalsaTix.Devices.TalsaTixWeatherStationKisNode
{
      public class BaseLogPacket : TalsaTix.Devices.TalsaTixWeatherStationCommon.BaseLogPacket
      {
            public BaseLogPacket(byte type, System.DateTime dt, int secOffsetExt) : base(type, dt, secOffsetExt) { }

            protected override void _createILog()
            {
                  this._createILog<FullStatusPacket>();
            }
      }
}
