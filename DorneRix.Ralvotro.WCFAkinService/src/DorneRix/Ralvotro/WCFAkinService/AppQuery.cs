/*
 * Declares delegate types for read-side lookups: fetching topics and objects by uint id or by
 * relation, listing topic members, child topics, root topics and uncategorized items, searching by
 * text with include and exclude filters, and resolving an item from a file path or mail entry id.
 * Any method with a matching signature can be bound and invoked through them; the types themselves
 * hold no logic.
 */
using System.Collections.Generic;
using DorneRix.Ralvotro.WCFSharedContracts;
using DorneRix.Ralvotro.ProcessManagement;
using DorneRix.Ralvotro.CommonTypes;

namespace DorneRix.Ralvotro.WCFAkinService
{
	public delegate ICollection<InfoObjectRalvotro> AppQueryGetCustomOrderingItemsDelegate(InfoObjectRalvotro topic);

	public delegate void AppQuerySendSearchQueryToAkinUI(string searchText, int newLocationX, int newLocationY);

	/// <summary>
	/// Ids are uint, so negative values can't be passed; this holds for every id parameter in this
	/// file.
	/// </summary>
	public delegate InfoObjectRalvotro AppQueryGetTopicByIdDelegate(uint infoObjectId, uint contextRelationId, uint parentContextRelationId, bool isTargetOfRelation, bool tryPopulateRelations);

	public delegate ICollection<InfoObjectRalvotro> AppQueryGetPersonOrOrgInfoDelegate(InfoObjectRalvotro personOrOrg);

	public delegate ICollection<InfoObjectSearchCompareResult> AppQuerySearchTopicsAndItemsDelegate(string searchText, SearchFilter excludeFilter, SearchFilter includeFilter, bool onlyFilterItems, bool searchTopics, bool searchItems, bool onlyGetFirstInstanceOfItems);

	public delegate Relation AppQueryGetContextRelationForObjectDelegate(uint infoObjectId, uint contextRelationId);
	public delegate InfoObjectRalvotro AppQueryGetTopicByRelationDelegate(Relation parentRelation, Relation childRelation, bool addTopicItemHybridAsSelfMember);
	public delegate Relation AppQueryGetFirstRelationForObjectDelegate(uint infoObjectId);

	public delegate InfoObjectRalvotro AppQueryGetInfoObjectByIdDelegate(uint infoObjectId, uint contextRelationId);

	public delegate ICollection<InfoObjectRalvotro> AppQueryGetNonCategorizedItemsDelegate();

	public delegate ICollection<Relation> AppQueryGetAllRelationsForObjectDelegate(uint infoObjectId);
	/// <summary>
	/// The bound method must assign newTopicInst before it returns, as C# requires for out
	/// parameters, so after a normal return the caller holds a value there even if the returned
	/// collection is empty.
	/// </summary>
	public delegate ICollection<InfoObjectRalvotro> AppQueryGetAllMembersOfTopicDelegate(InfoObjectRalvotro topic, bool getCustomOrdering, bool itemsOnly,
		bool addTopicItemHybridAsSelfMember, out InfoObjectRalvotro newTopicInst);
	public delegate ICollection<InfoObjectRalvotro> AppQueryGetChildTopicsDelegate(uint parentContextRelationId, bool useCustomOrder, string contextPath);
	public delegate InfoObjectRalvotro AppQueryGetRootTopicDelegate(Relation relation);

	public delegate InfoObjectRalvotro AppQueryGetAkinItemDelegate(string filePath, string outlookEntryId);

	/// <summary>
	/// Unlike the other list queries here, this returns IEnumerable, which offers no Count; whether
	/// results are computed lazily depends on the bound method.
	/// </summary>
	public delegate IEnumerable<InfoObjectRalvotro> AppQueryGetTopicsFilteredDelegate(ICollection<uint> idFilterList, bool rootTopicsOnly);
}
