// Stand-in for ICSharpCode.AvalonEdit (4.x API shape): the text document model.
// Written from the project's callers: the document keeps its text, lines, anchors, change events
// and an undo/redo history.
using System;
using System.Collections.Generic;

namespace ICSharpCode.AvalonEdit.Document
{
    /// <summary>
    /// Keeps the text as one string, recomputes line starts lazily after each edit, holds anchors
    /// weakly and moves them on every change, and pushes each replacement on an undo stack before
    /// raising Changed and then ChangeCompleted.
    /// </summary>
    public interface ISegment
    {
        int Offset { get; }
        int Length { get; }
        int EndOffset { get; }
    }

    public class TextSegment : ISegment
    {
        public int StartOffset { get; set; }
        public int Length { get; set; }

        public int EndOffset
        {
            get { return StartOffset + Length; }
            set { Length = value - StartOffset; }
        }

        int ISegment.Offset
        {
            get { return StartOffset; }
        }
    }

    public struct TextLocation
    {
        public TextLocation(int line, int column) : this()
        {
            Line = line;
            Column = column;
        }

        public int Line { get; private set; }
        public int Column { get; private set; }
    }

    public class DocumentLine : ISegment
    {
        internal DocumentLine(int lineNumber, int offset, int length, int delimiterLength)
        {
            LineNumber = lineNumber;
            Offset = offset;
            Length = length;
            DelimiterLength = delimiterLength;
        }

        public int LineNumber { get; private set; }
        public int Offset { get; private set; }
        public int Length { get; private set; }
        public int DelimiterLength { get; private set; }

        public int EndOffset
        {
            get { return Offset + Length; }
        }
    }

    public class DocumentChangeEventArgs : EventArgs
    {
        internal DocumentChangeEventArgs(int offset, string removedText, string insertedText)
        {
            Offset = offset;
            RemovedText = removedText;
            InsertedText = insertedText;
        }

        public int Offset { get; private set; }
        public string RemovedText { get; private set; }
        public string InsertedText { get; private set; }

        public int RemovalLength
        {
            get { return RemovedText.Length; }
        }

        public int InsertionLength
        {
            get { return InsertedText.Length; }
        }

        // Where an offset lies after this change: one at the end of the removed text (for an
        // insertion: at the change point) goes behind the inserted text unless stayBefore is set,
        // one inside the removed text goes to the change point.
        internal int GetNewOffset(int offset, bool stayBefore)
        {
            if (offset < Offset || (offset == Offset && stayBefore))
                return offset;
            if (offset >= Offset + RemovalLength)
                return offset - RemovalLength + InsertionLength;
            return Offset;
        }
    }

    /// <summary>
    /// A position in the document that moves with the edits around it.
    /// </summary>
    public sealed class TextAnchor
    {
        readonly TextDocument document;

        internal TextAnchor(TextDocument document, int offset)
        {
            this.document = document;
            Offset = offset;
        }

        public int Offset { get; internal set; }

        public TextLocation Location
        {
            get { return document.GetLocation(Offset); }
        }

        public int Line
        {
            get { return Location.Line; }
        }

        public int Column
        {
            get { return Location.Column; }
        }
    }

    public sealed class TextDocument
    {
        string text = "";
        List<int> lineStarts;
        readonly List<WeakReference> anchors = new List<WeakReference>();
        readonly Stack<DocumentChangeEventArgs> undoStack = new Stack<DocumentChangeEventArgs>();
        readonly Stack<DocumentChangeEventArgs> redoStack = new Stack<DocumentChangeEventArgs>();

        public event EventHandler<DocumentChangeEventArgs> Changed;

        // Raised after the Changed handlers of a change have run.
        internal event EventHandler ChangeCompleted;

        public string Text
        {
            get { return text; }
            // Null is taken as empty text here, whereas AvalonEdit's Text setter throws
            // ArgumentNullException.
            set { Replace(0, text.Length, value ?? ""); }
        }

        public int TextLength
        {
            get { return text.Length; }
        }

        public int LineCount
        {
            get { return LineStarts.Count; }
        }

        public string GetText(int offset, int length)
        {
            return text.Substring(offset, length);
        }

        public string GetText(ISegment segment)
        {
            return GetText(segment.Offset, segment.Length);
        }

        public void Insert(int offset, string text)
        {
            Replace(offset, 0, text);
        }

        public void Remove(int offset, int length)
        {
            Replace(offset, length, "");
        }

