/*
 * Row shape Dapper fills from the countdown table; a countdown fires once Time plus Duration has
 * passed.
 */
using System;

public class CounterDoWork
{
    public int ID { get; set; }
    public string Name { get; set; }
    public TimeSpan Duration { get; set; }
    public int Switch { get; set; }
    public bool State { get; set; }
    public int JobID { get; set; }
    public DateTime Time { get; set; }
}
