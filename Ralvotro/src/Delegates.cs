/*
 * Delegates of the main window: the four search methods it runs in turn (names, content, e-mail
 * to/from, keyword tags) and the marshalled call of ShowMe.
 */
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.WCFSharedContracts;

namespace DorneRix.Ralvotro.Forms
{
    public delegate void SearchTypeDelegate(string searchText, SearchFilterRelevanceParsed parsedFilterRelevance, bool searchItemsOnly, bool searchTopics, SearchFilter origExcludeFilter, SearchFilter origIncludeFilter, bool isLast);

    public delegate void ShowMeDelegate();
}
