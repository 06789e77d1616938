/*
 * Turns LaTeX references on an AvalonEdit visual line into clickable link elements.
 * GetFirstInterestedOffset scans from the given offset to the end of the line's last document line
 * using seven fixed patterns plus the user-defined command and environment names. It stores the
 * earliest hit in cap with a target header and returns that hit's document offset.
 * ConstructElement then wraps the hit in a VisualLineLinkText whose TargetName packs header,
 * target, file name and offset. A hit holding several comma-separated values is linked one piece
 * at a time, with repeatsRemaining and originalTotalLength carrying state between the two
 * overrides, so they must be called alternately.
 */
#region

using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using Core;

using Pridelix.MDI;

using ICSharpCode.AvalonEdit.Rendering;

#endregion

namespace Pridelix.PridelixEditor
{
    public sealed class GoToElementGenerator : VisualLineElementGenerator
    {
        /// <summary>
        ///     Gets/Sets whether to require Control to be pressed for clicking the link.
        /// </summary>
        public bool RequireControlModifierForClick = true;

        /// <summary>
        ///     MainWindow
        /// </summary>
        private readonly MainWindow window = null;

        /// <summary>
        ///     filename of the file displayed in this editor window
        ///     May be null
        /// </summary>
        private readonly string fileName = null;

        /// <summary>
        ///     Document which is displayed in this editor
        /// </summary>
        private readonly Document doc = null;

        /// <summary>
        /// holds the current search result
        /// </summary>
        System.Text.RegularExpressions.Capture cap = null;

        /// <summary>
        /// indicates how many times the current search result offset and length need to be sent to the generator again for correct retrieval of multiple line indices 
        /// </summary>
        private int repeatsRemaining = 0;

        /// <summary>
        /// holds the length of the current search result
        /// </summary>
        private int originalTotalLength = 0;

        /// <summary>
        /// describes the target of the current search result
        /// </summary>
        private string targetNameHeader = "";

        /// <summary>
        /// indicates whether links are generated
        /// </summary>
        private bool enabled;

        /// <summary>
        /// The owning window and file name are taken from the document once; fileName may be null,
        /// which later makes the project's lists unused.
        /// </summary>
        public GoToElementGenerator(Document doc)
        {
            IsEnabled = true;
            window = doc.mainForm;
            fileName = doc.fileName;
            this.doc = doc;
        }

        /// <summary>
        /// Later code reads capture group 1 of the citation, label, reference and include matches
        /// and group 2 of the section, listing and image matches, so changing these patterns must
        /// keep those group positions.
        /// </summary>
        internal static readonly Regex CitationPattern = new Regex(StringResources.fc(154760));

        internal static readonly Regex SectionPattern = new Regex(StringResources.fc(154785));

        internal static readonly Regex LabelPattern = new Regex(StringResources.fc(154834));

        internal static readonly Regex ReferencePattern = new Regex(StringResources.fc(154867));

        internal static readonly Regex IncludePattern = new Regex(StringResources.fc(154896));

        internal static readonly Regex ListingPattern = new Regex(StringResources.fc(154939));

        internal static readonly Regex ImagePattern = new Regex(StringResources.fc(155008));

