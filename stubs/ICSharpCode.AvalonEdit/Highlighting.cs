// Stand-in for ICSharpCode.AvalonEdit (4.x API shape, with HighlightingRuleSet.Digits that this
// project's build of it had): highlighting definitions, the XSHD loader and a document highlighter.
// Written from the project's callers. The text box shows no colours; the definitions hold what the
// loader and the callers put in them, and DocumentHighlighter finds the highlighted sections of a
// line with a regular expression pass over the rule sets.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media;
using System.Xml;
using ICSharpCode.AvalonEdit.Document;

namespace ICSharpCode.AvalonEdit.Highlighting
{
    public abstract class HighlightingBrush
    {
    }

    public sealed class SimpleHighlightingBrush : HighlightingBrush
    {
        readonly SolidColorBrush brush;

        public SimpleHighlightingBrush(Color color)
        {
            brush = new SolidColorBrush(color);
            brush.Freeze();
        }

        public override string ToString()
        {
            return brush.ToString();
        }
    }

    public class HighlightingColor
    {
        public string Name { get; set; }
        public HighlightingBrush Foreground { get; set; }
        public FontWeight? FontWeight { get; set; }
    }

    public class HighlightingRule
    {
        public Regex Regex { get; set; }
        public HighlightingColor Color { get; set; }
    }

    public class HighlightingSpan
    {
        public Regex StartExpression { get; set; }

        /// <summary>
        /// Null: the span ends at the end of its line.
        /// </summary>
        public Regex EndExpression { get; set; }

        /// <summary>
        /// The rules inside the span; null for none.
        /// </summary>
        public HighlightingRuleSet RuleSet { get; set; }

        public HighlightingColor SpanColor { get; set; }
        public HighlightingColor StartColor { get; set; }
        public HighlightingColor EndColor { get; set; }

        // Whether the span may go on past the end of its line.
        internal bool Multiline { get; set; }
    }

    public class HighlightingRuleSet
    {
        public HighlightingRuleSet()
        {
            Spans = new List<HighlightingSpan>();
            Rules = new List<HighlightingRule>();
        }

        public string Name { get; set; }
        public IList<HighlightingSpan> Spans { get; private set; }
        public IList<HighlightingRule> Rules { get; private set; }

        /// <summary>
        /// The rule for numbers; applied after the other rules.
        /// </summary>
        public HighlightingRule Digits { get; set; }
    }

    public interface IHighlightingDefinition
    {
        string Name { get; }
        HighlightingRuleSet MainRuleSet { get; }
        HighlightingRuleSet GetNamedRuleSet(string name);
    }

    public sealed class HighlightingManager
    {
        public static readonly HighlightingManager Instance = new HighlightingManager();

        HighlightingManager()
        {
        }
    }

    public class HighlightedSection
    {
        public int Offset { get; set; }
        public int Length { get; set; }
        public HighlightingColor Color { get; set; }
    }

    public class HighlightedLine
    {
        internal HighlightedLine(DocumentLine line)
        {
            DocumentLine = line;
            Sections = new List<HighlightedSection>();
        }

        public DocumentLine DocumentLine { get; private set; }
        public IList<HighlightedSection> Sections { get; private set; }
    }

    /// <summary>
    /// Highlights lines of a document. The spans open at each line start are remembered for as
    /// long as the text stays the same.
    /// </summary>
    public class DocumentHighlighter
    {
        readonly TextDocument document;
        readonly HighlightingRuleSet baseRuleSet;
        // openSpans[i]: the spans open at the start of line i + 1 of highlightedText, innermost last.
        readonly List<HighlightingSpan[]> openSpans = new List<HighlightingSpan[]>();
        string highlightedText;

        public DocumentHighlighter(TextDocument document, HighlightingRuleSet baseRuleSet)
        {
            this.document = document;
            this.baseRuleSet = baseRuleSet;
        }

        public HighlightedLine HighlightLine(int lineNumber)
        {
            if (!ReferenceEquals(highlightedText, document.Text)) {
                highlightedText = document.Text;
                openSpans.Clear();
                openSpans.Add(new HighlightingSpan[0]);
            }
            while (openSpans.Count < lineNumber)
                openSpans.Add(Highlight(document.GetLineByNumber(openSpans.Count), null));
            HighlightedLine result = new HighlightedLine(document.GetLineByNumber(lineNumber));
            Highlight(result.DocumentLine, result.Sections);
            return result;
        }

