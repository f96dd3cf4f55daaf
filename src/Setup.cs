using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Microsoft.VisualBasic;

namespace Driver_Installer
{
    internal static class Setup
    {
        private const int SW_SHOWNORMAL = 1;

        [DllImport("shell32.dll", EntryPoint = "ShellExecuteA", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern long ShellExecute(long hwnd,
        [MarshalAs(UnmanagedType.VBByRefStr)] ref string lpOperation,
        [MarshalAs(UnmanagedType.VBByRefStr)] ref string lpFile,
        [MarshalAs(UnmanagedType.VBByRefStr)] ref string lpParameters,
        [MarshalAs(UnmanagedType.VBByRefStr)] ref string lpDirectory, long nShowCmd);

        [STAThread]
        public static void Main()
        {
            string FilePath, NewFilePath, DestinationFile;
            bool _64BitOS;
            bool _64BitOSasX86 = false;

            ProcessStartInfo _UninstallFTD;
            ProcessStartInfo _InstallFTD;
            ProcessStartInfo _InstallMSI;
            ProcessStartInfo _ExportReg;
            ProcessStartInfo _ImportReg;

            int Maj = Environment.OSVersion.Version.Major;
            int Min = Environment.OSVersion.Version.Minor;

            // PROGRAMFILES(X86) exists only on 64-bit Windows, so an empty value marks a 32-bit
            // system and the flag records that case.
            string ProgramFolder = Environment.GetEnvironmentVariable("PROGRAMFILES(X86)");

            if (string.IsNullOrEmpty(ProgramFolder)) {
                _64BitOSasX86 = true;
                ProgramFolder =  Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            }

            // check operating system version
            if (Maj >= 6 & Min >= 3)
            {
                _64BitOS = true;
            }
            else
            { 
                _64BitOS = false;
            }

            //define install path
            DestinationFile = ProgramFolder + @"\ALCAD\IP-001 Flash Programmer";

            //set file path variable that going to be installed
            FilePath = FileSystem.CurDir() + @"\IP-001 Flash Programmer.msi";

            //change path to new one
            NewFilePath = DestinationFile + @"\IP-001 Flash Programmer.msi";

            //copy msi files to the install path folder that are points to
            My.MyProject.Computer.FileSystem.CopyFile(FilePath, NewFilePath, overwrite: true);

            // The export must run before the policy change below, so the backup holds the setting
            // as it was before this installer touched it.
            _ExportReg = new ProcessStartInfo();
            _ExportReg.FileName = @"reg";
            _ExportReg.Arguments = "export \"HKEY_LOCAL_MACHINE\\SOFTWARE\\Policies\\Microsoft\\Windows\\DriverSearching\" \"" +
                DestinationFile + @"\RegBackup.reg" + "\"";

            // Registry file to change registry for NO AUTO ONLINE DRIVER UPDATE
            _ImportReg = new ProcessStartInfo();
            _ImportReg.FileName = "reg";
            // The /f switch overwrites an existing value without prompting, which keeps the
            // console run unattended.
            _ImportReg.Arguments = "add \"HKEY_LOCAL_MACHINE\\SOFTWARE\\Policies\\Microsoft\\Windows\\DriverSearching\" " +
                "/v DontSearchWindowsUpdate /t REG_DWORD /d 1 /f";

            // Installation process parameters for MSI
            _InstallMSI = new ProcessStartInfo();
            _InstallMSI.FileName = "msiexec.exe";
            _InstallMSI.Arguments = "/i \"" + DestinationFile + @"\IP-001 Flash Programmer.msi" + "\"";

            // Pervious installed driver remove
            _UninstallFTD = new ProcessStartInfo();
            // The uninstaller and driver installer live inside the install folder, so they exist
            // only after the package has run.
            _UninstallFTD.FileName = DestinationFile + @"\FTD\CDMUninstaller_v1.4\CDMUninstaller.exe";
            _UninstallFTD.Arguments = "0403 6001";

            // New CT232 Installation process parameters for Driver
            _InstallFTD = new ProcessStartInfo();
            _InstallFTD.FileName = DestinationFile + @"\FTD\CDM v2.10.00 WHQL Certified.exe";
            _InstallFTD.Arguments = "/LM";

            // Backup existig registery file
            // A backup from an earlier run is kept: it holds the setting from before the first run.
            if (!My.MyProject.Computer.FileSystem.FileExists(DestinationFile + @"\RegBackup.reg"))
            {
                Process _ExportP = Process.Start(_ExportReg);
                _ExportP.WaitForExit();
            }
            // Update windows device manager to stop automatic driver update
            Process _ImportP = Process.Start(_ImportReg);
            // Waiting here ensures online driver search is off before the package or driver
            // installer can trigger a device install.
            _ImportP.WaitForExit();

            Interaction.MsgBox("If you have your IP-001 Module connected, Please disconnect it", MsgBoxStyle.Information, "IP-001 Programmer Installation");
            try
            {
                // Run installation process
                Process _InstallProcess;
                _InstallProcess = Process.Start (_InstallMSI);
                _InstallProcess.WaitForExit();

                // Only success continues: exit code 0, or 3010 when a restart is required; any other
                // msiexec result skips both driver steps and just prints an error.
                if (_InstallProcess.ExitCode == 0 || _InstallProcess.ExitCode == 3010)
                {

                    Console.WriteLine("IP-001 Flash Programmer Installed...");
                    Console.WriteLine("Previous FTDI Driver Installation removal...");

                    // The old driver is removed only when PROGRAMFILES(X86) was absent; on 64-bit
                    // systems the new driver is installed over whatever is present.
                    if (_64BitOSasX86 == true)
                    {
                        // Remove previous installations of FTDI Driver
                        Process _UninstallP = Process.Start(_UninstallFTD);
                        _UninstallP.WaitForExit();
                        Console.WriteLine("Previous FTDI Driver Installation removal done" );
                    }

                    //Install CT232 Driver
                    Console.WriteLine("FTDI Driver Installation...");
                    // This step runs after the optional uninstall so the new driver is not removed
                    // by it.
                    Process _LM = Process.Start(_InstallFTD);
                    _LM.WaitForExit();
                    Console.WriteLine("New FTDI Driver Installed.");
                }
                else
                {
                    Console.WriteLine("Error Installing IP-001 Flash Programmer.");
                }

            }
            catch (Exception exc)
            {
                // Only failures from the install and driver steps reach here; an exception from
                // the copy or registry steps above ends the program unhandled.
                Interaction.MsgBox(exc.Message);
            }
        }
    }
}
