/*
 * Holds process-wide static state: the database path and connection string under the local
 * application data folder, the shared profile list, mail settings built from application settings,
 * and update-check state. LoadProfiles reads every row of the Profiles table, optionally stamps
 * each LastRun with the current time, then replaces the shared list. Constructing a Globe resets
 * Profiles to an empty list, so doing that after LoadProfiles discards the loaded profiles.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dapper;
using System.Data.SQLite;
using static LORLALIN.Tools.Mailing;
using LORLALIN.FileMover.Properties;
using LORLALIN.Tools;
using LORLALIN.Updater;

public class Globe
{
    public Globe()
    {
        Globe.Profiles = new List<Profile>();
    }
    public static string ConnetionsString => $"Data Source={Globe.Database}; Password=<database-password>; Persist Security Info=False;";
    public static string Database => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "LORLALIN", "FileMover.db");
    public static string DefaultLogpath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "LORLALIN", "FileMover_LogFile.txt");
    public static List<Profile> Profiles { get; set; }
    public static void LoadProfiles(bool reset = false)
    {
        List<Profile> list;
        using (SQLiteConnection sqLiteConnection = new SQLiteConnection(ConnetionsString))
        {
            // Dapper maps columns to Profile properties by name, and the connection is closed
            // before the list is used.
            list = sqLiteConnection.Query<Profile>("Select * from Profiles").ToList();
        }
        // With reset, each profile's LastRun becomes the load time instead of the stored value.
        if (reset)
        {
            list.ForEach(delegate (Profile x)
            {
                x.LastRun = DateTime.Now;
            });
        }
        // Assigned only after the query succeeds, so a failing query leaves the previous list in
        // place.
        Globe.Profiles = list;
    }

    public static MailServer Mailserver
    {
        get
        {
            try
            {
                return new MailServer
                {
                    Server = Settings.Default.MailServer,
                    Port = Settings.Default.MailPort,
                    SSL = Settings.Default.MailSSL,
                    Username = Settings.Default.MailUsername,
                    Password = Security.CurrentUserDecrypt(Settings.Default.MailPassword),
                };
            }
            catch (Exception)
            {
                // Any failure reading settings or decrypting the password yields an empty
                // MailServer instead of throwing.
                return new MailServer();
            }
        }
    }
    public static MailAdress Mailadress
    {
        get
        {
            MailAdress mailAdress = new MailAdress
            {
                MailFrom = Settings.Default.MailFromAdress,
            };
            // Spaces are stripped and then the value is split on commas, so "a@x, b@y" gives two
            // entries; an empty setting adds one empty entry.
            mailAdress.MailTo.AddRange(Settings.Default.MailToAdresses.Replace(" ", "").Split(','));
            return mailAdress;
        }
    }

    public static DateTime LastUpdateCheck { get; internal set; }
    public static LORLALIN.Updater.Updater.CheckUpdateModel Update { get; internal set; }
}