        // Walks one line from the spans open at its start; adds its sections (when asked) and
        // returns the spans open at the start of the next line.
        HighlightingSpan[] Highlight(DocumentLine line, IList<HighlightedSection> sections)
        {
            string text = document.GetText(line);
            List<HighlightingSpan> stack = openSpans[line.LineNumber - 1].ToList();
            List<int> spanStarts = stack.Select(span => 0).ToList();
            int position = 0;
            while (position <= text.Length) {
                HighlightingRuleSet ruleSet = stack.Count > 0 ? stack[stack.Count - 1].RuleSet : baseRuleSet;
                HighlightingSpan open = stack.Count > 0 ? stack[stack.Count - 1] : null;
                Match best = open != null && open.EndExpression != null ? open.EndExpression.Match(text, position) : Match.Empty;
                object bestKind = open;
                if (ruleSet != null) {
                    foreach (HighlightingSpan span in ruleSet.Spans)
                        Pick(span.StartExpression.Match(text, position), span, ref best, ref bestKind);
                    foreach (HighlightingRule rule in ruleSet.Rules.Concat(new[] { ruleSet.Digits }).Where(rule => rule != null))
                        Pick(rule.Regex.Match(text, position), rule, ref best, ref bestKind);
                }
                if (!best.Success)
                    break;
                int end = best.Index + best.Length;
                if (bestKind == open) {
                    AddSection(sections, line.Offset + best.Index, best.Length, open.EndColor);
                    AddSection(sections, line.Offset + spanStarts[spanStarts.Count - 1], end - spanStarts[spanStarts.Count - 1], open.SpanColor);
                    stack.RemoveAt(stack.Count - 1);
                    spanStarts.RemoveAt(spanStarts.Count - 1);
                } else if (bestKind is HighlightingSpan) {
                    AddSection(sections, line.Offset + best.Index, best.Length, ((HighlightingSpan)bestKind).StartColor);
                    stack.Add((HighlightingSpan)bestKind);
                    spanStarts.Add(best.Index);
                } else {
                    AddSection(sections, line.Offset + best.Index, best.Length, ((HighlightingRule)bestKind).Color);
                }
                position = best.Length > 0 ? end : end + 1;
            }
            for (int i = stack.Count - 1; i >= 0; i--) {
                AddSection(sections, line.Offset + spanStarts[i], text.Length - spanStarts[i], stack[i].SpanColor);
                if (stack[i].EndExpression == null || !stack[i].Multiline)
                    stack.RemoveRange(i, stack.Count - i);
            }
            return stack.ToArray();
        }

        static void Pick(Match match, object kind, ref Match best, ref object bestKind)
        {
            if (match.Success && (!best.Success || match.Index < best.Index)) {
                best = match;
                bestKind = kind;
            }
        }

        static void AddSection(IList<HighlightedSection> sections, int offset, int length, HighlightingColor color)
        {
            if (sections != null && color != null)
                sections.Add(new HighlightedSection { Offset = offset, Length = length, Color = color });
        }
    }
}

namespace ICSharpCode.AvalonEdit.Highlighting.Xshd
{
    /// <summary>
    /// Reads a syntax definition in the XSHD format of 2008
    /// (xmlns="http://icsharpcode.net/sharpdevelop/syntaxdefinition/2008"): named Color elements
    /// (name, foreground, fontWeight), RuleSet elements (name, ignoreCase; the one without a name
    /// is the main rule set) holding Span (color, begin, end, ruleSet, multiline attributes, or
    /// Begin/End/RuleSet children), Keywords (color, Word children), Rule (color, the expression
    /// as text) and Digits (color) elements. A color is a reference to a named Color or given by
    /// foreground and fontWeight attributes on the element itself. Without a Digits element a rule
    /// set's Digits rule has the named color "Digits", else a color of that name without a brush.
    /// </summary>
    public static class HighlightingLoader
    {
        const string DigitsPattern = @"\b0[xX][0-9a-fA-F]+|(\b\d+(\.[0-9]+)?|\.[0-9]+)([eE][+-]?[0-9]+)?";

        public static IHighlightingDefinition Load(XmlReader reader, HighlightingManager resolver)
        {
            XmlDocument xml = new XmlDocument();
            xml.Load(reader);
            XmlElement root = xml.DocumentElement;
            Definition definition = new Definition { Name = root.GetAttribute("name") };
            foreach (XmlElement color in root.ChildNodes.OfType<XmlElement>().Where(e => e.LocalName == "Color"))
                definition.Colors[color.GetAttribute("name")] = ReadColor(color, null);
            List<KeyValuePair<HighlightingSpan, string>> references = new List<KeyValuePair<HighlightingSpan, string>>();
            foreach (XmlElement ruleSet in root.ChildNodes.OfType<XmlElement>().Where(e => e.LocalName == "RuleSet"))
                ReadRuleSet(ruleSet, definition, references);
            foreach (KeyValuePair<HighlightingSpan, string> reference in references)
                reference.Key.RuleSet = definition.GetNamedRuleSet(reference.Value);
            return definition;
        }

