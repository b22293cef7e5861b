using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Newtonsoft.Json;

namespace IMHelper
{
    public static class CryptographyUtils
    {
        /// <summary>
        /// Gets the certificates.
        /// </summary>
        /// <returns></returns>
        public static string GetCertificates()
        {
            X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            try
            {

                store.Open(OpenFlags.ReadOnly);
                X509Certificate2Collection certcol = store.Certificates;

                if (certcol == null || certcol.Count == 0)
                    return null;

                List<CertificateResponse> certificateResponses = new List<CertificateResponse>();
                int id = 1;
                foreach (X509Certificate2 cert in certcol)
                {
                    var certificateResponse = new CertificateResponse()
                    {
                        Id = id,
                        SubjectName = GetPropertyFromCertificateString(cert, cert.Subject, string.Empty),
                        CertificateName = GetPropertyFromCertificateString(cert, cert.Issuer, string.Empty),
                        FriendlyName = cert.FriendlyName,
                        ValidDate = $"Valid from {cert.NotBefore:dd/MM/yyyy} to {cert.NotAfter:dd/MM/yyyy}"
                    };
                    id++;
                    certificateResponses.Add(certificateResponse);
                }
                string output = JsonConvert.SerializeObject(certificateResponses);
                return output;
            }
            finally
            {
                store.Close();
            }
        }

        /// <summary>
        /// Gets the property from certificate string.
        /// </summary>
        /// <param name="cert">The cert.</param>
        /// <param name="propertyString">The property string.</param>
        /// <param name="propValue">The property value.</param>
        /// <returns></returns>
        private static string GetPropertyFromCertificateString(X509Certificate2 cert, string propertyString, string propValue)
        {
            var propertyArray = propertyString.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (propertyArray.Length > 0)
            {
                var value = propertyArray[0].Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
                if (value.Length > 0)
                {
                    propValue = value[1];
                }
            }
            return propValue;
        }



        /// <summary>
        /// Gets the certificate.
        /// </summary>
        /// <param name="certificateName">Name of the certificate.</param>
        public static X509Certificate2 GetCertificate(string certificateName)
        {
            X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadOnly);

            X509Certificate2Collection certs = store.Certificates.Find(X509FindType.FindBySubjectName, certificateName, false);
            if (certs.Count == 0) throw new Exception("Failed to find certificate with name " + certificateName + " from the Personal store.");

            return certs[0];
        }


        /// <summary>
        /// Encrypts the text.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <param name="certificate">The certificate.</param>
        /// <returns></returns>
        public static string EncryptText(string input, X509Certificate2 certificate)
        {
            if (certificate == null) throw new ArgumentException("certificate cannot be null");
            if (input == null) throw new ArgumentException("input cannot be null");

            byte[] data = Encoding.Unicode.GetBytes(input);

            byte[] signedData = SignData(data, certificate);
            byte[] encryptedData = EncryptData(signedData, certificate);

            string encryptedText = Convert.ToBase64String(encryptedData);
            return encryptedText;
        }

        /// <summary>
        /// Encrypts the text current machine.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <returns></returns>
        public static string EncryptTextCurrentMachine(string input)
        {
            // Entropy value for the text. Scope it as the local machine only.
            byte[] entropy = Encoding.UTF8.GetBytes("ENTROPY_PLACEHOLDER");
            if (string.IsNullOrEmpty(input))
                return string.Empty;


            byte[] protectedData = ProtectedData.Protect(Encoding.Unicode.GetBytes(input), entropy, DataProtectionScope.LocalMachine);
            return Convert.ToBase64String(protectedData);
        }

        /// <summary>
        /// Signs the data.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="certificate">The certificate.</param>
        private static byte[] SignData(byte[] data, X509Certificate2 certificate)
        {
            ContentInfo content = new ContentInfo(data);
            SignedCms signedCms = new SignedCms(content);
            CmsSigner cmsSigner = new CmsSigner(certificate);

            // Sign the CMS/PKCS #7 message.
            signedCms.ComputeSignature(cmsSigner);


            // Encode the CMS/PKCS #7 message.
            byte[] signedData = signedCms.Encode();

            return signedData;
        }


        /// <summary>
        /// Encrypts the data.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="certificate">The certificate.</param>
        private static byte[] EncryptData(byte[] data, X509Certificate2 certificate)
        {

            // Prepare content to be encrypted based on the previous result.
            ContentInfo contentToEncrypt = new ContentInfo(data);

            // Encrypt the content.
            EnvelopedCms envMessage = new EnvelopedCms(contentToEncrypt);
            CmsRecipient recipient = new CmsRecipient(certificate);


            // Encrypt the CMS/PKCS #7 message for the specified recipient.
            envMessage.Encrypt(recipient);

            // Encode the encrypted CMS/PKCS #7 message.
            byte[] encodedEnvelopedCms = envMessage.Encode();

            return encodedEnvelopedCms;
        }
    }
}
