/*
 * Holds a source object and a target object, with a flag that records whether they were judged the
 * same.
 */
namespace DorneRix.Ralvotro.CommonTypes
{
    public class CompareReferenceSet 
    {
        #region Properties

        public object Source { get; set; }

        public object Target { get; set; }

        private bool areSame = false;

        public bool AreSame { get; set; }

        #endregion Properties
    }
}
