/*
 * Groups five licence identity strings; each starts as an empty string, so a new instance holds no
 * nulls.
 */
namespace DorneRix.Akin.CommonTypes
{
    /// <summary>
    /// Used by InfoServerComm to check licencing information
    /// </summary>
    public class InfoSet
    {
        public string UserID { get; set; }
        public string ProductCode { get; set; }
        public string SKU { get; set; }
        public string Version { get; set; }
        public string SeqNumber { get; set; }

        public InfoSet()
        {
            this.UserID = string.Empty;
            this.ProductCode = string.Empty;
            this.SKU = string.Empty;
            this.Version = string.Empty;
            this.SeqNumber = string.Empty;
        }
    }
}
