using System.Collections.Generic;
using System.Text.RegularExpressions;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Folding;

namespace Pridelix
{
    /// <summary>
    /// One folding from each \begin{name} to its \end{name}; nested environments are matched with
    /// a stack, an \end without its \begin is left out
    /// </summary>
    public sealed class TexFoldingStrategy : AbstractFoldingStrategy
    {
        static readonly Regex environment = new Regex(@"\\(begin|end)\{([^}]*)\}");

        public override IEnumerable<NewFolding> CreateNewFoldings(TextDocument document, out int firstErrorOffset)
        {
            firstErrorOffset = -1;
            return CreateNewFoldings(document);
        }

        public IEnumerable<NewFolding> CreateNewFoldings(TextDocument document)
        {
            List<NewFolding> foldings = new List<NewFolding>();
            List<Match> open = new List<Match>();
            foreach (Match m in environment.Matches(document.Text))
            {
                if (m.Groups[1].Value == "begin")
                {
                    open.Add(m);
                    continue;
                }
                int i = open.FindLastIndex(b => b.Groups[2].Value == m.Groups[2].Value);
                if (i == -1)
                    continue;
                foldings.Add(new NewFolding(open[i].Index, m.Index + m.Length) { Name = open[i].Value });
                // Environments opened inside and not closed end here too.
                open.RemoveRange(i, open.Count - i);
            }
            foldings.Sort((a, b) => a.StartOffset.CompareTo(b.StartOffset));
            return foldings;
        }
    }
}
