using CommandLine;
using CommandLine.Text;

namespace IMHelper
{
    public class ParseMailArgs
    {
        [Option('l', "enablessl", HelpText = "Enable ssl protocol")]
        public bool EnableSsl { get; set; }
        [Option('s', "emailserver", HelpText = "Gets email smtp server address")]
        public string EmailServer { get; set; }
        [Option('u', "emailuserName", HelpText = "Gets user email address")]
        public string EmailUserName { get; set; }
        [Option('p', "emailpassword", HelpText = "gets password for user email")]
        public string EmailPassword { get; set; }
        [Option('t', "toemailaddress", HelpText = "Gets list of receiver to address")]
        public string ToEmailAddress { get; set; }
        [Option('f', "fromemailaddress", HelpText = "Gets email address of sender")]
        public string FromEmailAddress { get; set; }
        [Option('c', "ccemailaddress", HelpText = "Gets the address of cc address of receivers")]
        public string CCEmailAddress { get; set; }
        [Option('b', "bccemailaddress", HelpText = "Gets the list of bcc address receivers")]
        public string BCCEmailAddress { get; set; }
        [Option('m', "messagebody", HelpText = "Gets message body")]
        public string MessageBody { get; set; }
        [Option('k', "messagetemplatepath", HelpText = "Gets message template path")]
        public string MessageTemplatePath { get; set; }
        [Option('e', "emailsubject", HelpText = "Gets the subject of email")]
        public string EmailSubject { get; set; }
        [Option('n', "portnumber", HelpText = "Gets the port number of smtp server")]
        public int PortNumber { get; set; }

        [HelpOption]
        public string GetUsage()
        {
            return HelpText.AutoBuild(this, (HelpText current) => HelpText.DefaultParsingErrorsHandler(this, current));
        }
    }
}