        /// <summary>
        /// When false, GetFirstInterestedOffset returns -1 and ConstructElement returns null, so no
        /// links are produced.
        /// </summary>
        public bool IsEnabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        /// <summary>
        /// returns next search result -- for combined elements (comma seperated) only the last value of the combined element will be returned
        /// </summary>
        /// <param name="startOffset">start search from this position (current editor position)</param>
        /// <returns></returns>
        private System.Text.RegularExpressions.Capture getNextSearchResult(int startOffset)
        {
            // Cleared first so a stale hit from an earlier call cannot win the earliest-index
            // comparisons below.
            cap = null;
            int lineEnd = CurrentContext.VisualLine.LastDocumentLine.EndOffset;
            // All match indexes below are relative to startOffset, not to the document.
            string currentLineFromPos = CurrentContext.Document.GetText(startOffset, lineEnd - startOffset);

            // first we search for the LaTeX specific keywords
            Match citation = CitationPattern.Match(currentLineFromPos);
            Match section = SectionPattern.Match(currentLineFromPos);
            Match label = LabelPattern.Match(currentLineFromPos);
            Match reference = ReferencePattern.Match(currentLineFromPos);
            Match include = IncludePattern.Match(currentLineFromPos);
            Match listing = ListingPattern.Match(currentLineFromPos);
            Match image = ImagePattern.Match(currentLineFromPos);

            // then we search for user defined commands and environments
            List<String> commands = doc.CustomCommands;
            // The project's custom commands replace the document's only when there is an active
            // project, a file name, and the file belongs to that project.
            if (window.ActiveProject != null)
                if (fileName != null)
                    if (window.ActiveProject.HasFileInProject(fileName))
                        commands = window.ActiveProject.CustomCommands;

            List<String> environments = doc.CustomEnvironments;
            if (window.ActiveProject != null && fileName != null)
                if (window.ActiveProject.HasFileInProject(fileName))
                    environments = window.ActiveProject.CustomEnvironments;

            // Any exception inside the loop is swallowed; it stops the remaining entries, but a
            // hit already stored in cap is kept.
            try
            {
                if (commands != null)
                    foreach (string cmd in commands)
                    {
                        string userDef = cmd;
                        // Only the part before the first colon of an entry is used as the name,
                        // e.g. "foo:2" searches for foo.
                        if (cmd.IndexOf(":") != -1)
                            userDef = cmd.Substring(0, cmd.IndexOf(":"));

                        Match mName = new Regex(@"\\" + Regex.Escape(userDef) + StringResources.fc(154577)).Match(currentLineFromPos);
                        if (mName.Groups.Count > 0)
                            if (mName.Groups[0].Captures.Count > 0)
                            {
                                Capture capt = mName.Groups[0].Captures[0];
                                // A command hit replaces the stored one only if it starts earlier
                                // on the line and neither prefixed form of its text occurs
                                // anywhere on the rest of the line.
                                if (cap == null || capt.Index < cap.Index)
                                    if (currentLineFromPos.IndexOf(StringResources.fc(154582) + capt.Value) == -1)
                                        if (currentLineFromPos.IndexOf(StringResources.fc(154599) + capt.Value) == -1)
                                        {
                                            cap = capt;
                                            targetNameHeader = StringResources.fc(154599);
                                        }
                            }
                    }
            }
            catch { }
            try
            {
                if (environments != null)
                    foreach (string cmd in environments)
                    {
                        string userDef = cmd;
                        if (cmd.IndexOf(":") != -1)
                            userDef = cmd.Substring(0, cmd.IndexOf(":"));

                        Match mLabel = new Regex(StringResources.fc(154614) + Regex.Escape(userDef) + StringResources.fc(154635)).Match(currentLineFromPos);
                        // Only group 1 of an environment match is linked, and an earlier-starting
                        // hit replaces the stored one; both environment patterns use the same
                        // header.
                        if (mLabel.Groups.Count > 1)
                            if (mLabel.Groups[0].Captures.Count > 0)
                            {
                                Capture capt = mLabel.Groups[1].Captures[0];
                                if (cap == null || capt.Index < cap.Index)
                                {
                                    cap = capt;
                                    targetNameHeader = @"$jumpToLabelX";
                                }
                            }

                        mLabel = new Regex(StringResources.fc(154642) + Regex.Escape(userDef) + StringResources.fc(154635)).Match(currentLineFromPos);
                        if (mLabel.Groups.Count > 1)
                            if (mLabel.Groups[0].Captures.Count > 0)
                            {
                                Capture capt = mLabel.Groups[1].Captures[0];
                                if (cap == null || capt.Index < cap.Index)
                                {
                                    cap = capt;
                                    targetNameHeader = @"$jumpToLabelX";
                                }
                            }
                    }
            }
            catch { }
            // the match that starts first on the line is linked first, else later calls start behind it
            int first = int.MaxValue;
            // first stays int.MaxValue when no standard pattern succeeds, so any user-defined hit
            // is then returned.
            foreach (Match m in new Match[] { citation, section, label, reference, include, listing, image })
                if (m.Success && m.Index < first)
                    first = m.Index;
            // On a tie the user-defined hit wins over a standard one because the comparison is
            // less-or-equal.
            if (cap != null && cap.Index <= first)
                return cap;

            // ====================================
            // standard LaTeX
            // ====================================

            if (citation.Groups.Count > 1 && citation.Index == first)
            {
                cap = citation.Groups[1].Captures[0];
                targetNameHeader = StringResources.fc(154435);
                return cap;
            }

            // The standard checks run in a fixed order and the first one starting at index first
            // is taken, so when two patterns start at the same place the earlier check decides.
            if (section.Groups.Count > 2 && section.Index == first)
            {
                cap = section.Groups[2].Captures[0];
                targetNameHeader = StringResources.fc(154153);
                return cap;
            }

            if (label.Groups.Count > 1 && label.Index == first)
            {
                cap = label.Groups[1].Captures[0];
                targetNameHeader = StringResources.fc(154659);
                return cap;
            }

            if (reference.Groups.Count > 1 && reference.Index == first)
            {
                cap = reference.Groups[1].Captures[0];
                targetNameHeader = StringResources.fc(154674);
                return cap;
            }

            if (include.Groups.Count > 1 && include.Index == first)
            {
                cap = include.Groups[1].Captures[0];
                targetNameHeader = StringResources.fc(154685);
                return cap;
            }

            if (listing.Groups.Count > 2 && listing.Index == first)
            {
                cap = listing.Groups[2].Captures[0];
                targetNameHeader = StringResources.fc(154710);
                return cap;
            }

            if (image.Groups.Count > 2 && image.Index == first)
            {
                cap = image.Groups[2].Captures[0];
                targetNameHeader = StringResources.fc(154739);
                return cap;
            }
            return null;
        }

