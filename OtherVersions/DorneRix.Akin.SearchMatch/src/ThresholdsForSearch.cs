/*
 * Holds the limits for one search as mutable properties with defaults. A search may run at most
 * 100 compares and return at most 100 results. The general similarity threshold starts at 0.33.
 */
namespace DorneRix.Akin.SearchMatch {
	using DorneRix.Akin.CommonTypes;
	using DorneRix.Akin.CommonTypes.SimilarityEvaluation;
	
	public class ThresholdsForSearch {
		
		private int numberOfComparesLimit = 100;
		private int maxResultListSize = 100;
		/// <summary>
		/// This field has no initializer, so the exact threshold is 0.0 until a caller sets it.
		/// </summary>
		private double exactSimilarityThreshold;
		private double generalSimilarityThreshold=0.33;
		
		public double GeneralSimilarityThreshold {
			get {
				return this.generalSimilarityThreshold;
			}
			set {
				this.generalSimilarityThreshold = value;
		    }
		}
		
		public double ExactSimilarityThreshold {
			get {
				return this.exactSimilarityThreshold;
			}
			set {
				this.exactSimilarityThreshold = value;
			}
		}
		
		public int MaxResultListSize {
			get {
				return this.maxResultListSize ;
			}
			set {
				this.maxResultListSize = value;
			}
		}

		public int NumberOfComparesLimit {
			get {
				return this.numberOfComparesLimit;
			}
			set {
				this.numberOfComparesLimit = value;
			}
		}

	}
}
