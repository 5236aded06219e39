/*
 * Reads and writes the home-control data in MySQL through Dapper, opening a fresh connection for
 * every query and disposing it right after. Chart values use the PiLog connection string and
 * everything else uses RemoteControl. GetPages, GetUnits, GetSensors, GetChart and
 * InfoBannerAvailable build the interface data. SetUnitState stores a new unit state, switches IO
 * hardware and may send an XML command package to a socket device. SetUnitState records a
 * timestamp per unit before sending, and SocketCallback only waits for and evaluates replies for
 * units that have such a timestamp, removing both entries once it has an answer or times out.
 */
using LORLALIN.Sockets;
using MySql.Data.MySqlClient;
using System.Configuration;
using Dapper;
using System.Collections.Generic;
using LORLALIN.HomeControl.Models;
using System.Linq;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Diagnostics;
using LORLALIN.HomeControl.Hardware;
using LORLALIN.Tcp;
using System.IO;
using System.Xml.Serialization;
using System.Collections.Concurrent;
using LORLALIN.HomeControl.Controller;
using LORLALIN.Tools.Logging;

namespace LORLALIN.HomeControl.Data
{
	/// <summary>
	///		Data Access Layer
	/// </summary>
	public static class HomeData
	{
		/// <summary>
		/// stores values of connected sockets for outdated request protection, keyed by unit id; concurrent, as web requests and socket callbacks use it at once
		/// </summary>
		private static ConcurrentDictionary<int, string> SocketCallbackHash = new ConcurrentDictionary<int, string>();

		/// <summary>
		/// stores timestamps of connected sockets for outdated request protection
		/// </summary>
		private static ConcurrentDictionary<int, DateTime> SocketCallbackTimestamp = new ConcurrentDictionary<int, DateTime>();

		/// <summary>
		/// storeage for devices connected via sockets
		/// </summary>
		public static Dictionary<int, Socket> SocketDevices = new Dictionary<int, Socket>();

		/// <summary>
		/// Reads all necessary data to build the interface
		/// </summary>
		/// <returns>interface builder object</returns>
		public static List<Page> GetPages()
		{
		    List<Page> pages;

		    // A new connection per query; Dapper opens the closed connection itself, and the using
		    // block closes it again.
		    using (MySqlConnection con = new MySqlConnection(ConfigurationManager.ConnectionStrings["RemoteControl"].ConnectionString))
			{
				string sqlCommand = $"SELECT Pages.* FROM `Pages` where `Show`=true ORDER BY `Order` ASC;";
				pages = con.Query<Page>(sqlCommand).ToList();
			}

		    return pages;
		}

