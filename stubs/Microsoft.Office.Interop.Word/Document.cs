// Stand-in for Microsoft.Office.Interop.Word, Outlook's item editor in the host program that can't be had here.
// Only the type the add-in names: the document an Outlook inspector edits.
namespace Microsoft.Office.Interop.Word
{
    public class Document
    {
    }
}
