using System;
using System.IO;
using TalsaTix.Communications;
using TalsaTix.Devices;
using Xunit;

namespace Babilon.Tests.Devices
{
    // A structure's data points in a device record, each read in the width its communication
    // type declares, as Kullancs2 unpacks them.
    public class ADataTests
    {
        [Fact]
        public void Record_BoolAndTimePoints_ReadWithTheirValues()
        {
            AData bit = new AData { DataCommunicationType = (int)DataCommunicationTypes.Bool };
            AData ido = new AData { DataCommunicationType = (int)DataCommunicationTypes.Time };
            AData szam = new AData { DataCommunicationType = (int)DataCommunicationTypes.Byte };

            BinaryReader r = new BinaryReader(new MemoryStream(new byte[] { 1, 30, 7 }));
            Packets.ReadFromReaderReturnValue(r, bit);
            Packets.ReadFromReaderReturnValue(r, ido);
            Packets.ReadFromReaderReturnValue(r, szam);

            Assert.Equal(1, Convert.ToInt32(bit.Value));
            Assert.Equal(30, Convert.ToInt32(ido.Value));
            Assert.Equal(7, Convert.ToInt32(szam.Value));
        }
    }
}
