/*
 * Starts Phone.dll as a child process with the SDK level and data folder, writes the whole script
 * to its input at once, and returns its output split into lines.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace PhoneListener.Tests
{
    /// <summary>
    /// Runs the stand-in phone (stubs/Phone) as the README does, with commands separated by "; ".
    /// </summary>
    static class PhoneRun
    {
        public const string Started = "grant; tap Uruchom usługę; ";

        public static string[] Run(string commands, int sdk = 29, string data = null)
        {
            // A new folder for each run unless one is passed in, so saved settings carry over only
            // when a test wants them to.
            data = data ?? Directory.CreateTempSubdirectory("phone").FullName;
            var start = new ProcessStartInfo("dotnet", $"Phone.dll --sdk {sdk} --data \"{data}\"")
            {
                WorkingDirectory = AppContext.BaseDirectory,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                StandardOutputEncoding = Encoding.UTF8,
            };
            using (var phone = Process.Start(start))
            {
                phone.StandardInput.WriteLine(commands.Replace("; ", "\n"));
                // Closing the input makes the phone's ReadLine return null, which ends it; without
                // this, ReadToEnd would wait forever.
                phone.StandardInput.Close();
                var output = phone.StandardOutput.ReadToEnd();
                phone.WaitForExit();
                Assert.Equal(0, phone.ExitCode);
                return output.Split('\n', StringSplitOptions.RemoveEmptyEntries);
            }
        }

        public static int Count(this IEnumerable<string> lines, string start) => lines.Count(l => l.StartsWith(start));
    }
}
