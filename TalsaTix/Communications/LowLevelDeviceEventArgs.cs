namespace TalsaTix.Communications
{
    using System;
    using TalsaTix.Log;

    /// <summary>
    /// Eszköz eseményeit az EventHandler számára továbbíttó osztály
    /// </summary>
    public class LowLevelDeviceEventArgs : EventArgs
    {
        /// <summary>
        /// Set only in the constructor and exposed read-only, so every handler of one event sees
        /// the same device that raised it.
        /// </summary>
        private ILowLevelDevice _Device;
        /// <summary>
        /// Az eszköz
        /// </summary>
        public ILowLevelDevice Device
        {
            get { return _Device; }
        }        

        /// <summary>
        /// Initializes a new instance of the <see cref="LowLevelDeviceEventArgs" /> class.
        /// </summary>
        /// <param name="device">
        /// Az eszköz.
        /// </param>
        public LowLevelDeviceEventArgs(ILowLevelDevice device)
        {
            _Device = device;
        }
    }
}
