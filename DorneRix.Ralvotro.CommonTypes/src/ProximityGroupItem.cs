/*
 * Describes one word in a proximity group: its text, similarity score, best-match hash and
 * character and word positions. Clear resets an instance for reuse.
 */
namespace DorneRix.Ralvotro.CommonTypes
{
	public class ProximityGroupItem 
	{
		public string Word { get; set; }
		
		public double Similarity { get; set; }
		
		public int BestMatchHash { get; set; }
		
		public int WordStartCharPos { get; set; }
		
		public int StartCharPosIndexRelative { get; set; }
		
		public int WordIndexRelative { get; set; }
		
		public int PrevWordConcatenatedLength { get; set; }
		
		public int PrevWordPosIndexRelative { get; set; }

		public ProximityGroupItem()
		{
		}
		
		/// <summary>
		/// Position fields go back to -1, while WordIndexRelative returns to 0 and Word to an empty
		/// string rather than null. A new instance, by contrast, starts with every int at 0 and
		/// Word null.
		/// </summary>
		public void Clear()
		{
			this.Word = string.Empty;
			this.Similarity = 0.0;
			this.WordStartCharPos = -1;
			this.BestMatchHash = 0;
			this.StartCharPosIndexRelative = -1;
			this.PrevWordPosIndexRelative = -1;
			this.PrevWordConcatenatedLength = -1;
			this.WordIndexRelative = 0;
		}
	}
}
