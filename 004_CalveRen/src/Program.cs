/*
 * Removes a fixed set of leftover files, an install folder and two registry keys, picking the
 * 32-bit-on-64-bit locations when the process runs with 8-byte pointers. Main calls the helpers in
 * sequence, and each helper swallows its own exceptions, so a missing or locked item neither stops
 * the later steps nor changes the exit code of 0.
 */
namespace CalveRen
{
    using Microsoft.Win32;
    using System;
    using System.IO;

    internal class Program
    {
        private static int Main(string[] args)
        {
            try
            {
                string programFilesPath = Environment.GetEnvironmentVariable("ProgramFiles");
                string registryNode = "";
                // IntPtr.Size reflects this process, so a 32-bit build takes the plain
                // ProgramFiles path and no Wow6432Node prefix even on 64-bit Windows.
                if (Is64Bit())
                {
                    programFilesPath = Environment.GetEnvironmentVariable("ProgramFiles(x86)");
                    registryNode = @"Wow6432Node\";
                }
                DeleteFile(programFilesPath + @"\MellaDor\HP Support Framework\hpsa_service.InstallState");
                DeleteFile(programFilesPath + @"\MellaDor\HP Support Framework\hpsa_service.InstallLog");
                DeleteFile(programFilesPath + @"\MellaDor\HP Support Framework\Resources\HPSFTaskbar.dll");
                DeleteFile(programFilesPath + @"\MellaDor\HP Support Framework\Resources\Install\BCUninstall.txt");
                // The recursive delete removes the folder along with anything the file deletes
                // above left behind.
                DeleteDirectory(programFilesPath + @"\MellaDor\HP Support Framework\");
                DeleteHKLMRegistryKey(@"Software\" + registryNode + @"MellaDor\HPActiveSupport\HPSF");
                DeleteCurrentUserRegistryKey(@"Software\MellaDor\HPSF");
                return 0;
            }
            catch
            {
                return 1;
            }
        }

        private static void DeleteCurrentUserRegistryKey(string strRegPath)
        {
            try
            {
                // DeleteSubKeyTree throws when the key does not exist, and that case is ignored
                // like any other failure.
                Registry.CurrentUser.DeleteSubKeyTree(strRegPath);
            }
            catch
            {
            }
        }

        private static void DeleteDirectory(string strDirPath)
        {
            try
            {
                if (Directory.Exists(strDirPath))
                {
                    // Passing true makes the delete recursive; without it a non-empty folder would
                    // throw and be silently kept.
                    Directory.Delete(strDirPath, true);
                }
            }
            catch
            {
            }
        }

        private static void DeleteFile(string strFilePath)
        {
            try
            {
                if (File.Exists(strFilePath))
                {
                    File.Delete(strFilePath);
                }
            }
            catch
            {
            }
        }

        private static void DeleteHKLMRegistryKey(string strRegPath)
        {
            try
            {
                Registry.LocalMachine.DeleteSubKeyTree(strRegPath);
            }
            catch
            {
            }
        }

        private static bool Is64Bit()
        {
            return (IntPtr.Size == 8);
        }
    }
}
