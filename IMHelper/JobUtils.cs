using System;
using System.Diagnostics;

namespace IMHelper
{
    public static class JobUtils
    {
        /// <summary>
        /// Runs the job.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        public static string RunJob(string filePath)
        {
            Process p = new Process();

            p.StartInfo.FileName = "powershell.exe";
            p.StartInfo.Arguments = "-noprofile -executionpolicy bypass -file \"" + (filePath ?? string.Empty).Replace("\"", string.Empty) + "\"";
            p.StartInfo.CreateNoWindow = true;
            p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            p.Start();
            return string.Empty;
        }

    }
}
