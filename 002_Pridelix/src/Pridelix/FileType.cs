/*
 * Kinds of files the program tells apart: project, LaTeX, BibTeX and image.
 */
namespace Pridelix
{
    public enum FileType
    {
        Project,
        Latex,
        Bibtex,
        Image
    }
}