        /// <returns>
        /// Returns offset for first interested offset. Return -1 if you are not interested
        /// in any offset in the visual line
        /// </returns>
        public override int GetFirstInterestedOffset(int startOffset)
        {
            if (!IsEnabled)
                return -1;

            // While pieces of a comma-separated hit remain, no new search is made; the next piece
            // is located from startOffset, which sits just after the previous piece's element.
            if (repeatsRemaining > 0)
            {
                // Clamps the length so GetText does not read past the end of the document.
                if (startOffset + originalTotalLength > CurrentContext.Document.Text.Length)
                    originalTotalLength = CurrentContext.Document.Text.Length - startOffset;

                string[] targets = CurrentContext.Document.GetText(startOffset, originalTotalLength).Split(new char[] { ',' });
                repeatsRemaining--;

                // Skips the comma and, if the next piece begins with a space, that space too: for
                // remaining text ", b" the split gives "" and " b", so the link starts at
                // startOffset + 2.
                int trimStart = 1;
                if (targets.Length > 1)
                    if (targets[1].Length > 0)
                        if (targets[1][0] == ' ')
                            trimStart++;
                return startOffset + trimStart;
            }

            Capture c = getNextSearchResult(startOffset);
            if (c != null)
            {
                string[] targets = c.Value.Split(new char[] { ',' });
                // Only when this check holds is multi-piece mode set up; otherwise
                // repeatsRemaining stays 0 and the whole capture is one piece.
                if (c.Value.IndexOf(StringResources.fc(13103)) != -1)
                {
                    // For a capture "a, b" the split gives "a" and " b", so repeatsRemaining
                    // becomes 1 and originalTotalLength is 4 - 1 = 3, the text after the first
                    // piece.
                    repeatsRemaining = targets.Length - 1;
                    originalTotalLength = c.Length - targets[0].Length;
                }

                // Converts the line-relative capture index back to a document offset.
                return startOffset + c.Index;
            }
            return -1;
        }

        /// <summary>
        /// Constructs an element at the specified offset.
        /// May return null if no element should be constructed.
        /// </summary>
        public override VisualLineElement ConstructElement(int offset)
        {
            if (IsEnabled)
                if (cap != null)
                    if (cap.Length > 0)
                    {
                        string[] targets = cap.Value.Split(new char[] { ',' });
                        // The piece index counts up as repeatsRemaining counts down: for "a,b,c"
                        // the values 2, 1, 0 select "a", "b", "c". Spaces are removed, so " b"
                        // gives a link length of 1.
                        int visibleValueLength = targets[targets.Length - repeatsRemaining - 1].Replace(" ", "").Length;
                        // An empty or all-space piece, as between the commas of "a,,b", yields no
                        // link element.
                        if (visibleValueLength == 0)
                            return null;

                        VisualLineLinkText ret = new VisualLineLinkText(CurrentContext.VisualLine, visibleValueLength);
                        // The target string joins header, piece, file name and document offset
                        // with the same separator string, so whatever reads TargetName must split
                        // it in that order.
                        ret.TargetName = targetNameHeader + StringResources.fc(10790) + targets[targets.Length - repeatsRemaining - 1].Replace(" ", "") + StringResources.fc(10790) + fileName + StringResources.fc(10790) + offset.ToString();
                        ret.NavigateUri = new Uri("http://com.getinlage.commands");
                        ret.RequireControlModifierForClick = RequireControlModifierForClick;

                        return ret;
                    }
            return null;
        }
    }
}
