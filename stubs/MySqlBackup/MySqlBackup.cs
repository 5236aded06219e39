// Stand-in for MySqlBackup.NET, which no reachable registry serves for MySql.Data. Only the members
// ITools calls: ExportToFile writes the rows of ExportInfo.TablesToBeExportedList as INSERT
// statements, one a line; ImportFromFile runs the statements of such a file. The command's
// connection must be open.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace MySql.Data.MySqlClient
{
    public class MySqlBackup : IDisposable
    {
        private readonly MySqlCommand command;

        public MySqlBackup(MySqlCommand cmd)
        {
            command = cmd;
        }

        public ExportInformations ExportInfo { get; } = new ExportInformations();
        public ImportInformations ImportInfo { get; } = new ImportInformations();

        /// <summary>
        /// Writes only INSERT lines for the listed tables and ignores ExportTableStructure and
        /// ExportRows; MySqlBackup.NET also writes each table's CREATE statement by default and
        /// exports every table when the list is empty.
        /// </summary>
        public void ExportToFile(string filePath)
        {
            using (StreamWriter file = new StreamWriter(filePath, false, new UTF8Encoding(false)))
            {
                foreach (string table in ExportInfo.TablesToBeExportedList)
                {
                    string name = "`" + table.Replace("`", "``") + "`";
                    command.CommandText = "SELECT * FROM " + name;
                    using (MySqlDataReader reader = command.ExecuteReader())
                    {
                        IEnumerable<int> fields = Enumerable.Range(0, reader.FieldCount);
                        string columns = string.Join(",", fields.Select(i => "`" + reader.GetName(i) + "`"));
                        while (reader.Read())
                            file.WriteLine($"INSERT INTO {name} ({columns}) VALUES ({string.Join(",", fields.Select(i => Literal(reader.GetValue(i))))});");
                    }
                }
            }
        }

        /// <summary>
        /// Runs each non-blank line as one whole statement, whereas MySqlBackup.NET parses
        /// delimiters and statements that span several lines.
        /// </summary>
        public void ImportFromFile(string filePath)
        {
            foreach (string statement in File.ReadLines(filePath).Where(x => x.Trim().Length > 0))
            {
                command.CommandText = statement;
                command.ExecuteNonQuery();
            }
        }

        private static string Literal(object value)
        {
            switch (value)
            {
                case DBNull _:
                    return "NULL";
                case bool flag:
                    return flag ? "1" : "0";
                case DateTime date:
                    return date.ToString("\\'yyyy-MM-dd HH:mm:ss.ffffff\\'", CultureInfo.InvariantCulture);
                case TimeSpan time:
                    return $"'{(time < TimeSpan.Zero ? "-" : "")}{Math.Abs((int)time.TotalHours)}:{Math.Abs(time.Minutes):00}:{Math.Abs(time.Seconds):00}'";
                case byte[] bytes:
                    return "X'" + BitConverter.ToString(bytes).Replace("-", "") + "'";
                case IFormattable number:
                    return number.ToString(null, CultureInfo.InvariantCulture);
                default:
                    return "'" + value.ToString().Replace("\\", "\\\\").Replace("'", "\\'").Replace("\n", "\\n").Replace("\r", "\\r").Replace("\0", "\\0") + "'";
            }
        }

        public void Dispose()
        { }

        public class ExportInformations
        {
            public List<string> TablesToBeExportedList { get; set; } = new List<string>();
            public bool ExportTableStructure { get; set; }
            public bool ExportRows { get; set; }
        }

        public class ImportInformations
        {
            public int IntervalForProgressReport { get; set; }
        }
    }
}
