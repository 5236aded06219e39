/*
 * Collects sensors whose last reading reported low battery, one entry per sensor ID.
 */
using System.Collections.Generic;

public class SensorError
{
    public SensorError()
    {
        Sensors = new List<Sensor>();
    }

    public List<Sensor> Sensors { get; set; }
}
