using System;
using System.IO;
using System.Windows.Media;
using System.Xml;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.AddIn;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Highlighting;
using ICSharpCode.AvalonEdit.Highlighting.Xshd;
using ICSharpCode.AvalonEdit.Rendering;
using NHunspell;

namespace Pridelix
{
    /// <summary>
    /// The LaTeX editor: highlighting (LaTeX.xshd), spell checking, the active line and the partner
    /// of the bracket at the caret
    /// </summary>
    public class PridelixTextEditor : TextEditor
    {
        readonly SpellCheckBackgroundRenderer spellRenderer;
        readonly LineHighlightRenderer lineRenderer;
        readonly HighlightLineHighlightRenderer highlightLineRenderer;
        readonly BracketHighlightRenderer bracketRenderer;

        public bool SpellChecking;
        public bool SpellCheckingComments;
        public bool SpellCheckingMathMode;
        public bool InstantSpellCheck;
        public Color SpellCheckColor = Colors.Red;
        public bool HighlightBrackets;
        /// <summary>
        /// Closing of typed brackets, one switch (1 = on) for each of the three kinds
        /// </summary>
        public int[] brackets = new int[3];
        public MDI.Document pridelixDocument;

        public PridelixTextEditor()
        {
            using (Stream stream = typeof(PridelixTextEditor).Assembly.GetManifestResourceStream("Pridelix.LaTeX.xshd"))
            using (XmlReader reader = XmlReader.Create(stream))
            {
                SyntaxHighlighting = HighlightingLoader.Load(reader, HighlightingManager.Instance);
            }
            spellRenderer = new SpellCheckBackgroundRenderer(this);
            lineRenderer = new LineHighlightRenderer(this);
            highlightLineRenderer = new HighlightLineHighlightRenderer(this);
            bracketRenderer = new BracketHighlightRenderer(TextArea.TextView);
            TextArea.Caret.PositionChanged += Caret_PositionChanged;
        }

        /// <summary>
        /// The misspelled words found at the last drawing; none while spell checking is off
        /// </summary>
        public TextSegment[] UnknownWords
        {
            get { return SpellChecking && spellRenderer.Segments != null ? spellRenderer.Segments : new TextSegment[0]; }
        }

        /// <summary>
        /// The dictionary with the user's own words
        /// </summary>
        public Hunspell Spell
        {
            get { return spellRenderer.hunspell; }
        }

        public void SetLanguage(string language)
        {
            spellRenderer.Language = language;
        }

        public void SetRefresh()
        {
            spellRenderer.SetRefresh();
            TextArea.TextView.InvalidateLayer(KnownLayer.Background);
        }

        public void RefreshHun(Hunspell dictionary)
        {
            spellRenderer.DictWords = dictionary;
            spellRenderer.RefreshHun();
            TextArea.TextView.InvalidateLayer(KnownLayer.Background);
        }

        /// <summary>
        /// Colour of the active line; nothing is drawn while it equals the background colour
        /// </summary>
        public void SetLineColor(Color lineColor, Color backgroundColor)
        {
            lineRenderer.Color = highlightLineRenderer.Color = lineColor;
            lineRenderer.BackgroundColor = highlightLineRenderer.BackgroundColor = backgroundColor;
            TextArea.TextView.InvalidateLayer(KnownLayer.Background);
        }

        void Caret_PositionChanged(object sender, EventArgs e)
        {
            TextArea.TextView.InvalidateLayer(KnownLayer.Background);
            bracketRenderer.SetHighlight(HighlightBrackets ? FindBrackets(CaretOffset) : null);
        }

        /// <summary>
        /// The bracket before the caret, else the one after it, and its partner, counting nested
        /// brackets of the same kind; null when there is no such pair
        /// </summary>
        BracketSearchResult FindBrackets(int offset)
        {
            const string opening = "([{", closing = ")]}";
            string text = Text;
            for (int o = offset - 1; o <= offset; o++)
            {
                if (o < 0 || o >= text.Length)
                    continue;
                int kind = opening.IndexOf(text[o]);
                int step = 1;
                if (kind == -1)
                {
                    kind = closing.IndexOf(text[o]);
                    step = -1;
                }
                if (kind == -1)
                    continue;
                int depth = 0;
                for (int i = o; i >= 0 && i < text.Length; i += step)
                {
                    if (text[i] == opening[kind])
                        depth += step;
                    else if (text[i] == closing[kind])
                        depth -= step;
                    if (depth == 0)
                        return new BracketSearchResult(Math.Min(o, i), 1, Math.Max(o, i), 1);
                }
            }
            return null;
        }
    }
}
