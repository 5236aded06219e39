/*
 * Holds one room-sensor reading; the constructor stamps it with the local creation time, which
 * becomes the stored row's DATE.
 */
using System;

public class Sensor
{
    public Sensor()
    {
        DateTimeNow = DateTime.Now;
    }

    public DateTime DateTimeNow { get; private set; }
    public string HouseCode { get; set; }
    public string ID { get; set; }
    public double Temperature { get; set; }
    public int Brightness { get; set; }
    public int Humidity { get; set; }
    public double BattVolt { get; set; }
}
