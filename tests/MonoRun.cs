/*
 * Starts a built program from the test output folder as a child process and returns its exit code,
 * prefixing mono when the tests themselves run under mono. TempFolder gives each caller a fresh
 * folder, which the caller deletes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Tests
{
    /// <summary>
    /// Runs a built program the way its users do: under mono (when the tests run under mono), with
    /// MONO_IOMAP=all and the environment the test gives.
    /// </summary>
    internal static class MonoRun
    {
        /// <summary>
        /// The Mono.Runtime type only resolves under the mono runtime, so this is false on .NET.
        /// </summary>
        public static readonly bool OnMono = Type.GetType("Mono.Runtime") != null;

        public static string Exe(string name)
        {
            // Programs are looked up beside the test assembly, so they must be copied into the
            // test output folder.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name);
        }

        public static int Run(string exe, string arguments, IDictionary<string, string> environment)
        {
            // Under mono the program path becomes mono's first argument, quoted so that a path
            // with spaces stays one argument.
            ProcessStartInfo psi = new ProcessStartInfo(OnMono ? "mono" : exe, OnMono ? "\"" + exe + "\" " + arguments : arguments);
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            psi.RedirectStandardError = true;
            // Set before the caller's variables, so a caller that passes MONO_IOMAP overrides it.
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            if (environment != null)
                foreach (KeyValuePair<string, string> pair in environment)
                    psi.EnvironmentVariables[pair.Key] = pair.Value;
            using (Process p = Process.Start(psi))
            {
                // Output is read and discarded so the child is not blocked writing to a full pipe.
                p.StandardOutput.ReadToEnd();
                p.StandardError.ReadToEnd();
                // Two minutes, in milliseconds; on timeout the process is killed and the test
                // fails with TimeoutException.
                if (!p.WaitForExit(120000))
                {
                    p.Kill();
                    throw new TimeoutException(exe + " did not end");
                }
                return p.ExitCode;
            }
        }

        public static string TempFolder()
        {
            // The "N" format gives 32 hex digits without hyphens, so parallel tests never share a
            // folder.
            string path = Path.Combine(Path.GetTempPath(), "clientapps-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
