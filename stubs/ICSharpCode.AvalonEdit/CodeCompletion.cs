// Stand-in for ICSharpCode.AvalonEdit (4.x API shape, with the members this project's build of it
// had: ICompletionData.DescriptionTitle, CompletionList.done, CompletionWindow.Detach()).
// Written from the project's callers. The window lists the entries under the caret and follows
// the typing between StartOffset and EndOffset. Choosing an entry (Enter, Tab, double click or
// RequestInsertion) sets CompletionList.done and closes the window. Closing detaches the window
// from the text area, so the edits of the Closed handlers no longer move StartOffset and EndOffset
// (the handlers may also move them); after the handlers the chosen entry completes the text
// between StartOffset and EndOffset.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;

namespace ICSharpCode.AvalonEdit.CodeCompletion
{
    public interface ICompletionData
    {
        ImageSource Image { get; }
        string Text { get; }
        object Content { get; }
        object Description { get; }
        object DescriptionTitle { get; }
        double Priority { get; }
        void Complete(TextArea textArea, ISegment completionSegment, EventArgs insertionRequestEventArgs);
    }

    public class CompletionList : Control
    {
        readonly ObservableCollection<ICompletionData> completionData = new ObservableCollection<ICompletionData>();
        readonly ListBox listBox = new ListBox();

        /// <summary>
        /// Set when an entry was chosen for insertion.
        /// </summary>
        public bool done;

        public CompletionList()
        {
            FrameworkElementFactory panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            panel.SetBinding(ToolTipProperty, new Binding("Description"));
            FrameworkElementFactory image = new FrameworkElementFactory(typeof(Image));
            image.SetBinding(Image.SourceProperty, new Binding("Image"));
            image.SetValue(WidthProperty, 16.0);
            image.SetValue(HeightProperty, 16.0);
            panel.AppendChild(image);
            FrameworkElementFactory content = new FrameworkElementFactory(typeof(ContentPresenter));
            content.SetBinding(ContentPresenter.ContentProperty, new Binding("Content"));
            panel.AppendChild(content);
            listBox.ItemTemplate = new DataTemplate { VisualTree = panel };
            listBox.ItemsSource = completionData;
            listBox.MouseDoubleClick += delegate(object sender, MouseButtonEventArgs e) { RequestInsertion(e); };
            AddVisualChild(listBox);
        }

        internal event EventHandler InsertionRequested;

        internal EventArgs InsertionRequestEventArgs { get; private set; }

        public IList<ICompletionData> CompletionData
        {
            get { return completionData; }
        }

        public ListBox ListBox
        {
            get { return listBox; }
        }

        public ICompletionData SelectedItem
        {
            get { return (ICompletionData)listBox.SelectedItem; }
            set { listBox.SelectedItem = value; }
        }

        /// <summary>
        /// Shows only the entries whose text contains the given text (ignoring case) and selects the
        /// first that starts with it, else the first shown.
        /// </summary>
        public void SelectItem(string text)
        {
            listBox.Items.Filter = text.Length == 0 ? null : new Predicate<object>(item => ((ICompletionData)item).Text.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);
            IEnumerable<ICompletionData> shown = listBox.Items.Cast<ICompletionData>();
            SelectedItem = shown.FirstOrDefault(item => item.Text.StartsWith(text, StringComparison.OrdinalIgnoreCase)) ?? shown.FirstOrDefault();
            if (SelectedItem != null)
                listBox.ScrollIntoView(SelectedItem);
        }

        public void RequestInsertion(EventArgs e)
        {
            if (SelectedItem == null)
                return;
            done = true;
            InsertionRequestEventArgs = e;
            if (InsertionRequested != null)
                InsertionRequested(this, e);
        }

        internal void MoveSelection(int step)
        {
            listBox.SelectedIndex = Math.Max(0, Math.Min(listBox.Items.Count - 1, listBox.SelectedIndex + step));
            if (SelectedItem != null)
                listBox.ScrollIntoView(SelectedItem);
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return listBox;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            listBox.Measure(constraint);
            return listBox.DesiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            listBox.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }
    }

    public class CompletionWindow : Window
    {
        readonly TextArea textArea;
        bool detached;

        /// <summary>
        /// Opens under the caret of the text area; StartOffset and EndOffset start at the caret.
        /// </summary>
        public CompletionWindow(TextArea textArea)
        {
            this.textArea = textArea;
            CompletionList = new CompletionList();
            Content = CompletionList;
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.CanResizeWithGrip;
            ShowActivated = false;
            ShowInTaskbar = false;
            Width = 300;
            Height = 200;
            Owner = Window.GetWindow(textArea);
            StartOffset = EndOffset = textArea.Caret.Offset;
            Rect caret = textArea.TextView.GetCharacterRect(StartOffset);
            PresentationSource source = PresentationSource.FromVisual(textArea);
            if (!caret.IsEmpty && source != null) {
                Point position = source.CompositionTarget.TransformFromDevice.Transform(textArea.TextView.PointToScreen(caret.BottomLeft));
                Left = position.X;
                Top = position.Y;
            }
            CompletionList.InsertionRequested += delegate { Close(); };
            textArea.Document.Changed += Document_Changed;
            textArea.Caret.PositionChanged += Caret_PositionChanged;
            textArea.PreviewKeyDown += TextArea_PreviewKeyDown;
        }

        public CompletionList CompletionList { get; private set; }

        public int StartOffset { get; set; }

        public int EndOffset { get; set; }

        /// <summary>
        /// Stops following the text area: later edits no longer move StartOffset and EndOffset.
        /// </summary>
        public void Detach()
        {
            if (detached)
                return;
            detached = true;
            textArea.Document.Changed -= Document_Changed;
            textArea.Caret.PositionChanged -= Caret_PositionChanged;
            textArea.PreviewKeyDown -= TextArea_PreviewKeyDown;
        }

        // The list starts with its first entry selected.
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            if (CompletionList.SelectedItem == null)
                CompletionList.SelectItem("");
        }

        protected override void OnClosed(EventArgs e)
        {
            Detach();
            base.OnClosed(e);
            if (CompletionList.done && CompletionList.SelectedItem != null)
                CompletionList.SelectedItem.Complete(textArea, new TextSegment { StartOffset = StartOffset, EndOffset = EndOffset }, CompletionList.InsertionRequestEventArgs);
        }

        void Document_Changed(object sender, DocumentChangeEventArgs e)
        {
            StartOffset = e.GetNewOffset(StartOffset, true);
            EndOffset = e.GetNewOffset(EndOffset, false);
        }

        // Typing inside the range filters the list; the caret leaving the range closes the window.
        void Caret_PositionChanged(object sender, EventArgs e)
        {
            int offset = textArea.Caret.Offset;
            if (offset < StartOffset || offset > EndOffset) {
                Close();
                return;
            }
            CompletionList.SelectItem(textArea.Document.GetText(StartOffset, offset - StartOffset));
        }

        void TextArea_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key) {
                case Key.Up:
                    CompletionList.MoveSelection(-1);
                    break;
                case Key.Down:
                    CompletionList.MoveSelection(1);
                    break;
                case Key.PageUp:
                    CompletionList.MoveSelection(-10);
                    break;
                case Key.PageDown:
                    CompletionList.MoveSelection(10);
                    break;
                case Key.Enter:
                case Key.Tab:
                    if (CompletionList.SelectedItem == null)
                        return;
                    CompletionList.RequestInsertion(e);
                    break;
                case Key.Escape:
                    Close();
                    break;
                default:
                    return;
            }
            e.Handled = true;
        }
    }
}
