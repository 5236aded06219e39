/// <summary>
/// Timer row: On and Off are time-of-day strings, Days a comma list of weekday numbers.
/// </summary>
public class TimerDoWork
{
    public int ID { get; set; }
    public string Name { get; set; }
    public string On { get; set; }
    public string Off { get; set; }
    public string Days { get; set; }
    public bool State { get; set; }
}
