using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Driver_Installer.Tests
{
    // Runs the built program as a user runs it here: under mono, with the stand-ins in stubs/
    // first on PATH, and each message box answered with xdotool in the order given.
    internal static class Installer
    {
        public static readonly string Repo = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../.."));

        public static (int ExitCode, string Output) Run(string workDir, string programFiles, string registry, params string[] boxTitles)
        {
            var start = new ProcessStartInfo("mono", Path.Combine(Repo, "src/bin/Debug/net48/Driver_Installer.exe"))
            {
                WorkingDirectory = workDir,
                RedirectStandardOutput = true,
                RedirectStandardInput = true, // a console that nobody answers
            };
            start.Environment["MONO_IOMAP"] = "all";
            start.Environment["PATH"] = Path.Combine(Repo, "stubs") + ":" + start.Environment["PATH"];
            start.Environment["REGISTRY"] = registry;
            start.Environment["PROGRAMFILES(X86)"] = programFiles;
            using var program = Process.Start(start);
            try
            {
                foreach (string title in boxTitles)
                {
                    using var answer = Process.Start("timeout", $"20 xdotool search --sync --name \"^{title}$\" windowfocus --sync key Return");
                    answer.WaitForExit();
                    Assert.True(answer.ExitCode == 0, $"no message box titled {title}");
                }
                Assert.True(program.WaitForExit(20000), "the program did not end");
                return (program.ExitCode, program.StandardOutput.ReadToEnd());
            }
            finally
            {
                if (!program.HasExited)
                    program.Kill();
            }
        }
    }
}
