/*
 * Matches the tokens of one string to the most similar tokens of another.
 * GetClosestCorrespondingTokensFromTarget upper-cases and splits both strings, then checks each
 * source token against every target token. An exact match is taken at once; otherwise each pair is
 * scored through GetGenericStringSimilarity. That method hands the pair to the single static
 * GenericStringCompare instance that all calls share.
 */
using System;
using System.Collections.Generic;
using DorneRix.Ralvotro.CommonAnalytics;
using DorneRix.Ralvotro.CommonTypes;

namespace DorneRix.Ralvotro.CommonAnalytics.Compare
{
	public static class RalvotroStringComparer
	{
		public static GenericStringCompareResult GetGenericStringSimilarity(
			CompareReferenceSetAttributeValueString refSetToCompare, GenericStringCompareResult reUsableCompareResultObj = null)
		{
			return genericCompare.RunSimilarityCompare(refSetToCompare, reUsableCompareResultObj);
		}

		/// <summary>
		/// Returns at most one result per source token, in source order. A source token with no
		/// exact match and no target scoring above 0.0 adds nothing. Adjacent delimiters leave
		/// empty tokens, and these take part in the matching like any other token.
		/// </summary>
		public static ICollection<TokenCompareResult> GetClosestCorrespondingTokensFromTarget(string source, string target)
		{
			var results = new List<TokenCompareResult>(3);
			string lastClosestTarToken = null;
			double lastClosestSimilarity = 0.0;
			char[] delimiters = new[] { ' ', ',', '-', '&', '.', '_' };
			string[] sourceTokens = source.ToUpperInvariant().Split(delimiters);
			string[] targetTokens = target.ToUpperInvariant().Split(delimiters);
			TokenCompareResult tokenCompare;
			CompareReferenceSetAttributeValueString genRefSetItem;
			GenericStringCompareResult genCompareResultRec;

			foreach (string sourceToken in sourceTokens)
			{
				// A new result object is made for each source token because it is stored in the
				// list.
				tokenCompare = new TokenCompareResult(sourceToken, null, 0.0, false);

				lastClosestTarToken = null;
				lastClosestSimilarity = 0.0;

				foreach (string targetToken in targetTokens)
				{
					// An exact match ends the scan with similarity 1.0. Clearing
					// lastClosestTarToken keeps the check after the loop from adding the same
					// result a second time.
					if (sourceToken == targetToken)
					{
						tokenCompare.TargetToken = targetToken;
						tokenCompare.Similarity = 1.0;
						tokenCompare.IsContained = true;
						results.Add(tokenCompare);
						lastClosestTarToken = null;
						break;
					}

					//-->	Get Generic String Comparison Result
					genRefSetItem = new CompareReferenceSetAttributeValueString(false);
					genRefSetItem.Source.StartOrPreviousValue = sourceToken;
					genRefSetItem.Source.CurrentValue = sourceToken;
					genRefSetItem.Target.StartOrPreviousValue = targetToken;
					genRefSetItem.Target.CurrentValue = targetToken;
					genCompareResultRec = GetGenericStringSimilarity(genRefSetItem, null);

					// The test is strictly greater, so among equal scores the first target token
					// wins, and a score of 0.0 never selects a token.
					if (genCompareResultRec.Similarity > lastClosestSimilarity)
					{
						lastClosestSimilarity = genCompareResultRec.Similarity;
						lastClosestTarToken = targetToken;
						tokenCompare.TargetToken = targetToken;
						tokenCompare.Similarity = genCompareResultRec.Similarity;

						// Example: a 6-character source token with containment 0.8 counts as
						// contained, while a 5-character one needs containment of exactly 1.0.
						tokenCompare.IsContained = genCompareResultRec.Containment == 1.0 ||
							(genRefSetItem.Source.CurrentValue.Length > 5 && genCompareResultRec.Containment >= 0.8);
					}
				}

				if (!string.IsNullOrEmpty(lastClosestTarToken) && lastClosestSimilarity > 0.0)
				{
					results.Add(tokenCompare);
				}
			}

			return results;
		}



		private static GenericStringCompare genericCompare = new GenericStringCompare();
	}
}
