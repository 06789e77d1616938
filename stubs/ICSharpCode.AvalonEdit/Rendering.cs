// Stand-in for ICSharpCode.AvalonEdit (4.x API shape): the text view and its rendering hooks.
// Written from the project's callers. The text view hosts the text area's TextBox and asks it for
// character positions; it draws the editor background and the background renderers beneath the
// text. There is no visual line layout of its own: element generators are kept but never run, so
// VisualLine, VisualLineElement and the link text only carry what the generators set.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;

namespace ICSharpCode.AvalonEdit.Rendering
{
    public enum KnownLayer
    {
        Background,
        Selection
    }

    public enum VisualYPosition
    {
        LineTop
    }

    public interface IBackgroundRenderer
    {
        KnownLayer Layer { get; }
        void Draw(TextView textView, DrawingContext drawingContext);
    }

    public class TextView : FrameworkElement
    {
        readonly TextArea textArea;
        readonly TextBox textBox;

        internal TextView(TextArea textArea, TextBox textBox)
        {
            this.textArea = textArea;
            this.textBox = textBox;
            BackgroundRenderers = new List<IBackgroundRenderer>();
            ElementGenerators = new List<VisualLineElementGenerator>();
            ClipToBounds = true;
            AddVisualChild(textBox);
        }

        public IList<IBackgroundRenderer> BackgroundRenderers { get; private set; }

        public IList<VisualLineElementGenerator> ElementGenerators { get; private set; }

        public TextDocument Document
        {
            get { return textArea.Document; }
        }

        /// <summary>
        /// The document coordinates shown at the top left corner.
        /// </summary>
        public Vector ScrollOffset
        {
            get { return new Vector(textArea.editor.scrollViewer.HorizontalOffset, textArea.editor.scrollViewer.VerticalOffset); }
        }

        public void InvalidateLayer(KnownLayer knownLayer)
        {
            InvalidateVisual();
        }

        public void Redraw()
        {
            InvalidateVisual();
        }

        // Layout is the text box's; there are no visual lines to build.
        public void EnsureVisualLines()
        {
        }

        /// <summary>
        /// The document coordinates of a position (the scroll offset added to where it is shown).
        /// </summary>
        public Point GetVisualPosition(TextViewPosition position, VisualYPosition yPositionMode)
        {
            Rect rect = GetCharacterRect(Document.GetOffset(position.Line, position.Column));
            if (rect.IsEmpty)
                return new Point();
            return rect.TopLeft + ScrollOffset;
        }

        /// <summary>
        /// The text position nearest to a point in document coordinates; null before the text is
        /// laid out.
        /// </summary>
        public TextViewPosition? GetPosition(Point visualPosition)
        {
            int offset = textBox.GetCharacterIndexFromPoint(visualPosition - ScrollOffset, true);
            if (offset < 0)
                return null;
            return new TextViewPosition(Document.GetLocation(offset));
        }

        // The leading edge of the character at the offset, in this view's coordinates.
        internal Rect GetCharacterRect(int offset)
        {
            return textBox.GetRectFromCharacterIndex(offset);
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return textBox;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            textBox.Measure(availableSize);
            return textBox.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            textBox.Arrange(new Rect(finalSize));
            return finalSize;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(textArea.editor.Background, null, new Rect(RenderSize));
            foreach (KnownLayer layer in Enum.GetValues(typeof(KnownLayer)))
                foreach (IBackgroundRenderer renderer in new List<IBackgroundRenderer>(BackgroundRenderers))
                    if (renderer.Layer == layer)
                        renderer.Draw(this, drawingContext);
        }
    }

    /// <summary>
    /// Collects the rectangles of text segments, in text view coordinates, and builds a geometry
    /// of rounded rectangles from them.
    /// </summary>
    public sealed class BackgroundGeometryBuilder
    {
        readonly GeometryGroup geometry = new GeometryGroup();

        public double CornerRadius { get; set; }

        public bool AlignToMiddleOfPixels { get; set; }

        public void AddSegment(TextView textView, ISegment segment)
        {
            foreach (Rect rect in GetRectsForSegment(textView, segment, false)) {
                Rect r = rect;
                if (AlignToMiddleOfPixels)
                    r = new Rect(Math.Round(r.X) + 0.5, Math.Round(r.Y) + 0.5, Math.Round(r.Width), Math.Round(r.Height));
                geometry.Children.Add(new RectangleGeometry(r, CornerRadius, CornerRadius));
            }
        }

        // Every rectangle is a figure of its own.
        public void CloseFigure()
        {
        }

        public Geometry CreateGeometry()
        {
            return geometry.Children.Count > 0 ? geometry : null;
        }

        /// <summary>
        /// One rectangle per line part of the segment (an empty segment gives a zero-width one);
        /// a wrapped line part gives one for its first and one for its last row.
        /// </summary>
        public static IEnumerable<Rect> GetRectsForSegment(TextView textView, ISegment segment, bool extendToFullWidthAtLineEnd)
        {
            TextDocument document = textView.Document;
            int end = Math.Min(segment.EndOffset, document.TextLength);
            DocumentLine line = document.GetLineByOffset(Math.Min(segment.Offset, end));
            while (true) {
                int partStart = Math.Max(segment.Offset, line.Offset);
                int partEnd = Math.Min(end, line.EndOffset);
                Rect first = textView.GetCharacterRect(partStart);
                Rect last = textView.GetCharacterRect(partEnd);
                if (!first.IsEmpty && !last.IsEmpty) {
                    double right = extendToFullWidthAtLineEnd && end > line.EndOffset ? textView.ActualWidth : last.Left;
                    if (last.Top == first.Top) {
                        yield return new Rect(first.Left, first.Top, Math.Max(0, right - first.Left), first.Height);
                    } else {
                        yield return new Rect(first.Left, first.Top, Math.Max(0, textView.ActualWidth - first.Left), first.Height);
                        yield return new Rect(0, last.Top, Math.Max(0, right), last.Height);
                    }
                }
                if (line.LineNumber == document.LineCount || end <= line.EndOffset + line.DelimiterLength)
                    yield break;
                line = document.GetLineByNumber(line.LineNumber + 1);
            }
        }
    }

    public interface ITextRunConstructionContext
    {
        TextDocument Document { get; }
        VisualLine VisualLine { get; }
    }

    public sealed class VisualLine
    {
        public DocumentLine LastDocumentLine { get; private set; }
    }

    public abstract class VisualLineElement
    {
    }

    public class VisualLineLinkText : VisualLineElement
    {
        public VisualLineLinkText(VisualLine parentVisualLine, int length)
        {
        }

        public Uri NavigateUri { get; set; }
        public string TargetName { get; set; }
        public bool RequireControlModifierForClick { get; set; }
    }

    public abstract class VisualLineElementGenerator
    {
        protected ITextRunConstructionContext CurrentContext { get; private set; }

        public abstract int GetFirstInterestedOffset(int startOffset);

        public abstract VisualLineElement ConstructElement(int offset);
    }
}
