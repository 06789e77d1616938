// Stand-in for ICSharpCode.AvalonEdit (4.x API shape): foldings.
// Written from the project's callers. The folding manager keeps the foldings of a document, with
// start and end moving along with edits, and their folded state. The text box cannot hide text,
// so a folded section stays visible.
using System.Collections.Generic;
using System.Linq;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;

namespace ICSharpCode.AvalonEdit.Folding
{
    public class NewFolding
    {
        public NewFolding()
        {
        }

        public NewFolding(int start, int end)
        {
            StartOffset = start;
            EndOffset = end;
        }

        public int StartOffset { get; set; }
        public int EndOffset { get; set; }
        public string Name { get; set; }
        public bool DefaultClosed { get; set; }
    }

    public sealed class FoldingSection
    {
        readonly TextAnchor start;
        readonly TextAnchor end;

        internal FoldingSection(TextDocument document, NewFolding folding)
        {
            start = document.CreateAnchor(folding.StartOffset);
            end = document.CreateAnchor(folding.EndOffset);
            IsFolded = folding.DefaultClosed;
        }

        public int StartOffset
        {
            get { return start.Offset; }
        }

        public int EndOffset
        {
            get { return end.Offset; }
        }

        public bool IsFolded { get; set; }
    }

    public class FoldingManager
    {
        readonly TextDocument document;
        List<FoldingSection> foldings = new List<FoldingSection>();

        FoldingManager(TextDocument document)
        {
            this.document = document;
        }

        public static FoldingManager Install(TextArea textArea)
        {
            return new FoldingManager(textArea.Document);
        }

        public static void Uninstall(FoldingManager manager)
        {
            manager.foldings.Clear();
        }

        /// <summary>
        /// The foldings, ordered by start offset.
        /// </summary>
        public IEnumerable<FoldingSection> AllFoldings
        {
            get { return foldings; }
        }

        public IList<FoldingSection> GetFoldingsContaining(int offset)
        {
            return foldings.Where(f => f.StartOffset <= offset && offset < f.EndOffset).ToList();
        }

        /// <summary>
        /// Replaces the foldings by new ones; a new folding with the same range as an old one keeps
        /// its folded state. Foldings that start at or after firstErrorOffset (when it is not -1) are
        /// kept from the old list instead.
        /// </summary>
        public void UpdateFoldings(IEnumerable<NewFolding> newFoldings, int firstErrorOffset)
        {
            List<FoldingSection> updated = new List<FoldingSection>();
            foreach (NewFolding newFolding in newFoldings) {
                if (firstErrorOffset >= 0 && newFolding.StartOffset >= firstErrorOffset)
                    continue;
                FoldingSection section = new FoldingSection(document, newFolding);
                FoldingSection old = foldings.FirstOrDefault(f => f.StartOffset == newFolding.StartOffset && f.EndOffset == newFolding.EndOffset);
                if (old != null)
                    section.IsFolded = old.IsFolded;
                updated.Add(section);
            }
            if (firstErrorOffset >= 0)
                updated.AddRange(foldings.Where(f => f.StartOffset >= firstErrorOffset));
            foldings = updated.OrderBy(f => f.StartOffset).ToList();
        }
    }

    public abstract class AbstractFoldingStrategy
    {
        public abstract IEnumerable<NewFolding> CreateNewFoldings(TextDocument document, out int firstErrorOffset);

        public void UpdateFoldings(FoldingManager manager, TextDocument document)
        {
            int firstErrorOffset;
            IEnumerable<NewFolding> foldings = CreateNewFoldings(document, out firstErrorOffset);
            manager.UpdateFoldings(foldings, firstErrorOffset);
        }
    }
}
