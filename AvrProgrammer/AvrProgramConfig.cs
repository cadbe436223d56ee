namespace AvrProgrammer
{
    /// <summary>
    /// Settings of the programmer command line, as AvrProgram.Configure checks them and GetArgBase
    /// writes them: tool, interface (ISP or PDI), device, timeout in seconds, clock, the fuse and
    /// lock values in hex, and the path of the programmer executable.
    /// </summary>
    public class AvrProgramConfig
    {
        public string Tool { get; set; }
        public string Inter { get; set; }
        public string Device { get; set; }
        public int Timeout { get; set; }
        public string Clock { get; set; }
        public string Fuses { get; set; }
        public string Locks { get; set; }
        public string ProgrammerFile { get; set; }
    }
}
