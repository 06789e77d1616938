/*
 * Tests PridelixProject on project files and LaTeX masters written into a fresh temp folder. Each
 * test writes its inputs, builds a project either from an .itproj file or straight from a master
 * .tex file, and then checks the settings, the list of open files, and the files found by
 * following the master's include commands. Expected paths are joined with a backslash whatever the
 * platform.
 */
using System.IO;
using System.Text;
using Pridelix;
using Xunit;

namespace Tests
{
    public class PridelixProjectTests
    {
        static string NewFolder()
        {
            // A random name keeps each test's files apart from other runs, so no earlier project
            // files can leak in.
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void OpeningAProjectReadsItsSettingsOpenFilesAndTheMasterFilesTree()
        {
            string dir = NewFolder();
            // The commented-out \include{old} must not be followed, and the comma list in
            // \bibliography gives two .bib files.
            File.WriteAllText(Path.Combine(dir, "main.tex"), "\\documentclass{article}\n\\begin{document}\n\\input{chapter}\n% \\include{old}\n\\bibliography{refs,more}\n\\end{document}\n");
            File.WriteAllText(Path.Combine(dir, "chapter.tex"), "\\include{sub/part}\n");
            Directory.CreateDirectory(Path.Combine(dir, "sub"));
            File.WriteAllText(Path.Combine(dir, "sub", "part.tex"), "text\n");
            string projectFile = Path.Combine(dir, "thesis.itproj");
            File.WriteAllText(projectFile, "<?xml version=\"1.0\"?><Inlageproject Name=\"Thesis\" Compiler=\"pdflatex\" Language=\"de_DE\">"
                + "<MasterFile filename=\"main.tex\" enableSpellCheckerInMasterFile=\"True\" />"
                + "<Openfile filename=\"chapter.tex\" active=\"true\" CaretPosition=\"12\" /><Openfile filename=\"main.tex\" /><OpenProjectView /></Inlageproject>");

            PridelixProject project = new PridelixProject(Encoding.UTF8);
            string[] open = project.OpenProject(projectFile, false);

            // The active file carries its caret as "*12|" before its path, the other open files
            // follow in document order, and the project file itself comes last.
            Assert.Equal(new[] { "*12|" + dir + "\\chapter.tex", dir + "\\main.tex", projectFile }, open);
            Assert.Equal("Thesis", project.ProjectName);
            Assert.Equal("pdflatex", project.Compiler);
            Assert.Equal("de_DE", project.Language);
            Assert.True(project.UseMasterFile && project.EnableSpellCheckerInMasterFile && project.Saved);
            // chapter.tex's own \include{sub/part} is followed. The master itself and the
            // commented old.tex are not listed.
            Assert.Equal(new[] { dir + "\\chapter.tex", dir + "\\sub\\part.tex", dir + "\\refs.bib", dir + "\\more.bib" }, project.Files);
            Assert.True(project.HasFileInProject(dir + "\\sub\\part.tex"));
            Assert.True(project.HasFileInProject(dir + "\\more.bib"));
            Assert.False(project.HasFileInProject(dir + "\\old.tex"));
        }

        [Fact]
        public void BracedListingAndBibliographyNamesJoinTheMasterFilesTree()
        {
            string dir = NewFolder();
            string master = Path.Combine(dir, "main.tex");
            // Only \lstinputlisting{code} and \bibliography{refs} add files: code resolves to the
            // existing code.tikz, and refs becomes refs.bib even though it was never written.
            File.WriteAllText(master, "\\inputminted{python}{run.py}\n\\includegraphics{fig.png}\n\\lstinputlisting{code}\n\\bibliographystyle{plain}\n\\bibliography{refs}\n");
            File.WriteAllText(Path.Combine(dir, "code.tikz"), "\\draw (0,0) -- (1,1);\n");

            PridelixProject project = new PridelixProject(master, Encoding.UTF8);

            Assert.Equal(new[] { dir + "\\code.tikz", dir + "\\refs.bib" }, project.Files);
            Assert.Equal(dir + "\\code.tikz", Assert.Single(project.MasterFile.Files).Filename);
            Assert.Equal(new[] { dir + "\\refs.bib" }, project.MasterFile.BibtexFiles);
        }

        [Fact]
        public void AFileThatIsNotAProjectGivesNoFilesAndNoMasterFile()
        {
            string file = Path.Combine(NewFolder(), "broken.itproj");
            // The XML is cut off, so OpenProject returns null and no master file is set.
            File.WriteAllText(file, "<Inlageproject Name=\"x\"><MasterFile");

            PridelixProject project = new PridelixProject(Encoding.UTF8);

            Assert.Null(project.OpenProject(file, false));
            Assert.False(project.UseMasterFile);
            Assert.False(project.HasFileInProject(file));
        }
    }
}
