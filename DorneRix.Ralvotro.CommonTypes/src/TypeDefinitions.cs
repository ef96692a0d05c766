/*
 * Callback delegate types for progress, text and indexed-content updates, plus a wrapper for a
 * flag shared across threads.
 */

namespace DorneRix.Ralvotro.CommonTypes
{
    #region Old

    public delegate void SetItemHasIndexedContentDelegate(uint infoObjectId, bool hasIndexedContent, bool updateModifiedDate);

    public struct VolatileBoolean
    {
        /// <summary>
        /// volatile makes every read see the latest written value instead of a cached one.
        /// </summary>
        public volatile bool Value;
    }

    public delegate void SetTextDelegate(string text);

    #endregion

    public delegate void UpdateProgressDelegate(ProgressOfProcess progress);

    public delegate void UpdateProgressValuesDelegate(int value, int max);
}
