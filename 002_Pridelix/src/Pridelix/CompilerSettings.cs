namespace Pridelix
{
    /// <summary>
    /// Where the binary of a compiler program is looked for
    /// </summary>
    public enum Implemantation
    {
        Miktex,
        Texlive,
        Custom
    }

    /// <summary>
    /// One program of a compiler profile and its options
    /// </summary>
    public sealed class CompilerSettings
    {
        public string binary;
        public string parameter;
        public string customFile;
        public bool synctex;
        public bool nonstopmode;
        public bool addExtension;
        public bool activeFile;
        public Implemantation implementation;

        public CompilerSettings(Implemantation implementation)
        {
            this.implementation = implementation;
        }
    }
}
