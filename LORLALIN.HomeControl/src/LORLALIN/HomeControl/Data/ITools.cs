using System;
using System.Text;
using MySql.Data.MySqlClient;
using Dapper;
using LORLALIN.HomeControl.Data;
using System.Configuration;
using System.IO;
using System.Linq;

namespace LORLALIN.HomeControl.Data
{
   
    public class ITools
    {
        /// <summary>
        /// Schreibt in die Log-Datei des Pfades der in der Konfiguration eingegeben wird.
        /// </summary>
        /// <param name="message">Alle Daten</param>
        public static void LogIt(string message)
        {
            // LogFilePath is prefixed without a separator, so it must end with one: "logs/" gives
            // "logs/LORLALIN.HomeControl.log". The file is opened in append mode on every call.
            using (StreamWriter outputFile = new StreamWriter(string.Format("{0}LORLALIN.HomeControl.log", ConfigurationManager.AppSettings.Get("LogFilePath")), true))
            {
                outputFile.WriteLine(message);
                outputFile.Close();
            }
        }

        /// <summary>
        /// Ermittelt ob eine bestimme Tabelle in der Datenbank zu finden ist.
        /// </summary>
        /// <param name="con">Verbindung zur Datenank</param>
        /// <param name="table">Tabellenname</param>
        /// <returns>true wenn etwas gefunden wird</returns>
        public static bool IfTableExist(MySqlConnection con, string table)
        {
            bool available = false;
            
            // This looks in the database named by the SQLDatabase setting, not necessarily the one
            // con points at.
            if (con.Query(
                "SELECT * FROM information_schema.tables WHERE table_schema = @DATABASENAME AND table_name = @DATATABLENAME",
                new
                {
                    DATABASENAME = ConfigurationManager.AppSettings.Get("SQLDatabase"),
                    DATATABLENAME = table
                }).FirstOrDefault() != null)
            {
                available = true;
            }
            else
            {
                available = false;
            }          
            
            return available;
        }

        /// <summary>
        /// Kleine Datenbank sicherung
        /// </summary>
        /// <param name="con">Verbindung zur Datenank</param>
        /// <param name="tablesToExport">Die zur Sicherung anstehnden Tabellen</param>
        /// <param name="targetFile">Zielpfadname</param>
        public static void MySqlBackup(MySqlConnection con, System.Collections.Generic.List<string> tablesToExport, string targetFile)
        {
            // Only rows are exported, without CREATE TABLE statements. The tables must already
            // exist (see CreateDBObj.Table) before such a file is imported. con must be closed on
            // entry, because Open throws on an open connection. This method does not close it.
            using (MySqlCommand myCmd = new MySqlCommand())
            {
                using (MySqlBackup mb = new MySqlBackup(myCmd))
                {
                    myCmd.Connection = con;
                    con.Open();
                    mb.ExportInfo.TablesToBeExportedList = tablesToExport;
                    mb.ExportInfo.ExportTableStructure = false;
                    mb.ExportInfo.ExportRows = true;
                    mb.ExportToFile(targetFile);
                }
            }
        }

        /// <summary>
        /// Kleine Datenbank Wiederherstellung
        /// </summary>
        /// <param name="con">Verbindung zur Datenank</param>
        /// <param name="sourceFile">Sicherungsdatei</param>
        public static void MySqlImport(MySqlConnection con, string sourceFile)
        {
            using (MySqlCommand myCmd = new MySqlCommand())
            {
                using (MySqlBackup mb = new MySqlBackup(myCmd))
                {
                    myCmd.Connection = con;
                    con.Open();
                    // The interval is in milliseconds. The import closes con when it finishes, also
                    // when it fails.
                    mb.ImportInfo.IntervalForProgressReport = 200;
                    try
                    {
                        mb.ImportFromFile(sourceFile);
                    }
                    finally
                    {
                        con.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Bereitet den Empfangenen Seriellen String für die Datenbank auf.
        /// </summary>
        /// <param name="input">Empfangender Seriellen String eines Sensors</param>
        /// <returns>Sensor Object</returns>
        public static Sensor SerialToSensor (string input) 
        {
            // Values are read at indices 2, 4, …, 12, so the input needs at least 13 parts; fewer
            // throws IndexOutOfRangeException. Temperature is in hundredths: "2150" gives 21.5.
            // The battery value is divided by 1000 and rounded to two places: "3012" gives 3.01.
            string[] parts = input.Split('|');

            return new Sensor
            {
                HouseCode = parts[2],
                ID = parts[4],
                Temperature =  Convert.ToDouble(parts[6]) / 100,
                Brightness = int.Parse(parts[8]),
                Humidity = int.Parse(parts[10]),
                BattVolt = Math.Round(Convert.ToDouble(parts[12]) / 1000, 2)
            };
        }

        /// <summary>
        /// Liefert den Raumnamen zu einem Sensor.
        /// </summary>
        /// <param name="con">Verbindung zur Datenank</param>
        /// <param name="input">Senser ID</param>
        /// <returns>Sensorname</returns>
        public static string GetSensorRoom(MySqlConnection con, string input)
        {
            // This returns null when no page uses the sensor. If several pages use it, it returns
            // the name of whichever row comes first.
            return con.Query<string>(@"SELECT	
	                                            name 
                                            FROM 
	                                            `page` 
                                            WHERE sensor = @ID",
                                           new
                                           {
                                               ID = input
                                           }).FirstOrDefault();
        }

        /// <summary>
        /// Builds a one-hot string that is five characters long for dose 1 to 5: dose 3 gives
        /// "00100". Outside that range the length changes: dose 0 gives "100000" and dose 6 gives
        /// "000001". Non-numeric input throws FormatException.
        /// </summary>
        public static String GetDoseRC(String dose)
        {
            StringBuilder strBuilder = new StringBuilder();

            for (int i = 0; i < Convert.ToInt32(dose) - 1; i++)
            {
                strBuilder.Append("0");
            }

            strBuilder.Append("1");

            for (int i = 0; i < 5 - Convert.ToInt32(dose); i++)
            {
                strBuilder.Append("0");
            }

            return strBuilder.ToString();
        }
    }
}
