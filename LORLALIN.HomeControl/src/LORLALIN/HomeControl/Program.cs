/*
 * Runs a console host that links a serial-attached radio controller, a MySQL database and a Nancy
 * web server. Main checks for updates, verifies the database, creates missing tables, opens the
 * serial port and starts the web server, then blocks reading serial lines. $RC lines update a
 * unit's stored state, $VW,WS lines store weather data and $VW,RS lines store room-sensor
 * readings. Meanwhile a one-shot timer callback turns due timers and countdowns into
 * switching_states_queue rows and then drains that queue to the serial port. The field lastInc is
 * shared by both paths so that an RC payload matching the last command can be discarded.
 */
using Dapper;
using MySql.Data.MySqlClient;
using Nancy.Hosting.Self;
using LORLALIN.HomeControl.Data;
using LORLALIN.Tools;
using LORLALIN.Updater;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Timers;

namespace LORLALIN.HomeControl
{
    class Program
    {
        /// <summary>
        /// One-shot timer that the tick handler re-arms itself; Interval is in milliseconds from
        /// DoWorkCheckInterval. A missing setting converts to 0, which Timer rejects, and a
        /// non-numeric one throws, so the setting must be a positive integer or type initialization
        /// fails.
        /// </summary>
        static readonly System.Timers.Timer SQLWatchDogTimer = new System.Timers.Timer
        {
            AutoReset = false,
            Enabled = false,
            Interval = Convert.ToInt32(ConfigurationManager.AppSettings.Get("DoWorkCheckInterval"))
        };

        /// <summary>
        /// Serial link at 115200 baud, 8 data bits, no parity and one stop bit, on the port named
        /// by SerialInterface. The main loop reads from it and the timer callback writes to it.
        /// </summary>
        static readonly SerialPort SerialConsole = new SerialPort
        {
            Parity = Parity.None,
            DataBits = 8,
            StopBits = StopBits.One,
            PortName = ConfigurationManager.AppSettings.Get("SerialInterface"),
            BaudRate = 115200
        };

        /// <summary>
        /// Last RC payload seen, in the F/0 form that SetRcCommandState decodes (CheckToDoList
        /// appends a carriage return). An incoming payload equal to it is discarded. It is written
        /// by the timer thread and by the main loop.
        /// </summary>
        private static string lastInc = string.Empty;
        /// <summary>
        /// Sensors already warned about for low battery, so each sensor ID is reported once until
        /// its voltage recovers.
        /// </summary>
        private static SensorError SensorLowBatt = new SensorError();

