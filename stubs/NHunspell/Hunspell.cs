// Stand-in for NHunspell (Hunspell for .NET): Hunspell, only the members the project calls.
// The real work is handed on to WeCantSpell.Hunspell, a managed Hunspell served by NuGet.
using System.Collections.Generic;
using System.Linq;
using WeCantSpell.Hunspell;

namespace NHunspell
{
    public class Hunspell
    {
        private readonly WordList wordList;

        public Hunspell(string affFile, string dicFile)
        {
            wordList = WordList.CreateFromFiles(dicFile, affFile);
        }

        public bool Spell(string word)
        {
            return wordList.Check(word);
        }

        public List<string> Suggest(string word)
        {
            return wordList.Suggest(word).ToList();
        }

        /// <summary>
        /// Adds a word to the dictionary in memory only.
        /// </summary>
        public bool Add(string word)
        {
            return wordList.Add(word);
        }
    }
}
