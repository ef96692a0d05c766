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
         Pdf = 9
    }
}
