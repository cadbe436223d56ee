/*
 * Writes changed log menu flags to a temporary settings file, swaps in fresh settings objects,
 * loads the file back and checks the changed flags survive the round trip.
 */
using System;
using System.IO;
using Babilon.Szerver;
using TalsaTix.Log;
using Xunit;

namespace Babilon.Tests.Server
{
    public class ProgramSettingsTests
    {
        [Fact]
        public void LogMenusAreSavedAndReadBack()
        {
            Program.Logger = new NullLogger();
            // A new Guid in the name gives each run its own file, which the finally block deletes.
            Program.SettingsFilePath = Path.Combine(Path.GetTempPath(), string.Format("babilon-settings-{0}.xml", Guid.NewGuid()));
            try
            {
                ProgramSettings.ProgramLogSettings.IsEnabled = false;
                ProgramSettings.ProgramLogSettings.IsDebug = true;
                ProgramSettings.DeviceLogSettings.IsError = false;
                ProgramSettings.DeviceLogSettings.IsSQL = true;
                ProgramSettings.SaveSettings();

                // Fresh objects replace the edited ones before loading, so the asserts below can
                // only pass on values read from the file.
                ProgramSettings.ProgramLogSettings = new LogSettings() { Name = "PROGRAM_LOG" };
                ProgramSettings.DeviceLogSettings = new LogSettings() { Name = "DEVICE_LOG" };
                ProgramSettings.LoadSettings();

                Assert.False(ProgramSettings.ProgramLogSettings.IsEnabled);
                Assert.True(ProgramSettings.ProgramLogSettings.IsDebug);
                Assert.False(ProgramSettings.DeviceLogSettings.IsError);
                Assert.True(ProgramSettings.DeviceLogSettings.IsSQL);
                // IsInformation is never changed in this test; it is checked as a flag left
                // untouched.
                Assert.True(ProgramSettings.DeviceLogSettings.IsInformation);
            }
            finally
            {
                File.Delete(Program.SettingsFilePath);
            }
        }
    }
}
