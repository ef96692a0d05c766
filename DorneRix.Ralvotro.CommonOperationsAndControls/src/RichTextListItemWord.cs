/*
 * Data record for one formatted word of a RichTextListItem: its text, its positions, and indexes
 * into the item's Colors and Fonts lists.
 */
namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    public class RichTextListItemWord
    {
        public string Word { get; set; }
        public uint WordPos { get; set; }
        public int RelativeWordPos { get; set; }
        public int StartCharPosIndex { get; set; }
        /// <summary>
        /// Offset of the word in the item's TextBlock; GetRichText and RichTextList both use it to
        /// place formatting.
        /// </summary>
        public int StartCharPosIndexRelative { get; set; }
        /// <summary>
        /// A negative index means the word has no colour or font of its own.
        /// </summary>
        public int ColorIndex { get; set; }
        public int FontIndex { get; set; }
        public int PrevWordConcatLength { get; set; }
        public int PrevWordPosRelative { get; set; }

        public RichTextListItemWord(string setWord, uint setWordPos, int setPosIndex, int setPosIndexRelative, int setColorIndex, int setFontIndex,
            int setPrevWordConcatLength, int setPrevWordPosRelative)
        {
            Word = setWord;
            WordPos = setWordPos;
            // Always starts at -1, since the constructor takes no value for it.
            RelativeWordPos = -1;
            StartCharPosIndex = setPosIndex;
            StartCharPosIndexRelative = setPosIndexRelative;
            ColorIndex = setColorIndex;
            FontIndex = setFontIndex;
            this.PrevWordConcatLength = setPrevWordConcatLength;
            this.PrevWordPosRelative = setPrevWordPosRelative;
        }
    }
}
