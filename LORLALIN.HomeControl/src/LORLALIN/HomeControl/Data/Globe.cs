/*
 * Holds application-wide settings and shared state in static members. The MySQL connection string
 * and the listening URL are rebuilt from App.config on each read. The Nancy host, update data,
 * last update check, local version and debug flag are plain properties that other code sets and
 * reads.
 */
using System;
using System.Configuration;
using Nancy.Hosting.Self;
using LORLALIN.Tools;
using LORLALIN.Updater;

namespace LORLALIN.HomeControl.Data
{
    public static class Globe
    {
        public static String ConnectionString
        {
            get
            {
                // Connector/NET reads Connection Timeout in seconds. AllowUserVariables=True lets
                // SQL text use @name user variables without their being taken for missing
                // parameters. An absent setting is formatted as an empty value.
                return String.Format(
                    "Server={0};Uid={1};Pwd={2};Database={3};Connection Timeout=2000;AllowUserVariables=True;",
                    ConfigurationManager.AppSettings.Get("SQLServerIP"),
                    ConfigurationManager.AppSettings.Get("SQLUser"),
                    ConfigurationManager.AppSettings.Get("SQLPassword"),
                    ConfigurationManager.AppSettings.Get("SQLDatabase"));
            }
        }

        /// <summary>
        /// The URL the Nancy host listens on
        /// </summary>
        public static Uri ListeningURL
        {
            get
            {
                return new Uri("http://" + IP.GetLANv4() + ":" + ConfigurationManager.AppSettings.Get("ListeningPort"));
            }
        }

        /// <summary>
        /// Also true on macOS. 128 is the Unix value reported by older Mono runtimes.
        /// </summary>
        public static Boolean IsLinux
        {
            get
            {
                PlatformID p = Environment.OSVersion.Platform;
                return (p == PlatformID.Unix) || (p == PlatformID.MacOSX) || ((int)p == 128);
            }
        }


        /// <summary>
        ///  Global handler for the Web-Interface Browser
        /// </summary>
        public static NancyHost NancyHost
        {
            get;
            set;
        }

        public static DateTime LastUpdatecheck
        {
            get;
            set;
        }

        public static Updater.Updater.CheckUpdateModel Update 
        {
            get;
            set;
        }

        public static Version LocalVersion
        {
            get;
            set;
        }

        public static bool DebugMode 
        {
            get;
            set;
        }
    }
}
