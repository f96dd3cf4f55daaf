/*
 * End-to-end tests for the installer, each run through Installer.Run. The constructor gives every
 * test its own temporary work folder, program files folder and registry file path. A test places a
 * package in the work folder, either a tar archive of a stubs folder or a file that is not an
 * archive, then runs the program and checks its exit code, console output and files. Box titles
 * given to Run are answered in order, and the test fails if a box never appears.
 */
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Driver_Installer.Tests
{
    public class SetupTests
    {
        const string Package = "IP-001 Flash Programmer.msi";
        const string Box = "IP-001 Programmer Installation";
        const string PolicyKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Policies\Microsoft\Windows\DriverSearching";
        const string Installed = "CDM v2.10.00 WHQL Certified: installed the FTDI driver with /LM";
        const string Uninstalled = "CDMUninstaller: removed the driver of device 0403 6001";

        /// <summary>
        /// xUnit makes a new instance for each test, so these paths are never shared. Registry is
        /// only a path; a test or the program creates the file.
        /// </summary>
        readonly string Work, ProgramFiles, Registry;

        public SetupTests()
        {
            string temp = Directory.CreateTempSubdirectory().FullName;
            Work = Directory.CreateDirectory(Path.Combine(temp, "work")).FullName;
            ProgramFiles = Directory.CreateDirectory(Path.Combine(temp, "pf")).FullName;
            Registry = Path.Combine(temp, "registry");
        }

        // Makes the package beside the program: a tar archive of the given folder of stubs/.
        void MakePackage(string folder)
        {
            using var tar = Process.Start("tar", $"-cf \"{Path.Combine(Work, Package)}\" -C \"{Installer.Repo}/stubs\" \"{folder}\"");
            tar.WaitForExit();
        }

        [Fact]
        public void InstallBacksUpPolicyTurnsSearchOffAndInstallsTheDriver()
        {
            // Registry lines are tab-separated key, value name, type and data. Seeding 0 lets the
            // test tell the backed-up value (0) from the new live value (1).
            File.WriteAllText(Registry, PolicyKey + "\tDontSearchWindowsUpdate\tREG_DWORD\t0\n");
            MakePackage("FTD");

            var (exitCode, output) = Installer.Run(Work, ProgramFiles, Registry, Box);

            string installFolder = Path.Combine(ProgramFiles, "ALCAD/IP-001 Flash Programmer");
            Assert.Equal(0, exitCode);
            Assert.Contains("\"DontSearchWindowsUpdate\"=dword:00000000", File.ReadAllText(Path.Combine(installFolder, "RegBackup.reg")));
            Assert.Contains("DontSearchWindowsUpdate\tREG_DWORD\t1", File.ReadAllText(Registry));
            Assert.True(File.Exists(Path.Combine(installFolder, Package)));
            Assert.Contains(Installed, output);
            Assert.DoesNotContain(Uninstalled, output);
            Assert.EndsWith("New FTDI Driver Installed.", output.TrimEnd());

            // A second run keeps the backup of the setting from before the first run.
            Assert.Equal(0, Installer.Run(Work, ProgramFiles, Registry, Box).ExitCode);
            Assert.Contains("\"DontSearchWindowsUpdate\"=dword:00000000", File.ReadAllText(Path.Combine(installFolder, "RegBackup.reg")));
        }

        [Fact]
        public void WithoutProgramFilesX86TheOldDriverIsRemovedFirst()
        {
            MakePackage("FTD");
            try
            {
                // An empty PROGRAMFILES(X86) value is what makes the uninstaller run before the
                // install.
                var (exitCode, output) = Installer.Run(Work, "", Registry, Box);

                Assert.Equal(0, exitCode);
                int removed = output.IndexOf(Uninstalled);
                // If Installed is missing, IndexOf returns -1 and the check fails. The whole
                // output is shown on failure.
                Assert.True(removed >= 0 && removed < output.IndexOf(Installed), output);
            }
            finally
            {
                // Mono's Program Files folder is empty, so this install folder lands at the root.
                if (Directory.Exists("/ALCAD"))
                    Directory.Delete("/ALCAD", true);
            }
        }

        [Fact]
        public void APackageThatCannotBeOpenedSkipsBothDriverSteps()
        {
            File.WriteAllText(Path.Combine(Work, Package), "not a package");

            var (exitCode, output) = Installer.Run(Work, ProgramFiles, Registry, Box);

            Assert.Equal(0, exitCode);
            Assert.Contains("Error Installing IP-001 Flash Programmer.", output);
            Assert.DoesNotContain("CDM", output);
        }

        [Fact]
        public void AFailingDriverStepIsShownInAMessageBox()
        {
            MakePackage("msiexec.exe"); // a package without the driver tools

            // The second title answers the error box. Without it the program keeps waiting and
            // Run's 20-second limit fails the test.
            var (exitCode, _) = Installer.Run(Work, ProgramFiles, Registry, Box, "Driver_Installer");

            Assert.Equal(0, exitCode);
        }

        [Fact]
        public void WithoutAPackageNothingIsTouched()
        {
            // No titles are given, so no box is answered. A nonzero exit and no registry file show
            // the program stopped before changing the policy.
            var (exitCode, _) = Installer.Run(Work, ProgramFiles, Registry);

            Assert.NotEqual(0, exitCode);
            Assert.False(File.Exists(Registry));
        }
    }
}
