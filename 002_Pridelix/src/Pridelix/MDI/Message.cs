namespace Pridelix.MDI
{
    /// <summary>
    /// A row of the compiler output list
    /// </summary>
    public sealed class Message
    {
        public string Number { get; set; }
        public string Msg { get; set; }
        public string File { get; set; }
        public string Line { get; set; }
        public int Type { get; set; }
    }
}
