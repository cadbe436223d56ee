/*
 * Tests the static AvrProgram wrapper. Each test first stores a fresh AvrProgramConfig with
 * Configure, then writes and checks fuses, and reads the returned flags and output text.
 * WriteFuses and CheckFuses act on the stored configuration, and a refused configuration makes
 * later operations fail with a configuration error.
 */
using System;
using System.IO;
using AvrProgrammer;
using Xunit;

namespace Babilon.Tests.AvrProgrammer
{
    // Runs the programmer command line against stubs/avrprogrammer/atprogram, which stands in for
    // the tool and keeps the chip's fuses and lock bits in a folder of its own.
    public class AvrProgramTests
    {
        private static string StubPath()
        {
            // Climbs from the test binaries' folder through the parent folders until one contains
            // a stubs folder; if none does, dir ends null and Path.Combine throws.
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (dir != null && !Directory.Exists(Path.Combine(dir, "stubs")))
                dir = Path.GetDirectoryName(dir);
            return Path.Combine(dir, "stubs", "avrprogrammer", "atprogram");
        }

        private static AvrProgramConfig Config(string fuses)
        {
            // Each config points AVR_STUB_CHIP at a new, uniquely named temp folder, so no test
            // reads chip state that another test wrote.
            Environment.SetEnvironmentVariable("AVR_STUB_CHIP", Path.Combine(Path.GetTempPath(), "avr-chip-" + Guid.NewGuid().ToString("N")));
            return new AvrProgramConfig
            {
                Tool = "avrispmk2",
                Inter = "ISP",
                Device = "atmega128",
                Timeout = 10,
                Clock = "125khz",
                Fuses = fuses,
                Locks = "FF",
                ProgrammerFile = StubPath()
            };
        }

        [Fact]
        public void Fuses_are_written_and_checked_through_the_programmer_command_line()
        {
            string output;
            Assert.True(AvrProgram.Configure(Config("FFD9E0"), out output), output);

            Assert.True(AvrProgram.WriteFuses(out output), output);
            Assert.True(AvrProgram.CheckFuses(out output), output);
            // The last command is the fuse read issued by CheckFuses, so its arguments show how
            // each config field maps onto a command line option.
            Assert.EndsWith(" --tool avrispmk2 --interface ISP --device atmega128 --timeout 10 --clock 125khz read --fuses --format hex ", AvrProgram.GetLastCommand());
        }

        [Fact]
        public void Fuses_read_back_other_than_configured_fail_the_check()
        {
            string output;
            var config = Config("FFD9E0");
            Assert.True(AvrProgram.Configure(config, out output), output);
            Assert.True(AvrProgram.WriteFuses(out output), output);

            // The caller's object is kept, so a later change reaches the next command.
            config.Fuses = "FFD9E1";
            Assert.False(AvrProgram.CheckFuses(out output));
            Assert.Equal("FFD9E0 mistmatch", output);
        }

        [Fact]
        public void A_refused_configuration_stops_every_operation()
        {
            string output;
            var config = Config("FFD9E0");
            config.Inter = "JTAG";
            Assert.False(AvrProgram.Configure(config, out output));

            Assert.False(AvrProgram.WriteFuses(out output));
            Assert.Equal("Configuration error ", output);
        }
    }
}
