/*
 * Holds the user-scoped settings of the mover as one shared, synchronized instance. Each property
 * reads and writes the base class's string-keyed store, and the DefaultSettingValue text is what a
 * property returns until a value is saved. Changes stay in memory until Save is called, which the
 * options form does once after copying every field back.
 */
using System.Configuration;

namespace LORLALIN.FileMover.Properties
{
    /// <summary>
    /// The user settings the program reads and saves. MailPassword holds the password encrypted
    /// for the current user (Security.CurrentUserEncrypt).
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance so that reads and writes from several threads go through
        /// a lock, and every caller shares this one object.
        /// </summary>
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool UpgradeRequired { get { return (bool)this["UpgradeRequired"]; } set { this["UpgradeRequired"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool AutomaticRun { get { return (bool)this["AutomaticRun"]; } set { this["AutomaticRun"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool TestMode { get { return (bool)this["TestMode"]; } set { this["TestMode"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string LogPath { get { return (string)this["LogPath"]; } set { this["LogPath"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool MailAktivate { get { return (bool)this["MailAktivate"]; } set { this["MailAktivate"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string MailServer { get { return (string)this["MailServer"]; } set { this["MailServer"] = value; } }

        /// <summary>
        /// Defaults to 25; the options form shows it in a spinner limited to 0 to 65535, so a
        /// stored value outside that range fails when that form loads.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("25")]
        public int MailPort { get { return (int)this["MailPort"]; } set { this["MailPort"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool MailSSL { get { return (bool)this["MailSSL"]; } set { this["MailSSL"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string MailUsername { get { return (string)this["MailUsername"]; } set { this["MailUsername"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string MailPassword { get { return (string)this["MailPassword"]; } set { this["MailPassword"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string MailFromAdress { get { return (string)this["MailFromAdress"]; } set { this["MailFromAdress"] = value; } }

        /// <summary>
        /// One string, not a list; the options form labels its box 'To (a,b):', so several
        /// addresses are entered comma-separated.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string MailToAdresses { get { return (string)this["MailToAdresses"]; } set { this["MailToAdresses"] = value; } }
    }
}
