// Stand-in for ICSharpCode.AvalonEdit (4.x API shape): the text area and its caret.
// Written from the project's callers. The text area shows the document in a WPF TextBox that is
// kept in step with the TextDocument both ways: edits typed in the box go into the document (and
// its undo history), edits made on the document are copied into the box. Caret and selection are
// the box's own.
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Rendering;

namespace ICSharpCode.AvalonEdit.Editing
{
    public class TextArea : Control
    {
        internal readonly TextEditor editor;
        internal readonly TextBox textBox;
        bool updatingTextBox;
        int lastCaretOffset;
        TextCompositionEventArgs enteredInput;

        internal TextArea(TextEditor editor)
        {
            this.editor = editor;
            textBox = new TextBox {
                AcceptsReturn = true,
                AcceptsTab = true,
                IsUndoEnabled = false,
                BorderThickness = new Thickness(0),
                Background = Brushes.Transparent
            };
            textBox.SetBinding(ForegroundProperty, new Binding("Foreground") { Source = this });
            textBox.SetBinding(ContextMenuProperty, new Binding("ContextMenu") { Source = editor });
            textBox.TextChanged += TextBox_TextChanged;
            textBox.SelectionChanged += delegate { OnCaretMoved(); };
            // TextEntered follows only input that the TextEntering handlers left unhandled.
            textBox.PreviewTextInput += delegate(object sender, TextCompositionEventArgs e) {
                if (TextEntering != null)
                    TextEntering(this, e);
                enteredInput = e.Handled ? null : e;
            };
            textBox.AddHandler(TextInputEvent, new TextCompositionEventHandler(delegate(object sender, TextCompositionEventArgs e) {
                if (e == enteredInput && TextEntered != null)
                    TextEntered(this, e);
                enteredInput = null;
            }), true);
            textBox.PreviewKeyDown += TextBox_PreviewKeyDown;
            editor.Document.Changed += Document_Changed;
            editor.Document.ChangeCompleted += delegate { OnCaretMoved(); };
            LeftMargins = new ObservableCollection<UIElement>();
            Caret = new Caret(this);
            TextView = new TextView(this, textBox);
            AddVisualChild(TextView);
        }

        public event TextCompositionEventHandler TextEntering;
        public event TextCompositionEventHandler TextEntered;

        public TextDocument Document
        {
            get { return editor.Document; }
        }

        public TextEditorOptions Options
        {
            get { return editor.Options; }
        }

        public Caret Caret { get; private set; }

        public TextView TextView { get; private set; }

        // Nothing is placed in the margins: the text box has no line number or folding margin.
        public ObservableCollection<UIElement> LeftMargins { get; private set; }

        public Brush SelectionBrush
        {
            get { return textBox.SelectionBrush; }
            set { textBox.SelectionBrush = value; }
        }

        public Brush SelectionForeground
        {
            get { return textBox.SelectionTextBrush; }
            set { textBox.SelectionTextBrush = value; }
        }

        // Kept for the callers; the text box draws square selections.
        public double SelectionCornerRadius { get; set; }

        internal int SelectionStart
        {
            get { return textBox.SelectionStart; }
        }

        internal int SelectionLength
        {
            get { return textBox.SelectionLength; }
        }

        internal void Select(int start, int length)
        {
            textBox.Select(start, length);
        }

        // The text box is as large as its text; the editor's scroll viewer scrolls it.
        internal void ScrollTo(int offset)
        {
            ScrollViewer scrollViewer = editor.scrollViewer;
            Rect rect = textBox.GetRectFromCharacterIndex(offset);
            if (rect.IsEmpty)
                return;
            if (rect.Top < scrollViewer.VerticalOffset || rect.Bottom > scrollViewer.VerticalOffset + scrollViewer.ViewportHeight)
                scrollViewer.ScrollToVerticalOffset(rect.Top - scrollViewer.ViewportHeight / 2);
            if (rect.Left < scrollViewer.HorizontalOffset || rect.Left > scrollViewer.HorizontalOffset + scrollViewer.ViewportWidth)
                scrollViewer.ScrollToHorizontalOffset(rect.Left - scrollViewer.ViewportWidth / 2);
        }

