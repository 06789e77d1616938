/*
 * Draws a translucent band behind one chosen editor line, on the background layer of the editor's
 * text view. The constructor registers the renderer with that view, which then calls Draw each
 * time it renders the layer; callers pick the line by setting Line and the tint by setting Color.
 * Nothing is drawn while Line is -1, while Line is past the editor's line count, or while Color
 * equals BackgroundColor.
 */
using System;
using System.Windows;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Rendering;
using System.Windows.Threading;

namespace ICSharpCode.AvalonEdit.AddIn
{
    /// <summary>
    /// This renderer highlights a chosen line in the background
    /// </summary>
    /// 
    public sealed class HighlightLineHighlightRenderer : IBackgroundRenderer
    {
        private TextView _view;
        Pridelix.PridelixTextEditor _editor;
        public Color Color;
        public Color BackgroundColor;
        /// <summary>
        /// -1 means no line is highlighted. Any other value is used as a 1-based line number in a
        /// TextViewPosition.
        /// </summary>
        public int Line = -1;

        /// <summary>
        /// Constructor of the highlight line renderer
        /// </summary>
        /// <param name="textView">TextView</param>
        public HighlightLineHighlightRenderer(Pridelix.PridelixTextEditor e)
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
            try {
                // Line equal to LineCount still passes, because lines are numbered from 1.
                if (Line == -1 || Line > this._editor.LineCount)
                {
                    return;
                }

                // When the two colours are equal the highlight is turned off.
                if (BackgroundColor == Color)
                {
                    return;
                }

                _view = t;
                // Visual lines must exist before GetVisualPosition can map a line to a y position.
                _view.EnsureVisualLines();

                
                    // GetVisualPosition returns document coordinates, so the scroll offset is
                    // subtracted to get view coordinates. For example, a line top at 300 with the
                    // view scrolled down by 120 puts the band at y = 180.
                    Point lineTop = _view.GetVisualPosition(new TextViewPosition(Line,1), VisualYPosition.LineTop) - _editor.TextArea.TextView.ScrollOffset;
                    
                    // The fill uses the tint at alpha 30 of 255 and the pen has alpha 0, so no
                    // border shows. The band spans the full view width, but its height is always
                    // 15 whatever the real line height.
                    drawingContext.DrawRoundedRectangle(new SolidColorBrush(Color.FromArgb(30, this.Color.R, this.Color.G, this.Color.B)), new Pen(new SolidColorBrush(Color.FromArgb(0, this.Color.R, this.Color.G, this.Color.B)), 1), new Rect(new Point(0, lineTop.Y), new Size(_view.ActualWidth, 15)), 0, 0);
                    
                
            } catch( Exception ex ) {
                // Exceptions are logged through the spell-check renderer's static logger and are
                // not rethrown into the render pass.
                SpellCheckBackgroundRenderer.log.Error(ex.ToString());
            }
        }
    }
}
