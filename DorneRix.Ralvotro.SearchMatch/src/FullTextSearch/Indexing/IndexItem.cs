/*
 * Carries one document to be indexed: its text, DocID, item type, identity and flags.
 * SetItemHasIndexedContent forwards to the delegate given at construction, passing this item's
 * DocID; with a null delegate the call does nothing.
 */
using DorneRix.Ralvotro.CommonTypes;

namespace DorneRix.Ralvotro.SearchMatch.FullTextSearch.Indexing
{
    public class IndexItem
    {
        public IndexItemTypes IndexItemType { get; set; }
        
        public string ItemText { get; set; }

        public uint DocID { get; set; }

        private CompositIdentity identity;

        public CompositIdentity Identity
        {
            get { return identity; }
            set { identity = value; }
        }
		 
        private SetItemHasIndexedContentDelegate itemHasIndexedContentHandler;

        public bool AllowLineBreakInserts { get; set; }

        public bool NumericsAllowed { get; set; }

        public IndexItem(SetItemHasIndexedContentDelegate setItemHasIndexedContentHandler)
        {
            itemHasIndexedContentHandler = setItemHasIndexedContentHandler;
        }

        /// <summary>
        /// Reads DocID at call time, so DocID must be set before this is called.
        /// </summary>
        public void SetItemHasIndexedContent(bool itemHasIndexedContent, bool updateModifiedDate)
        {
            itemHasIndexedContentHandler?.Invoke(DocID, itemHasIndexedContent, updateModifiedDate);
        }	

        public int GetTopNTermsOverride { get { return getTopNTermsOverride; } set { getTopNTermsOverride = value; } }

        private int getTopNTermsOverride = -1;
    }
}
