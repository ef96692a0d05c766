// Result of GlobalFormOperations.RenameFilesToCommonName; written from its callers.
using System.Collections.Generic;
using DorneRix.Ralvotro.WCFSharedContracts;

namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    /// <summary>
    /// Both lists are created empty and have no setter, so callers add to the same instances and
    /// never see null. Succeeded and Message are set separately from the lists.
    /// </summary>
    public class RenameFileGroupResult
    {
        private List<InfoObjectRalvotro> objectsChanged = new List<InfoObjectRalvotro>();
        private List<InfoObjectRalvotro> objectsFailed = new List<InfoObjectRalvotro>();

        public bool Succeeded { get; set; }

        public string Message { get; set; }

        public List<InfoObjectRalvotro> ObjectsChanged
        {
            get { return objectsChanged; }
        }

        public List<InfoObjectRalvotro> ObjectsFailed
        {
            get { return objectsFailed; }
        }
    }
}
