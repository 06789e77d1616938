/*
 * Holds where a bracket and its partner lie: the offset and length of each, set once in the
 * constructor and read-only afterwards. FindBrackets puts the lower offset first and uses length 1
 * for both.
 */
namespace Pridelix
{
    /// <summary>
    /// Positions of a bracket and its partner
    /// </summary>
    public sealed class BracketSearchResult
    {
        public BracketSearchResult(int openingBracketOffset, int openingBracketLength, int closingBracketOffset, int closingBracketLength)
        {
            OpeningBracketOffset = openingBracketOffset;
            OpeningBracketLength = openingBracketLength;
            ClosingBracketOffset = closingBracketOffset;
            ClosingBracketLength = closingBracketLength;
        }

        public int OpeningBracketOffset { get; private set; }
        public int OpeningBracketLength { get; private set; }
        public int ClosingBracketOffset { get; private set; }
        public int ClosingBracketLength { get; private set; }
    }
}
