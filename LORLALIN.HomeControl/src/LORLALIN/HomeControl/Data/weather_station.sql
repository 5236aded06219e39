-- The table that SetWeatherData writes; the program does not create it.
CREATE TABLE IF NOT EXISTS `weather_station` (
  `id` int(11) NOT NULL AUTO_INCREMENT,
  `DATE` datetime NOT NULL,
  `BARO` int(11) DEFAULT NULL,
  `TEMP` decimal(5,2) DEFAULT NULL,
  `HUM` int(11) DEFAULT NULL,
  `HELL` int(11) DEFAULT NULL,
  `TAUP` decimal(5,2) DEFAULT NULL,
  PRIMARY KEY (`id`),
  KEY `DATE` (`DATE`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8;
