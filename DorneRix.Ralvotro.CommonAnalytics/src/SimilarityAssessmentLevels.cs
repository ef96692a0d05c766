/*
 * Two enums: assessment depth from Surface to Exhaustive, and match classification outcomes.
 */
namespace DorneRix.Ralvotro.CommonAnalytics
{
	public enum SimilarityAssessmentLevels
	{
		Surface,
		SubSurface,
		Deep,
		Exhaustive
	}

	public enum SimilarityClassifications
	{
		Undetermined,
		IsMatch,
		MightBeMatch,
		IsNotMatch
	}
}
