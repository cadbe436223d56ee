using System;
using System.Diagnostics;
using System.IO;
using System.Timers;

namespace AvrProgrammer
{
    /// <summary>
    /// Static wrapper around the programmer command line; every operation first needs a successful
    /// Configure, and all calls share one static configuration and last-command field.
    /// </summary>
    public static class AvrProgram
    {
        /// <summary>
        /// Builds the option prefix shared by every command; the operation-specific arguments are
        /// appended after it, so each of these appends starts with a space.
        /// </summary>
        private static string GetArgBase()
        {
            var arg = new System.Text.StringBuilder();

            /*
           "-t", "--tool"
           Selects the tool to use.
           Use this to select your target tool for debugging or programming.
           For a list of supported tool types and identifiers,
           use the help command
           for example, atprogram help -t ?.

           If only one tool is connected, then no port parameter is required.
*/
            arg.Append(" --tool ");
            arg.Append(_Config.Tool);

            arg.Append(" --interface ");
            arg.Append(_Config.Inter);

            /*
           "-d", "--device"
           Selects the device to use.
           Use this to select your target device for debugging or programming.
           For a list of supported device names,
           use the help command
           for example, atfrogram help -d ?.
*/
            arg.Append(" --device ");
            arg.Append(_Config.Device);

            arg.Append(" --timeout ");
            arg.Append(_Config.Timeout);

            /*
           "-T", "--timeout"
           The timeout value in seconds before the tool should give up
           connecting to the device.
*/ //# timeout

            arg.Append(" --clock ");
            arg.Append(_Config.Clock);

            /*
           "-c", "--clock"
           The clock speed seed to use when programming a target.
           Typically it is not necessary to modify the default speed
           by the tool - use this option only if programming fails with the
           default speed.
*/
            return arg.ToString();
        }

        static bool _ConfigOK = false;
        private static AvrProgramConfig _Config = new AvrProgramConfig();
        static string _LastCommand = string.Empty;

        /// <summary>
        /// Returns the process exit code, 0 meaning success, or -1 if the process could not be
        /// started or read; on an exception, output holds the exception text.
        /// </summary>
        private static int ExecuteCommandBase(string arguments, out string output)
        {
            int exitCode = -1;
            output = string.Empty;
            try
            {
                var p = new ProcessStartInfo();
                p.UseShellExecute = false;
                p.RedirectStandardOutput = true;
                p.RedirectStandardError = true;
                p.WindowStyle = ProcessWindowStyle.Hidden;
                p.CreateNoWindow = true;

                //# specify atprogram.exe
                p.FileName = _Config.ProgrammerFile;

                // The base arguments come first and the operation arguments second; the command
                // strings in the operation methods rely on this order.
                p.Arguments = GetArgBase() + arguments;

                // No separator is added because GetArgBase output begins with a space.
                _LastCommand = p.FileName + p.Arguments;
                var proc = Process.Start(p);
                // Standard error is read in the background while standard output is read to the
                // end, both before WaitForExit, so the child cannot block on a full pipe. The error
                // text is appended after the standard output.
                var errorTask = proc.StandardError.ReadToEndAsync();
                output = proc.StandardOutput.ReadToEnd();
                output += errorTask.Result;
                proc.WaitForExit();
                exitCode = proc.ExitCode;
                Console.WriteLine(output);
            }
            catch (Exception e)
            {
                output = e.ToString();
                return -1;
            }

            return exitCode; //Ez csak azt adja vissza h siker volt vagy hiba
        }


        /// <summary>
        /// Returns true, with a message in output, until Configure has succeeded at least once
        /// since it was last called.
        /// </summary>
        private static bool ConfigIsError(out string output)
        {
            if (_ConfigOK == false)
            {
                output = "Configuration error ";
                return true;
            }
            output = string.Empty;
            return false;
        }


