/*
 * Pairs a DLL name with a class name. Both are set through the constructor and remain writable
 * through public setters.
 */
namespace DorneRix.Ralvotro.CommonTypes
{
    public class FilterInfo
    {
        #region Properties

        public string NameOfDLL { get; set; }

        public string NameOfClass { get; set; }

        #endregion Properties

        #region Constructors

        public FilterInfo(string setNameOfDll, string setNameOfClass)
        {
            this.NameOfDLL = setNameOfDll;
            this.NameOfClass = setNameOfClass;
        }

        #endregion Constructors
    }
}
