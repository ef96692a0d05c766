/*
 * Holds one row read from Firefox's moz_bookmarks table, including add and modify times already
 * converted to local time.
 */
using System;

namespace DorneRix.Ralvotro.Engine.AutomatedScan.WebBrowsers_Other
{
    public class FirefoxBookmarksItem
    {
        public int Id { get; set; }
        /// <summary>
        /// The moz_bookmarks fk column, matched against FirefoxPlacesTableItem.Id to find the url;
        /// 0 means the row had no fk and the bookmark is skipped.
        /// </summary>
        public int PlacesId { get; set; }
        public string Title { get; set; }
        public DateTime DateAdded { get; set; }
        public DateTime LastModified { get; set; }

        public FirefoxBookmarksItem(int setId, int setPlacesId, string setTitle)
        {
            Id = setId;
            PlacesId = setPlacesId;
            Title = setTitle;
        }
    }
}
