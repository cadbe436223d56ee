using TalsaTix.Devices;
using Xunit;

namespace Babilon.Tests.Devices.AtfolyasMero
{
    public class AtfolyasMeroLogTypeTests
    {
        /// <summary>
        /// The flow meter's own codes are translated for its device type (11) as every other
        /// family's codes are for theirs.
        /// </summary>
        [Fact]
        public void FlowMeterCodesAreTranslatedForItsDeviceType()
        {
            Assert.Equal(LogType.ATFOLYAS_MERO_KIADO, LogType.GetEszkozLogTipus(AtfolyasMeroDeviceType.ID, LogType.ATFOLYAS_MERO_KIADO));
        }
    }
}
