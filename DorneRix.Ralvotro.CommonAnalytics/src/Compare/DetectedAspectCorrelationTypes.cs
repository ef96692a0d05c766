/*
 * Enumerates five correlation kinds, from non-distorted through partial presence to isolated.
 */
using DorneRix.Ralvotro.CommonAnalytics.Compare;

namespace DorneRix.Ralvotro.CommonAnalytics.Compare
{
	public enum DetectedAspectCorrelationTypes
	{
		NonDistorted,
		Distorted,
		PartialPresence,
		DistortedPartialPresence,
		Isolated
	}
}
