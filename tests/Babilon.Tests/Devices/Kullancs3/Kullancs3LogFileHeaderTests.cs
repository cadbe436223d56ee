using System.Linq;
using TalsaTix.Devices.Kullancs3;
using Xunit;

namespace Babilon.Tests.Devices.Kullancs3
{
    public class Kullancs3LogFileHeaderTests
    {
        [Fact]
        public void Header_read_from_the_device_is_written_back_with_the_same_bytes()
        {
            // File 7, read index 6, the 6-byte device time, 3 entries in 40 bytes, version 15. The
            // second time is that of a device whose clock was never set.
            foreach (byte[] ido in new[] { new byte[] { 24, 7, 1, 10, 30, 0 }, new byte[6] })
            {
                byte[] data = new byte[] { 7, 0, 0, 0, 6, 0, 0, 0 }.Concat(ido).Concat(new byte[] { 3, 40, 0, 15 }).ToArray();

                var header = new LogFileHeaderWithFileId();
                header.FromBytes(data);

                Assert.Equal(data, header.ToBytes());
            }
        }
    }
}
