/*
 * Describes a database object by its kind, which is a table, view or function, and a list of
 * object names.
 */
using System.Collections.Generic;

public enum DatabaseOBJType
{
    Table = 0,
    View = 1,
    Function = 2
}

public interface IDatabaseOBJ
{
    List<string> Objects
    {
        get;
        set;
    }
    DatabaseOBJType ObjectType
    {
        get;
    }
}
