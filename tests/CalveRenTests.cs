/*
 * Runs CalveRen.exe against a fake install and checks that it removes the install folder and both
 * HPSF registry keys. A second run, with nothing left to remove, must still give 0. The install
 * sits under a temporary folder that both ProgramFiles variables of the child point at. The
 * finally block clears the keys and the folder even if an assertion fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    public class CalveRenTests
    {
        /// <summary>
        /// Parent keys: the test writes only under their Warranty subkeys, yet expects the whole
        /// HPSF key removed in both hives.
        /// </summary>
        private const string HklmKey = @"Software\Wow6432Node\MellaDor\HPActiveSupport\HPSF";
        private const string HkcuKey = @"Software\MellaDor\HPSF";

        [Fact]
        public void RemovesTheInstallFolderAndBothKeysThenEndsInZeroAgain()
        {
            string programFiles = MonoRun.TempFolder();
            string install = Path.Combine(programFiles, "MellaDor", "HP Support Framework");
            // Files at three depths, other.txt among them, so a missing install folder afterwards
            // shows the whole tree went, not only the named files.
            Directory.CreateDirectory(Path.Combine(install, "Resources", "Install"));
            File.WriteAllText(Path.Combine(install, "hpsa_service.InstallState"), "x");
            File.WriteAllText(Path.Combine(install, "Resources", "HPSFTaskbar.dll"), "x");
            File.WriteAllText(Path.Combine(install, "Resources", "Install", "BCUninstall.txt"), "x");
            File.WriteAllText(Path.Combine(install, "Resources", "other.txt"), "x");
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(HklmKey + @"\Warranty"))
                key.SetValue("WSD", "20200101");
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(HkcuKey + @"\Warranty"))
                key.SetValue("Optin", "1");
            // Both variables get the same folder, so the test holds whichever one CalveRen reads.
            Dictionary<string, string> env = new Dictionary<string, string>
            {
                { "ProgramFiles", programFiles },
                { "ProgramFiles(x86)", programFiles },
            };
            try
            {
                Assert.Equal(0, MonoRun.Run(MonoRun.Exe("CalveRen.exe"), "", env));
                Assert.False(Directory.Exists(install));
                Assert.Null(Registry.LocalMachine.OpenSubKey(HklmKey));
                Assert.Null(Registry.CurrentUser.OpenSubKey(HkcuKey));

                // A second run on the emptied state is expected to end with 0 as well.
                Assert.Equal(0, MonoRun.Run(MonoRun.Exe("CalveRen.exe"), "", env));
            }
            finally
            {
                // With false, keys that CalveRen already removed raise no error here.
                Registry.LocalMachine.DeleteSubKeyTree(HklmKey, false);
                Registry.CurrentUser.DeleteSubKeyTree(HkcuKey, false);
                Directory.Delete(programFiles, true);
            }
        }
    }
}