		/// <summary>
		/// Reads units that are present on the page
		/// </summary>
		/// <param name="PageID">ID of the page</param>
		/// <returns>List of the units</returns>
		public static List<Unit> GetUnits(int PageID)
		{
			StaticLogging.Log(LogLevel.Debug, $"arrived at method {nameof(GetUnits)} with Parameter: {CodingTools.VariableName(() => PageID)}:{PageID}.", PossibleEvents.START);

			List<Unit> list;

			using (MySqlConnection con = new MySqlConnection(ConfigurationManager.ConnectionStrings["RemoteControl"].ConnectionString))
			{
				// FIND_IN_SET treats Unit_Veri.Path as a comma list and matches whole entries, so
				// a path of '1,4,7' matches page 4 but not page 14; the inner join drops units
				// without a Unit_Veri row.
				string sqlCommand = "SELECT Units.*, Unit_Veri.Path FROM `Units` INNER JOIN Unit_Veri ON Units.UnitID = Unit_Veri.UnitID WHERE FIND_IN_SET(@PageID, Unit_Veri.Path);";
				list = con.Query<Unit>(sqlCommand, new { PageID }).ToList();
			}

			#region Shutter

			// Only shutter units with ShutterSelected exactly true get their shutter data, costing
			// two extra queries each. ShutterChange turns true while fewer than MoveTime seconds
			// have passed since MoveStart: with MoveTime 20 and a start 12 seconds ago it is true,
			// and a null MoveStart makes it false.
			foreach (Unit unit in list.Where(x => x.ShutterMode))
			{
				if (unit.ShutterSelected != true) continue;

				// Reads the settings for a shutter
				ShutterSettings ssetting;

				using (MySqlConnection con = new MySqlConnection(ConfigurationManager.ConnectionStrings["RemoteControl"].ConnectionString))
				{
					string sqlCommand = "SELECT Shutter.* FROM `Shutter` WHERE `Shutter`.UnitID = @UnitID;";
					ssetting = con.Query<ShutterSettings>(sqlCommand, new { unit.UnitID }).FirstOrDefault();
				}

				// Reads the ports that should be activated or deactivated
				ShutterPorts ports;

				using (MySqlConnection con = new MySqlConnection(ConfigurationManager.ConnectionStrings["RemoteControl"].ConnectionString))
				{
					string sqlCommand = "SELECT Shutter_Ports.* FROM `Shutter_Ports` WHERE `Shutter_Ports`.UnitID = @UnitID;";
					ports = con.Query<ShutterPorts>(sqlCommand, new { unit.UnitID }).FirstOrDefault();
				}

				// Calculate the shutter times
				unit.ShutterChange = ssetting.MoveStart != null && (DateTime.Now - ssetting.MoveStart.Value).TotalMilliseconds <
				(ssetting.MoveTime.Value * 1000);

				// Map the ports in a list
				unit.ShutterPorts = new List<int>();

				// Ports is a comma list such as '3,5', giving [3, 5]; int.Parse accepts
				// surrounding spaces but throws FormatException on an empty entry, such as one
				// left by a trailing comma.
				foreach (string port in ports.Ports.Split(',').ToList())
				{
					unit.ShutterPorts.Add(int.Parse(port));
				}
			}

			#endregion

			StaticLogging.Log(LogLevel.Debug, $"{nameof(GetUnits)} Reached End", PossibleEvents.END);

			return list;
		}

		/// <summary>
		/// Reads sensor ids for each unit
		/// </summary>
		/// <param name="pid"></param>
		/// <returns></returns>
		public static List<Unit> GetSensors(int pid)
		{
			List<Unit> units;

			using (MySqlConnection con = new MySqlConnection(ConfigurationManager.ConnectionStrings["RemoteControl"].ConnectionString))
			{
				// Finds every unit that has pid in any of its four sensor slots; the rows carry
				// only UnitID.
				string sqlCommand = "SELECT Sensors.UnitID FROM `Sensors` where `Sensors`.SensorID_1 = @pid or `Sensors`.SensorID_2 = @pid or `Sensors`.SensorID_3 = @pid or `Sensors`.SensorID_4 = @pid;";
				units = con.Query<Unit>(sqlCommand, new { pid }).ToList();
			}

			#region Sensors

			foreach (Unit unit in units)
			{
				// Reads all sensors for the unit
				Sensors sensor;

				using (MySqlConnection con = new MySqlConnection(ConfigurationManager.ConnectionStrings["RemoteControl"].ConnectionString))
				{
					string sqlCommand = "SELECT Sensors.SensorID_1,Sensors.SensorID_2,Sensors.SensorID_3,Sensors.SensorID_4 FROM Sensors WHERE Sensors.UnitID = @UnitID;";
					sensor = con.Query<Sensors>(sqlCommand, new { unit.UnitID }).FirstOrDefault();
				}

				// Loading all sensors for the unit to show on unit
				using (MySqlConnection con = new MySqlConnection(ConfigurationManager.ConnectionStrings["RemoteControl"].ConnectionString))
				{
					// The Sensors row itself is the parameter object, so its SensorID_1 to
					// SensorID_4 fill the four placeholders; Query<int> keeps the first column of
					// each shown sensor row, in Order.
					string sqlCommand = "SELECT Sensors_Data.* FROM `Sensors_Data` WHERE `Sensors_Data`.`ID` IN (@SensorID_1,@SensorID_2,@SensorID_3,@SensorID_4) AND `Show` = true ORDER BY `Order` ASC;";
					unit.Sensors = con.Query<int>(sqlCommand, sensor).ToList();
				}
			}

			#endregion

			return units;
		}

