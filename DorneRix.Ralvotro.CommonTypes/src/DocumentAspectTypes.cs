/*
 * Lists the structural and style states that document scanning reports. They range from
 * table-of-contents, paragraph and text-area bounds to emphasis kinds, hyperlinks, blank lines,
 * slides and worksheets. Unknown takes the implicit value zero.
 */
namespace DorneRix.Ralvotro.CommonTypes
{
    public enum DocumentAspectTypes
    {
        Unknown,
        TableOfContentsStart,
        TableOfContentsEnd,
        Title,
        SubTitle,
        Heading,
        StandAlonePhrase,
        ParagraphStart,
        ParagraphEnd,
        TextInParagraphStart,
        TextInParagraphEnd,
        TextStyleChangeAreaStart,
        TextStyleChangeAreaEnd,
        StyleChangeValue,
        Bold,
        Italic,
        Highlighted,
        ForeColorChange,
        BulletOrList,
        HyperLinkText,
        BlankLine,
        Slide,
        WorkSheet,

        // Names the full-text indexer gives the same states (GetXMLTagType returns the ones above).
        NON = Unknown,
        WordContentStart = ParagraphStart,
        WordContentEnd = ParagraphEnd,
        OpenXMLTag = TextInParagraphStart,
        CloseXMLTag = TextInParagraphEnd,
        CloseXMLTagCommitText = TextStyleChangeAreaEnd,
        BoldTextText = Bold,
        ItalicText = Italic,
        HighlightedText = Highlighted,
        SpecialColorText = ForeColorChange,

        // States only the indexer sets.
        XMLTag = WorkSheet + 1,
        NonIndexedRawTextNode,
        PresentationNotes,
        PresentationNotesEnd
    }
}
