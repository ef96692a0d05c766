/*
 * Holds a noise string with its location and a word-part flag, and hashes them through a
 * ValueHasher chosen at construction.
 */
namespace DorneRix.Ralvotro.CommonTypes
{
	[System.SerializableAttribute()]
	public class NoiseItem
	{
		public string Noise { get; set; }

        public AspectLocationDomains NoiseLocation { get; set; }
		
		public bool DetectInWordParts { get; set; }

		private ValueHasher valHasher;
        
        public NoiseItem()
		{
			// Uses the shared Globals.ValueHasherGeneric.
			this.valHasher = Globals.ValueHasherGeneric;
		}
        
        public NoiseItem(ValueHasher setValueHasher)
		{
			this.valHasher = setValueHasher;
		}
		
        /// <summary>
        /// Combines Noise with the text of NoiseLocation, so the same noise at two locations hashes
        /// differently. GetHashCodeNameOnly passes an empty second part, so those two items share
        /// one hash.
        /// </summary>
        public override int GetHashCode()
		{
			return this.valHasher.GetHashAsIntUnicode(this.Noise, this.NoiseLocation.ToString());
		}
        
        public int GetHashCodeNameOnly()
		{
			return this.valHasher.GetHashAsIntUnicode(this.Noise, string.Empty);
		}
	}
}
