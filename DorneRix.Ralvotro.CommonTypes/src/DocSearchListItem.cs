/*
 * A search word with its suffix and a hash. Callers can read the hash but can set it only through
 * SetWordHash. It starts at 0.
 */
namespace DorneRix.Ralvotro.CommonTypes
{
    public class DocSearchListItem
    {
        #region Properties

        public string SearchWord { get; set; }

        public string WordSuffix { get; set; }

        private int wordHash = 0;
        public int WordHash
        {
            get { return wordHash; }
        }

        public void SetWordHash(int hash)
        {
            wordHash = hash;
        }

        #endregion Properties
    }              
}
