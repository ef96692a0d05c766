/*
 * Adds no behaviour to the base normalization step. It serves as a separate type for the top of a
 * step hierarchy, built from a parent alone or from a callback id and a parent, both passed
 * straight to the base.
 */
using System;
using DorneRix.Transformers.Normalizers;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.CommonAnalytics;
using DorneRix.DynamicProcessing;

namespace DorneRix.Transformers
{
    /// <summary>
    /// Top level normalizer. Used mainly to establish a hierarchy of sub normalizers.
    /// </summary>
    [Serializable()]
    public class NormalizeProcess : Normalizer
    {        
        /// <summary>
        /// Converts collections to lists.
        /// </summary>
        public virtual void ConvertCollectionsToLists()
        {
            // Declared virtual rather than override, so it hides the base method, and a call
            // through a Normalizer reference reaches the base version. Both paths end in the same
            // conversion.
            base.ConvertCollectionsToLists();
        }

        /// <summary>
        /// Top level normalizer. Used mainly to establish a hierarchy of sub normalizers.
        /// </summary>
        /// <param name="setParentOperation">Parent</param>
        public NormalizeProcess(Operation setParentOperation)
            : base(setParentOperation){ }

        /// <summary>
        /// Top level normalizer. Used mainly to establish a hierarchy of sub normalizers.
        /// </summary>
        /// <param name="setGetInputCallbackId">Cx query or Callback Id.</param>
        /// <param name="setParentOperation">Parent</param>
        public NormalizeProcess(string setGetInputCallbackId, Operation setParentOperation) : base(setGetInputCallbackId, setParentOperation) {}                      
    }
}
