/*
 * Supports the main editor window with helpers that open the compiled PDF in the configured
 * viewer, relay clipboard-chain messages, paste MathML clipboard data as LaTeX, split the quoted
 * command lists into arrays, decide when code folding needs rebuilding, and make file names
 * relative to the active document or master file. Most methods reach the editor through
 * ActiveEditorForm and ActiveEditor, which resolve the docking manager's active document. Folding
 * works in three steps. foldingTimer_Tick stores text snapshots and starts checkUpdate on a worker
 * thread. checkUpdate sets the shared refreshFolding flag. UpdateFoldingIfNeeded later rebuilds
 * the folds and clears that flag.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Runtime.InteropServices;
using System.Reflection;
using System.IO;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using Pridelix.MDI;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Highlighting;
using Path = System.IO.Path;


namespace Pridelix
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public sealed partial class MainWindow : Window
    {
        /// <summary>
        /// Does nothing unless the last output file exists and hideConsole or forceShow is true. It
        /// then dispatches on pdfViewer: 1 uses its own open helper, 2 uses the customViewer path,
        /// and any other value lets the system open the PDF itself.
        /// </summary>
        public void OpenPDF(bool forceShow)
        {
            if (File.Exists(lastOutputPath))
            {
                if (hideConsole == true | forceShow == true)
                {
                    if (pdfViewer == 1)
                    {
                        openFileWithSumatra(lastOutputPath);

                    }
                    else if (pdfViewer == 2)
                    {
                        // customViewer must name an existing file. Otherwise the error box tells
                        // an empty setting apart from a path that was not found, and the method
                        // returns.
                        if (File.Exists(customViewer))
                        {
                            if (customViewer.IndexOf("FoxitReader") != -1)
                            {

                                // The viewer executable is started only when no window of the
                                // named process is found, so an instance that is already running
                                // is reused. The PDF is then handed over by a separate open call.
                                if (FindProcessWindow("FoxitReader") == IntPtr.Zero)
                                {
                                    bool ok = new Process
                                    {
                                        StartInfo = { FileName = customViewer }
                                    }.Start();

                                }
                                OpenInSumatra(lastOutputPath);

                                return;
                            }
                            else if (customViewer.IndexOf("%1") != -1)
                            {
                                // A viewer path containing the %1 placeholder goes the same way:
                                // the executable starts only if the looked-up window is absent,
                                // then the PDF is passed through the same open call.
                                if (FindProcessWindow("SumatraPDF") == IntPtr.Zero)
                                {
                                    bool ok = new Process
                                    {
                                        StartInfo = { FileName = customViewer }
                                    }.Start();
                                }
                                OpenInSumatra(lastOutputPath);
                                return;
                            }
                            else
                            {
                                // Any other viewer gets the PDF path as one quoted argument, with
                                // the viewer's own folder as working directory. Without the
                                // quotes, a path containing spaces would reach the viewer as
                                // several arguments.
                                bool ok = new Process
                                {
                                    StartInfo = { WorkingDirectory = Path.GetDirectoryName(customViewer), FileName = customViewer, Arguments = "\"" + lastOutputPath + "\"" }
                                }.Start();
                            }
                            return;
                        }
                        else
                        {
                            if (customViewer == "")
                            {
                                DialogResult dgr = System.Windows.Forms.MessageBox.Show("No custom viewer defined in preference dialog!", "Pridelix Standard Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                return;
                            }
                            else
                            {
                                DialogResult dgr = System.Windows.Forms.MessageBox.Show("\"" + customViewer + "\"" + " not found!", "Pridelix Standard Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                return;
                            }
                        }

                    }
                    else
                    {

                        // The PDF path itself is used as the program to start, so opening depends
                        // on a file association. Any failure to start is reported as no viewer
                        // being installed.
                        Process ps = new Process();
                        ps.StartInfo.WorkingDirectory = Path.GetDirectoryName(lastOutputPath);
                        ps.StartInfo.FileName = lastOutputPath;

                        try
                        {
                            bool ok = ps.Start();

                        }
                        catch
                        {
                            DialogResult dgr = System.Windows.Forms.MessageBox.Show("No appropriate auto PDF viewer installed. For example, make sure Adobe Acrobat Reader is registered correctly!", "Pridelix Standard Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        return;
                    }
                }
            }
        }



        /// <summary>
        /// WM_DRAWCLIPBOARD is passed on to the next window in the chain. On WM_CHANGECBCHAIN,
        /// lParam is stored as the new next window when wParam is the next window, and the
        /// message is forwarded otherwise. Zero is always returned and handled is never set.
        /// </summary>
        private IntPtr ClipboardChainProc(IntPtr handle, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_DRAWCLIPBOARD)
            {
                EventArgs e = new System.EventArgs();
                if (clipboardNextHwnd != IntPtr.Zero)
                {
                    // A zero successor handle means this window is last in the chain, so nothing
                    // is forwarded in either branch.
                    int i = SendMessage(clipboardNextHwnd, msg, wParam, lParam);
                }
            }
            else if (msg == WM_CHANGECBCHAIN)
            {
                if (wParam == clipboardNextHwnd)
                    clipboardNextHwnd = lParam;
                else if (clipboardNextHwnd != IntPtr.Zero)
                {
                    int i = SendMessage(clipboardNextHwnd, msg, wParam, lParam);
                }
            }
            return IntPtr.Zero;
        }


        /// <summary>
        /// Reads clipboard data stored under TexCommandKey as a MemoryStream and converts it with
        /// the mml2latex transform. Output containing an error is rejected. Otherwise the result is
        /// wrapped by WrapLatexForPackage for the layout chosen in layoutCombo, inserted at the
        /// caret, and the caret is placed after it.
        /// </summary>
        public void pasteMML()
        {
            try
            {
                if (System.Windows.Clipboard.ContainsData(TexCommandKey))
                {

                    MemoryStream clipboardStream = System.Windows.Clipboard.GetData(TexCommandKey) as MemoryStream;
                    // With no active editor, the error box appears only when the clipboard data
                    // really was a stream. Data of any other type makes the method return
                    // silently.
                    if (ActiveEditorForm == null)
                    {
                        if (clipboardStream != null)
                        {
                            DialogResult dgr = System.Windows.Forms.MessageBox.Show("No Active Document to paste", "Pridelix Standard Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        return;
                    }

                    if (clipboardStream != null)
                    {
                        byte[] Bytes = clipboardStream.ToArray();
                        String UnicodeText = Encoding.Unicode.GetString(Bytes);


                        if (UnicodeText != null)
                        {
                            // The start offset is saved before inserting so the caret can land
                            // after the new text. For example, start 40 plus 25 inserted
                            // characters puts the caret at 65 with an empty selection.
                            int posToPaste = ActiveEditor.SelectionStart;
                            string latex = XmlTransformUtil.Transform(clipboardStream, mml2latex);




                            // This is a plain substring test, so the word error anywhere in the
                            // converted text cancels the paste.
                            if (latex.IndexOf("error") != -1)
                            {
                                DialogResult dgr = System.Windows.Forms.MessageBox.Show("A error occured during conversion of the mathml, this command won\'t be pasted", "Pridelix Standard Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                return;
                            }


                            latex = WrapLatexForPackage(latex, layoutCombo.SelectedIndex);
                            // Any selected text is left in place. The LaTeX is inserted at the
                            // selection's start.
                            ActiveEditor.Document.Insert(ActiveEditor.SelectionStart, latex);
                            ActiveEditor.SelectionStart = posToPaste + latex.Length;
                            ActiveEditor.SelectionLength = 0;

                            // This reads the combo index, not the layout WrapLatexForPackage may
                            // have switched to internally. So layout 0 requests unicode-math even
                            // when the formula was inserted inline.
                            if (layoutCombo.SelectedIndex == 0)
                            {
                                UpdatePackage(@"unicode-math");

                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DialogResult dgr = System.Windows.Forms.MessageBox.Show(ex.Message, "Pridelix Standard Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }


            // Every exception in the paste is reported, and the navigator is still refreshed. The
            // early returns above skip this refresh.
            navigator.refreshDoc(true);

        }

        /// <summary>
        /// Returns null for a null or empty stream. Otherwise it rewinds to position 0 and reads
        /// everything as text. Without the rewind, a stream that was just written would sit at its
        /// end and read as empty.
        /// </summary>
        string ReadStreamText(MemoryStream memoryStream)
        {
            if (memoryStream == null || memoryStream.Length == 0)
            {
                return null;
            }

            memoryStream.Flush();
            memoryStream.Position = 0;

            return new StreamReader(memoryStream).ReadToEnd();
        }

        /// <summary>
        /// Splits syntax, bibtexSyntax and LatexEnvironmentList at each "," separator (quote,
        /// comma, quote) into latexCommands, bibtexCommands and latexEnvironments. Each split makes
        /// two passes: the first counts entries to size the array, the second fills it.
        /// </summary>
        public void makeSyntaxList()
        {

            int q = 0;
            int numCommands = 0;
            do
            {
                // The counter still increments on the final search that returns -1, so it ends one
                // above the separator count. For example, two separators give three entries.
                q = syntax.IndexOf("\",\"", q + 2);
                numCommands++;
            } while (q != -1);
            latexCommands = new string[numCommands];
            int j = 0;
            int k = 0;
            q = 0;

            while (true)
            {
                // This repeats exactly the searches of the counting pass, so j stops at the array
                // length.
                q = syntax.IndexOf("\",\"", q + 2);
                int end = q;
                if (q == -1)
                {
                    end = syntax.Length;
                }
                // Each entry runs from k up to the separator, and k then moves past the three
                // characters of the separator. For example, a","b gives a and b.
                latexCommands[j++] = syntax.Substring(k, end - k);
                
                if(q == -1)
                {
                    break;
                }
                k = q + 3;
            }
                
         
       
            // bibtexSyntax is split the same way into bibtexCommands.
            q = 0;
            numCommands = 0;
            do
            {
                q = bibtexSyntax.IndexOf("\",\"", q + 2);
                numCommands++;
            } while (q != -1);
            bibtexCommands = new string[numCommands];
            j = 0;
            k = 0;
            q = 0;
            while (true)
            {
                q = bibtexSyntax.IndexOf("\",\"", q + 2);
                int end = q;
                if (q == -1)
                {
                    end = bibtexSyntax.Length;
                }
                bibtexCommands[j++] = bibtexSyntax.Substring(k, end - k);

                if (q == -1)
                {
                    break;
                }
                k = q + 3;
            }
                  
          

            q = 0;
            numCommands = 0;
            do
            {
                q = LatexEnvironmentList.IndexOf("\",\"", q + 2);
                numCommands++;
            } while (q != -1);
            // The environment array holds one entry fewer than the count. The fill loop breaks at
            // the last failed search without storing anything, so a","b","c yields a and b only.
            latexEnvironments = new string[numCommands - 1];
            j = 0;
            k = 0;
            q = 0;
            while (true)
            {
                q = LatexEnvironmentList.IndexOf("\",\"", q + 2);
                if (q == -1)
                {
                    break;
                }
                latexEnvironments[j++] = LatexEnvironmentList.Substring(k, q - k);
                k = q + 3;
            }
        }



        /// <summary>
        /// Rewrites the converted LaTeX through a fixed chain of string replacements, then wraps it
        /// by unicodeTex. Values 0 to 5 give starred display environments, 6 gives inline dollars,
        /// and 7 leaves the text bare. Order matters here, because each Replace sees the output of
        /// the ones before it.
        /// </summary>
        string WrapLatexForPackage(String body, int unicodeTex) 
        {
            // Dollar signs and double quotes are removed first, so any dollars in the result come
            // only from the wrapping below.
            body = body.Replace("$", "");
            body = body.Replace("\"", "");
            body = body.Replace("&#10;", "");
            body = body.Replace("\\bigg(", @"\bigg\(");
            body = body.Replace("\\bigr)", @"\bigr\)");
            body = body.Replace("\\Big[", @"\Big\[");
            body = body.Replace("\\Big]", @"\Big\]");
            body = body.Replace("\\bigg[", @"\bigg\[");
            body = body.Replace("\\bigg]", @"\bigg\]");
            body = body.Replace("\\bigl(", @"\bigl\(");
            // Escaped braces are parked as XXXX and YYYY while every other brace becomes a
            // bracket, then restored. For example, \frac{a}{\{b\}} becomes \frac[a][\{b\}]. Any
            // literal XXXX or YYYY in the input also turns into an escaped brace.
            body = body.Replace("\\{", "XXXX");
            body = body.Replace("\\}", "YYYY");
            body = body.Replace("{", "[");
            body = body.Replace("}", "]");
            body = body.Replace("XXXX", "\\{");
            body = body.Replace("YYYY", "\\}");
            body = body.Replace("\\bigl{(}", @"\bigl\(");
            body = body.Replace("\\bigl[", @"\bigl\[");
            body = body.Replace("\\bigr]", @"\bigr\]");
            // Because all plain braces are now brackets, the array environment names are turned
            // back into braces here.
            body = body.Replace(@"\begin[array]", @"\begin{array}");
            body = body.Replace(@"\end[array]", @"\end{array}");
            body = body.Replace(@"\left[", @"\left\{");
            body = body.Replace(@"\right[", @"\right\}");
            body = body.Replace(@"\left(", @"\left\(");
            body = body.Replace(@"\right)", @"\right\)");
            body = body.Replace(@"\right{.}", @"\right.");
            body = body.Replace(@"\left{", @"\left\{");
            body = body.Replace(@"\right{", @"\right\{");
            body = body.Replace(@"\vline", @"\\\vline x_1 & x_2");
            body = body.Replace(@"\frac", @"\dfrac");
            body = body.Replace(@"\middle▒|", @"\middle|");
            body = body.Replace(@"\middle▒(", @"\middle(");
            body = body.Replace(@"\middle)", @"\middle\)");
            body = body.Replace(@"\middle}", @"\middle\}");
            body = body.Replace(@"\middle△", @"\middle.");
            body = body.Replace(@"\Bigg[", @"\Bigg\[");
            body = body.Replace(@"\Bigg]", @"\Bigg\]");
            body = body.Replace(@"\displaystyle", @"\textstyle");
            body = body.Replace(@"\big(", @"\big\(");
            body = body.Replace(@"\Bigr)", @"\Bigr\)");
            body = body.Replace(@"\Bigl(", @"\Bigl\(");
            body = body.Replace(@"\Bigl)", @"\Bigr\(");
            body = body.Replace(@"\simeq", @"\cong");
            body = body.Replace(@"\coloneq", @"\mathrel{\mathop:}=");
            body = body.Replace(@"\eqcolon", @"=\mathrel{\mathop:}");
            body = body.Replace(@"\iiiint;", @"\int\int\int\int\,");
            body = body.Replace(@"\iiint;", @"\int\int\int\,");
            body = body.Replace(@"\iint;", @"\int\int\,");
            // An integral left without limits ("\int▒") gets the infinite limits, as \prod and
            // \sum below get theirs.
            body = body.Replace(@"\int▒", @"\int_{-\infty}^\infty ");
            body = body.Replace(@"\upint", @"\smallint");
            body = body.Replace(@"\ointctrclockwise", @"\oint\limits_{-}");
            body = body.Replace(@"\oiint", @"\int\int");
            body = body.Replace(@"\oiiint", @"\int\int\int");
            body = body.Replace(@"\operatorname{d}", @"\operatorname{d}\!");
            body = body.Replace(@"{d}!x", @"{d}x");
            body = body.Replace(@"{d}X", @"{d}x");
            body = body.Replace(@"\prod▒", @"\prod\limits_{k=1}^n ");
            body = body.Replace(@"\sum▒", @"\sum\limits_{k=1}^n ");
            body = body.Replace(@"\braket", @"\langle# \rangle");
            body = body.Replace(@"\larrowtail", @"\looparrowleft");
            body = body.Replace(@"\rightarrowtail", @"\looparrowright");
            body = body.Replace(@"\expectation", @"\mathbb{E}");
            body = body.Replace(@"\ThickSpace", @"\;");
            body = body.Replace(@"\eqparallel", @"\parallel\atop =");
            body = body.Replace(@"\eqmslash", @"\mathop{=}\atop/");
            body = body.Replace(@"\mathcal{A}llJ", @"\mathrm{All}J");
            body = body.Replace(@"\Im\ ", @"\Im ");

            // The tabs of the caret's line are captured so the wrapped lines line up with the
            // surrounding text.
            string indentation = TabsInActiveLine();
            int offset = ActiveEditor.CaretOffset;
            TextAnchor anchor = ActiveEditor.Document.CreateAnchor(offset);
            // If the caret lies inside any highlighted section of its line under the document's
            // main rule set, the layout is forced to inline (6), whatever was requested. Both ends
            // count: a section at offset 100 with length 30 covers carets 100 through 130.
            if (new DocumentHighlighter(ActiveEditor.Document, ActiveEditor.SyntaxHighlighting.MainRuleSet).HighlightLine(anchor.Line).Sections.Any(section => section.Offset <= offset && offset <= section.Offset + section.Length))
            {
                unicodeTex = 6;
            }

            // Cases 0 to 5 share one shape. With indentation "\t" and body x=1, case 0 gives
            // \begin{align*}, a line "\t\tx=1", then "\t\end{align*}" and a trailing newline plus
            // "\t", so the caret line after the insert stays indented. Values outside 0 to 7 leave
            // the body unwrapped.
            switch (unicodeTex)
            {
                case 0:
                    body = "\\begin{align*}\n" + indentation + "\t" + body + "\n" + indentation + "\\end{align*}\n" + indentation;
                    break;
                case 1:
                    body = "\\begin{equation*}\n" + indentation + "\t" + body + "\n" + indentation + "\\end{equation*}\n" + indentation;
                    break;
                case 2:
                    body = "\\begin{gather*}\n" + indentation + "\t" + body + "\n" + indentation + "\\end{gather*}\n" + indentation;
                    break;
                case 3:
                    body = "\\begin{multline*}\n" + indentation + "\t" + body + "\n" + indentation + "\\end{multline*}\n" + indentation;
                    break;
                case 4:
                    body = "\\begin{flalign*}\n" + indentation + "\t" + body + "\n" + indentation + "\\end{flalign*}\n" + indentation;
                    break;
                case 5:
                    body = "\\begin{eqnarray*}\n" + indentation + "\t" + body + "\n" + indentation + "\\end{eqnarray*}\n" + indentation;
                    break;
                case 6:
                    body = "$" + body + "$";
                    break;
                case 7:
                    break;
            }

            // Tabs are converted after wrapping, so the indentation tabs added above are converted
            // too.
            body = ReplaceTabsWithSpaces(body);
            return body;
        }

        /// <summary>
        /// Converts only when an editor is active and its ConvertTabsToSpaces option is on. Each
        /// tab then becomes IndentationSize spaces, for example four.
        /// </summary>
        string ReplaceTabsWithSpaces(string body)
        {
            if (ActiveEditor != null)
            {
                if (ActiveEditor.Options.ConvertTabsToSpaces == true)
                {
                    
                        body = body.Replace("\t", getSpaces());

                    
                }
            }
            return body;
        }

    

        /// <summary>
        /// Builds a run of IndentationSize spaces; a size of zero gives an empty string. It needs a
        /// non-null ActiveEditor.
        /// </summary>
        public string getSpaces()
        {
            var spaces = "";

            for (var i = 0; i < ActiveEditor.Options.IndentationSize; i++)
            {
                spaces = spaces + " ";
            }

            return spaces;
        }



        /// <summary>
        /// Only the process id is returned; the thread id returned by the call is dropped.
        /// </summary>
        public static int GetWindowProcessID(IntPtr hwnd)
        {
            int pid;
            GetWindowThreadProcessId(hwnd, out pid);
            return pid;
        }

        // Gets the handle to the foreground window
        public static IntPtr getforegroundWindow()
        {
            return GetForegroundWindow();
        }


        /// <summary>
        /// Returns the foreground window's title, cut to a buffer of 100 characters and trimmed. It
        /// returns an empty string when there is no foreground window.
        /// </summary>
        public static string ActiveApplTitle()
        {
            // Get the foreground window
            IntPtr handle = getforegroundWindow();

            // Check if there is a window running
            if (handle.Equals(IntPtr.Zero))
            {
                return "";
            }
            else
            {
                // Obtain the window text
                var chars = new string('\0', 100);
                int result = GetWindowText(handle, chars, chars.Length);
                // A result of zero, which means an empty title or a failed call, falls through to
                // the fixed fallback text rather than an empty string.
                if (result > 0 && result <= chars.Length)
                {
                    return chars.Substring(0, result).Trim();
                }
                else
                {
                    return "Pridelix Windbag";
                }
            }
        }



        /// <summary>
        /// Runs on a worker thread. It compares the current and previous snapshots by two counts:
        /// environments whose \end exists, and \section lines that open a brace. Any difference
        /// sets refreshFolding, for example adding a \section{Intro} line that moves the count from
        /// 3 to 4. It never clears the flag.
        /// </summary>
        public void checkUpdate()
        {
            // Until both snapshots exist nothing is compared.
            if (foldingTextCurrent == null || foldingTextPrevious == null)
            {
                return;
            }

            if (CountBalancedEnvironments(foldingTextCurrent) != CountBalancedEnvironments(foldingTextPrevious) || CountLineBoundMatches(foldingTextCurrent, @"\section") != CountLineBoundMatches(foldingTextPrevious, @"\section"))
            {
                refreshFolding = true;
            }


        }

        /// <summary>
        /// The check timer applies whatever flag the worker thread set since the last tick.
        /// </summary>
        private void checkFoldingTimer_Tick(object sender, EventArgs e)
        {
            UpdateFoldingIfNeeded();
        }

        private void foldingTimer_Tick(object sender, EventArgs e)
        {

            if (ActiveEditor != null)
            {
                if (folding == true)
                {
                    // The interval grows with the text: 2000 plus one per 50 characters (integer
                    // division), so 100,000 characters give 4000.
                    foldingUpdateTimer.Interval = ActiveEditor.Document.Text.Length / 50 + 2000;

                    // Both fields are set before the thread starts, because checkUpdate reads
                    // them. The snapshot is replaced afterwards, so the next tick compares against
                    // this text.
                    foldingTextCurrent = ActiveEditor.Document.Text;
                    foldingTextPrevious = foldingTextSnapshot;

                    new Thread(checkUpdate).Start();
                    foldingTextSnapshot = ActiveEditor.Document.Text;
                }
            }


        }

        /// <summary>
        /// Sets the flag and applies it at once, without waiting for the timers.
        /// </summary>
        private void RequestFoldingRefresh()
        {
            this.refreshFolding = true;
            UpdateFoldingIfNeeded();
        }

        /// <summary>
        /// Rebuilds only when an editor is active, folding is on, the form has a folding strategy,
        /// the file name does not end in .lua (a null name counts as not Lua), and refreshFolding
        /// is set. The flag is cleared afterwards, so one request gives one rebuild.
        /// </summary>
        private void UpdateFoldingIfNeeded()
        {
            if (ActiveEditor == null)
            {
                return;
            }
            if (folding == true)
            {

                if (ActiveEditorForm.foldingStrategy != null)
                {
                    bool isLua = false;
                    if (ActiveEditorForm.fileName != null)
                        if (ActiveEditorForm.fileName.Substring(ActiveEditorForm.fileName.Length - 4, 4) == ".lua")
                        {
                            isLua = true;
                        }
                    if (isLua == false)
                    {
                        if (refreshFolding == true)
                        {
                            ActiveEditorForm.foldingStrategy.UpdateFoldings(ActiveEditorForm.foldingManager, ActiveEditor.Document);
                            refreshFolding = false;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// The search restarts one character after each hit, so matches may overlap. For example,
        /// "aa" is counted 3 times in "aaaa".
        /// </summary>
        private int CountOccurrences(string body, string stringToCount)
        {
            int numSections = 0;
            int q = body.IndexOf(stringToCount);
            while (q != -1)
            {
                numSections++;
                q = body.IndexOf(stringToCount, q + 1);
            }
            return numSections;
        }


        /// <summary>
        /// For each \begin{ whose brace lies on the same line, this takes the name up to the next }
        /// and counts it when \end{name} appears anywhere in the text. For example, two
        /// \begin{itemize} and one \end{itemize} count as 2.
        /// </summary>
        private int CountBalancedEnvironments(string body)
        {
            int numSections = 0;

            string stringToCount1 = @"\begin{";
            string stringToCount2 = @"\end{";
            string stringEndLin = "}";

            int i = body.IndexOf(stringToCount1);

            while (i != -1)
            {
                int lineend = body.Length;
                if (body.IndexOf("\n", i) != -1)
                {
                    lineend = body.IndexOf("\n", i);
                }
                if (body.IndexOf("{", i) != -1)
                {
                    if (body.IndexOf("{", i) < lineend)
                    {
                        // The name runs from just after \begin{ to the first } after the match, so
                        // \begin{table*} yields table*.
                        var nowOpen = body.Substring(i + stringToCount1.Length, (body.IndexOf(stringEndLin, i) - i - stringToCount1.Length));

                        if (body.IndexOf(stringToCount2 + nowOpen + stringEndLin) != -1)
                        {
                            numSections++;
                        }
                    }
                }
                // Searching from i + 1 moves past the current match to the next \begin{.
                i = body.IndexOf(stringToCount1, i + 1);
            }

            return numSections;
        }

        /// <summary>
        /// Counts occurrences of stringToCount that have a { before the end of their own line.
        /// \section{A} counts, while a \section whose brace is on the next line does not.
        /// </summary>
        private int CountLineBoundMatches(string body, string stringToCount)
        {
            int numSections = 0;

            int i = body.IndexOf(stringToCount);

            while (i != -1)
            {
                int lineend = body.Length;
                if (body.IndexOf("\n", i) != -1)
                {
                    lineend = body.IndexOf("\n", i);
                }

                if (body.IndexOf("{", i) != -1)
                {
                    if (body.IndexOf("{", i) < lineend)
                    {
                        numSections++;
                    }
                }
                i = body.IndexOf(stringToCount, i + 1);
            }

            return numSections;
        }



        /// <summary>
        /// Starts the URL as the process file name. Any failure is reported as no browser being
        /// found.
        /// </summary>
        public void OpenUrl(string url)
        {
            try
            {
                bool ok = new Process
                {
                    StartInfo = { FileName = url }
                }.Start();
            }
            catch
            {
                DialogResult dgr = System.Windows.Forms.MessageBox.Show("No Browser found!", "Pridelix Standard Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

        }

        /// <summary>
        /// Called on a worker thread from goTo. It waits 20 ms, then runs ActivateEditorWindow on
        /// the UI thread through a blocking Dispatcher.Invoke.
        /// </summary>
        public void activateEditor()
        {
            System.Threading.Thread.Sleep(20);
            object d = this.Dispatcher.Invoke(new MethodInvoker(delegate ()
            {
                ActivateEditorWindow();
            }), new object[] { });
        }

        /// <summary>
        /// Brings the main window forward first, then gives the active editor keyboard focus.
        /// </summary>
        private void ActivateEditorWindow()
        {
            bool ok = this.Activate();
            if (ActiveEditor != null)
            {
                ok = ActiveEditor.Focus();
            }


        }

        /// <summary>
        /// -1 and positions past the end of the text return false without moving anything; a
        /// position equal to the length is allowed. Otherwise it sets an empty selection at pos and
        /// scrolls to its line. It then activates the document form, focuses the editor from a new
        /// thread, and calls the form's jumpToSumatra with false.
        /// </summary>
        public bool goTo(int pos)
        {
            if (pos == -1)
            {
                return false;
            }
            if (pos > ActiveEditor.Text.Length)
            {
                return false;
            }
            TextAnchor anchor = ActiveEditor.Document.CreateAnchor(pos);
            ActiveEditor.Select(pos, 0);
            ActiveEditor.ScrollTo(anchor.Line, 0);
            ActiveEditorForm.Activate();
            new Thread(activateEditor).Start();
            ActiveEditorForm.jumpToSumatra(false);
            return true;
        }

        public void contextMenu_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

        }

        /// <summary>
        /// Returns an empty f unchanged, and f itself when relativeTo is null. For example,
        /// relativeTo C:\p\main.tex and f C:\p\img\a.png give .\img, then .\img\a.png, and finally
        /// img\a.png after the leading .\ is stripped.
        /// </summary>
        public static string getRelativeFilename(string f, string relativeTo)
        {
            if (f == "")
            {
                return f;
            }
            string newName = "";
            if (relativeTo != null)
            {
                newName = EvaluateRelativePath(Path.GetDirectoryName(relativeTo), Path.GetDirectoryName(f)) + @"\" + Path.GetFileName(f);
            }
            else
            {
                newName = f;
            }

            if (newName.Length > 2)
            {
                if (newName.Substring(0, 2) == @".\" || newName.Substring(0, 2) == @"./")
                {
                    newName = newName.Substring(2);
                }
            }


            return newName;
        }
        /// <summary>
        /// The base is the active document's file, or the project's master file when UseMasterFile
        /// is set.
        /// </summary>
        public string getRelativeFilename(string f)
        {
            string relativeTo = ActiveEditorForm.fileName;
            if (ActiveProject != null)
            {
                if (ActiveProject.UseMasterFile == true)
                {
                    relativeTo = ActiveProject.MasterFile.Filename;
                }
            }
            return getRelativeFilename(f, relativeTo);
        }


        /// <summary>
        /// Splits both folder paths at the directory separator and counts the leading parts that
        /// match, ignoring case. With no common part, for example different drives, the second path
        /// is returned as is.
        /// </summary>
        public static String EvaluateRelativePath(String mainDirPath, String absoluteFilePath)
        {
            String[] firstPathParts = mainDirPath.Trim(Path.DirectorySeparatorChar).Split(Path.DirectorySeparatorChar);
            String[] secondPathParts = absoluteFilePath.Trim(Path.DirectorySeparatorChar).Split(Path.DirectorySeparatorChar);

            int sameCounter = 0;
            for (int i = 0; i < Math.Min(firstPathParts.Length, secondPathParts.Length); i++)
            {
                if (!firstPathParts[i].ToLower().Equals(secondPathParts[i].ToLower()))
                {
                    break;
                }
                sameCounter++;
            }

            if (sameCounter == 0)
            {
                return absoluteFilePath;
            }

            String newPath = string.Empty;
            // One .. is added per remaining part of the base folder. With C:\p\sub against C:\p
            // the common count is 2, giving .., and a file C:\p\a.tex ends up as ..\a.tex.
            for (int i = sameCounter; i < firstPathParts.Length; i++)
            {
                if (i > sameCounter)
                {
                    newPath += Path.DirectorySeparatorChar;
                }
                newPath += "..";
            }
            // The same folder gives no .. parts, so . is used and the caller later strips the
            // leading .\ from the name.
            if (newPath.Length == 0)
            {
                newPath = ".";
            }
            for (int i = sameCounter; i < secondPathParts.Length; i++)
            {
                newPath += Path.DirectorySeparatorChar;
                newPath += secondPathParts[i];
            }
            return newPath;
        }

        public string ApplicationPath
        {
            get
            {
                // The executing assembly's folder with a trailing backslash, so file names can be
                // appended directly.
                return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\";
            }
        }

        static public string ApplicationData
        {
            get
            {
                // The user's roaming application-data folder with a trailing backslash.
                // ApplicationDataPath exposes the same value as an instance property.
                return System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + @"\";
            }
        }


        public string ApplicationDataPath
        {
            get
            {
                return ApplicationData;
            }
        }


        public MDI.Document ActiveEditorForm
        {
            get
            {
                // The exact type is compared, so a subclass of MDI.Document or any other active
                // pane gives null.
                if (dockingManager.ActiveDocument == null || dockingManager.ActiveDocument.GetType() != typeof(MDI.Document))
                    return null;
                else
                    return ((MDI.Document)dockingManager.ActiveDocument);
            }
        }

        public PridelixTextEditor ActiveEditor
        {
            get
            {
                // Follows the same exact-type rule as ActiveEditorForm. Callers that use the
                // result without a null check need a document to be active.
                if (dockingManager.ActiveDocument == null || dockingManager.ActiveDocument.GetType() != typeof(MDI.Document))
                    return null;
                else
                    return ((MDI.Document)dockingManager.ActiveDocument).textEditor;
            }
        }

        public Pridelix.MDI.Project ActiveProjectForm
        {
            get
            {
                // Returns the active pane only when its exact type is MDI.Project, so a document
                // pane gives null here.
                if (dockingManager.ActiveDocument == null || dockingManager.ActiveDocument.GetType() != typeof(MDI.Project))
                    return null;
                else
                    return (Pridelix.MDI.Project)dockingManager.ActiveDocument;
            }
        }


        /// <summary>
        /// Runs LoadRecentFiles before RebuildRecentMenu and RefreshRecentPanels, then LoadRssFeed
        /// last.
        /// </summary>
        private void InitializeEditorState()
        {
            LoadRecentFiles();
            RebuildRecentMenu();
            RefreshRecentPanels();
            LoadRssFeed();
        }

    }
}
