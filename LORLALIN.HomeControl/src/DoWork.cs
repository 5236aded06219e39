/// <summary>
/// Pending switching_states_queue row that CheckToDoList sends to the serial port.
/// </summary>
public class DoWork
{
    public int ID { get; set; }
    public string Function { get; set; }
    public string HouseCode { get; set; }
    public string Dose { get; set; }
    public int Switch { get; set; }
}
