/*
 * Routes application messages by severity. Write prints non-debug messages to the console and
 * prints debug ones only when the message enables it. Warnings and errors also go to the log file
 * through ITools.LogIt. Errors are also mailed with SendMail when the SendMail setting is true.
 * SendMail builds the server, address and mail objects from App.config on every call and passes
 * them to the mailing helper.
 */
using System;
using System.Configuration;
using System.Linq;

public interface IMessage 
{
    DateTime TimeStamp {
		get;
	}
    string Message {
		get;
		set;
	}
    MessageType Type {
		get;
	}
    bool DebugEnabled {
		get;
	}
}
public enum MessageType {
    Debug, Info, Warning, Error
}

namespace LORLALIN.HomeControl.Data
{
    /// <summary>
    /// Sämtliche Applikationsnachrichten werden hier verarbeitet, wie zum Beispiel
    /// an die Anzeige, an die Log-Datei und an den Administrator per E-Mail.
    /// </summary>
    public class Message 
    {
        public static void Write(IMessage message) 
        {
            // A debug message with DebugEnabled false is dropped completely and is not logged
            // anywhere.
            if (message.Type == MessageType.Debug)
            {
                if (message.DebugEnabled)
                {
                    System.Console.WriteLine(string.Format("{0} Debug: {1}", message.TimeStamp, message.Message));
                }
            }
            else if (message.Type == MessageType.Info)
            {
                System.Console.WriteLine(string.Format("{0} Info: {1}", message.TimeStamp, message.Message));
            }
            else if (message.Type == MessageType.Warning)
            {
                string werr = string.Format("{0} Warning: {1}", message.TimeStamp, message.Message);
				System.Console.WriteLine(werr);
                ITools.LogIt(werr);

			} 
            else if (message.Type == MessageType.Error) 
            {
                string err = string.Format("{0} Error: {1}", message.TimeStamp, message.Message);
				System.Console.WriteLine(err);
				ITools.LogIt(err);

                // A missing SendMail setting converts to false. Text other than true or false, in
                // any letter case, throws FormatException here, after the console and log writes
                // have already happened.
                if (Convert.ToBoolean(ConfigurationManager.AppSettings.Get("SendMail")))
                {
                    SendMail("LORLALIN.HomeControl - Es ist ein Problem aufgetreten!", err, false);
                } 
			} 
        }
        public static void SendMail(string Subject, string Body, bool IsHTML)
        {
            try
            {
                LORLALIN.Tools.Mailing.MailServer mailServer = new LORLALIN.Tools.Mailing.MailServer
                {
                    Username = ConfigurationManager.AppSettings.Get("EMailUser"),
                    Password = ConfigurationManager.AppSettings.Get("EMailPassword"),
                    Server = ConfigurationManager.AppSettings.Get("EMailServer"),
                    Port = int.Parse(ConfigurationManager.AppSettings.Get("EMailPort")),
                    SSL = Convert.ToBoolean(ConfigurationManager.AppSettings.Get("EMailServerSSL"))
                };

                LORLALIN.Tools.Mailing.MailAdress mailAdress = new LORLALIN.Tools.Mailing.MailAdress
                {
                    MailFrom = ConfigurationManager.AppSettings.Get("EMailFrom"),
                    MailTo = ConfigurationManager.AppSettings.Get("EmailTo").Split(',').ToList()
                };

                LORLALIN.Tools.Mailing.Mail mail = new LORLALIN.Tools.Mailing.Mail
                {
                    IsHTML = IsHTML,
                    Subject = Subject,
                    Body = Body
                };

                LORLALIN.Tools.Mailing.SendMailAsync(mailServer, mailAdress, mail);
            }
            catch (Exception e)
            {
                // Logging with ITools.LogIt instead of Write keeps a failed send out of Write's
                // Error branch, which would try to mail again. A missing or unparsable EMailPort
                // also ends up here.
                ITools.LogIt(string.Format("{0} Error: Email - {1}", DateTime.Now, e.Message));
            }
        }
    }
}
