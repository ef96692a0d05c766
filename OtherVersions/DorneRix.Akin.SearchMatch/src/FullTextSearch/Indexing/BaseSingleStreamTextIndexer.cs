/*
 * Lists index layouts as one or many sources by one or many document types. Also lists the formats
 * an indexed item can take: Office old and OpenXML formats, OneNote, plain text, HTML and PDF.
 */
namespace DorneRix.Akin.SearchMatch.FullTextSearch.Indexing {
    using DorneRix.Akin.CommonTypes.Container;
    using DorneRix.Akin.ProcessManagement.ConcurrentCollections;

    public enum IndexTypes {
        SingleSourceSingleDocType = 0, SingleSourceMultiDocType, MultiSourceSingleDocType, MultiSourceMultiDocType
    }

    public enum IndexItemTypes {
        WordOld = 0, WordOpenXML, ExcelOld, ExcelOpenXML, PowerPointOld, PowerPointOpenXML, OneNote, PlainText, HTML, Pdf
    }
}