        static void Main(string[] args)
        {
            // The assembly version is shown in the banner and also sent as the local version to
            // the update check.
            Globe.LocalVersion = Assembly.GetExecutingAssembly().GetName().Version;
            Console.WriteLine("**********************************************************************");
            Console.WriteLine("*  ___ _  _____ ___   _  _                ___         _           _  *");
            Console.WriteLine("* / __| |/ / _ ) _ ) | || |___ _ __  ___ / __|___ _ _| |_ _ _ ___| | *");
            Console.WriteLine("* \\__ \\ ' <| _ \\ _ \\_| __ / _ \\ '  \\/ -_) (__/ _ \\ ' \\  _| '_/ _ \\ | *");
            Console.WriteLine("* |___/_|\\_\\___/___(_)_||_\\___/_|_|_\\___|\\___\\___/_||_\\__|_| \\___/_| *");
            Console.WriteLine($"*                                                   Version: {Globe.LocalVersion} *");
            Console.WriteLine("**********************************************************************");
            Console.WriteLine();

            // Only the first argument is read: --debug in any letter case enables debug output,
            // and anything else prints help and exits before any setup.
            if (args.Length > 0)
            {
                switch (args[0].ToLower())
                {
                    case "--debug":
                        {
                            Globe.DebugMode = true;
                            break;
                        }
                    default:
                        {
                            Console.WriteLine("==============================[Hilfe]=============================");
                            Console.WriteLine("--debug");
                            Console.WriteLine("   Gibt zahlreiche Debuginformationen in der Console aus.");
                            Console.WriteLine("==================================================================");
                            return;
                        }
                }
            }

            // The UpdateTemp folder, if present, is cleaned on each start before the update check
            // runs.
            if (Directory.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UpdateTemp")))
            {
                Files.CleanFolder(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UpdateTemp"), true);
            }

            Message.Write(new InfoMessage($"HomeControl im {(Globe.DebugMode ? "Debugmode" : "Silentmode")} gestartet."));

            // CheckUpdate catches its own errors, so a failed update check does not stop startup.
            CheckUpdate();

            //Open connection to database and close it
            Message.Write(new DebugMessage("Prüfe die MySQL-Datenbank Verbindung."));

            // Opens and at once disposes a connection only to prove the connection string works;
            // on failure Main returns and nothing else starts.
            try
            {
                using (MySqlConnection con = new MySqlConnection(Globe.ConnectionString))
                {
                    con.Open();
                }
                Message.Write(new DebugMessage("Die MySQL-Datenbank Verbindung konnte erfolgreich hergestellt werden."));
            }
            catch (Exception ex)
            {
                Message.Write(new ErrorMessage($"MySQL-Datenbank - {ex.Message}"));
                return;
            }

            //Check all needed Tables
            Message.Write(new DebugMessage($"Prüfen ob in der Datenbank alle Tabellen, Views und Funktionen vorhanden sind. Bei Bedarf wird erstellt...."));

            // Tables that must exist. CheckDatabaseOBJ passes each absent one to
            // CreateDBObj.Table, so an empty database is set up on first run.
            List<string> dbTables = new List<string> { "countdown", "countdown_unit", "group", "group_unit", "page", "room_sensors", "switching_states_queue", "timer", "timer_unit", "unit", "page_unit" };
            CheckDatabaseOBJ(new dataBaseTables(dbTables));

            //Init WatchDog
            SQLWatchDogTimer.Elapsed += SQLWatchDogTimer_Tick;

            //Connect / Init Serialport
            if (!SerialConsole.IsOpen)
            {
                try
                {
                    // An open failure ends the process with exit code 0, as does a web server
                    // failure below.
                    SerialConsole.Open();
                    Message.Write(new DebugMessage($"Serielle Console geöffnet."));
                }
                catch (Exception ex)
                {

                    Message.Write(new ErrorMessage($"Serielle Console - {ex.Message}"));
                    Environment.Exit(0);
                }
            }

            //Init WebServer
            try
            {
                // Globe.ListeningURL supplies the single address Nancy listens on.
                Globe.NancyHost = new NancyHost(new Uri[] { Globe.ListeningURL });
                Globe.NancyHost.Start();
                Message.Write(new InfoMessage("****************************************************"));
                Message.Write(new InfoMessage($"* Websever unter {Globe.ListeningURL.OriginalString} gestartet. *"));
                Message.Write(new InfoMessage("****************************************************"));
            }
            catch (Exception ex)
            {
                Message.Write(new ErrorMessage($"Webserver - {ex.Message}"));
                Environment.Exit(0);
            }

            // Ticks start only after the serial port and web server are up, so the first queue
            // drain writes to an open port.
            SQLWatchDogTimer.Enabled = true;

            //Main Loop
            Message.Write(new DebugMessage($"Gehe in Schleife und warte auf Input."));

            // Runs until the process ends; an exception from ReadLine or a handler is not caught
            // here and ends Main.
            while (true)
            {
                // ReadLine blocks until the port's newline text arrives; an empty line is skipped.
                string Input = SerialConsole.ReadLine();

                if (Input.Length > 0)
                {
                    Message.Write(new DebugMessage($"Input von der Seriellen Console: {Input}"));

                    // The prefixes are tested independently; a line that matches none is only
                    // logged.
                    if (Input.StartsWith("$RC"))
                    {
                        Message.Write(new DebugMessage($"Erkannt als Funk-Dosen Steuersignal!"));
                        // The whole line is passed, and the handler takes the text after the first
                        // comma.
                        SetRcCommandState(Input);
                    }

                    if (Input.StartsWith("$VW"))
                    {
                        if (Input.StartsWith("$VW,WS"))
                        {
                            Message.Write(new DebugMessage($"Erkannt als Wetterdaten!"));
                            SetWeatherData(Input);
                        }

                        if (Input.StartsWith("$VW,RS"))
                        {
                            Message.Write(new DebugMessage($"Erkannt als Room Sensor Daten!"));

                            // One connection serves both the insert and the room lookup for the
                            // warning.
                            using (MySqlConnection con = new MySqlConnection(Globe.ConnectionString))
                            {
                                Sensor sensor = ITools.SerialToSensor(Input);
                                SetRoomSensorData(con, sensor);

                                // This check also runs when SetRoomSensorData discarded the
                                // reading for a foreign house code. The threshold is inclusive:
                                // 3.4 V counts as low, 3.41 V does not.
                                if (sensor.BattVolt <= 3.4)
                                {
                                    // Warns once per sensor ID. With readings of 3.3, 3.3, 3.6 and
                                    // 3.2 V, the first and last warn, the second is silent, and
                                    // 3.6 removes the entry so a later low reading warns again.
                                    if (!SensorLowBatt.Sensors.Select(x => x.ID).ToList().Contains(sensor.ID))
                                    {
                                        SensorLowBatt.Sensors.Add(sensor);
                                        Message.Write(new ErrorMessage($"ACHTUNG! Der Sensor in den Raum {ITools.GetSensorRoom(con, sensor.ID)} meldet eine Akkuspannung von {sensor.BattVolt}Volt"));
                                    }
                                }
                                else
                                {
                                    SensorLowBatt.Sensors.RemoveAll(x => x.ID == sensor.ID);
                                }
                            }
                        }
                    }
                }
            }
        }



        /// <summary>
        /// Stores the updater's result in Globe.Update and logs the release notes line by line when
        /// a newer version is reported. Any exception is only logged, and Globe.LastUpdatecheck is
        /// set even after a failure.
        /// </summary>
        public static void CheckUpdate()
        {
            Message.Write(new DebugMessage("Prüfen auf verfügbare Update..."));

            try
            {
                Globe.Update = Updater.Updater.CheckUpdate("HomeControl", Globe.LocalVersion.ToString());

                if (Globe.Update.UpdateAvailable)
                {
                    Message.Write(new InfoMessage("Es steht ein Updates zur Verfuegung!"));
                    Message.Write(new InfoMessage($"Installierte Version: {Globe.LocalVersion} Server Version: {Globe.Update.Version}"));
                    Message.Write(new InfoMessage("=========Release Notes========="));
                    foreach (string line in Globe.Update.ReleaseNotes.Split('\n'))
                        Message.Write(new InfoMessage(line));
                    Message.Write(new InfoMessage("==============================="));
                }
                else
                {
                    Globe.Update.UpdateAvailable = false;
                    Message.Write(new DebugMessage($"Keine Updates gefunden..."));
                }
            }
            catch (Exception ex)
            {
                Message.Write(new ErrorMessage($"CheckUpdate: {ex.Message}"));
            }

            Globe.LastUpdatecheck = DateTime.Now;
        }

        /// <summary>
        /// Runs on a thread-pool thread at the same time as the serial read loop. Timers and
        /// countdowns are checked before the queue, so the commands they add go out in the same
        /// tick.
        /// </summary>
        private static void SQLWatchDogTimer_Tick(object sender, ElapsedEventArgs e)
        {
            SQLWatchDogTimer.Enabled = false;

            try
            {
                using (MySqlConnection con = new MySqlConnection(Globe.ConnectionString))
                {
                    //Check Time Switch
                    CheckTimeSwitch(con);

                    //Check Counter Switch
                    CheckCounterSwitch(con);

                    //Check ToDo List
                    CheckToDoList(con);
                }
            }
            finally
            {
                // Re-armed only after all three steps finish, also when one of them throws, so a
                // slow tick delays the next one instead of overlapping it.
                SQLWatchDogTimer.Enabled = true;
            }
        }

        /// <summary>
        /// Only the Table case acts; objects of any other type are looped over without a check or
        /// creation. All names share one connection.
        /// </summary>
        private static void CheckDatabaseOBJ(IDatabaseOBJ Obj)
        {
            using (MySqlConnection con = new MySqlConnection(Globe.ConnectionString))
            {
                foreach (string Name in Obj.Objects)
                {
                    switch (Obj.ObjectType)
                    {
                        case DatabaseOBJType.Table:
                            {
                                if (ITools.IfTableExist(con, Name))
                                {
                                    Message.Write(new DebugMessage($"{Obj.ObjectType} '{Name}' ist vorhanden."));
                                }
                                else
                                {
                                    CreateDBObj.Table(con, Name);
                                    Message.Write(new DebugMessage($"{Obj.ObjectType} '{Name}' war nicht vorhanden und wurde nun erstellt."));
                                }
                                break;
                            }
                    }
                }
            }
        }

        private static void CheckCounterSwitch(MySqlConnection con)
        {
            // job is aliased to jobid so Dapper fills JobID. Only rows with state = 1 are read,
            // and firing sets state to 0, so each countdown fires once.
            List<CounterDoWork> Inc = con.Query<CounterDoWork>("SELECT ID, Name, duration, switch, state, job AS jobid, time FROM `countdown` WHERE state = 1").ToList();
            if (Inc.Count > 0)
            {
                // One timestamp is taken so all countdowns in this tick are judged against the
                // same instant.
                DateTime timeNow = DateTime.Now;
                foreach (var item in Inc)
                {
                    // Example: Time 12:00 and Duration 00:30 fire on the first tick at or after
                    // 12:30.
                    if (timeNow >= item.Time.AddTicks(item.Duration.Ticks))
                    {
                        Message.Write(new DebugMessage($"Countdown ({item.Name}) hat ein Ereignis ausglöst"));
                        // Convert.ToBoolean treats any nonzero Switch as on, so a value of 2 also
                        // switches on.
                        SetInTodoTableFromCounter(con, item.ID, Convert.ToBoolean(item.Switch));
                    }
                }
            }
        }

        /// <summary>
        /// Queues one 'RC' row for each enabled unit linked to the countdown whose stored state
        /// differs from the target, then sets the countdown's state to 0. The unit filter uses the
        /// opposite value (target on selects state 0), so units already in the target state are
        /// skipped. The countdown is cleared even when no unit qualifies.
        /// </summary>
        private static void SetInTodoTableFromCounter(MySqlConnection con, int CounterID, bool state)
        {
            List<UnitsDoWork> Map = con.Query<UnitsDoWork>(
                @"SELECT 
	                                                        unit.c1 as HouseCode, unit.c2 as Dose
                                                        FROM 
	                                                        `countdown_unit`
                                                        JOIN 
	                                                        `unit` ON (countdown_unit.uid = unit.id)
                                                        WHERE 
	                                                        countdown_unit.cid = @TimerId AND unit.state = @State AND unit.enabled = 1",
                new
                {
                    TimerId = CounterID,
                    State = state ? 0 : 1
                }).ToList();

            if (Map.Count > 0)
            {
                foreach (var item in Map)
                {
                    // The parameter is spelled HoseCode in both the SQL and the object, and the
                    // two must stay matched.
                    con.Execute("INSERT INTO `switching_states_queue` (`Date`,FUNCTION,HouseCode,Dose,Switch) VALUES (@TimeStamp,'RC',@HoseCode,@Dose,@State)",
                    new
                    {
                        TimeStamp = DateTime.Now,
                        HoseCode = item.HouseCode,
                        Dose = item.Dose,
                        State = state ? 1 : 0
                    });
                }
            }

            con.Execute("UPDATE `countdown` SET STATE = 0 WHERE ID = @id", new { id = CounterID });
        }

        /// <summary>
        /// Switches timers on and off by weekday and time of day, saving the timer state so each
        /// transition queues commands once. On must be earlier than Off on the same day: with On
        /// 22:00 and Off 06:00, no time passes both on-tests.
        /// </summary>
        private static void CheckTimeSwitch(MySqlConnection con)
        {
            List<TimerDoWork> Inc = con.Query<TimerDoWork>("Select ID, Name, `on`, off, days, state from timer where enabled = 1 and deleted = 0").ToList();
            if (Inc.Count > 0)
            {
                // A malformed Days, On or Off value throws out of the whole tick, so the remaining
                // timers, the countdowns and the queue wait for the next tick.
                foreach (var item in Inc)
                {
                    // Days holds DayOfWeek numbers, 0 = Sunday to 6 = Saturday; for example,
                    // "1,2,3,4,5" means weekdays. An empty field (no weekday) never switches on.
                    List<int> days = item.Days.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(y => int.Parse(y)).ToList();

                    TimeSpan timeNow = DateTime.Now.TimeOfDay;

                    if (days.Contains((int)DateTime.Now.DayOfWeek))
                    {
                        // Example: Days 1,2,3,4,5, On 07:00, Off 08:00 and state off. On Monday at
                        // 07:05 the ON branch runs; at 08:00 or later, with state on, the OFF
                        // branch runs.
                        if (timeNow >= TimeSpan.Parse(item.On) && !item.State && timeNow < TimeSpan.Parse(item.Off))
                        {
                            Message.Write(new DebugMessage($"Timer ({item.Name}) hat ein ON Ereignis ausglöst (Time)"));
                            SetInTodoTableFromTimer(con, item.ID, true);
                            // Saving the state stops the next tick from queuing the same
                            // transition again.
                            SetTimerState(con, item.ID, true);
                        }
                        else if (timeNow >= TimeSpan.Parse(item.Off) && item.State)
                        {
                            Message.Write(new DebugMessage($"Timer ({item.Name}) hat ein OFF Ereignis ausglöst (Time)"));
                            SetInTodoTableFromTimer(con, item.ID, false);
                            SetTimerState(con, item.ID, false);
                        }
                    }
                    else if (item.State)
                    {
                        // On an unlisted day a timer that is still on is switched off, for example
                        // on Saturday with Days 1,2,3,4,5.
                        Message.Write(new DebugMessage($"Timer ({item.Name}) hat ein OFF Ereignis ausglöst (State)"));
                        SetInTodoTableFromTimer(con, item.ID, false);
                        SetTimerState(con, item.ID, false);
                    }
                }
            }
        }

        private static void SetTimerState(MySqlConnection con, int TimerID, bool state)
        {
            con.Execute("UPDATE `timer` SET STATE = @State WHERE ID = @id", new { State = state ? 1 : 0, id = TimerID });
        }

        /// <summary>
        /// Does the same unit selection and queuing as SetInTodoTableFromCounter but leaves the
        /// timer row untouched; CheckTimeSwitch stores the state through SetTimerState.
        /// </summary>
        private static void SetInTodoTableFromTimer(MySqlConnection con, int TimerID, bool state)
        {
            List<UnitsDoWork> Map = con.Query<UnitsDoWork>(
                @"SELECT 
	                                                            unit.c1 as HouseCode, unit.c2 as Dose
                                                            FROM 
	                                                            `timer_unit`
                                                            JOIN 
	                                                            `unit` ON (timer_unit.uid = unit.id)
                                                            WHERE 
	                                                            timer_unit.tid = @TimerId AND unit.state = @State AND unit.enabled = 1",
                new
                {
                    TimerId = TimerID,
                    State = state ? 0 : 1
                }).ToList();

            if (Map.Count > 0)
            {
                foreach (var item in Map)
                {
                    con.Execute("INSERT INTO `switching_states_queue` (`Date`,FUNCTION,HouseCode,Dose,Switch) VALUES (@TimeStamp,'RC',@HoseCode,@Dose,@State)",
                    new
                    {
                        TimeStamp = DateTime.Now,
                        HoseCode = item.HouseCode,
                        Dose = item.Dose,
                        State = state ? 1 : 0
                    });
                }
            }
        }

        private static void CheckToDoList(MySqlConnection con)
        {
            //Get list from db
            List<DoWork> Inc = con.Query<DoWork>("Select ID, FUNCTION, HOUSECODE, DOSE, SWITCH from switching_states_queue where DONE = 0").ToList();

            if (Inc.Count > 0)
            {
                Message.Write(new DebugMessage($"Es ist/sind {Inc.Count} Querie(s) in der Datenbank vorhanden!"));

                foreach (var item in Inc)
                {
                    // The row is marked done before the write, so a failing write does not resend
                    // it on the next tick.
                    con.Execute("UPDATE switching_states_queue SET DONE = '1' WHERE ID = @id", new { id = item.ID });
                    int dose;
                    // lastInc is set only for a numeric Dose. The house code maps 0→F and then
                    // 1→0, so 10100 becomes 0F0FF. The dose part comes from ITools.GetDoseRC and
                    // is mapped the same way, followed by 0F for on or F0 for off.
                    if (int.TryParse(item.Dose, out dose))
                        lastInc = $"{item.HouseCode.Replace('0', 'F').Replace('1', '0')}{ITools.GetDoseRC(item.Dose).Replace('0', 'F').Replace('1', '0')}{(item.Switch == 1 ? "0F" : "F0")}\r";
                    SerialConsole.Write($"@{item.Function},{item.HouseCode},{item.Dose},{item.Switch}\r");
                    Message.Write(new DebugMessage($"{item.Function},{item.HouseCode},{item.Dose},{item.Switch} an Arduino gesendet [Done]"));
                    // The unit's state is set to the sent value without any reply from the
                    // controller.
                    con.Execute("UPDATE unit SET state = @State WHERE c1 = @HousCode AND c2 = @Unit", new { HousCode = item.HouseCode, Unit = item.Dose, State = item.Switch });
                    Message.Write(new DebugMessage($"State für {item.HouseCode},{item.Dose} auf {item.Switch} in der Datenbank geupdatet."));

                    // With several rows, each send is followed by a 500 ms pause, the last one
                    // included. The sleep holds the timer thread and so delays the next tick;
                    // three rows add about 1.5 s.
                    if (Inc.Count > 1)
                        Thread.Sleep(500);
                }
            }
        }

        /// <summary>
        /// The payload is the text after the first comma and must have at least 12 characters;
        /// characters 10–11 are 0F (on) or F0 (off). Decoding maps 0→1 and then F→0. For example,
        /// 0F0FFF0FFF0F gives house code 10100 from characters 0–4, unit 2 from one plus the index
        /// of the first 1 in characters 5–9 (01000), and state 1.
        /// </summary>
        private static void SetRcCommandState(string incoming)
        {
            // With no comma in the line, the payload is empty and is rejected as invalid.
            string Payload = incoming.Split(',').ElementAtOrDefault(1) ?? string.Empty;
            // Only 0F or F0 at characters 10–11 pass; a 12-character payload ending in FF is
            // rejected.
            if (Payload.Length >= 12 && (Payload.Substring(10, 2).EndsWith("0F") || Payload.Substring(10, 2).EndsWith("F0")))
            {
                // A payload equal to the last one is dropped, so a repeated press of the same
                // button is ignored until a different payload arrives.
                if (lastInc != Payload)
                {
                    // Stored before the update, so it stays stored even if the database write
                    // throws.
                    lastInc = Payload;
                    using (MySqlConnection con = new MySqlConnection(Globe.ConnectionString))
                    {
                        // If characters 5–9 contain no 0, IndexOf returns -1 and unit 0 is
                        // written; for example FFFFF decodes to 00000.
                        con.Execute("UPDATE unit SET state = @State WHERE c1 = @HousCode AND c2 = @Unit", new { State = Payload.Substring(10, 2) == "0F" ? 1 : 0, HousCode = Payload.Substring(0, 5).Replace("0", "1").Replace("F", "0"), Unit = Payload.Substring(5, 5).Replace("0", "1").Replace("F", "0").IndexOf("1") + 1 });
                        Message.Write(new DebugMessage($"State für {Payload.Substring(0, 5).Replace("0", "1").Replace("F", "0")},{Payload.Substring(5, 5).Replace("0", "1").Replace("F", "0").IndexOf("1") + 1} auf {(Payload.Substring(10, 2) == "0F" ? 1 : 0)} in der Datenbank geupdatet."));
                    }

                }
                else
                {
                    Message.Write(new DebugMessage("Wird verworfen, eigenes oder wiederholtes Steuersignal!"));
                }
            }
            else
            {
                Message.Write(new DebugMessage("Wird verworfen, ungültiges Steuersignal!"));
            }
        }

        /// <summary>
        /// The line is split on |; fields 2, 4, 6, 8 and 10 are stored as BARO, TEMP, HUM, HELL and
        /// TAUP.
        /// </summary>
        private static void SetWeatherData(string incoming)
        {
            string[] Payload = incoming.Split('|');
            int temp;
            // Integer division sets the accepted raw range at -4099 to 5099. For example, 5100/100
            // = 51 is rejected, and -4100/100 = -41 is rejected, as are a line with fewer than 11
            // fields and a temperature that is not a number.
            if (Payload.Length < 11 || !int.TryParse(Payload[4], out temp) || temp / 100 > 50 || temp / 100 < -40)
            {
                Message.Write(new InfoMessage("Wetterdaten werden verworfen, ungültige Temperaturmessung!"));
            }
            else
            {
                using (MySqlConnection con = new MySqlConnection(Globe.ConnectionString))
                {
                    // Only field 4 is validated; the raw strings are passed and MySQL divides TEMP
                    // and TAUP by 100, so a raw 2150 is written as 21.5.
                    con.Execute(
                        "INSERT INTO weather_station (DATE, BARO, TEMP, HUM, HELL, TAUP) VALUES (@TimeStamp, @Baro, @Temp / 100, @Hum, @Hell, @Taup / 100)",
                        new
                        {
                            TimeStamp = DateTime.Now,
                            Baro = Payload[2],
                            Temp = Payload[4],
                            Hum = Payload[6],
                            Hell = Payload[8],
                            Taup = Payload[10],
                        });
                }
                Message.Write(new DebugMessage("Wetterdaten in der Datenbank geschrieben."));
            }
        }

        /// <summary>
        /// Stores a reading only when its HouseCode equals the RoomSensorHouseCode setting exactly;
        /// otherwise it is logged and dropped. DATE is the time set by the Sensor constructor, not
        /// the insert time.
        /// </summary>
        private static void SetRoomSensorData(MySqlConnection con, Sensor _sensor)
        {
            if (ConfigurationManager.AppSettings.Get("RoomSensorHouseCode") == _sensor.HouseCode)
            {
                con.Execute(
                        "INSERT INTO room_sensors (DATE, HouseCode, SenderId, Temp, Brightness, Humidity, BattVolt) VALUES (@TimeStamp, @HouseCode, @SenderId, @Temp, @Brightness, @Humidity, @BattVolt)",
                        new
                        {
                            TimeStamp = _sensor.DateTimeNow,
                            _sensor.HouseCode,
                            SenderId = _sensor.ID,
                            Temp = _sensor.Temperature,
                            _sensor.Brightness,
                            _sensor.Humidity,
                            _sensor.BattVolt
                        }
                    );

                Message.Write(new DebugMessage("Room Sensor Daten in der Datenbank geschrieben."));
            }
            else
            {
                Message.Write(new DebugMessage("Room Sensor Daten verworfen, falscher HouseCode."));
            }
        }

        /// <summary>
        /// Debug-level message. TimeStamp returns the current time at each read rather than the
        /// creation time, and DebugEnabled reads Globe.DebugMode each time.
        /// </summary>
        class DebugMessage : IMessage
        {
            public DebugMessage(string message)
            {
                Message = message;
            }

            public DateTime TimeStamp
            {
                get
                {
                    return DateTime.Now;
                }
            }

            public string Message { get; set; }

            public MessageType Type
            {
                get
                {
                    return MessageType.Debug;
                }
            }

            public bool DebugEnabled
            {
                get
                {
                    return Globe.DebugMode;
                }
            }
        }

        /// <summary>
        /// Same shape as DebugMessage, with type Info.
        /// </summary>
        class InfoMessage : IMessage
        {
            public InfoMessage(string message)
            {
                Message = message;
            }

            public DateTime TimeStamp
            {
                get
                {
                    return DateTime.Now;
                }
            }

            public string Message { get; set; }

            public MessageType Type
            {
                get
                {
                    return MessageType.Info;
                }
            }

            public bool DebugEnabled
            {
                get
                {
                    return Globe.DebugMode;
                }
            }
        }

        /// <summary>
        /// Same shape as DebugMessage, with type Error.
        /// </summary>
        class ErrorMessage : IMessage
        {
            public ErrorMessage(string message)
            {
                Message = message;
            }

            public DateTime TimeStamp
            {
                get
                {
                    return DateTime.Now;
                }
            }

            public string Message { get; set; }

            public MessageType Type
            {
                get
                {
                    return MessageType.Error;
                }
            }
            public bool DebugEnabled
            {
                get
                {
                    return Globe.DebugMode;
                }
            }
        }

        /// <summary>
        /// Wraps table names for CheckDatabaseOBJ with ObjectType Table; the list reference is
        /// stored as given.
        /// </summary>
        class dataBaseTables : IDatabaseOBJ
        {
            public dataBaseTables(List<string> Objects)
            {
                this.Objects = Objects;
            }

            public List<string> Objects { get; set; }

            public DatabaseOBJType ObjectType
            {
                get
                {
                    return DatabaseOBJType.Table;
                }
            }
        }

        /// <summary>
        /// Same shape with ObjectType Function; CheckDatabaseOBJ has no case for this type.
        /// </summary>
        class dataBaseFunction : IDatabaseOBJ
        {
            public dataBaseFunction(List<string> Objects)
            {
                this.Objects = Objects;
            }

            public List<string> Objects { get; set; }

            public DatabaseOBJType ObjectType
            {
                get
                {
                    return DatabaseOBJType.Function;
                }
            }
        }

        /// <summary>
        /// Same shape with ObjectType View; CheckDatabaseOBJ has no case for this type.
        /// </summary>
        class dataBaseView : IDatabaseOBJ
        {
            public dataBaseView(List<string> Objects)
            {
                this.Objects = Objects;
            }

            public List<string> Objects { get; set; }

            public DatabaseOBJType ObjectType
            {
                get
                {
                    return DatabaseOBJType.View;
                }
            }
        }
    }
}
