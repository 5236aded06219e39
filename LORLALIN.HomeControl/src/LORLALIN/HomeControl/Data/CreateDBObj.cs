/*
 * Creates one table of the home-control schema in MySQL. Table picks a fixed CREATE TABLE
 * statement by name and runs it through Dapper's Execute on the given connection. It returns
 * nothing, does not check whether the table exists and catches no errors, so an existence check
 * such as ITools.IfTableExist is up to the caller. Each table uses InnoDB with MySQL's utf8
 * character set.
 */
using MySql.Data.MySqlClient;
using Dapper;


namespace LORLALIN.HomeControl.Data
{
    class CreateDBObj
    {

        /// <summary>
        /// A C# string switch compares ordinally, so the name must match a case exactly:
        /// "Countdown" matches none. The statements have no IF NOT EXISTS, so MySQL rejects a call
        /// for a table that already exists, and Dapper raises that as an exception.
        /// </summary>
        public static void Table(MySqlConnection Connection, string TabelName)
        {
            string query = string.Empty;

            switch (TabelName)
            {
                case "countdown":
                    // In MySQL the number in int(11) or int(1) is only a display width and not a
                    // limit, so `switch`, `state` and `job` still store the full int range.
                    query = @"CREATE TABLE `countdown` (
                              `id` int(11) NOT NULL AUTO_INCREMENT,
                              `name` varchar(20) NOT NULL,
                              `duration` time NOT NULL,
                              `switch` int(1) NOT NULL DEFAULT '0',
                              `state` int(1) NOT NULL DEFAULT '0',
                              `job` int(11) NOT NULL DEFAULT '0',
                              `time` datetime DEFAULT NULL,
                              PRIMARY KEY (`id`),
                              KEY `state` (`state`)
                            ) ENGINE=InnoDB DEFAULT CHARSET=utf8;";
                    break;

                case "countdown_unit":
                    query = @"CREATE TABLE `countdown_unit` (
                              `id` int(11) NOT NULL AUTO_INCREMENT,
                              `cid` int(11) NOT NULL,
                              `uid` int(11) NOT NULL,
                              PRIMARY KEY (`id`),
                              KEY `cid` (`cid`)
                            ) ENGINE=InnoDB DEFAULT CHARSET=utf8;";
                    break;

                case "group":
                    // The backticks are required because GROUP is a reserved word in MySQL, and
                    // every query on this table must quote the name the same way.
                    query = @"CREATE TABLE `group` (
                              `id` int(11) NOT NULL AUTO_INCREMENT,
                              `name` varchar(40) NOT NULL,
                              `state` int(1) NOT NULL DEFAULT '0',
                              PRIMARY KEY (`id`)
                            ) ENGINE=InnoDB DEFAULT CHARSET=utf8;";
                    break;

