namespace Pridelix
{
    /// <summary>
    /// Kind of a navigator entry. The BibTeX entry kinds start at 100; their names in lower case
    /// are the BibTeX entry names.
    /// </summary>
    public enum ItemType
    {
        Custom,
        Section,
        Subsection,
        Subsubsection,
        Table,
        Figure,
        Subfigure,
        Equation,
        LeftAlign,
        CenterAlign,
        RightAlign,
        Justify,
        Quote,
        Abstract,
        Tabbing,
        Document,
        Bibliography,
        BibliographyResource,
        Include,
        Input,
        List,
        Matrix,
        Tabular,
        SizeTiny,
        SizeSmall,
        SizeNormal,
        SizeLarge,
        SizeHuge,
        Article = 100,
        Book,
        Booklet,
        Conference,
        Inbook,
        Incollection,
        Inproceedings,
        Manual,
        Mastersthesis,
        Misc,
        Phdthesis,
        Proceedings,
        Techreport,
        Unpublished,
        Collection,
        Patent
    }
}
