using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Xunit;

namespace IMHelper.Tests
{
    public class JobTests
    {
        private const string UninstallKey = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall";
        private const string SnapinKey = @"SOFTWARE\Wow6432Node\Microsoft\PowerShell\1\PowerShellSnapIns\Brabefen.System.Commands";

        [Fact]
        public void EncryptTextCurrentMachineProtectsForTheLocalMachine()
        {
            byte[] data = Convert.FromBase64String(Runner.IMHelper("EncryptTextCurrentMachine", "secret text"));
            byte[] text = ProtectedData.Unprotect(data, Encoding.UTF8.GetBytes("ENTROPY_PLACEHOLDER"), DataProtectionScope.LocalMachine);

            Assert.Equal("secret text", Encoding.Unicode.GetString(text));
            Assert.Equal("", Runner.IMHelper("EncryptTextCurrentMachine", ""));
        }

        [Theory]
        [InlineData("CM", "Brabefen Content Matrix Console - SharePoint Edition", "8.7.0001", @"C:\CM\", true, @"C:\CM\")]
        [InlineData("CM", "Brabefen Content Matrix Console - SharePoint Edition", "8.6.9999", @"C:\CM\", false, @"C:\CM\")]
        [InlineData("ME", "Brabefen Expert", "4.5.0.0", "", true, null)]
        [InlineData("CM", "Brabefen Expert", "9.0", @"C:\ME\", false, null)]
        public void GetVersionChecksTheInstalledVersion(string app, string displayName, string version, string location,
            bool valid, string installedPath)
        {
            string name = UninstallKey + @"\" + Guid.NewGuid().ToString("N");
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(name))
            {
                key.SetValue("DisplayName", displayName);
                key.SetValue("DisplayVersion", version);
                key.SetValue("InstallLocation", location);
            }
            try
            {
                JObject response = JObject.Parse(Runner.IMHelper("GetVersion", app));

                Assert.Equal(valid, (bool)response["IsValid"]);
                Assert.Equal(installedPath, (string)response["InstalledPath"]);
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(name);
            }
        }

        [Fact]
        public void GetInstalledSnapinReadsTheApplicationBase()
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(SnapinKey))
                key.SetValue("ApplicationBase", @"C:\Program Files\Brabefen\");
            try
            {
                Assert.Equal(@"{""IsValid"":true,""InstalledPath"":""C:\\Program Files\\Brabefen""}", Runner.IMHelper("GetInstalledSnapin"));
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(SnapinKey);
            }
            Assert.Equal(@"{""IsValid"":false,""InstalledPath"":""""}", Runner.IMHelper("GetInstalledSnapin"));
        }

        [Fact]
        public void RunJobRunsTheScriptThroughPowerShell()
        {
            string folder = Path.Combine(Path.GetTempPath(), "IMHelperTest" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string script = Path.Combine(folder, "job.ps1"), result = Path.Combine(folder, "result.txt");
            File.WriteAllText(script, $"Set-Content -Path '{result}' -Value (6 * 7)");
            try
            {
                Assert.Equal("", Runner.IMHelper("RunJob", script));
                for (int i = 0; i < 300 && !(File.Exists(result) && File.ReadAllText(result).EndsWith("\n")); i++)
                    Thread.Sleep(100);

                Assert.Equal("42", File.ReadAllText(result).Trim());
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