		/// <summary>
		/// Reads all Charts of montored units
		/// </summary>
		/// <param name="pid"></param>
		/// <returns></returns>
		public static List<Chart> GetChart(int pid)
		{
			List<Chart> charts = new List<Chart>();

			#region Charts

			using (MySqlConnection con = new MySqlConnection(ConfigurationManager.ConnectionStrings["RemoteControl"].ConnectionString))
			{
				// UNION combines charts linked to pid as a unit with those linked to it as a
				// sensor and drops duplicate rows, so a chart linked both ways appears once.
				string sqlCommand = "SELECT Chart.* From Chart JOIN Chart_Link ON Chart.ID = Chart_Link.ChartID WHERE Chart_Link.UnitID = @pid UNION SELECT Chart.* From Chart JOIN Chart_Sensor_Link ON Chart.ID = Chart_Sensor_Link.ChartID WHERE Chart_Sensor_Link.SensorID = @pid;";
				charts = con.Query<Chart>(sqlCommand, new { pid }).ToList();
			}

			if (charts.Count == 0) return charts;

			foreach (Chart chart in charts)
			{
				if (chart.Timespan == "day")
				{
					using (MySqlConnection con = new MySqlConnection(ConfigurationManager.ConnectionStrings["PiLog"].ConnectionString))
					{
						// Value and SourceTable go into the SQL text itself, not in as parameters,
						// so each must be a valid column expression and table name. Rows are
						// grouped into blocks of five minutes: MINUTE DIV 5 puts minutes 10 to 14
						// into block 2.
						string sqlCommand = $"SELECT unix_timestamp(date_format(concat(CURRENT_DATE,' ', MOD(5 * ROUND(MINUTE(SERVER_TIME)/5),60), ':', '00'), '%Y-%m-%d %H:%i')) AS `label`, CURRENT_DATE AS 'time', 1 AS 'CHECK', {chart.Value} AS 'Chart' FROM `{chart.SourceTable}` WHERE CURRENT_DATE = SERVER_TIME GROUP BY MINUTE(SERVER_TIME) DIV 5 ORDER BY `label` ASC";
						// Each row is dynamic and keyed by its label column; ToDictionary throws
						// ArgumentException if two rows share a label.
						chart.Values = con.Query(sqlCommand).ToDictionary(row => row.label, row => row.Chart);
					}
				}
				else
				{
					using (MySqlConnection con = new MySqlConnection(ConfigurationManager.ConnectionStrings["PiLog"].ConnectionString))
					{
						// With Avg 'TIME', every distinct second of SERVER_TIME becomes its own
						// group, labelled with a Unix timestamp; any other Avg gives one averaged
						// row per calendar date, labelled with the date.
						string sqlCommand = $"SELECT {(chart.Avg == "TIME" ? "unix_timestamp(date_format(SERVER_TIME, \"%Y-%m-%d %H:%i: %s\")) as 'label'" : "DATE(SERVER_TIME) AS 'label'")}, COUNT(`ID`) AS 'CHECK', AVG({chart.Value}) AS 'Chart' FROM `{chart.SourceTable}` GROUP BY {(chart.Avg == "TIME" ? "label" : "DATE(`SERVER_TIME`)")} ORDER BY `label` ASC;";
						chart.Values = con.Query(sqlCommand).ToDictionary(row => row.label, row => row.Chart);
					}
				}
			}

			#endregion

			return charts;
		}

