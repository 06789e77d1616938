using System;
using System.Windows;
using System.Windows.Media;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Rendering;
using ICSharpCode.AvalonEdit.Utils;
using Pridelix;

namespace ICSharpCode.AvalonEdit.AddIn
{
	/// <summary>
	/// Renderer that highlights matching braces, etc.
	/// </summary>
    public sealed class BracketHighlightRenderer : IBackgroundRenderer 
	{
		BracketSearchResult result;
		Pen borderPen;
		Brush backgroundBrush;
		TextView textView;
		
		/// <summary>
		/// Creates a new BracketHighlightRenderer instance.
		/// </summary>
		public BracketHighlightRenderer(TextView textView)
		{
			if (textView == null)
				throw new ArgumentNullException("textView");
			// Both colours are translucent blue (alpha 52 for the border, 22 for the fill), so the
			// bracket stays readable under the tint. Freezing makes them immutable and shareable
			// across render passes.
			borderPen = new Pen(new SolidColorBrush(Color.FromArgb(52, 0, 0, 255)), 1);
			borderPen.Freeze();
			backgroundBrush = new SolidColorBrush(Color.FromArgb(22, 0, 0, 255));
			backgroundBrush.Freeze();
			this.textView = textView;
			// Registering here means drawing starts as soon as the renderer exists.
			this.textView.BackgroundRenderers.Add(this);
		}
		
		/// <summary>
		/// Sets the highlighted bracket pair.
		/// </summary>
		public void SetHighlight(BracketSearchResult result)
		{
			// Compared by reference, so a new result with the same offsets still redraws. Passing
			// null clears the highlight on the next draw.
			if (this.result != result) {
				this.result = result;
				textView.InvalidateLayer(this.Layer);
			}
		}
		
		/// <summary>
		/// Gets the layer on which this background renderer should draw.
		/// </summary>
		public KnownLayer Layer {
			get { return KnownLayer.Selection; }
		}

		/// <summary>
		/// Causes the background renderer to draw.
		/// This method is called by the text view's background render pipeline.
		/// </summary>
		public void Draw(TextView textView, DrawingContext drawingContext)
		{
            try
            {
                if (result == null) return;
                BackgroundGeometryBuilder builder = new BackgroundGeometryBuilder();
                builder.CornerRadius = 1;
                builder.AlignToMiddleOfPixels = true;
                builder.AddSegment(textView, new TextSegment { StartOffset = result.OpeningBracketOffset, Length = result.OpeningBracketLength });
                // Closing the first figure keeps the two brackets as separate shapes instead of
                // one spanning the text between them.
                builder.CloseFigure();
                builder.AddSegment(textView, new TextSegment { StartOffset = result.ClosingBracketOffset, Length = result.ClosingBracketLength });
                Geometry geometry = builder.CreateGeometry();
                // No geometry when neither bracket has a visible rectangle, for example when both
                // are scrolled out of view.
                if (geometry != null)
                {
                    drawingContext.DrawGeometry(backgroundBrush, borderPen, geometry);
                }
            }
            catch (Exception ex)
            {
                // Logged rather than rethrown so an offset outside the document does not break
                // rendering of the whole view.
                SpellCheckBackgroundRenderer.log.Error(ex.ToString());
            }
		}
	}

}
