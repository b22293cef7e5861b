using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace IMHelper.Tests
{
    /// <summary>
    /// Starts the built IMHelper.exe under Mono as its users do, and other programs the tests need.
    /// </summary>
    public static class Runner
    {
        public static readonly string Root =
            Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", ".."));

        public static string Run(string fileName, string arguments, string path = null)
        {
            var info = new ProcessStartInfo(fileName, arguments) { UseShellExecute = false, RedirectStandardOutput = true };
            if (path != null)
                info.EnvironmentVariables["PATH"] = path;
            using (Process process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output.TrimEnd('\r', '\n');
            }
        }

        public static string IMHelper(params string[] args)
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "IMHelper.exe");
            string path = Path.Combine(Root, "stubs") + ":" + Path.Combine(Root, ".tools") + ":" +
                          Environment.GetEnvironmentVariable("PATH");
            return Run("mono", string.Join(" ", new[] { exe }.Concat(args).Select(a => "\"" + a + "\"")), path);
        }
    }
}
