namespace Core
{
    /// <summary>
    /// Kind of a found <see cref="ReportEntry"/>
    /// </summary>
    enum EntryKind
    {
        Citation,
        Reference,
        Label
    }
}
