/*
 * Carries three counters from a keyword repair run, one for each level of fix: confident, probable
 * and possible. All start at zero.
 */
namespace DorneRix.Ralvotro.Engine.Data
{
    /// <summary>
    /// Returns data from the keyword auto-repair job
    /// </summary>
    public class KeywordAutoRepairResult
    {
        /// <summary>
        /// Count of items fixed.
        /// </summary>
        public int ItemsFixedConfidentCount { get; set; }
        public int ItemsFixedProbableCount { get; set; }
        public int ItemsFixedPossibleCount { get; set; }

        public KeywordAutoRepairResult()
        { }
    }
}
