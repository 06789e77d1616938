/*
 * Tints the line that holds the caret, on the background layer of the editor's text view. The
 * constructor registers the renderer with the view, and Draw reads the caret offset from the
 * editor each time the layer is rendered, so the band moves with the caret whenever the view
 * repaints. Drawing is skipped while Color equals BackgroundColor.
 */
using System.Windows;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Rendering;

namespace ICSharpCode.AvalonEdit.AddIn
{
    public sealed class LineHighlightRenderer : IBackgroundRenderer
    {
        private TextView _view;
        Pridelix.PridelixTextEditor _editor;
        public Color Color;
        public Color BackgroundColor;
        /// <summary>
        /// Constructor of the highlight line renderer
        /// </summary>
        /// <param name="textView">TextView</param>
        public LineHighlightRenderer(Pridelix.PridelixTextEditor e)
        {
            _view = e.TextArea.TextView;
            _editor = e;
            _view.BackgroundRenderers.Add(this);
        }
        /// <summary>
        /// Defines the layer of rendering
        /// </summary>
        public KnownLayer Layer
        {
            get { return KnownLayer.Background; }
        }

        /// <summary>
        /// Draws the highlight
        /// </summary>
        /// <param name="textView">TextView</param>
        /// <param name="drawingContext">Context to draw with</param>
        public void Draw(TextView t, DrawingContext drawingContext)
        {
            // When the two colours are equal the highlight is turned off.
            if (BackgroundColor == Color)
            {
                return;
            }

            _view = t;
            // Visual lines must exist before segment rectangles and visual positions can be
            // computed.
            _view.EnsureVisualLines();

            // The segment sets only StartOffset, the start of the caret's line, so its length is
            // 0. The loop below draws one band for each rectangle that GetRectsForSegment returns
            // for it.
            var geo = BackgroundGeometryBuilder.GetRectsForSegment(_view, new TextSegment { StartOffset = _editor.Document.GetLineByOffset(_editor.CaretOffset).Offset }, false);

            
            foreach( var g in geo) {

            // The anchor is used only to turn the caret offset into a line and column.
            TextAnchor caret = _editor.Document.CreateAnchor(_editor.CaretOffset);

            // Every band is placed at the caret's own line top, converted from document to view
            // coordinates by subtracting the scroll offset.
            Point lineTop = _view.GetVisualPosition(new TextViewPosition(caret.Line, caret.Column), VisualYPosition.LineTop) - _editor.TextArea.TextView.ScrollOffset;

            // Each band has the same fill (tint at alpha 30) and an invisible pen (alpha 0). It
            // spans the view width, and its height comes from the current rectangle.
            drawingContext.DrawRoundedRectangle(new SolidColorBrush(Color.FromArgb(30, this.Color.R, this.Color.G, this.Color.B)), new Pen(new SolidColorBrush(Color.FromArgb(0, this.Color.R, this.Color.G, this.Color.B)), 1), new Rect(new Point(0, lineTop.Y), new Size(_view.ActualWidth, g.Height)), 0, 0);
            }
        }
    }
}
