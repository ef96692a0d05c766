// A control that shows (and saves) the details of one object beside an items list; written from its callers.
using DorneRix.Ralvotro.WCFSharedContracts;

namespace DorneRix.Ralvotro.CommonOperationsAndControls.Interfaces.Data
{
    public interface IDataDetailControl
    {
        void ShowDetailForInfoObject(InfoObjectRalvotro infoObject, bool calledByPairedControl);

        void Save();
    }
}
