using System;
using System.Diagnostics;

namespace IMHelper
{
    class Program
    {
        /// <summary>
        /// Mains the specified arguments.
        /// </summary>
        /// <param name="args">The arguments.</param>
        static void Main(string[] args)
        {
            try
            {
                string key = args[0];
                string outMessage = string.Empty;
                switch (key)
                {
                    case "EncryptText":
                        {
                            var cert = CryptographyUtils.GetCertificate(args[2]);
                            outMessage = CryptographyUtils.EncryptText(args[1], cert);
                        }
                        break;
                    case "EncryptTextCurrentMachine":
                        outMessage = CryptographyUtils.EncryptTextCurrentMachine(args[1]);
                        break;
                    case "GetCertificates":
                        outMessage = CryptographyUtils.GetCertificates();
                        break;
                    case "SendEmail":
                        outMessage = MailUtils.SendMail(args).ToString();
                        break;
                    case "RunJob":
                        outMessage = JobUtils.RunJob(args[1]);
                        break;
                    case "GetVersion":
                        outMessage = RegistryUtils.GetVersion(args[1]).ToString();
                        break;
                    case "GetInstalledSnapin":
                        outMessage = RegistryUtils.GetInstalledSnapin().ToString();
                        break;
                }
                Console.WriteLine(outMessage);
            }
            catch (Exception ex)
            {
                Debug.WriteLine($"An error occurred while launching IMHelper console application. Exception: {ex}");
            }
        }

    }
}
