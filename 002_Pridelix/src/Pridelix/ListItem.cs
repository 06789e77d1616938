/*
 * Models one outline node for WPF binding. A node is either a LaTeX structure element (section,
 * figure, table, environment, size command) or a bibliography entry. It keeps the raw command
 * text, an optional label, source positions, a parent and child nodes, and a tree level. Setting
 * Type also selects the icon. Text turns the raw command into a readable caption and appends the
 * label, ToolTipText wraps that caption at roughly 80 characters, and ID combines type, raw text
 * and label. Only IsExpanded raises PropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Core;

namespace Pridelix
{
    public sealed class ListItem : INotifyPropertyChanged
    {
        /// <summary>
        /// Public field set together with text by the Text setter. Assigning it directly changes
        /// what the structural branch of Text shows but not the raw text the other branches use,
        /// and not ID.
        /// </summary>
        public string Name;
        /// <summary>
        /// Raw command text, such as \begin{figure}. The Text getter's default branch maps it to a
        /// caption, and ID includes it.
        /// </summary>
        string text;
        /// <summary>
        /// Optional label. When it is set, Text appends it as " (Label: ...)" and strips the
        /// "(label#" marker from the caption.
        /// </summary>
        string label;
        List<ListItem> children;
        ListItem parent;
        BitmapImage img;
        string environment;
        ItemType itemType;
        bool visible;
        int start;
        int end;
        int level;
        /// <summary>
        /// Width, in characters, after which ToolTipText starts looking for a space to break at.
        /// </summary>
        const int maxlength = 80;
        bool expanded;
        /// <summary>
        /// Children and Parent start as null rather than an empty list, so code that walks the tree
        /// must check for null.
        /// </summary>
        public ListItem()
        {
            Children = null;
            Parent = null;
            Level = 0;
            StartPos = EndPos = 0;
            visible = true;
            Environment = null;
        }
        /// <summary>
        /// Builds the caption in three steps: choose a base string from Type or the raw text, strip
        /// the "(label#" marker, then append the label if there is one. For example, text
        /// "\begin{table*}" with label "tab:a" and a type outside the structural list yields "Table
        /// (Label: tab:a)".
        /// </summary>
        public string Text
        {
            get
            {
                string str = "";
                char schar;
                switch (Type)
                {
                    case ItemType.Figure:
                    case ItemType.Table:
                    case ItemType.Subfigure:
                    case ItemType.Section:
                    case ItemType.Subsection:
                    case ItemType.Subsubsection:
                    case ItemType.Include:
                    case ItemType.Input:
                    case ItemType.Bibliography:
                    case ItemType.BibliographyResource:
                        // When Name equals Environment, only the first letter is raised. For
                        // example, Name "figure" with Environment "figure" shows "Figure". Any
                        // other name is shown unchanged. This path reads Name[0], so Name must not
                        // be empty when the two match.
                        if (Name == Environment)
                        {
                            schar = char.ToUpper(Name[0]);
                            str = schar.ToString() + Name.Substring(1);
                        }
                        else
                            str = Name;
                        break;
                    default:
                        // Matches the raw text exactly, so spacing or an optional argument after
                        // the command falls through to the default branch.
                        switch (text)
                        {
                            case @"\section":
                                str = "Section";
                                break;
                            case @"\subsection":
                                str = "Subsection";
                                break;
                            case @"\subsubsection":
                                str = "Subsubsection";
                                break;
                            case @"\paragraph":
                                str = "Paragraph";
                                break;
                            case @"\subparagraph":
                                str = "Subparagraph";
                                break;
                            case @"\begin{figure}":
                            case @"\begin{figure*}":
                                str = "Figure";
                                break;
                            case @"\begin{subfigure}":
                                str = "Subfigure";
                                break;
                            case @"\begin{table}":
                            case @"\begin{table*}":
                                str = "Table";
                                break;
                            case @"\begin{tabular}":
                            case @"\begin{tabularx}":
                            case @"\begin{tabbing}":
                                str = "Tabular";
                                break;
                            case @"\begin{equation}":
                            case @"\begin{equation*}":
                            case @"\begin{eqnarray}":
                            case @"\begin{eqnarray*}":
                                str = "Equation";
                                break;
                            case @"\begin{align}":
                            case @"\begin{align*}":
                            case @"\begin{alignat}":
                            case @"\begin{alignat*}":
                                str = "Align";
                                break;
                            case @"\begin{matrix}":
                            case @"\begin{pmatrix}":
                            case @"\begin{bmatrix}":
                            case @"\begin{Bmatrix}":
                            case @"\begin{vmatrix}":
                            case @"\begin{Vmatrix}":
                                str = "Matrix";
                                break;
                            case @"\begin{flushleft}":
                                str = "Align Left";
                                break;
                            case @"\begin{center}":
                                str = "Align Center";
                                break;
                            case @"\begin{flushright}":
                                str = "Align Right";
                                break;
                            case @"\begin{justify}":
                                str = "Justify";
                                break;
                            case @"\begin{quote}":
                                str = "Quote";
                                break;
                            case @"\begin{abstract}":
                                str = "Abstract";
                                break;
                            case @"\begin{document}":
                                str = "Document";
                                break;
                            case @"\begin{itemize}":
                            case @"\begin{enumerate}":
                            case @"\begin{description}":
                                str = "List";
                                break;
                            case @"\tiny":
                            case @"\begin{tiny}":
                                str = "Size tiny";
                                break;
                            case @"\small":
                                str = "Size small";
                                break;
                            case @"\normal":
                                str = "Size normal";
                                break;
                            case @"\large":
                                str = "Size large";
                                break;
                            case @"\huge":
                                str = "Size huge";
                                break;
                            // Unmatched commands show their raw text. If Type's enum value is
                            // below Article, the first character is upper-cased, which requires
                            // text to be non-empty.
                            default:
                                str = text;
                                if (Type < ItemType.Article)
                                {
                                    schar = char.ToUpper(str[0]);
                                    str = schar.ToString() + str.Substring(1);
                                }
                                break;
                        }
                        break;
                }
                // If label is null the concatenation produces "(#", so that literal marker is
                // removed instead.
                str = str.Replace("(" + label + "#", "");
                // The label suffix is added after the marker is removed, so a label that contains
                // "(" followed by the label and "#" is not stripped.
                if (Label != null)
                    return (str + " (Label: " + Label + ")");
                return str;
            }
            // Keeps text and Name in step. Type, Label and Environment are not touched, so callers
            // set them separately.
            set
            {
                text = value;
                Name = value;
            }
        }
        public string Label
        {
            get { return label; }
            set { label = value; }
        }
        public List<ListItem> Children
        {
            get { return children; }
            set { children = value; }
        }
        public ListItem Parent
        {
            get { return parent; }
            set { parent = value; }
        }
        public BitmapImage Img
        {
            get { return img; }
            set { img = value; }
        }
        public string Environment
        {
            get { return environment; }
            set { environment = value; }
        }
        public ItemType Type
        {
            get { return itemType; }
            // The icon is chosen by type at the moment of assignment. A type not listed keeps the
            // previous Img, which is null on a new node, and assigning Img after Type overrides
            // the choice.
            set
            {
                itemType = value;
                switch (value)
                {
                    case ItemType.Custom:
                        Img = new BitmapImage(new Uri(StringResources.fc(125702), UriKind.RelativeOrAbsolute));
                        break;
                    case ItemType.Section:
                        Img = new BitmapImage(new Uri(StringResources.fc(125823), UriKind.RelativeOrAbsolute));
                        break;
                    case ItemType.Subsection:
                        Img = new BitmapImage(new Uri(StringResources.fc(125908), UriKind.RelativeOrAbsolute));
                        break;
                    case ItemType.Subsubsection:
                        Img = new BitmapImage(new Uri(StringResources.fc(125993), UriKind.RelativeOrAbsolute));
                        break;
                    case ItemType.Table:
                        Img = new BitmapImage(new Uri(StringResources.fc(126078), UriKind.RelativeOrAbsolute));
                        break;
                    case ItemType.Figure:
                        Img = new BitmapImage(new Uri(StringResources.fc(126169), UriKind.RelativeOrAbsolute));
                        break;
                    case ItemType.Subfigure:
                        Img = new BitmapImage(new Uri(StringResources.fc(126262), UriKind.RelativeOrAbsolute));
                        break;
                    case ItemType.Equation:
                        Img = new BitmapImage(new Uri(StringResources.fc(126361), UriKind.RelativeOrAbsolute));
                        break;
                    case ItemType.LeftAlign:
                        Img = new BitmapImage(new Uri(StringResources.fc(126450), UriKind.RelativeOrAbsolute));
                        break;
                    case ItemType.CenterAlign:
                        Img = new BitmapImage(new Uri(StringResources.fc(126549), UriKind.RelativeOrAbsolute));
                        break;
                    case ItemType.RightAlign:
                        Img = new BitmapImage(new Uri(StringResources.fc(126652), UriKind.RelativeOrAbsolute));
                        break;
                    case ItemType.Justify:
                        Img = new BitmapImage(new Uri(StringResources.fc(126753), UriKind.RelativeOrAbsolute));
                        break;
                    case ItemType.Quote:
                        Img = new BitmapImage(new Uri(StringResources.fc(126848), UriKind.RelativeOrAbsolute));
                        break;
                    case ItemType.Abstract:
                        Img = new BitmapImage(new Uri(StringResources.fc(126939), UriKind.RelativeOrAbsolute));
                        break;
                    case ItemType.Tabbing:
                        Img = new BitmapImage(new Uri(StringResources.fc(127036), UriKind.RelativeOrAbsolute));
                        break;
                    case ItemType.Document:
                        Img = new BitmapImage(new Uri(StringResources.fc(127129), UriKind.RelativeOrAbsolute));
                        break;
                    case ItemType.Bibliography:
                    case ItemType.BibliographyResource:
                        Img = new BitmapImage(new Uri(StringResources.fc(127226), UriKind.RelativeOrAbsolute));
                        break;
                    case ItemType.Include:
                    case ItemType.Input:
                        Img = new BitmapImage(new Uri(StringResources.fc(127315), UriKind.RelativeOrAbsolute));
                        break;
                    case ItemType.List:
                        Img = new BitmapImage(new Uri(StringResources.fc(127404), UriKind.RelativeOrAbsolute));
                        break;
                    case ItemType.Matrix:
                    case ItemType.Tabular:
                        Img = new BitmapImage(new Uri(StringResources.fc(127493), UriKind.RelativeOrAbsolute));
                        break;
                    case ItemType.SizeTiny:
                        Img = new BitmapImage(new Uri(StringResources.fc(127586), UriKind.RelativeOrAbsolute));
                        break;
                    case ItemType.SizeSmall:
                        Img = new BitmapImage(new Uri(StringResources.fc(127685), UriKind.RelativeOrAbsolute));
                        break;
                    case ItemType.SizeNormal:
                        Img = new BitmapImage(new Uri(StringResources.fc(127786), UriKind.RelativeOrAbsolute));
                        break;
                    case ItemType.SizeLarge:
                        Img = new BitmapImage(new Uri(StringResources.fc(127889), UriKind.RelativeOrAbsolute));
                        break;
                    case ItemType.SizeHuge:
                        Img = new BitmapImage(new Uri(StringResources.fc(127990), UriKind.RelativeOrAbsolute));
                        break;
                    case ItemType.Book:
                    case ItemType.Booklet:
                    case ItemType.Inbook:
                    case ItemType.Incollection:
                        Img = new BitmapImage(new Uri(StringResources.fc(128089), UriKind.RelativeOrAbsolute));
                        break;
                    case ItemType.Conference:
                    case ItemType.Inproceedings:
                    case ItemType.Proceedings:
                        Img = new BitmapImage(new Uri(StringResources.fc(128206), UriKind.RelativeOrAbsolute));
                        break;
                    case ItemType.Article:
                    case ItemType.Manual:
                    case ItemType.Mastersthesis:
                    case ItemType.Phdthesis:
                    case ItemType.Techreport:
                    case ItemType.Collection:
                    case ItemType.Patent:
                        Img = new BitmapImage(new Uri(StringResources.fc(128336), UriKind.RelativeOrAbsolute));
                        break;
                    case ItemType.Misc:
                    case ItemType.Unpublished:
                        Img = new BitmapImage(new Uri(StringResources.fc(128459), UriKind.RelativeOrAbsolute));
                        break;
                }
            }
        }
        public bool IsVisible
        {
            get { return visible; }
            set { visible = value; }
        }
        public int StartPos
        {
            get { return start; }
            set { start = value; }
        }
        public int EndPos
        {
            get { return end; }
            set { end = value; }
        }
        public int Level
        {
            get { return level; }
            set { level = value; }
        }
        /// <summary>
        /// Inserts a separator from resources at the first space found at or after each multiple of
        /// 80 characters. For example, a 200-character caption with spaces at 85 and 170 and a
        /// one-character separator is broken at 85 (count 1), then at 170 (count 2); at count 3,
        /// 240 is no longer below 200 and the loop stops.
        /// </summary>
        public string ToolTipText
        {
            get
            {
                string ttext = Text;
                int count = 1;
                while ((count * maxlength) < ttext.Length)
                {
                    // The search starts at 80 times count in the text as modified so far, so
                    // earlier insertions shift where later breaks fall.
                    int pos = ttext.IndexOf(' ', maxlength * count);
                    // A caption with no further space stays unbroken from this point on.
                    if (pos == -1)
                        break;
                    // This bound uses the length of the unwrapped caption, so a space that is the
                    // last character there is left in place.
                    if ((pos + 1) >= Text.Length)
                        break;
                    ttext = ttext.Substring(0, pos) + StringResources.fc(1011) + ttext.Substring(pos + 1);
                    count++;
                }
                return ttext;
            }
        }
        /// <summary>
        /// The type name with a substring from resources removed, for display in the tooltip.
        /// </summary>
        public string ToolTipType
        {
            get
            {
                return Type.ToString().Replace(StringResources.fc(128566), "");
            }
        }
        public bool IsExpanded
        {
            get
            {
                return expanded;
            }
            set
            {
                // Notifies only on a real change, so the tree view is not refreshed by repeated
                // assignments of the same value.
                if (expanded != value)
                {
                    expanded = value;
                    OnPropertyChanged(StringResources.fc(128585));
                }
            }
        }
        void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Built from the type name, the raw text and the label; a null label adds nothing. Two
        /// nodes with the same command, type and label give the same ID even if their positions
        /// differ.
        /// </summary>
        public string ID
        {
            get
            {
                return Type.ToString() + text + Label;
            }
        }
    }
}