        internal void SetWordWrap(bool wrap)
        {
            textBox.TextWrapping = wrap ? TextWrapping.Wrap : TextWrapping.NoWrap;
        }

        // A change typed into the box: the part between the common head and tail goes into the
        // document.
        void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (updatingTextBox)
                return;
            string oldText = Document.Text;
            string newText = textBox.Text;
            int head = 0;
            while (head < oldText.Length && head < newText.Length && oldText[head] == newText[head])
                head++;
            if (head == oldText.Length && head == newText.Length)
                return;
            int tail = 0;
            while (tail < oldText.Length - head && tail < newText.Length - head
                   && oldText[oldText.Length - 1 - tail] == newText[newText.Length - 1 - tail])
                tail++;
            Document.Replace(head, oldText.Length - head - tail, newText.Substring(head, newText.Length - head - tail));
        }

        // A change made on the document: unless the box already shows it, it is copied into the
        // box, and caret and selection move with the text around them.
        void Document_Changed(object sender, DocumentChangeEventArgs e)
        {
            if (textBox.Text != Document.Text) {
                int selectionStart = e.GetNewOffset(textBox.SelectionStart, false);
                int selectionEnd = e.GetNewOffset(textBox.SelectionStart + textBox.SelectionLength, false);
                int caret = e.GetNewOffset(textBox.CaretIndex, false);
                bool hasSelection = textBox.SelectionLength > 0;
                updatingTextBox = true;
                textBox.Select(e.Offset, e.RemovalLength);
                textBox.SelectedText = e.InsertedText;
                if (hasSelection)
                    textBox.Select(selectionStart, Math.Max(0, selectionEnd - selectionStart));
                else
                    textBox.CaretIndex = caret;
                updatingTextBox = false;
            }
            TextView.InvalidateVisual();
        }

        void OnCaretMoved()
        {
            if (updatingTextBox || textBox.Text.Length != Document.TextLength || textBox.CaretIndex == lastCaretOffset)
                return;
            lastCaretOffset = textBox.CaretIndex;
            Caret.OnPositionChanged();
        }

        // Undo and redo use the document's history (the box keeps none); Tab inserts spaces when the
        // options ask for them.
        void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Z && Keyboard.Modifiers == ModifierKeys.Control)
                editor.Undo();
            else if (e.Key == Key.Y && Keyboard.Modifiers == ModifierKeys.Control)
                editor.Redo();
            else if (e.Key == Key.Tab && Keyboard.Modifiers == ModifierKeys.None && Options.ConvertTabsToSpaces) {
                editor.SelectedText = new string(' ', Options.IndentationSize);
                editor.Select(editor.SelectionStart + editor.SelectionLength, 0);
            } else
                return;
            e.Handled = true;
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            if (e.NewFocus == this)
                textBox.Focus();
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return TextView;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            TextView.Measure(constraint);
            return TextView.DesiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            TextView.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }
    }

    /// <summary>
    /// The caret of the text area: the text box's insertion point. Lines and columns start at 1.
    /// </summary>
    public sealed class Caret
    {
        readonly TextArea textArea;

        internal Caret(TextArea textArea)
        {
            this.textArea = textArea;
        }

        public event EventHandler PositionChanged;

        /// <summary>
        /// Setting the offset clears the selection.
        /// </summary>
        public int Offset
        {
            get { return textArea.textBox.CaretIndex; }
            set { textArea.textBox.CaretIndex = value; }
        }

        public TextViewPosition Position
        {
            get { return new TextViewPosition(textArea.Document.GetLocation(Offset)); }
            set { Offset = textArea.Document.GetOffset(value.Line, value.Column); }
        }

        public int Line
        {
            get { return Position.Line; }
            set { Position = new TextViewPosition(value, Column); }
        }

        public int Column
        {
            get { return Position.Column; }
            set { Position = new TextViewPosition(Line, value); }
        }

        internal void OnPositionChanged()
        {
            if (PositionChanged != null)
                PositionChanged(this, EventArgs.Empty);
        }
    }
}
