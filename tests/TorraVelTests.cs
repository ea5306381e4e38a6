/*
 * Checks that csSettings takes its folders from registry values under LocalMachine and turns an
 * mshelp image link into a file path. The first test writes both keys and a temp Solutions folder,
 * reads the paths back, then removes everything in a finally block. The second test runs with the
 * key absent.
 */
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Mono has no WPF, and MamlParser builds WPF controls from its constructor on: only csSettings,
    /// which finds the framework's folders, runs here.
    /// </summary>
    public class TorraVelTests
    {
        /// <summary>
        /// Both tests use this key: the first creates it and the second deletes it before reading.
        /// </summary>
        private const string FrameworkKey = @"Software\Wow6432Node\MellaDor\HPActiveSupport";

        [Fact]
        public void FoldersComeFromTheFrameworksKeys()
        {
            string folder = MonoRun.TempFolder();
            // A gif and a png of the same name both exist, so the png result shows the lookup
            // order.
            Directory.CreateDirectory(Path.Combine(folder, "Solutions"));
            File.WriteAllText(Path.Combine(folder, "Solutions", "battery.gif"), "");
            File.WriteAllText(Path.Combine(folder, "Solutions", "battery.png"), "");
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(FrameworkKey))
                key.SetValue("Path", folder + Path.DirectorySeparatorChar);
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(FrameworkKey + @"\HPSF\Diags"))
                key.SetValue("HPSFPath", Path.Combine(folder, "Resources"));
            try
            {
                TorroNor.csSettings settings = new TorroNor.csSettings();
                Assert.Equal(Path.Combine(folder, "Resources"), settings.getAppPath());
                Assert.Equal(folder + Path.DirectorySeparatorChar, settings.getMainAppPath());
                // png is tried before gif; an image that is not there gives back its id.
                Assert.Equal(folder + Path.DirectorySeparatorChar + @"Solutions\battery.png", settings.getImagePath("mshelp://oem/?id=Battery"));
                // The id comes back lowercased: "Missing" gives "missing".
                Assert.Equal("missing", settings.getImagePath("mshelp://oem/?id=Missing"));
            }
            finally
            {
                // The false argument means no exception is thrown if the key is already gone.
                Registry.LocalMachine.DeleteSubKeyTree(FrameworkKey, false);
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ImageWithoutTheFrameworksKeyGivesBackItsId()
        {
            // Deleting first means a key left over from earlier cannot supply a folder.
            Registry.LocalMachine.DeleteSubKeyTree(FrameworkKey, false);
            Assert.Equal("battery", new TorroNor.csSettings().getImagePath("mshelp://oem/?id=Battery"));
        }
    }
}
