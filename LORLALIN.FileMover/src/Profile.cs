/*
 * Data record for one profile, filled by Dapper from the Profiles table columns with matching
 * names; LastRun may be overwritten with the load time when profiles are loaded.
 */
using System;

public class Profile
{
    public int Id { get; set; }
    public string Name { get; set; }
    public SearchSystem SearchSystem { get; set; }
    public bool CreateFolder { get; set; }
    public string RegEx { get; set; }
    public string SearchFolder { get; set; }
    public string DestinationFolder { get; set; }
    public string FolderPrefix { get; set; }
    public string FileFilter { get; set; }
    public int TriggerTimer { get; set; }
    public DateTime LastRun { get; set; }

    public bool SendMailOnAktion { get; set; }
    public bool SendMailOnError { get; set; }

}