                case "group_unit":
                    query = @"CREATE TABLE `group_unit` (
                              `id` int(11) NOT NULL AUTO_INCREMENT,
                              `gid` int(11) NOT NULL,
                              `uid` int(11) NOT NULL,
                              PRIMARY KEY (`id`)
                            ) ENGINE=InnoDB DEFAULT CHARSET=utf8;";
                    break;

                case "page_unit":
                    // page_unit has no primary key and no index, so it accepts duplicate pid/uid
                    // pairs. `sort` has no default, so every insert must supply it.
                    query = @"CREATE TABLE `page_unit` (
                              `pid` int(11) NOT NULL,
                              `uid` int(11) NOT NULL,
                              `sort` int(11) NOT NULL
                            ) ENGINE=InnoDB DEFAULT CHARSET=utf8;";
                    break;

                case "page":
                    // ITools.GetSensorRoom reads `name` from this table where `sensor` equals a
                    // sensor ID and takes the first row with FirstOrDefault. If several pages
                    // share a `sensor` value, it returns whichever of them MySQL delivers first.
                    query = @"CREATE TABLE `page` (
                              `id` int(11) NOT NULL AUTO_INCREMENT,
                              `name` varchar(20) NOT NULL,
                              `logoname` varchar(20) NOT NULL,
                              `sort` int(11) NOT NULL DEFAULT '0',
                              `enabled` int(1) NOT NULL DEFAULT '1',
                              `sensor` int(2) NOT NULL DEFAULT '0',
                              PRIMARY KEY (`id`),
                              KEY `enabled` (`enabled`)
                            ) ENGINE=InnoDB DEFAULT CHARSET=utf8;";
                    break;
       
                case "switching_states_queue":
                    // Unlike the other tables, this one has an unsigned int(10) key in upper case,
                    // and every column except ID may be NULL. `DONE` defaults to 0 and is indexed
                    // for selecting rows by that flag.
                    query = @"CREATE TABLE `switching_states_queue` (
                              `ID` int(10) unsigned NOT NULL AUTO_INCREMENT COMMENT 'Counter',
                              `DATE` datetime DEFAULT NULL COMMENT 'Datum',
                              `FUNCTION` varchar(5) DEFAULT NULL COMMENT 'Funktion',
                              `HOUSECODE` varchar(10) DEFAULT NULL COMMENT 'Hauskode',
                              `DOSE` int(1) DEFAULT NULL COMMENT 'Dose',
                              `SWITCH` int(1) DEFAULT NULL COMMENT 'Schaltzustand',
                              `DONE` tinyint(1) DEFAULT '0' COMMENT 'Abgearbeitet',
                              PRIMARY KEY (`ID`),
                              KEY `DONE` (`DONE`)
                            ) ENGINE=InnoDB DEFAULT CHARSET=utf8;";
                    break;

                case "unit":
                    query = @"CREATE TABLE `unit` (
                              `id` int(11) NOT NULL AUTO_INCREMENT,
                              `name` varchar(40) NOT NULL,
                              `c1` varchar(10) NOT NULL,
                              `c2` varchar(10) NOT NULL,
                              `enabled` int(1) NOT NULL DEFAULT '1',
                              `state` int(1) NOT NULL DEFAULT '0',
                              PRIMARY KEY (`id`)
                            ) ENGINE=InnoDB DEFAULT CHARSET=utf8;";
                    break;

                case "room_sensors":
                    // `Temp` and `BattVolt` are decimal(5,2), which holds at most 999.99 with two
                    // decimals. ITools.SerialToSensor produces values in that form: a raw 2150
                    // divided by 100 gives 21.50, and a raw 3012 divided by 1000 and rounded gives
                    // 3.01. The composite index helps queries that filter on `Date` alone or on
                    // `Date` and `SenderId` together.
                    query = @"CREATE TABLE `room_sensors` (
                              `Date` datetime NOT NULL,
                              `id` int(11) NOT NULL AUTO_INCREMENT,
                              `HouseCode` int(3) DEFAULT NULL,
                              `SenderId` int(3) DEFAULT NULL,
                              `Temp` decimal(5,2) DEFAULT NULL,
                              `Brightness` int(11) DEFAULT NULL,
                              `Humidity` int(11) DEFAULT NULL,
                              `BattVolt` decimal(5,2) DEFAULT NULL,
                              PRIMARY KEY (`id`),
                              KEY `SenderId` (`SenderId`),
                              KEY `Date` (`Date`),
                              KEY `Date SenderId` (`Date`,`SenderId`)
                            ) ENGINE=InnoDB DEFAULT CHARSET=utf8;";
                    break;

                case "timer":
                    // `on`, `off` and `days` are NOT NULL and have no defaults, so every insert
                    // must set them. A new timer starts with enabled 1 and deleted 0.
                    query = @"CREATE TABLE `timer` (
                              `id` int(11) NOT NULL AUTO_INCREMENT,
                              `name` varchar(40) NOT NULL,
                              `on` varchar(5) NOT NULL,
                              `off` varchar(5) NOT NULL,
                              `enabled` int(1) NOT NULL DEFAULT '1',
                              `deleted` int(1) NOT NULL DEFAULT '0',
                              `days` varchar(13) NOT NULL,
                              `state` int(1) NOT NULL DEFAULT '0',
                              PRIMARY KEY (`id`)
                            ) ENGINE=InnoDB DEFAULT CHARSET=utf8;";
                    break;

                case "timer_unit":
                    // Like page_unit, timer_unit has neither a key nor an index, so the same
                    // tid/uid pair can be stored more than once.
                    query = @"CREATE TABLE `timer_unit` (
                              `tid` int(11) NOT NULL,
                              `uid` int(11) NOT NULL
                            ) ENGINE=InnoDB DEFAULT CHARSET=utf8;";
                    break;
            }

            // Dapper's Execute opens a closed connection and closes it again afterwards, so the
            // caller may pass the connection either open or closed.
            Connection.Execute(query);
        }

    }
}
