/// <summary>
/// House code and unit of one unit to switch, read with Dapper.
/// </summary>
public class UnitsDoWork
{
    public string HouseCode { get; set; }
    public string Dose { get; set; }
}
