namespace DorneRix.Ralvotro.SearchMatch.FullTextSearch.Indexing
{
    public enum IndexItemTypes
    {
         /// <summary>
         /// Old and OpenXML formats are separate values, so each Office application appears twice.
         /// </summary>
         WordOld = 0,
         WordOpenXML = 1,
         ExcelOld = 2,
         ExcelOpenXML =3,
         PowerPointOld = 4,
         PowerPointOpenXML = 5,
         OneNote = 6,
         PlainText = 7,
         HTML = 8,
         Pdf = 9,
         // The names the engine uses: Word files are given as their OpenXML, every other
         // source as extracted text.
         WordDocType = WordOpenXML,
         OfficeDocType = PlainText,
         OutlookItem = PlainText,
         EverNoteNote = PlainText
    }
}
