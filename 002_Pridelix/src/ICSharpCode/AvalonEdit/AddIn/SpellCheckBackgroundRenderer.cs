/*
 * Underlines misspelled words with a squiggly line, looking only at the text currently visible in
 * the editor. On each render, Draw decides whether to run Error_Finder again: it does so when the
 * scroll offset changed, when a refresh was requested, or, with instant spell checking on, when
 * the text changed. Otherwise it reuses the segments from the last run. Error_Finder blanks out
 * backslash commands with bracketed arguments, $$ blocks and, optionally, % comments. It replaces
 * each with the same number of spaces so that offsets stay aligned, then splits the rest into
 * words and checks each one with Hunspell. RefreshHun sets the Hunspell instance and the document
 * highlighter that Draw and Error_Finder use; Draw returns early while hunspell is null.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;
using System.Text.RegularExpressions;

using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Rendering;
using NHunspell;
using ICSharpCode.AvalonEdit.Highlighting;
using System.Windows.Threading;
using System.Windows.Documents;

namespace ICSharpCode.AvalonEdit.AddIn
{
    /// <summary>
    /// This renderer shows all Spelling errors persistantly in a background!
    /// </summary>
    /// 
    public sealed class SpellCheckBackgroundRenderer : IBackgroundRenderer
    {
        /// <summary>
        /// Class to render the underlines for AvalonEdit spell check.
        /// </summary>
        TextView _view;
        Pridelix.PridelixTextEditor _editor;

        /// <summary>
        /// A copy of the error segments from the last Error_Finder run that finished without an
        /// exception.
        /// </summary>
        public TextSegment[] Segments;
        /// <summary>
        /// The cleaned visible text that words are cut from. An index into it plus the start offset
        /// of the visible range gives a document offset.
        /// </summary>
        string VerifyText = "";
        /// <summary>
        /// A snapshot of the whole editor text, taken at the end of each Draw, used to detect
        /// edits.
        /// </summary>
        string PreVerifyText = "";
        /// <summary>
        /// The text length at the time LastresultSegments was computed, compared in Draw so that
        /// old segments are not drawn over changed text.
        /// </summary>
        int textlength;
        bool refresh;
        /// <summary>
        /// The dictionary that words are checked against. RefreshHun assigns DictWords to it, so
        /// both fields then refer to the same object, and words from the user's own list go into
        /// that object too.
        /// </summary>
        public NHunspell.Hunspell hunspell;
        public Hunspell DictWords;
        TextSegment[] LastresultSegments;
        /// <summary>
        /// The scroll offset at the last Draw. A change means other text is visible, so the errors
        /// are searched again.
        /// </summary>
        Vector PreScrollOffset = new Vector(0, 0);
        int PretextLength = 0;
        public string Language = "en-US";
        ICSharpCode.AvalonEdit.Highlighting.DocumentHighlighter documentHighlighter;

        /// <summary>
        /// GetCurrentMethod runs inside the static initializer here, so the logger name is the
        /// declaring type followed by the static constructor's name. The other renderers log
        /// through this field as well.
        /// </summary>
        public static log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType + "." + System.Reflection.MethodBase.GetCurrentMethod().Name);


        /// <summary>
        /// Constructor of the spell checking renderer
        /// </summary>
        /// <param name="e">Editor to draw on</param>
        public SpellCheckBackgroundRenderer(Pridelix.PridelixTextEditor e)
        {
            _view = e.TextArea.TextView;
            _editor = e;
            _view.BackgroundRenderers.Add(this);
        }

        /// <summary>
        /// Callers test a command name with IndexOf on this string, so any substring matches,
        /// including "(" and also the empty string, for which IndexOf returns 0.
        /// </summary>
        private static string bracketChars
        {
            get
            {
                return "[]{}()";
            }
        }
        /// <summary>
        /// Directory of the executing assembly
        /// </summary>
        public static string ApplicationPath
        {
            get
            {
                return Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            }
        }


        /// <summary>
        /// Directory of the Users "Application Data" folder
        /// </summary>
        public static string ApplicationDataPath
        {
            get
            {
                // A trailing backslash is added so that a file name can be appended directly, as
                // RefreshHun does.
                return System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\";
            }
        }

        /// <summary>
        /// Reload Hunspell word lists from dictionary files and your personal "OwnWordList" in the users "Application Data" folder
        /// </summary>
        public void RefreshHun()
        {
            // The highlighter runs over the current document with the main rule set. Error_Finder
            // uses it to decide whether a word's line is in math context.
            documentHighlighter = new ICSharpCode.AvalonEdit.Highlighting.DocumentHighlighter(_editor.Document, _editor.SyntaxHighlighting.MainRuleSet );

            hunspell = DictWords;
            try
            {
                // Each line of the user's own word list is added to the dictionary as one word. A
                // missing or unreadable file is ignored by the empty catch, and refresh is still
                // set.
                using (StreamReader sr = new StreamReader(ApplicationDataPath + "OwnWordList.txt"))
                {
                    string line;
                    while ((line = sr.ReadLine()) != null)
                    {
                        hunspell.Add(line);
                    }
                }
            }
            catch { }
            // This makes the next Draw run Error_Finder again, even if the text and scroll
            // position have not changed.
            refresh = true;
        }

        /// <summary>
        /// Forces a new search on the next Draw without reloading any dictionaries.
        /// </summary>
        public void SetRefresh()
        {
            refresh = true;
        }

        /// <summary>
        /// Defines the layer of rendering
        /// </summary>
        public KnownLayer Layer
        {
            get { return KnownLayer.Background; }
        }

        /// <summary>
        /// Starts to draw the errors
        /// </summary>
        /// <param name="textView"> textView </param>
        /// <param name="drawingContext"> DrawingContext to draw with </param>
        public void Draw(TextView t, DrawingContext drawingContext)
        {
            try
            {


                // With spell checking off, or with no dictionary loaded, nothing is drawn.
                if(_editor.SpellChecking == false) { return; }
                if(hunspell == null) { return; }
                _view = t;

                _view.EnsureVisualLines();

                // The errors are searched again when the view scrolled, since other text is now
                // visible, or when a refresh was requested, or when instant checking is on and the
                // text differs from the last snapshot. The cheap length comparison comes before
                // the full string comparison.
                if (_editor.TextArea.TextView.ScrollOffset != PreScrollOffset || refresh || (( PreVerifyText.Length != _editor.Text.Length || PreVerifyText != _editor.Text) && _editor.InstantSpellCheck ))
                {
                    refresh = false;
                    LastresultSegments = Error_Finder();
                    textlength = _editor.Text.Length;

                }
                else
                {
                    // If there is no trigger and nothing has been computed yet, there is nothing
                    // to draw.
                    if(LastresultSegments == null)
                    {
                        return;
                    }
                }
                Pen pen = new Pen(new SolidColorBrush(_editor.SpellCheckColor), 1);
                for (int i = 0; i < LastresultSegments.Length; i++)
                {


                    // With instant checking off, drawing stops at the first segment once the text
                    // length differs from the time of the search or from the last Draw, because
                    // the stored offsets may no longer match the text.
                    if(textlength != _editor.Text.Length || PretextLength != _editor.Text.Length)
                    {
                        if(!_editor.InstantSpellCheck)
                        {
                            break;
                        }
                    }


                    if(_editor.pridelixDocument.foldingManager != null)
                    {
                        // Errors that start inside a folded section are not drawn, because that
                        // text is hidden.
                        if (_editor.pridelixDocument.foldingManager.GetFoldingsContaining(LastresultSegments[i].StartOffset).Where(section => section.IsFolded).Count() > 0)
                        {
                            continue;
                        }
                    }


                    // GetRectsForSegment yields one rectangle for each visual piece of the word,
                    // so a word that wraps gets one underline per piece.
                    Rect[] rects = BackgroundGeometryBuilder.GetRectsForSegment(_view, LastresultSegments[i], false).ToArray();

                    for (int ii = 0; ii < rects.Length; ii++)
                    {
                        double offset = 2.0;
                        // The underline runs along the bottom edge of the rectangle, from its left
                        // corner to its right corner.
                        Point start = new Point(rects[ii].Location.X, rects[ii].Location.Y + rects[ii].Height);
                        Point end = new Point(rects[ii].Location.X + rects[ii].Width, rects[ii].Location.Y + rects[ii].Height);
                        // There is one point every 2 pixels, plus the start point, and at least 4
                        // points. For a width of 20 this gives 11 points; for a width of 3 it
                        // gives 2, which is raised to 4, so the line spans 6 pixels and is wider
                        // than the word.
                        int count = (int)((end.X - start.X) / offset) + 1;
                        count = Math.Max(count, 4);
                        StreamGeometry geometry = new StreamGeometry();
                        using (StreamGeometryContext ctx = geometry.Open())
                        {
                            // The figure is neither filled nor closed, so only the pen stroke
                            // shows.
                            ctx.BeginFigure(start, false, false); // not filled, not closed

                            // these are the additional points - must all be in the "direction" of the line
                            ctx.PolyLineTo(GenerateSquigglyLine(start, end, offset, count).ToArray(), true, false);
                        }
                        // Freezing makes the geometry read-only before it is handed to the drawing
                        // context.
                        geometry.Freeze();
                        // The fill brush is fully transparent, so the pen alone draws the
                        // squiggle.
                        drawingContext.DrawGeometry(new SolidColorBrush(Color.FromArgb(0, 0, 0, 0)), pen, geometry);
                    }
                }
                
                // The snapshots are taken after drawing, so the next Draw compares against what
                // was just shown.
                PreVerifyText = _editor.Text;
                PretextLength = _editor.Text.Length;
                PreScrollOffset = _editor.TextArea.TextView.ScrollOffset;
            }
            catch(Exception ex) {
                log.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Point i lies at x = a.X + i * offset. Odd-numbered points are raised by offset. With
        /// offset 2, starting at (0, 10), the points are (0,10), (2,8), (4,10), (6,8), and so on,
        /// which forms a zigzag.
        /// </summary>
        private IEnumerable<Point> GenerateSquigglyLine(Point a, Point b, double offset, int nCount)
        {
            for (int i = 0; i < nCount; ++i)
            {
                yield return new Point(a.X + i * offset, a.Y - ((i + 1) % 2 == 0 ? offset : 0));
            }
        }

        /// <summary>
        /// Returns the renderer segments 
        /// </summary>
        /// <returns>Segments with errors</returns>
        private TextSegment[] Error_Finder()
        {
            // If an exception occurs, the errors collected so far are still returned, but Segments
            // is not updated.
            List<TextSegment> errors = new List<TextSegment>();

            int startOffset;
            int endOffset;
            TextViewPosition? start;
            TextViewPosition? end;

            try
            {
                if(_editor.Text == "")
                {
                    return errors.ToArray();
                }

                // The top-left and bottom-right corners of the visible area, shifted by the scroll
                // offset, are mapped to text positions. When a corner is not on any text the
                // result is null, and the document length is used instead.
                start = _view.GetPosition(new Point(0, 0) + _view.ScrollOffset);
                end = _view.GetPosition(new Point(_view.ActualWidth, _view.ActualHeight) + _view.ScrollOffset);
                int offsetStart = start == null ? _editor.Document.TextLength : _editor.Document.GetOffset(start.Value.Location.Line, start.Value.Location.Column);
                int offsetEnd = end == null ? _editor.Document.TextLength : _editor.Document.GetOffset(end.Value.Location.Line, end.Value.Location.Column);

                startOffset = offsetStart;
                endOffset = offsetEnd;

                // A GetOffset result of -1 for either corner means no range is checked.
                if(startOffset == -1 || endOffset == -1)
                {
                    return errors.ToArray();
                }

                // Only the visible range is checked. All indices below are relative to
                // startOffset.
                string verifyTextRaw = _editor.Text.Substring(startOffset, endOffset-startOffset);

                // Suche nach Codebereich;
                int lastPos = verifyTextRaw.IndexOf("\\");
                // A backslash is treated as a command with an argument when a '[' follows before
                // any 'x'. The matching ']' is found by advancing once for each nested '['. For
                // example, in "\a[b[c]d]" the first ']' at index 6 is skipped because a '[' sits
                // at index 4, so the region ends at index 8.
                while (lastPos != -1)
                {
                    int lastPosX = verifyTextRaw.IndexOf("x", lastPos);
                    int lastPos2 = verifyTextRaw.IndexOf("[", lastPos);
                    if (lastPos2 != -1 && (lastPosX > lastPos2 || lastPosX == -1))
                    {
                        int lastPos3 = verifyTextRaw.IndexOf("]", lastPos2);
                        if(lastPos3 != -1)
                        {
                            int lastOpenPos = verifyTextRaw.IndexOf("[", lastPos2 + 1);
                            while(true)
                            {
                                if(lastOpenPos == -1){break;}
                                if (lastOpenPos >= lastPos3) { break; }
                                lastPos3 = verifyTextRaw.IndexOf("]", lastPos3 + 1);
                                lastOpenPos = verifyTextRaw.IndexOf("[", lastOpenPos + 1);
                            }
                        }

                        string command = verifyTextRaw.Substring(lastPos + 1, lastPos2 - lastPos - 1);
                        // The command name is the text between the backslash and the '['. Names
                        // found in bracketChars are kept; because the empty name also matches, "\[
                        // ... ]" is not blanked.
                        if (bracketChars.IndexOf(command) == -1 && lastPos3 != -1)
                        {
                            string code = verifyTextRaw.Substring(lastPos, lastPos3 - lastPos + 1);
                            string pre = "";
                            for (int i = 0; i < code.Length; i++)
                            {
                                pre += " ";
                            }
                            // The region is replaced with the same number of spaces, so positions
                            // in the text still map to document offsets.
                            verifyTextRaw = verifyTextRaw.Substring(0, lastPos) + pre + verifyTextRaw.Substring(lastPos + code.Length);
                        }
                    }
                    lastPos = verifyTextRaw.IndexOf("\\", lastPos + 1);
                }

                verifyTextRaw = verifyTextRaw.Replace("]","]");
                
                lastPos = verifyTextRaw.IndexOf(@"$$");
                while (lastPos != -1)
                {
                    // Each $$ ... $$ pair, delimiters included, becomes spaces; "a $$x$$ b"
                    // becomes "a" followed by seven spaces and then "b". An opening $$ with no
                    // closing one is left as it is.
                    int lastPosClose = verifyTextRaw.IndexOf(@"$$", lastPos + 2);
                    if (lastPosClose != -1)
                    {
                        string pre = verifyTextRaw.Substring(lastPos, (lastPosClose - lastPos) + 2);
                        string replace = "";
                        for (int i = 0; i < pre.Length; i++)
                        {
                            replace += " ";
                        }
                        verifyTextRaw = verifyTextRaw.Substring(0, lastPos) + replace + verifyTextRaw.Substring(lastPos + pre.Length);
                    }
                    lastPos = verifyTextRaw.IndexOf(@"$$", lastPos + 1);
                }


                if(!_editor.SpellCheckingComments)
                {


                    // A % that is not preceded by a backslash starts a comment, which is blanked
                    // up to the newline or to the end of the text. The newline itself is kept.
                    int spos = verifyTextRaw.IndexOf("%");
                    while(spos != -1)
                    {
                        if(spos > 0)
                        {
                            if(verifyTextRaw.Substring(spos-1,1) == "\\")
                            {
                                spos = verifyTextRaw.IndexOf("%", spos+1);
                                continue;
                            }
                        }
                        int epos = verifyTextRaw.IndexOf("\n", spos );
                        if(epos == -1)
                        {
                            epos = verifyTextRaw.Length;
                        }
                        int len = epos - spos;
                        string pre = "";
                        for(int ii = 0;ii<len;ii++)
                        {
                            pre += " ";
                        }
                        verifyTextRaw = verifyTextRaw.Substring(0, spos) + pre + verifyTextRaw.Substring(spos + len);
                        spos = verifyTextRaw.IndexOf("%", spos + 1);
                    }
                }

                // Every character other than a word character, an apostrophe, a period, a
                // backslash or a newline becomes a space, unless a backslash comes just before it.
                // For example, "don't, cat." becomes "don't  cat.".
                string patt = @"(?<!\\)[^\w'.\\\n]";

                VerifyText = Regex.Replace(verifyTextRaw, patt, " ");

                offsetStart = startOffset;
                int lastindex = -1;
                // Words are separated by spaces and newlines. lastindex holds the separator before
                // the current word and pos holds the one after it; -1 and the text length stand
                // for the two ends.
                int pos = VerifyText.IndexOfAny(new[] { ' ', '\n' });
                if (pos == -1)
                {
                    pos = VerifyText.Length;
                }

                while (true)
                {
                    string word = VerifyText.Substring(lastindex + 1, pos - lastindex - 1);

                    // Single-character words and words that start with a backslash (commands) are
                    // not checked.
                    if (word.Length > 1 && word[0] != '\\' && word[0] != ' ')
                    {
                        if (word.IndexOf("\\") != -1)
                        {
                            // Only the part before the first backslash is checked, so "word\cmd"
                            // is checked as "word".
                            word = word.Split('\\')[0];
                        }

                        // Leading apostrophes are stripped, and lastindex moves forward with them
                        // so that the reported start still points at the first letter.
                        while (word.Length > 0 && word[0] == '\'')
                        {
                            word = word.Substring(1);
                            lastindex++;
                        }

                        while (word.Length > 1 && word[word.Length - 1] == '\'')
                        {
                            word = word.Substring(0, word.Length - 1);
                        }

                        //Check if the world is in a math context
                        TextAnchor wordEnd = _editor.Document.CreateAnchor(pos + startOffset);

                        // The whole line counts as math when any highlighted section on it has the
                        // foreground colour that the main rule set uses for digits.
                        bool mathmode = documentHighlighter.HighlightLine(wordEnd.Line).Sections.Any(k => k.Color.Foreground == _editor.SyntaxHighlighting.MainRuleSet.Digits.Color.Foreground );
                        // The loop scans back from the word to the start of its line. A backslash
                        // whose following text, up to the word's separator, is found in
                        // bracketChars turns math mode off again.
                        for (int backPos = lastindex; backPos >= 0; backPos--)
                        {
                            if (VerifyText[backPos] == '\n')
                            {
                                break;
                            }

                            if (VerifyText[backPos] == '\\')
                            {
                                string commandName = VerifyText.Substring(backPos + 1, (lastindex - backPos) - 1);
                                if (bracketChars.IndexOf(commandName) != -1)
                                {
                                    mathmode = false;
                                }
                            }
                        }

                        // Words in math context are checked only when math-mode spell checking is
                        // enabled.
                        if (_editor.SpellCheckingMathMode || !mathmode)
                        {
                            if (word.Length > 0)
                            {
                                if (!hunspell.Spell(word))
                                {
                                    //Error
                                    TextSegment item = new TextSegment() { StartOffset = (lastindex + 1) + offsetStart, Length = word.Length };
                                    errors.Add(item);
                                }
                            }
                        }
                    }

                    // The last word runs to the end of the text, so the loop ends after it has
                    // been checked.
                    if (pos == VerifyText.Length) { break; }
                    lastindex = pos;
                    pos = VerifyText.IndexOfAny(new[] { ' ', '\n' }, pos + 1);
                    if (pos == -1)
                    {
                        pos = VerifyText.Length;
                    }
                }

                Segments = errors.ToArray();
            }
            catch( Exception ex2 )
            {
                log.Error(ex2.ToString());
            }
            return errors.ToArray();
        }
        
        /// <summary>
        /// Selects the successful match with the lowest index
        /// </summary>
        /// <param name="a">Array of matches</param>
        /// <param name="b">Match to check with</param>
        /// <returns>Successful match with the lowest index</returns>
        private static Match Check(Match[] a, Match b)
        {
            // Returns the successful match with the lowest Index from a; on a tie the earlier
            // match in the array is kept. b replaces that result only when its Index is strictly
            // lower, so with a at indices 5 and 3 and b at 3, the match from a at 3 is returned.
            Match c = null;
            foreach (Match m in a)
            {
                if (m.Success)
                {
                    if (c != null && m.Index >= c.Index)
                        continue;
                    c = m;
                }
            }

            if (b != null)
            {
                if (b.Success)
                {
                    if (c == null || b.Index < c.Index)
                        return b;
                }
            }

            return c;
        }
    }
}