        static HighlightingRuleSet ReadRuleSet(XmlElement element, Definition definition, List<KeyValuePair<HighlightingSpan, string>> references)
        {
            HighlightingRuleSet ruleSet = new HighlightingRuleSet { Name = element.HasAttribute("name") ? element.GetAttribute("name") : null };
            if (ruleSet.Name == null && definition.MainRuleSet == null)
                definition.MainRuleSet = ruleSet;
            else if (ruleSet.Name != null)
                definition.RuleSets[ruleSet.Name] = ruleSet;
            RegexOptions options = RegexOptions.CultureInvariant | RegexOptions.ExplicitCapture;
            if (element.GetAttribute("ignoreCase") == "true")
                options |= RegexOptions.IgnoreCase;
            HighlightingColor digitsColor;
            definition.Colors.TryGetValue("Digits", out digitsColor);
            foreach (XmlElement child in element.ChildNodes.OfType<XmlElement>()) {
                switch (child.LocalName) {
                    case "Span":
                        ruleSet.Spans.Add(ReadSpan(child, definition, references, options));
                        break;
                    case "Rule":
                        ruleSet.Rules.Add(new HighlightingRule { Regex = new Regex(child.InnerText, options), Color = ReadColor(child, definition) });
                        break;
                    case "Keywords":
                        IEnumerable<string> words = child.ChildNodes.OfType<XmlElement>().Where(e => e.LocalName == "Word").Select(e => e.InnerText);
                        string pattern = string.Join("|", words.Select(word => (char.IsLetterOrDigit(word[0]) ? @"\b" : "") + Regex.Escape(word) + (char.IsLetterOrDigit(word[word.Length - 1]) ? @"\b" : "")));
                        ruleSet.Rules.Add(new HighlightingRule { Regex = new Regex("(?>" + pattern + ")", options), Color = ReadColor(child, definition) });
                        break;
                    case "Digits":
                        digitsColor = ReadColor(child, definition);
                        break;
                }
            }
            ruleSet.Digits = new HighlightingRule { Regex = new Regex(DigitsPattern, options), Color = digitsColor ?? new HighlightingColor { Name = "Digits" } };
            return ruleSet;
        }

        static HighlightingSpan ReadSpan(XmlElement element, Definition definition, List<KeyValuePair<HighlightingSpan, string>> references, RegexOptions options)
        {
            HighlightingSpan span = new HighlightingSpan {
                SpanColor = ReadColor(element, definition),
                Multiline = element.GetAttribute("multiline") == "true"
            };
            string begin = element.GetAttribute("begin");
            string end = element.HasAttribute("end") ? element.GetAttribute("end") : null;
            foreach (XmlElement child in element.ChildNodes.OfType<XmlElement>()) {
                if (child.LocalName == "Begin") {
                    begin = child.InnerText;
                    span.StartColor = ReadColor(child, definition);
                } else if (child.LocalName == "End") {
                    end = child.InnerText;
                    span.EndColor = ReadColor(child, definition);
                } else if (child.LocalName == "RuleSet") {
                    span.RuleSet = ReadRuleSet(child, definition, references);
                }
            }
            span.StartExpression = new Regex(begin, options);
            span.EndExpression = end != null ? new Regex(end, options) : null;
            if (element.HasAttribute("ruleSet"))
                references.Add(new KeyValuePair<HighlightingSpan, string>(span, element.GetAttribute("ruleSet")));
            return span;
        }

        // A named Color element (definition null), or for other elements the named color their
        // color attribute refers to or a color of their own foreground and fontWeight attributes
        // (null for none of these).
        static HighlightingColor ReadColor(XmlElement element, Definition definition)
        {
            HighlightingColor color;
            if (definition != null && element.HasAttribute("color") && definition.Colors.TryGetValue(element.GetAttribute("color"), out color))
                return color;
            if (definition != null && !element.HasAttribute("foreground") && !element.HasAttribute("fontWeight"))
                return null;
            return new HighlightingColor {
                Name = definition == null ? element.GetAttribute("name") : null,
                Foreground = element.HasAttribute("foreground") ? new SimpleHighlightingBrush((Color)ColorConverter.ConvertFromString(element.GetAttribute("foreground"))) : null,
                FontWeight = element.HasAttribute("fontWeight") ? (FontWeight)new FontWeightConverter().ConvertFromInvariantString(element.GetAttribute("fontWeight")) : (FontWeight?)null
            };
        }

        sealed class Definition : IHighlightingDefinition
        {
            internal readonly Dictionary<string, HighlightingColor> Colors = new Dictionary<string, HighlightingColor>();
            internal readonly Dictionary<string, HighlightingRuleSet> RuleSets = new Dictionary<string, HighlightingRuleSet>();

            public string Name { get; set; }
            public HighlightingRuleSet MainRuleSet { get; set; }

            public HighlightingRuleSet GetNamedRuleSet(string name)
            {
                HighlightingRuleSet ruleSet;
                RuleSets.TryGetValue(name, out ruleSet);
                return ruleSet;
            }
        }
    }
}