        /// <summary>
        /// Validates the config and keeps a reference to the caller's object rather than a copy, so
        /// later changes to that object reach the next command. The OK flag is cleared first, so a
        /// failed call disables every operation until a later call succeeds.
        /// </summary>
        public static bool Configure(AvrProgramConfig config, out string output)
        {
            output = string.Empty;
            _ConfigOK = false;
            _Config = config; //referencia bug fixed 2021.05.10


            if (string.IsNullOrEmpty(_Config.Tool))
            {
                output = string.Format("Bad Tool type (avrispmk2, avrdragon) ");
                return false;
            }
            if (string.IsNullOrEmpty(_Config.Inter))
            {
                output = string.Format("Bad Interface type (ISP, PDI) ");
                return false;
            }
            if ((_Config.Inter != "PDI") && (_Config.Inter != "ISP"))
            {
                output = string.Format("Bad Interface type (ISP, PDI) ");
                return false;
            }
            if (string.IsNullOrEmpty(_Config.Device))
            {
                output = string.Format("Bad Device type ( atmega128, atxmaga128A4, atmega88, .....) ");
                return false;
            }

            if (_Config.Device.Length < 5)
            {
                output = string.Format("Bad Device type ( atmega128, atxmaga128A4, atmega88, .....) ");
                return false;
            }

            if (string.IsNullOrEmpty(_Config.Fuses))
            {
                output = string.Format("Bad Fuse settings (FFFFFF) ");
                return false;
            }
            // Fuses must have an even length because each fuse byte is two hex digits, for example
            // "FFD9E0" is three bytes.
            if ((_Config.Fuses.Length % 2) != 0)  //ki kell szur a paros poz-ra.
            {
                output = string.Format("Bad Fuse settings (FFFFFF) ");
                return false;
            }

            if (string.IsNullOrEmpty(_Config.Locks))
            {
                output = string.Format("Bad Lock settings (FF) ");
                return false;
            }
            // Lock bits are exactly one byte, written as two hex digits.
            if (_Config.Locks.Length != 2)
            {
                output = string.Format("Bad Lock settings (FF) ");
                return false;
            }

            if (_Config.Timeout > 100 || _Config.Timeout < 1)
            {
                output = string.Format("Bad Timeout settings: interval: 1 - 100 ");
                return false;
            }

            if (string.IsNullOrEmpty(_Config.Clock))
            {
                output = string.Format("Bad Clcok settings (125khz , 250khz) ");
                return false;
            }

            // If the configured executable is missing, the first existing default install path
            // replaces it in the caller's config object.
            if (string.IsNullOrEmpty(_Config.ProgrammerFile) || !File.Exists(_Config.ProgrammerFile))
            {
                //check default path again..AtmelStudio 7
                foreach (var item in ProgrammerPaths)
                {
                    if (File.Exists(item))
                    {
                        _Config.ProgrammerFile = item;
                        _ConfigOK = true;
                        return true;
                    }
                }
                output = string.Format("Programmer file check error!");
                return false;
            }

            _ConfigOK = true;
            return true;
        }


        public static string GetLastCommand()
        {
            return _LastCommand;
        }


        static readonly string[] ProgrammerPaths = new string[] {
          @"c:\Program Files (x86)\Atmel\Studio\7.0\atbackend\atprogram.exe",
          @"c:\Program Files (x86)\Atmel\Atmel Studio 6.2\atbackend\atprogram.exe",
          @"c:\Program Files (x86)\Atmel\Atmel Studio 6.1\atbackend\atprogram.exe"
        };






        public static bool WriteFlash(string fileName, out string output)
        {
            int e;
            var sb = new System.Text.StringBuilder();

            if (ConfigIsError(out output)) return false;

            // atprogram -t %1 -c -d %2 -i %3 -cl %12 -f %4 program -v -fl -cs %11 2>&1
            // atprogram -t avrispmk2 -c -d atmega128 -i ISP -cl 125khz -f ctr4e4v81a_Applicationv2.01.elf program -v -fl -cs 0x1FF 2>&1

            sb.Append(" program");
            sb.Append(" --flash");
            sb.Append(" --verify "); /* Verify memory against the programming file
                                            after it has been programmed. It is recommended
                                            to always verify to assure a correct operation.
                                       */
            sb.Append(" --file ");
            // Quotes in the file name are removed so the path cannot close the surrounding quotes
            // early; a null name becomes an empty quoted argument.
            sb.Append("\"" + (fileName ?? string.Empty).Replace("\"", string.Empty) + "\"");
            e = ExecuteCommandBase(sb.ToString(), out output);


            return (e == 0);
        }


        public static bool EraseChip(out string output)
        {
            int e;
            var sb = new System.Text.StringBuilder();

            if (ConfigIsError(out output)) return false;

            // atprogram -t %1 -c -d %2 -i %3 -cl %12 -cs %11 chiperase   2>&1
            // atprogram -t avrispmk2 -c -d atmega128 -i ISP -cl 125khz -cs 0x1FF chiperase   2>&1

            sb.Append(" chiperase");
            e = ExecuteCommandBase(sb.ToString(), out output);

            return (e == 0);
        }


        public static bool WriteLockBits(out string output)
        {
            int e;
            var sb = new System.Text.StringBuilder();

            if (ConfigIsError(out output)) return false;

            //  atprogram -t %1 -c -d %2 -i %3 -cl %12 -cs %11 write --lockbits -v -values %7   2>&1
            //  atprogram -t avrispmk2 -c -d atmega128 -i ISP -cl 125khz -cs 0x1FF write --lockbits  -v -values FF         2>&1 


            sb.Append(" write");
            sb.Append(" --lockbits");
            sb.Append(" --verify "); /* Verify memory against the programming file
                                            after it has been programmed. It is recommended
                                            to always verify to assure a correct operation.
                                       */
            sb.Append(" --values ");  //--fuses --values --data  parameter-chapter
            sb.Append(_Config.Locks);

            e = ExecuteCommandBase(sb.ToString(), out output);

            return (e == 0);
        }


