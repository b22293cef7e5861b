/*
 * Builds and sends an HTML email over SMTP from settings held in public properties. SendEmail
 * opens the SMTP client, takes the body from ReadHtmlData, adds semicolon-separated recipient
 * lists and sends. ReadHtmlData gets the raw template from ReadFile. When no template path is set,
 * it fills in the footer year and the message body in the built-in template. SendEmail catches any
 * failure along this path, logs it to debug output and returns a status string instead of
 * throwing.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Mail;

using System.Reflection;

namespace EmailSender
{
    public class MailUtility
    {
        /// <summary>
        /// Email IP address from where it should be sent
        /// </summary>
        public string EmailServer { get; set; }
        /// <summary>
        /// User Name with which it should be logged-in
        /// </summary>
        public string EmailUserName { get; set; }
        /// <summary>
        /// Password for the User
        /// </summary>
        public string EmailPassword { get; set; }

        public string ToEmailAddress { get; set; }

        public string FromEmailAddress { get; set; }

        public string CCEmailAddress { get; set; }

        public string BCCEmailAddress { get; set; }

        public string MessageTemplatePath { get; set; }

        public string MessageBody { get; set; }

        public string EmailSubject { get; set; }

        public bool EnableSsl { get; set; }

        public int PortNumber { get; set; }

        /// <summary>
        /// Reads from the file at MessageTemplatePath when it is set, and otherwise from the
        /// embedded resource. If neither exists, the reader is built on an empty path, which
        /// throws. Every exception here is logged and rethrown, so it reaches SendEmail.
        /// </summary>
        private string ReadFile()
        {
            try
            {
                Assembly thisAssembly = Assembly.GetExecutingAssembly();
                Stream embeddedTemplate = thisAssembly.GetManifestResourceStream("EmailSender.EmailTemplate.html");
                
                TextReader txtReader = (!string.IsNullOrEmpty(MessageTemplatePath))
                            ? new StreamReader(MessageTemplatePath)
                            : ((embeddedTemplate != null) ? new StreamReader(embeddedTemplate) : new StreamReader(string.Empty));

                string message = txtReader.ReadToEnd();
                // The reader is closed only on success; an exception from ReadToEnd skips this
                // line.
                txtReader.Close();
                return message;
            }
            catch (Exception ex)
            {
                Debug.WriteLine(string.Format("Error occurred while reading template file: {0}", ex));
                throw;
            }
        }

        /// <summary>
        /// ReadFile is called outside the try, so a read failure is not caught here and reaches
        /// SendEmail.
        /// </summary>
        private string ReadHtmlData()
        {
            string data = ReadFile();
            try
            {
                // Only the embedded template is edited; a custom template file is returned exactly
                // as read.
                if (string.IsNullOrEmpty(MessageTemplatePath))
                {
                    var doc = new HtmlAgilityPack.HtmlDocument();
                    doc.LoadHtml(data);
                    // If the footer or messageBody element is missing, the node is null. Setting
                    // InnerHtml then throws, the catch below handles it, and the template goes out
                    // unedited.
                    HtmlAgilityPack.HtmlNode node = doc.DocumentNode.SelectSingleNode("//*[@id=\"logofooter\"]/p[2]");
                    node.InnerHtml =
                        string.Format(
                            "<p style=\"color: #999999; font:10px Verdana, sans-serif; margin: 0px auto 8px auto; text-align:center;\">Copyright © 2001-{0} Fabrikam Inc. All rights reserved.</p>",
                            DateTime.Now.Year);

                    if (!string.IsNullOrEmpty(MessageBody))
                    {
                        node = doc.DocumentNode.SelectSingleNode("//*[@id=\"messageBody\"]");
                        node.InnerHtml =
                            string.Format(
                                "<span id =\"messageBody\" style=\"color: white;\">{0}</span>",
                                MessageBody);
                    }
                    // Returns the edited document; the unedited data below is returned only for
                    // custom templates or after a parse error.
                    return doc.DocumentNode.InnerHtml;
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(string.Format("Error occurred in parsing Email: {0}", ex));
            }

            return data;
        }

        public string SendEmail()
        {
            try
            {
                using (SmtpClient smtp = new SmtpClient(EmailServer, PortNumber))
                {
                    smtp.UseDefaultCredentials = false;
                    smtp.Credentials = new NetworkCredential(EmailUserName, EmailPassword);
                    smtp.EnableSsl = EnableSsl;

                    using (MailMessage mailMessage = new MailMessage())
                    {
                        mailMessage.IsBodyHtml = true;
                        mailMessage.Body = ReadHtmlData();
                        mailMessage.From = new MailAddress(FromEmailAddress);

                        char[] addressDelimiter = new[] { ';' };

                        // Only null is checked here, but an empty string splits into no entries,
                        // so it adds nobody, like CC and BCC.
                        if (ToEmailAddress != null)
                        {
                            foreach (string emailData in ToEmailAddress.Split(addressDelimiter, StringSplitOptions.RemoveEmptyEntries))
                                mailMessage.To.Add(emailData);
                        }

                        if (!string.IsNullOrEmpty(CCEmailAddress))
                        {
                            foreach (string emailData in CCEmailAddress.Split(addressDelimiter, StringSplitOptions.RemoveEmptyEntries))
                                mailMessage.CC.Add(emailData);
                        }

                        if (!string.IsNullOrEmpty(BCCEmailAddress))
                        {
                            foreach (string emailData in BCCEmailAddress.Split(addressDelimiter, StringSplitOptions.RemoveEmptyEntries))
                                mailMessage.Bcc.Add(emailData);
                        }

                        mailMessage.Subject = EmailSubject;
                        smtp.Send(mailMessage);
                        // Callers learn the outcome only from this string or the error string
                        // below; no exception escapes.
                        return "Email Successfully Sent";
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is logged here, while ReadFile and ReadHtmlData log
                // the whole exception.
                Debug.WriteLine(string.Format("Error occurred while sending an email: {0}", ex.Message));
                return "Error occurred while sending email";
            }
        }
    }
}
