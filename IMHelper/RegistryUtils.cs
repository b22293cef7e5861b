using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.Linq;

namespace IMHelper
{
    class RegistryUtils
    {
        private const string ME_VERSION = "4.5.0.0";
        private const string CM_VERSION = "8.7.0001";
        private const string CM = "CM";
        private const string ME = "ME";

        /// <summary>
        /// Gets the version.
        /// </summary>
        public static string GetVersion(string appName)
        {
            try
            {
                var key32 = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
                var key64 = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall";

                RegistryKey registryKey = IntPtr.Size == 4
                        ? Registry.LocalMachine.OpenSubKey(key32)
                        : Registry.LocalMachine.OpenSubKey(key64);

                return GetRegistryResponseInformation(registryKey, appName);
            }
            catch (Exception ex)
            {
                Debug.WriteLine($"An error occurred while getting version information. Exception: {ex}");
                RegistryResponse registryResponse = new RegistryResponse()
                {
                    IsValid = false,
                    InstalledPath = ""
                };

                return JsonConvert.SerializeObject(registryResponse);
            }
        }

        /// <summary>
        /// Gets the registryResponse information.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="appName">Name of the application.</param>
        public static string GetRegistryResponseInformation(RegistryKey key, string appName)
        {
            RegistryResponse registryResponse = new RegistryResponse();
            var searchText = appName == CM ? "Brabefen Content Matrix Console - SharePoint Edition" : "Brabefen Expert";
            if (key != null)
            {
                foreach (var app in key.GetSubKeyNames().Select(keyName => key.OpenSubKey(keyName)))
                {
                    var displayName = Convert.ToString(app.GetValue("DisplayName"));
                    if (!string.IsNullOrEmpty(displayName) && displayName.Contains(searchText)) // search the Display Name
                    {
                        var displayVersion = Convert.ToString(app.GetValue("DisplayVersion"));
                        var installLocation = Convert.ToString(app.GetValue("InstallLocation"));

                        if (!string.IsNullOrEmpty(installLocation))
                        {
                            registryResponse.InstalledPath = installLocation;
                        }

                        if ((installLocation == "" && !string.IsNullOrEmpty(displayVersion))
                        || appName == CM)
                        {
                            registryResponse.IsValid = CompareVersion(displayVersion, appName);
                        }
                    }
                }
                key.Close();
            }
            return JsonConvert.SerializeObject(registryResponse);
        }

        /// <summary>
        /// Compares the version.
        /// </summary>
        /// <param name="version">The version.</param>
        /// <returns>true if the version is at least the minimum required version</returns>
        public static bool CompareVersion(string version, string appName)
        {
            string minimumRequiredVersion = appName == CM ? CM_VERSION : ME_VERSION;
            Version minimumVersion = new Version(minimumRequiredVersion);
            Version installedVersion = new Version(version);
            return installedVersion.CompareTo(minimumVersion) >= 0;
        }

        /// <summary>
        /// Gets the installed snapin.
        /// </summary>
        public static string GetInstalledSnapin()
        {
            RegistryResponse registryResponse = new RegistryResponse();
            try
            {
                var key32 = @"SOFTWARE\Microsoft\PowerShell\1\PowerShellSnapIns\Brabefen.System.Commands";
                var key64 = @"SOFTWARE\Wow6432Node\Microsoft\PowerShell\1\PowerShellSnapIns\Brabefen.System.Commands";

                var registryKey = IntPtr.Size == 4
                        ? Registry.LocalMachine.OpenSubKey(key32)
                        : Registry.LocalMachine.OpenSubKey(key64);
                var applicationBase = Convert.ToString(registryKey.GetValue("ApplicationBase"));
                registryResponse.InstalledPath = !string.IsNullOrEmpty(applicationBase) ? applicationBase.TrimEnd('\\') : "";
                registryResponse.IsValid = !string.IsNullOrEmpty(registryResponse.InstalledPath);

                return JsonConvert.SerializeObject(registryResponse);
            }
            catch (Exception ex)
            {
                Debug.WriteLine($"An error occurred while getting registered snapIn path information. Exception: {ex}");
                registryResponse = new RegistryResponse()
                {
                    IsValid = false,
                    InstalledPath = ""
                };

                return JsonConvert.SerializeObject(registryResponse);
            }
        }
    }
}
