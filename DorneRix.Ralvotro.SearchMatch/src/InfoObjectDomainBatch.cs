/*
 * Wraps a list of text info objects with one domain id, which is read from the first item's
 * identity or passed in, depending on the constructor.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using DorneRix.Ralvotro.CommonTypes;
namespace DorneRix.Ralvotro.SearchMatch {
	public class InfoObjectDomainBatch {
		string domainId = string.Empty;

		public string DomainId {
			get {
				return domainId;
			}
		}

		GeoLinguisticCulture Culture { get; set; }
		public IList<InfoObjectTextBase> BatchItems { get; set; }
		/// <summary>
		/// Only the first item is inspected; a null or empty list, or a first item without
		/// Identity, throws.
		/// </summary>
		public InfoObjectDomainBatch(IList<InfoObjectTextBase> setBatchItems) {
			BatchItems = setBatchItems;
			if(BatchItems != null
					&& BatchItems.Count > 0
					&& BatchItems.ElementAt(0).Identity != null) {
				domainId = BatchItems.ElementAt(0).Identity.Domain;
			} else {
				throw new Exception("setBatchItems needs to contain InfoObjects that have an Identity of type CompositIdentity");
			}
		}

		/// <summary>
		/// Reverse check: this throws if the first item has an Identity, and accepts null or empty
		/// lists.
		/// </summary>
		public InfoObjectDomainBatch(IList<InfoObjectTextBase> setBatchItems, string setDomainId) {
			BatchItems = setBatchItems;
			domainId = setDomainId;
			if(BatchItems != null
					&& BatchItems.Count > 0
					&& BatchItems.ElementAt(0).Identity != null) {
				throw new Exception("setBatchItems must not contain InfoObjects that have an Identity of type CompositeIdentity set. They must only have simple identities in the form of InfoObjectId.");
			}
		}
	}
}