        public static bool WriteFuses(out string output)
        {
            int e;
            var sb = new System.Text.StringBuilder();

            if (ConfigIsError(out output)) return false;

            //  atprogram -t %1 -c -d %2 -i %3 -cl %12 -cs %11 write --fuses -v -values %7   2>&1


            sb.Append(" write");
            sb.Append(" --fuses");
            sb.Append(" --verify "); /* Verify memory against the programming file
                                            after it has been programmed. It is recommended
                                            to always verify to assure a correct operation.
                                       */
            sb.Append(" --values ");  //--fuses --values --data  parameter-chapter
            sb.Append(_Config.Fuses);


            e = ExecuteCommandBase(sb.ToString(), out output);

            return (e == 0);
        }


        /// <summary>
        /// Reads the lock bits and compares them with the configured value, case-insensitively.
        /// Output of 10 characters or more is not compared, so a successful exit code alone decides
        /// the result in that case.
        /// </summary>
        public static bool CheckLockBits(out string output)
        {
            int e;
            var sb = new System.Text.StringBuilder();

            if (ConfigIsError(out output)) return false;

            //  atprogram -t %1 -c -d %2 -i %3 -cl %12 read --lockbits --format hex   2>&1 

            sb.Append(" read");
            sb.Append(" --lockbits");
            sb.Append(" --format hex ");

            e = ExecuteCommandBase(sb.ToString(), out output);
            if (e == 0)
            {
                // Short output is taken to be the bare hex value plus a newline; longer text is
                // passed through unchanged.
                if (output.Length < 10)
                {
                    output = output.ToUpperInvariant().Replace(Environment.NewLine, string.Empty);
                    if (output != _Config.Locks.ToUpperInvariant())
                    {
                        output = output + " mistmatch";
                        return false;
                    }
                }
            }

            return (e == 0);
        }


        /// <summary>
        /// Same check as CheckLockBits for fuses, with a 20-character limit on the output that is
        /// compared.
        /// </summary>
        public static bool CheckFuses(out string output)
        {
            int e;
            var sb = new System.Text.StringBuilder();

            if (ConfigIsError(out output)) return false;

            // atprogram -t avrispmk2 -c -d atmega128 -i ISP -cl 125khz read --fuses --format hex   2>&1 

            sb.Append(" read");
            sb.Append(" --fuses");
            sb.Append(" --format hex ");

            e = ExecuteCommandBase(sb.ToString(), out output);
            if (e == 0)
            {
                if (output.Length < 20)
                {
                    output = output.ToUpperInvariant().Replace(Environment.NewLine, string.Empty);
                    if (output != _Config.Fuses.ToUpperInvariant())
                    {
                        output = output + " mistmatch";
                        return false;
                    }
                }

            }

            return (e == 0);
        }


        /// <summary>
        /// Unlike CheckFuses, this never compares against the config; it uppercases the output and
        /// strips the firmware banner even when the command fails.
        /// </summary>
        public static bool ReadFuses(out string output)
        {
            int e;
            var sb = new System.Text.StringBuilder();

            if (ConfigIsError(out output)) return false;

            // atprogram -t avrispmk2 -c -d atmega128 -i ISP -cl 125khz read --fuses --format hex   2>&1 

            sb.Append(" read");
            sb.Append(" --fuses");
            sb.Append(" --format hex ");

            e = ExecuteCommandBase(sb.ToString(), out output);


            // Uppercasing happens first so the banner text can be removed by matching its
            // uppercased form.
            output = output.ToUpperInvariant();
            output = output.Replace("Firmware check OK".ToUpperInvariant(), string.Empty);
            if (e == 0)
            {
                // Newlines are stripped only from short output; a multi-line listing like the
                // sample below keeps its line breaks.
                if (output.Length < 20)
                {
                    output = output.Replace(Environment.NewLine, string.Empty);
                    return true;
                }
            }

            // atprogram -t avrispmk2 -c -d atmega128 -i ISP -cl 125khz read --fuses --format hex   2>&1  C/!OK
            //C
            // Firmware check OK      FF
            //Fuse byte 0 (AVR_FUSE0): 0xFF   
            //Fuse byte 1 (AVR_FUSE1): 0xFF
            //Fuse byte 2 (AVR_FUSE2): 0xFF
            //Fuse byte 4 (AVR_FUSE4): 0xFF
            //Fuse byte 5 (AVR_FUSE5): 0xD9

            return (e == 0);
        }


        /// <summary>
        /// Reads the lock bits with the same normalization as ReadFuses, using a 10-character
        /// limit.
        /// </summary>
        public static bool ReadLockBits(out string output)
        {
            int e;
            var sb = new System.Text.StringBuilder();

            if (ConfigIsError(out output)) return false;

            // atprogram -t avrispmk2 -c -d atmega128 -i ISP -cl 125khz read --lockbits --format hex   2>&1 

            sb.Append(" read");
            sb.Append(" --lockbits");
            sb.Append(" --format hex ");

            e = ExecuteCommandBase(sb.ToString(), out output);


            output = output.ToUpperInvariant();
            output = output.Replace("Firmware check OK".ToUpperInvariant(), string.Empty);
            if (e == 0)
            {
                if (output.Length < 10)
                {
                    output = output.Replace(Environment.NewLine, string.Empty);
                    return true;
                }
            }

            return (e == 0);
        }


    }
}
