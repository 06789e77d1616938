using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ICSharpCode.AvalonEdit.CodeCompletion;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;

namespace Pridelix
{
    /// <summary>
    /// An entry of the completion lists
    /// </summary>
    public sealed class CompletionData : ICompletionData
    {
        readonly MainWindow mainWindow;
        /// <summary>
        /// Braces after the chosen command: 1 always, 0 never, -1 when the title shows a '{'
        /// </summary>
        public int forceBrackets;
        public ACType Type;

        /// <param name="bracketsFromTitle">forceBrackets starts at -1 instead of 0</param>
        public CompletionData(MainWindow mainWindow, string text, string description, string title, BitmapImage icon, BitmapImage overlay, bool bracketsFromTitle)
        {
            this.mainWindow = mainWindow;
            Text = text;
            Description = description;
            DescriptionTitle = title;
            forceBrackets = bracketsFromTitle ? -1 : 0;
            if (overlay == null)
            {
                Image = icon;
            }
            else
            {
                // The overlay covers the lower right quarter of the icon.
                DrawingGroup group = new DrawingGroup();
                group.Children.Add(new ImageDrawing(icon, new Rect(0, 0, 16, 16)));
                group.Children.Add(new ImageDrawing(overlay, new Rect(8, 8, 8, 8)));
                Image = new DrawingImage(group);
            }
        }

        public ImageSource Image { get; private set; }
        public string Text { get; private set; }
        public object Description { get; private set; }
        public object DescriptionTitle { get; private set; }

        public object Content
        {
            get { return Text; }
        }

        public double Priority
        {
            get { return 0; }
        }

        public void Complete(TextArea textArea, ISegment completionSegment, EventArgs insertionRequestEventArgs)
        {
            textArea.Document.Replace(completionSegment, Text);
            // An inserted \begin or \end changes the foldings.
            mainWindow.refreshFolding = true;
        }
    }
}