		/// <summary>
		/// Sets a unit state
		/// </summary>
		/// <param name="unit">state data</param>
		public static void SetUnitState(SetUnitState unit)
		{
			StaticLogging.Log(LogLevel.Debug, $"arrived at method {nameof(SetUnitState)} with Parameter: ", PossibleEvents.START);

			// Only the exact text 'true' switches on; 'True', null or anything else means off.
			bool setState = unit.SetState == "true"; // set the desired state as bool

			bool isShutterUnit = unit.ShutterMode == true;
			bool isTrendSettingUnit = false;
			bool isSetHeightUnit = false;

			// define onPi by usage of Aruduino to device new states by using the HardwareAbstraction class.
			var piFaceDigitalUsed = ((unit.Device == "PiFaceDigital" && ConfigurationManager.AppSettings["onPi"] == "true") || unit.Device == "Arduino");

			// The inverse of setState: switching on gives false, which later adds the travelled
			// percentage to LastHeight, while switching off subtracts it.
			bool shutterDir = (setState) ? false : true;

			int shutterPort0 = 0;
			int shutterPort1 = 0;

			// A null TrendSupport leaves the unit a plain, non-trend unit.
			if (unit.TrendSupport != null)
			{
				isTrendSettingUnit = (bool)unit.TrendSupport;
			}

			#region Change Unit State

			// Update the database with the new unit state
			using (MySqlConnection con = new MySqlConnection(ConfigurationManager.ConnectionStrings["RemoteControl"].ConnectionString))
			{
				// default setting of unit state
				string sqlCommand = "UPDATE Units Set Units.State=@State WHERE Units.UnitID = @UnitID;";
                // The new state is stored before any hardware is touched, and it stays stored even
                // if the device call below fails.
                con.Execute(sqlCommand, new { State = setState, unit.UnitID });
			}

			// trend heavy implementation
			if (isTrendSettingUnit)
			{
				using (MySqlConnection con = new MySqlConnection(ConfigurationManager.ConnectionStrings["RemoteControl"].ConnectionString))
				{
					string sqlCommand = "UPDATE Trend SET Trend.Number = @Trend, Trend.Rev = @Rev  WHERE Trend.UnitID = @UnitID;";
                    con.Execute(sqlCommand, new { unit.Trend, unit.Rev, unit.UnitID });
				}
			}

			#endregion

			#region Set Unit State

			// Set the state for the device on the pin
			if (piFaceDigitalUsed)
			{
				// SetState reports failure by returning false; the failure is only logged as a
				// warning, and the database is not reverted.
				if (!HardwareAbstraction.SetState(state: setState, unitID: unit.UnitID))
				{
					StaticLogging.Log(LogLevel.Warn, $"{CodingTools.VariableName(() => piFaceDigitalUsed)}:{piFaceDigitalUsed} - IO-Device setstate execution failed.", PossibleEvents.ID1);
				}
			}

			#endregion

			#region Socket

			// These stay null and empty unless the unit is a socket device, so in that case only
			// trend units pass the next check.
			string type = null;
			string typeID = null;
			string randCode = String.Empty;

			if (unit.Device == "Socket")
			{
				using (MySqlConnection con = new MySqlConnection(ConfigurationManager.ConnectionStrings["RemoteControl"].ConnectionString))
				{
					string sqlCommand = "SELECT Socket.* FROM `Socket` WHERE `Socket`.UnitID = @UnitID;";
					Models.Socket sock = con.Query<Models.Socket>(sqlCommand, new { unit.UnitID }).FirstOrDefault();

					type = sock.Device;
					// DeviceID wins; when it is null, the numeric CodeID is used, and only a value
					// that parses as an integer is later used as a host.
					typeID = sock.DeviceID ?? sock.CodeID.ToString();

					// Get Rand-Number for request
					Random random = new Random();
					randCode = random.Next(0, 999).ToString();
				}
			}

			if (type == "Raspberry" || isTrendSettingUnit)
			{
				// Checks if special unit setting is set, otherwise its a command unit
				int host;
				// A null ShutterMode fails this test just as true does, so only units marked
				// non-shutter send a command. A trend unit that is not a socket device has a null
				// typeID, so TryParse fails and nothing is sent.
				if (unit.ShutterMode == false && Int32.TryParse(typeID, out host))
				{
					// Find the socket value
					string actionValue = unit.ActionMode == "one" ? "2" : "1";
					string setValue = setState ? actionValue : "0";
					XmlSerializer TCPPackegSerializer = new XmlSerializer(typeof(Packeg));

					// Create Package for socket
					Packeg package = new Packeg
					{
						Kind = (int)Packeg.Art.Cmd,
						Day = null,
						Time = null,
						Cmd = randCode,
						Param = unit.UnitID.ToString(),
						Data = setValue
					};

					var tw = new StringWriter();
					TCPPackegSerializer.Serialize(tw, package);
					string queryString2 = tw.ToString();

					// The timestamp is stored before sending, so a quick reply already finds it in
					// SocketCallback, which looks it up by the integer value of Param; the two
					// keys must therefore agree. It is stored even when no command goes out below.
					SocketCallbackTimestamp[package.Int_Param] = DateTime.Now;

					if (unit.Internet == false && isTrendSettingUnit)
					{
						// no command is sent for offline trend units
					}
					else
					{
						// send command to socket
						if (SocketHelper.Send(host, tcpMessage: queryString2))
							StaticLogging.Log(LogLevel.Debug, $"Change {nameof(setValue)} to '{setValue}' with {host} {SocketCallbackHash.Count} {queryString2}.", PossibleEvents.ID2);
					}
				}

				// Reads the settings for a shutter
				ShutterSettings ssetting;

				// Shutter settings and ports are read for every unit in this branch but used only
				// when the unit is a shutter; a missing row leaves them null.
				using (MySqlConnection con = new MySqlConnection(ConfigurationManager.ConnectionStrings["RemoteControl"].ConnectionString))
				{
					string sqlCommand = "SELECT Shutter.* FROM `Shutter` WHERE `Shutter`.UnitID = @UnitID;";
					ssetting = con.Query<ShutterSettings>(sqlCommand, new { unit.UnitID }).FirstOrDefault();
				}

				// Reads the ports that should be activated and/or deactivated
				ShutterPorts ports;

				using (MySqlConnection con = new MySqlConnection(ConfigurationManager.ConnectionStrings["RemoteControl"].ConnectionString))
				{
					string sqlCommand = "SELECT Shutter_Ports.* FROM `Shutter_Ports` WHERE `Shutter_Ports`.UnitID = @UnitID;";
					ports = con.Query<ShutterPorts>(sqlCommand, new { unit.UnitID }).FirstOrDefault();
				}

				// Checks the current timestamps for the height
				if (isShutterUnit)
				{
					// MoveTime 20 s and 5 s since MoveStart give part 5000 and rest 25, so
					// LastHeight rises by 25 when switching on and falls by 25 when switching off;
					// past the full MoveTime, rest is capped at 100. A previous target Height of
					// 100 or 0 sets LastHeight to that value instead.
					if (ssetting.MoveStart != null && ssetting.MoveTime != null)
					{
						// Calculates percentages out of timestamps
						double part = (DateTime.Now - ssetting.MoveStart.Value).TotalMilliseconds;
						double rest = (part > (ssetting.MoveTime.Value * 1000)) ? 100 : ((part / 1000) * 100) / ssetting.MoveTime.Value;

						if (ssetting.Height == 100) // | on shutter
						{
							ssetting.LastHeight = 100;
						}
						else if (ssetting.Height == 0) // &nbsp; off shutter
						{
							ssetting.LastHeight = 0;
						}
						else // just count intopolation of the height to cross different movings
						{
							ssetting.LastHeight = ssetting.LastHeight + (((shutterDir == false) ? rest : -rest));
						}
					}

					// A short click stores no start time, so the next call skips the interpolation
					// above.
					ssetting.MoveStart = unit.ShortClick ? null : DateTime.Now;
					ssetting.Height = unit.Height ?? 0;
					ssetting.ShortClick = unit.ShortClick;

					// Setting timestamps
					using (MySqlConnection con = new MySqlConnection(ConfigurationManager.ConnectionStrings["RemoteControl"].ConnectionString))
					{
						// The database clock sets MoveStart through CURRENT_TIMESTAMP, and only
						// the fixed text NULL or CURRENT_TIMESTAMP enters the SQL; the other
						// values are parameters.
						string sqlCommand = $"UPDATE Shutter SET MoveStart = {(ssetting.MoveStart == null ? "NULL" : "CURRENT_TIMESTAMP")}, LastHeight = @LastHeight, Height = @Height, ShortClick = @ShortClick WHERE Shutter.UnitID = @UnitID;";
	                    con.Execute(sqlCommand, new { ssetting.LastHeight, ssetting.Height, ssetting.ShortClick, unit.UnitID });
					}

					if (setState == true)
					{
						shutterPort0 = ports.Up;
						shutterPort1 = ports.Down;
					}
					else
					{
						shutterPort0 = ports.Down;
						shutterPort1 = ports.Up;
					}
				}
			}

			#endregion

			#region Request Pin

			// RequestState is reset to 'not started' first, so an older 'true' cannot end the wait
			// at once; the method then returns without waiting for the thread.
			if (unit.StateRequestPin == true)
			{
				using (MySqlConnection con = new MySqlConnection(ConfigurationManager.ConnectionStrings["RemoteControl"].ConnectionString))
				{
					string sqlCommand = "UPDATE Units SET Units.RequestState = 'not started' WHERE Units.UnitID = @UnitID;";
                    con.Execute(sqlCommand, new { unit.UnitID });
				}

				// A new Thread is a foreground thread by default, so it can keep the process alive
				// for up to about 30 seconds. It polls RequestState every 150 ms; on 'true' it
				// switches the device off through HardwareAbstraction and stores State as true.
				Thread RESTThread = new Thread(() =>
				{
					DateTime runtime = DateTime.Now;
					string status;

					while (true)
					{
						using (MySqlConnection con = new MySqlConnection(ConfigurationManager.ConnectionStrings["RemoteControl"].ConnectionString))
						{
							string sqlCommand = "SELECT Units.RequestState FROM `Units` WHERE `Units`.UnitID = @UnitID;";
							status = con.Query<string>(sqlCommand, new { unit.UnitID }).FirstOrDefault();
						}

						if (status == "true")
						{
							HardwareAbstraction.SetState(state: false, unitID: unit.UnitID);

							using (MySqlConnection con = new MySqlConnection(ConfigurationManager.ConnectionStrings["RemoteControl"].ConnectionString))
							{
								string sqlCommand = "UPDATE Units SET Units.State = @State WHERE Units.UnitID = @UnitID;";
                                con.Execute(sqlCommand, new { State = true, unit.UnitID });
							}

							break;
						}

						// After 30 seconds without 'true', the thread ends and leaves the row as
						// it is.
						if ((DateTime.Now - runtime).TotalSeconds > 30)
						{
							break;
						}

						Thread.Sleep(150);
					}
				});

				RESTThread.Start();
			}

			#endregion
		}

