// A control whose clicked objects can be flung to a sticky surface or another control; written from its callers.
using System.Collections.Generic;
using DorneRix.Ralvotro.WCFSharedContracts;

namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    public interface IFlingControlSource
    {
        ICollection<InfoObjectRalvotro> ClickedInfoObjects { get; set; }

        bool IsActiveSource { get; set; }

        bool IsWcfClient { get; set; }

        void EnsureIsOnTop();

        void EnsureSelectedIsVisible();

        void TriggerMouseUp();
    }
}
