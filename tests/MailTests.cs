using System;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace IMHelper.Tests
{
    /// <summary>
    /// Sends through the SMTP server on 127.0.0.1:2525 that stores each message under SMTP_MAILDIR/new.
    /// </summary>
    public class MailTests
    {
        // Braces, as a Guid writes them, are sent as they stand.
        private readonly string subject = "IMHelperTest " + Guid.NewGuid().ToString("B");

        private string SendEmail(params string[] options)
        {
            return Runner.IMHelper(new[] { "SendEmail", "-s", "127.0.0.1", "-n", "2525", "-e", subject }.Concat(options).ToArray());
        }

        /// <summary>
        /// The headers and the decoded body of the message that arrived with this test's subject, or null.
        /// </summary>
        private Tuple<string, string> Received()
        {
            string folder = Path.Combine(Environment.GetEnvironmentVariable("SMTP_MAILDIR"), "new");
            string message = Directory.GetFiles(folder).Select(File.ReadAllText)
                .SingleOrDefault(m => m.Contains("\nSubject: " + subject + "\n"));
            if (message == null)
                return null;
            int split = message.IndexOf("\n\n", StringComparison.Ordinal);
            string headers = message.Substring(0, split + 1);
            string body = message.Substring(split + 2);
            if (headers.Contains("Content-Transfer-Encoding: base64"))
                body = Encoding.UTF8.GetString(Convert.FromBase64String(body));
            return Tuple.Create(headers, body);
        }

        [Fact]
        public void SendEmailDeliversTheFilledTemplateToEveryRecipient()
        {
            Assert.Equal("True", SendEmail("-f", "from@example.test", "-t", "to1@example.test;to2@example.test",
                "-c", "cc@example.test", "-b", "bcc1@example.test;bcc2@example.test", "-m", "Hello from the test"));

            Tuple<string, string> message = Received();
            Assert.Contains("\nFrom: from@example.test\n", message.Item1);
            Assert.Contains("\nTo: to1@example.test, to2@example.test\n", message.Item1);
            Assert.Contains("\nCc: cc@example.test\n", message.Item1);
            Assert.Contains("\nX-RcptTo: to1@example.test, to2@example.test, cc@example.test, bcc1@example.test, bcc2@example.test\n", message.Item1);
            Assert.Contains("Content-Type: text/html", message.Item1);
            Assert.Contains(">Hello from the test</span>", message.Item2);
            Assert.Contains($"Copyright © 2001-{DateTime.Now.Year} Fabrikam Inc.", message.Item2);
            Assert.DoesNotContain("No message text was given.", message.Item2);
        }

        [Fact]
        public void SendEmailWithoutMessageKeepsTheTemplatePlaceholder()
        {
            SendEmail("-f", "from@example.test", "-t", "to@example.test");

            string body = Received().Item2;
            Assert.Contains("No message text was given.", body);
            Assert.Contains($"Copyright © 2001-{DateTime.Now.Year} Fabrikam Inc.", body);
        }

        [Fact]
        public void SendEmailSendsATemplateFileExactlyAsRead()
        {
            string template = Path.GetTempFileName();
            File.WriteAllText(template, "<html><body><div id=\"messageBody\">Own</div><div id=\"logofooter\"><p>a</p><p>b</p></div></body></html>");
            try
            {
                SendEmail("-f", "from@example.test", "-t", "to@example.test", "-k", template, "-m", "Ignored text");

                Assert.Equal(File.ReadAllText(template), Received().Item2.TrimEnd('\n'));
            }
            finally
            {
                File.Delete(template);
            }
        }

        [Theory]
        [InlineData("not an address")]
        [InlineData("from@example.test", "-k", "/no/such/template.html")]
        public void SendEmailThatFailsSendsNothingAndPrintsFalse(string from, params string[] options)
        {
            Assert.Equal("False", SendEmail(new[] { "-f", from, "-t", "to@example.test", "-m", "Hello" }.Concat(options).ToArray()));

            Assert.Null(Received());
        }
    }
}
