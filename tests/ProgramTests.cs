/*
 * Runs the built CyclePump program as a separate dotnet process in a fresh temporary folder and
 * checks what it prints and exits with. The first test also starts the elmo-drive stub in that
 * folder, waits for it to create a COM3 file, then compares the drive's received commands with an
 * exact expected sequence. The other tests check failure with no COM3 present and the shipped
 * resource string.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace CyclePump.Tests
{
    public class ProgramTests
    {
        /// <summary>
        /// Four levels above the test binaries' folder; stubs/elmo-drive is resolved from here.
        /// </summary>
        static readonly string Root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../.."));

        static Process Start(string file, string arguments, string folder)
        {
            // The working folder is where the COM3 file is awaited and where its absence makes the
            // program report COM3.
            var start = new ProcessStartInfo(file, arguments) { WorkingDirectory = folder, RedirectStandardOutput = true, RedirectStandardError = true };
            return Process.Start(start);
        }

        static Process StartProgram(string folder)
        {
            return Start("dotnet", Path.Combine(AppContext.BaseDirectory, "CyclePump.dll"), folder);
        }

        [Fact]
        public async Task CycleJogsTheDriveOutAndBackWithTheValveClosedThenOpen()
        {
            // Expected commands, concatenated without separators: stop, then jog at 16666, then
            // jog at -16666.
            string stop = "MO=1;JV=0;BG;ST;MO=0;", extend = "MO=0;UM=2;MO=1;JV=16666;BG;", retract = "MO=0;UM=2;MO=1;JV=-16666;BG;";
            string folder = Directory.CreateTempSubdirectory().FullName;
            var drive = Start(Path.Combine(Root, "stubs/elmo-drive"), "", folder);
            while (!File.Exists(Path.Combine(folder, "COM3")) && !drive.HasExited) await Task.Delay(100);
            var clock = Stopwatch.StartNew();
            var program = StartProgram(folder);
            var got = new StringBuilder();
            var output = new StringBuilder();
            var buffer = new char[256];
            // Reads drive output in chunks until the retract command arrives, then program lines
            // until the retract message, spelled as printed.
            var read = Task.Run(() =>
            {
                while (!got.ToString().Contains(retract)) got.Append(buffer, 0, drive.StandardOutput.Read(buffer, 0, buffer.Length));
                while (!output.ToString().Contains("Retractinng")) output.AppendLine(program.StandardOutput.ReadLine());
            });
            // The 90-second limit bounds both loops; both processes are killed either way.
            bool retracted = await Task.WhenAny(read, Task.Delay(TimeSpan.FromSeconds(90))) == read;
            program.Kill();
            drive.Kill();

            Assert.True(retracted, got.ToString());
            Assert.Equal(stop + extend + retract, got.ToString());
            // The whole cycle up to the retract message must take at least 50 seconds.
            Assert.True(clock.Elapsed.TotalSeconds >= 50);
            Assert.Contains("pin 70 high" + Environment.NewLine + "Extending bellows", output.ToString());
            Assert.Contains("pin 70 low" + Environment.NewLine + "Retractinng bellows", output.ToString());
        }

        [Fact]
        public void WithNothingAtCom3TheProgramFailsBeforeTheValveIsSet()
        {
            var program = StartProgram(Directory.CreateTempSubdirectory().FullName);
            // Reading output to the end before waiting keeps a full pipe from blocking the exit.
            string output = program.StandardOutput.ReadToEnd();
            program.WaitForExit();

            Assert.NotEqual(0, program.ExitCode);
            Assert.Contains("COM3", program.StandardError.ReadToEnd());
            // OutputPort writes its initial state when constructed, so no pin line means it was
            // never created.
            Assert.DoesNotContain("pin 70", output);
        }

        [Fact]
        public void GetStringReadsTheShippedString()
        {
            // The stub's ResourceUtility looks this up by the enum member's name, "String1".
            Assert.Equal("CyclePump", Resources.GetString(Resources.StringResources.String1));
        }
    }
}
