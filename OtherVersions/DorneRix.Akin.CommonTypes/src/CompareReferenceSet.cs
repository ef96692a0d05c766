/*
 * Holds a source and a target object with an AreSame flag that callers set themselves. The class
 * compares nothing on its own, and AreSame starts false.
 */
namespace DorneRix.Akin.CommonTypes
{
	/// <summary>
	/// Generically compares two references
	/// </summary>
	public class CompareReferenceSet
	{
		private bool areSame = false;

		public object Source { get; set; }
        public object Target { get; set; }

		public bool AreSame
		{
			get
            {
                return this.areSame;
            }
            set
            {
                this.areSame = value;
            }
		}

        public CompareReferenceSet()
        {
        }
	}
}
