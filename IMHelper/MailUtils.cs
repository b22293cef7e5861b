using AutoMapper;
using CommandLine;
using EmailSender;
using System;
using System.Diagnostics;

namespace IMHelper
{
    public static class MailUtils
    {
        /// <summary>
        /// Sends the mail.
        /// </summary>
        /// <param name="args">The arguments.</param>
        public static bool SendMail(string[] args)
        {
            try
            {
                // configure mapping from the parsed mail arguments to the mail utility
                var config = new MapperConfiguration(cfg =>
                {
                    cfg.CreateMap<ParseMailArgs, MailUtility>();
                });
                var mapper = config.CreateMapper();

                // map the string arguments to the object
                var parser = new Parser(settings => settings.IgnoreUnknownArguments = true);
                var argsToMap = new ParseMailArgs();

                bool isParseSuccess = parser.ParseArguments(args, argsToMap);

                if (isParseSuccess)
                {
                    // map arguments object to model using automapper
                    var mailUtility = mapper.Map<ParseMailArgs, MailUtility>(argsToMap);
                    return mailUtility.SendEmail() == "Email Successfully Sent";
                }
                else
                    return false;
            }
            catch (Exception ex)
            {
                Debug.WriteLine($"Error occurred while sending email: {ex.Message}");
                return false;
            }
        }
    }
}
