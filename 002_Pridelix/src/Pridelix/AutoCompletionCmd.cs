/*
 * Holds one auto-completion entry in public fields. A new entry has empty strings and the Text
 * type. ToString returns only Command, which is the text a ListBox shows for each entry.
 */
using System;


namespace Pridelix
{
    public sealed class AutoCompletionCmd
    {

        public string Command;
        public string CommandParam;
        public string Description;
        public ACType Type;
        public AutoCompletionCmd()
        {
            Type = ACType.Text;
            Command = "";
            CommandParam = "";
            Description = "";
        }

        public override string ToString()
        {
            return Command;
        }
    }
}
