namespace Pridelix
{
    /// <summary>
    /// What a user command takes as argument; the values are the indices of the type list in
    /// CustomizeAC and the numbers in the command file.
    /// </summary>
    public enum ACType
    {
        Text,
        Citation,
        Reference,
        File
    }
}
