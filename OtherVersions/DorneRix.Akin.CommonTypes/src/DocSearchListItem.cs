namespace DorneRix.Akin.CommonTypes
{
    /// <summary>
    /// This class is used for making a list of bindable search words, including phrases.
    /// </summary>
    public class DocSearchListItem
    {
        private int wordHash = 0;

        public string SearchWord { get; set; }
        public string WordSuffix { get; set; }

        public int WordHash
        {
            get { return this.wordHash; }
        }

        public void SetWordHash(int hash)
        {   
            this.wordHash = hash;
        }
    }
}
