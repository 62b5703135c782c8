/*
 * Runs the built FileHasher program end to end as a separate process, feeding its console prompts
 * through redirected standard input. Run creates a throwaway folder holding a small site tree,
 * starts the program there, and hands back the output.json it wrote along with its printed text.
 * One theory checks that every file is listed under the chosen root with its MD5, and the other
 * checks that a missing folder leaves no output and prints an error.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace FileHasher.Tests
{
    public class ProgramTests
    {
        // Starts the built program in a fresh working folder holding site/, answers its prompts
        // and returns the output.json it wrote there, or null when it wrote none, and what it printed.
        static string Run(string answers, out string printed)
        {
            string work = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(Path.Combine(work, "site", "sub"));
            File.WriteAllText(Path.Combine(work, "site", "a.txt"), "abc");
            File.WriteAllText(Path.Combine(work, "site", "site.txt"), "abc");
            File.WriteAllText(Path.Combine(work, "site", "sub", "b.txt"), "");

            var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "FileHasher.dll"))
            {
                WorkingDirectory = work,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            using (Process process = Process.Start(start))
            {
                process.StandardInput.Write(answers);
                // Closing input marks the end of the answers, so a prompt left over reads end of
                // stream and does not wait forever.
                process.StandardInput.Close();
                // Output is drained asynchronously before waiting, so a full output pipe cannot
                // block the child while the test waits on it.
                var reading = process.StandardOutput.ReadToEndAsync();
                Assert.True(process.WaitForExit(60000));
                printed = reading.Result;
            }
            string output = Path.Combine(work, "output.json");
            string json = File.Exists(output) ? File.ReadAllText(output) : null;
            // The folder is removed only after output.json is read, because the result lives
            // inside it.
            Directory.Delete(work, true);
            return json;
        }

        [Theory]
        [InlineData("n\n", "site")]
        [InlineData("y\nhttps://cdn.example.com\n", "https://cdn.example.com")]
        public void ListsEveryFileWithItsPathAndMd5(string answers, string root)
        {
            // The first answer names the folder. Keying by path ignores entry order, and a
            // repeated path would throw here.
            var files = JArray.Parse(Run("site\n" + answers, out _))
                .ToDictionary(entry => (string)entry["file"], entry => (string)entry["hash"]);

            // The paths use forward slashes under the given root. The hashes are the uppercase hex
            // MD5 of "abc" and of empty content.
            var expected = new Dictionary<string, string>
            {
                [root + "/a.txt"] = "900150983CD24FB0D6963F7D28E17F72",
                [root + "/site.txt"] = "900150983CD24FB0D6963F7D28E17F72",
                [root + "/sub/b.txt"] = "D41D8CD98F00B204E9800998ECF8427E"
            };
            Assert.Equal(expected, files);
        }

        [Theory]
        [InlineData("n\n")]
        [InlineData("y\nhttps://cdn.example.com\n")]
        public void MissingFolderWritesNoOutputAndSaysWhy(string answers)
        {
            Assert.Null(Run("missing\n" + answers, out string printed));
            // The output file is checked, and not just the message, because the error must stop
            // the program before it writes output.json.
            Assert.Contains("Error : Could not find", printed);
        }
    }
}
