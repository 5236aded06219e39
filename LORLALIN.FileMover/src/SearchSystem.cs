/// <summary>
/// How a profile finds its files. The name is stored as text in the Profiles table.
/// </summary>
public enum SearchSystem
{
    RegEx
}