		/// <summary>
		/// Starts the update process
		/// </summary>
		public static void StartUpdate()
		{
			// cmd /c runs ProcessHandler.exe, found through the working directory or PATH, and
			// then exits; nothing waits on the returned Process.
			Process.Start(fileName: "cmd", arguments: "/c ProcessHandler.exe /silent");
		}

		/// <summary>
		/// Checks if a page infobanner is available or not
		/// </summary>
		/// <param name="pageID"></param>
		/// <returns></returns>
		public static bool InfoBannerAvailable(int pageID)
		{
			var available = false;

			using (MySqlConnection con = new MySqlConnection(ConfigurationManager.ConnectionStrings["RemoteControl"].ConnectionString))
			{
				string sqlCommand = "SELECT InfoBanner FROM `Pages` WHERE `Pages`.ID = @ID;";
				var infoBanner = con.Query<string>(sqlCommand, new { ID = pageID }).FirstOrDefault();
				// A page with any non-null InfoBanner counts, even an empty string; a missing page
				// gives false.
				available = infoBanner != null;
			}

			return available;
		}

		/// <summary>
		/// Callback method for socket based devices
		/// </summary>
		/// <param name="receivedData">received messages</param>
		/// <param name="receivedPackeg">received package</param>
		/// <param name="client">current client information</param>
		/// <param name="listenPort">current port</param>
		/// <param name="listenIPAddress">current ip address</param>
		/// <param name="sentPackeg">send package</param>
		/// <returns>string value to check if an response is needed or not</returns>
		public static string SocketCallback(string receivedData, Packeg receivedPackeg, System.Net.Sockets.TcpClient client, int listenPort, string listenIPAddress, ref Packeg sentPackeg)
		{
			// Stays 'Unknow' when the reply is for an untracked unit or the wait times out.
			string returnValue = "Unknow";

			// Parallel.Invoke with a single action runs it and blocks until it finishes, so
			// returnValue is final when the method returns; a plain return inside only leaves the
			// lambda.
			Parallel.Invoke(() =>
			{
				#region padding calculation & state update

				// The unit state is updated from '0025' or '0053' for every package, tracked or
				// not.
				if (receivedPackeg.Data == "0025")
				{
					using (MySqlConnection con = new MySqlConnection(ConfigurationManager.ConnectionStrings["RemoteControl"].ConnectionString))
					{
						string sqlCommand2 = "UPDATE Units SET Units.State = true WHERE Units.UnitID = @UnitID";
                        con.Execute(sqlCommand2, new { UnitID = receivedPackeg.Int_Param });
					}
				}
				else if (receivedPackeg.Data == "0053")
				{
					using (MySqlConnection con = new MySqlConnection(ConfigurationManager.ConnectionStrings["RemoteControl"].ConnectionString))
					{
						string sqlCommand3 = "UPDATE Units SET Units.State = false WHERE Units.UnitID = @UnitID";
                        con.Execute(sqlCommand3, new { UnitID = receivedPackeg.Int_Param });
					}
				}

				#endregion

				// Only answers to requests sent by this service are tracked
				if (!SocketCallbackTimestamp.ContainsKey(Convert.ToInt32(receivedPackeg.Param)))
				{
					return;
				}

				// Fills missing keys below Param with empty values: with 2 entries and Param 5,
				// keys 2, 3 and 4 are added, and TryAdd leaves any existing key alone.
				if (Convert.ToInt32(receivedPackeg.Param) > SocketCallbackHash.Count)
				{
					for (int i = SocketCallbackHash.Count; i < Convert.ToInt32(receivedPackeg.Param); i++)
					{
						SocketCallbackHash.TryAdd(i, String.Empty);
					}
				}

				SocketCallbackHash[Convert.ToInt32(receivedPackeg.Param)] = receivedPackeg.Data;

				DateTime value;
				Random random = new Random();

				// The body runs at least once, so even a reply that is already set is first
				// checked against the timeout. The limit is 500 + 5 × r ms, with r from 0 to 998,
				// so it falls between 500 and 5490 ms after the command; once it passes, both
				// entries are removed and the reply is dropped.
				do
				{
					if (SocketCallbackTimestamp.TryGetValue(Convert.ToInt32(receivedPackeg.Param), out value))
					{
						if ((DateTime.Now - value).TotalMilliseconds > (500 + (5 * random.Next(0, 999))))
						{
							SocketCallbackHash[Convert.ToInt32(receivedPackeg.Param)] = String.Empty;
							SocketCallbackHash.TryRemove(Convert.ToInt32(receivedPackeg.Param), out _);
							SocketCallbackTimestamp.TryRemove(Convert.ToInt32(receivedPackeg.Param), out _);
							return;
						}
					}
				}
				while (SocketCallbackHash[Convert.ToInt32(receivedPackeg.Param)] == String.Empty);

				// '0025' answers 'rd', '0053' answers 'ru', and any other value gives 'Unknow'.
				if (SocketCallbackHash[Convert.ToInt32(receivedPackeg.Param)] == "0025")
				{
					returnValue = "rd";
				}
				else if (SocketCallbackHash[Convert.ToInt32(receivedPackeg.Param)] == "0053")
				{
					returnValue = "ru";
				}
				else
				{
					returnValue = "Unknow";
				}

				// Erase the hash value and remove the hash keypair
				SocketCallbackHash[Convert.ToInt32(receivedPackeg.Param)] = String.Empty;
				// Removing both entries means a later reply for this unit is ignored until
				// SetUnitState records a new command.
				SocketCallbackHash.TryRemove(Convert.ToInt32(receivedPackeg.Param), out _);
				SocketCallbackTimestamp.TryRemove(Convert.ToInt32(receivedPackeg.Param), out _);
			});

			return returnValue;
		}
	}
}
