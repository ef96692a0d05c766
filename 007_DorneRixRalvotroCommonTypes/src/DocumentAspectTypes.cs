namespace DorneRix.Ralvotro.CommonTypes
{
    /// <summary>
    /// No explicit values, so inserting a member shifts all later numbers.
    /// </summary>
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
        WorkSheet
    }
}