        public void Replace(ISegment segment, string text)
        {
            Replace(segment.Offset, segment.Length, text);
        }

        /// <summary>
        /// Null text becomes empty here, and the calling thread is not checked; AvalonEdit throws
        /// on null text and throws when the document is used from a thread other than its owner.
        /// </summary>
        public void Replace(int offset, int length, string text)
        {
            DocumentChangeEventArgs change = Apply(offset, length, text ?? "");
            undoStack.Push(change);
            redoStack.Clear();
            OnChanged(change);
        }

        List<int> LineStarts
        {
            get
            {
                if (lineStarts == null) {
                    lineStarts = new List<int> { 0 };
                    for (int i = 0; i < text.Length; i++) {
                        if (text[i] == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                            i++;
                        if (text[i] == '\n' || text[i] == '\r')
                            lineStarts.Add(i + 1);
                    }
                }
                return lineStarts;
            }
        }

        public DocumentLine GetLineByNumber(int number)
        {
            List<int> starts = LineStarts;
            int start = starts[number - 1];
            int end = number < starts.Count ? starts[number] : text.Length;
            int delimiter = 0;
            if (end > start && text[end - 1] == '\n')
                delimiter = end - 1 > start && text[end - 2] == '\r' ? 2 : 1;
            else if (end > start && text[end - 1] == '\r')
                delimiter = 1;
            return new DocumentLine(number, start, end - start - delimiter, delimiter);
        }

        public DocumentLine GetLineByOffset(int offset)
        {
            if (offset < 0 || offset > text.Length)
                throw new ArgumentOutOfRangeException("offset");
            int index = LineStarts.BinarySearch(offset);
            return GetLineByNumber(index >= 0 ? index + 1 : ~index);
        }

        /// <summary>
        /// Offset of a 1-based line and column; columns before the line start or after its end
        /// give the line start or end.
        /// </summary>
        public int GetOffset(int line, int column)
        {
            DocumentLine documentLine = GetLineByNumber(line);
            return documentLine.Offset + Math.Max(0, Math.Min(column - 1, documentLine.Length));
        }

        public int GetOffset(TextLocation location)
        {
            return GetOffset(location.Line, location.Column);
        }

        public TextLocation GetLocation(int offset)
        {
            DocumentLine line = GetLineByOffset(offset);
            return new TextLocation(line.LineNumber, offset - line.Offset + 1);
        }

        public TextAnchor CreateAnchor(int offset)
        {
            if (offset < 0 || offset > text.Length)
                throw new ArgumentOutOfRangeException("offset");
            TextAnchor anchor = new TextAnchor(this, offset);
            anchors.Add(new WeakReference(anchor));
            return anchor;
        }

        internal bool CanUndo
        {
            get { return undoStack.Count > 0; }
        }

        internal bool CanRedo
        {
            get { return redoStack.Count > 0; }
        }

        internal void Undo()
        {
            DocumentChangeEventArgs change = undoStack.Pop();
            DocumentChangeEventArgs inverse = Apply(change.Offset, change.InsertionLength, change.RemovedText);
            redoStack.Push(change);
            OnChanged(inverse);
        }

        internal void Redo()
        {
            DocumentChangeEventArgs change = redoStack.Pop();
            DocumentChangeEventArgs again = Apply(change.Offset, change.RemovalLength, change.InsertedText);
            undoStack.Push(again);
            OnChanged(again);
        }

        internal void ClearUndoStack()
        {
            undoStack.Clear();
            redoStack.Clear();
        }

        DocumentChangeEventArgs Apply(int offset, int length, string newText)
        {
            if (offset < 0 || length < 0 || offset + length > text.Length)
                throw new ArgumentOutOfRangeException("offset");
            DocumentChangeEventArgs change = new DocumentChangeEventArgs(offset, text.Substring(offset, length), newText);
            text = text.Substring(0, offset) + newText + text.Substring(offset + length);
            lineStarts = null;
            anchors.RemoveAll(reference => {
                TextAnchor anchor = (TextAnchor)reference.Target;
                if (anchor == null)
                    return true;
                // An anchor inside removed text moves to the change point and stays live, whereas
                // AvalonEdit by default marks such an anchor as deleted.
                anchor.Offset = change.GetNewOffset(anchor.Offset, false);
                return false;
            });
            return change;
        }

        void OnChanged(DocumentChangeEventArgs change)
        {
            if (Changed != null)
                Changed(this, change);
            if (ChangeCompleted != null)
                ChangeCompleted(this, EventArgs.Empty);
        }
    }
}
