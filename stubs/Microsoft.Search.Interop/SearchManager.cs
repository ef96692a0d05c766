// Stand-in for Microsoft.Search.Interop (Windows Search COM interop), which can't be had under Mono.
// Only the members the program calls. There is no Windows Search service here, so creating the search
// manager fails as it does on Windows when the service's COM class is not registered: a COMException
// with REGDB_E_CLASSNOTREG.
using System.Runtime.InteropServices;

namespace Microsoft.Search.Interop
{
    public class CSearchManagerClass
    {
        private const int REGDB_E_CLASSNOTREG = unchecked((int)0x80040154);

        public CSearchManagerClass()
        {
            throw new COMException("Windows Search is not available (class not registered).", REGDB_E_CLASSNOTREG);
        }

        public CSearchCatalogManager GetCatalog(string pszCatalog)
        {
            return new CSearchCatalogManager();
        }
    }

    public class CSearchCatalogManager
    {
        public CSearchQueryHelper GetQueryHelper()
        {
            return new CSearchQueryHelper();
        }
    }

    public class CSearchQueryHelper
    {
        public int QueryMaxResults { get; set; }

        public string QuerySelectColumns { get; set; }

        public string QuerySorting { get; set; }

        public string ConnectionString
        {
            get { return string.Empty; }
        }

        public string GenerateSQLFromUserQuery(string pszQuery)
        {
            return string.Empty;
        }
    }
}
