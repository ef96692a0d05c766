/*
 * Holds one moz_places row so bookmark rows can look up their url by place id; NULL columns arrive
 * as 0 or empty.
 */
namespace DorneRix.Ralvotro.Engine.AutomatedScan.WebBrowsers_Other
{
    public class FirefoxPlacesTableItem
    {
        public int Id { get; set; }
        public string Url { get; set; }
        public string Title { get; set; }

        public FirefoxPlacesTableItem(int setId, string setUrl, string setTitle)
        {
            Id = setId;
            Url = setUrl;
            Title = setTitle;
        }
    }
}
