/*
 * Keeps the in-memory records of one changed object in step with each other: the DataReference
 * found by InfoObjectId in dataRefsByIdDict, the Source and Target copies of that object held in
 * each of the reference's relations, and the main and keyword search indexes. Each update method
 * looks up the reference, copies flags, keywords and a shared timestamp onto it, then walks a
 * snapshot of its relations, passing each to UpdateOrDeleteRelationInDictionaries and copying the
 * same values onto whichever endpoint is this object. UpdateExtendedItemTypeProperties finishes
 * each endpoint with the fields of its specific item type. Index entries are replaced by deleting
 * the entry stored under the original object's values and adding one built from the updated
 * reference. A missing reference is traced, not thrown, and the rest of that update is skipped.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Windows.Forms;
using DorneRix.Ralvotro.CommonAnalytics;
using DorneRix.Ralvotro.CommonOperationsAndControls;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.Engine.SearchIndexes;
using DorneRix.Ralvotro.WCFOutlookService;
using DorneRix.Ralvotro.WCFSharedContracts;

namespace DorneRix.Ralvotro.Engine.Data
{
	public sealed partial class DataManager
	{
		/// <summary>
		/// Only relations where the item is the Source get a new path; relations where it is only
		/// the Target keep theirs. The relation list is copied with ToList before the loop.
		/// </summary>
		private void UpdateItemContextPathsWhereItemIsSource(InfoObjectRalvotro itemToUpdate)
		{
			// The item's current name is put into its existing path. Each relation then gets the
			// same treatment on its own ContextPath, because relation paths can differ from the
			// item's path.
			itemToUpdate.ContextPath = StringTransformation.ChangeNameInContextPath(itemToUpdate.CurrentValue, itemToUpdate.ContextPath);
			DataReference dataRef = null;
			if (this.dataRefsByIdDict.TryGetValue(itemToUpdate.InfoObjectId, out dataRef))
			{
				// A reference with no relations is a valid state here, so nothing is traced.
				if (dataRef.Relations != null)
				foreach (Relation rel in dataRef.Relations.ToList())
				{
					if (rel.Source.InfoObjectId == itemToUpdate.InfoObjectId)
					{
						string newContextPathValue = StringTransformation.ChangeNameInContextPath(itemToUpdate.CurrentValue, rel.ContextPath);
						rel.ContextPath = newContextPathValue;
						// The relation and its Source copy are given the same new string so the
						// two don't disagree.
						rel.Source.ContextPath = newContextPathValue;
					}
				}
			}
			else
				FileOperationsCommon.TraceException(new Exception("The data reference was not found when it should be."), "DataManager.UpdateItemContextPathsWhereItemIsSource", null, false, GlobalsAkin.ProductVersion);
		}

		/// <summary>
		/// dictionariesUpdated skips the per-relation dictionary update. Keyword indexing runs up
		/// front only when updateKeyWords is true and keyWordsUpdated is false, and that path reads
		/// originalObject, so it must not be null then. A null objToUpdate makes the method do
		/// nothing.
		/// </summary>
		private void UpdateIntrinsicPropertiesForObject(InfoObjectRalvotro objToUpdate, InfoObjectRalvotro originalObject, 
			bool dictionariesUpdated, bool updateKeyWords, bool keyWordsUpdated, bool isUserRequestingData)
		{
			if (objToUpdate != null)
			{
				if (updateKeyWords && !keyWordsUpdated)
				{
					// The old entry is removed by the original id, keywords and topic/item flags,
					// since those are what it was indexed under. The new entry comes from
					// objToUpdate before its keywords are normalized below.
					SearchIndexManager.DeleteObjectFromKeyWordSearchIndex(originalObject.InfoObjectId, originalObject.KeyWords, originalObject.IsTopic, originalObject.IsItem);
					SearchIndexManager.AddItemToKeyWordSearchIndex(objToUpdate);					
					
					if (AlertKeywordsChangedCallback != null)
						AlertKeywordsChangedCallback();
				}

				// Must be done AFTER update of keyword index to avoid removing and inserting items
				// into the same index at the same time by the search indexer thread, as that will cause corruption in the index.
				if (!string.IsNullOrEmpty(objToUpdate.KeyWords))
					objToUpdate.KeyWords = StringTransformation.DeduplicateAndSortKeyWordsText(objToUpdate.KeyWords);

				// One timestamp is taken so the reference and every relation copy get the same
				// ModifiedDateTime.
				DateTime opTime = DateTime.Now;
				string opTimeStr = opTime.ToString();

				DataReference dataRef = null;
				if (this.dataRefsByIdDict.TryGetValue(objToUpdate.InfoObjectId, out dataRef))
				{
					// On the reference, HasInversions and IsRootTopic can only be turned on here;
					// a false value leaves the stored flag as it was. The relation copies below
					// are assigned unconditionally, so they can end up false while the reference
					// stays true.
					if (objToUpdate.HasInversions)
						dataRef.HasInversions = objToUpdate.HasInversions;
					if (objToUpdate.IsRootTopic)
						dataRef.IsRootTopic = objToUpdate.IsRootTopic;
					dataRef.IsTopic = objToUpdate.IsTopic;
					dataRef.KeyWords = objToUpdate.KeyWords;
					dataRef.ObjPreview = objToUpdate.ObjPreview;
					// Objects with indexed content keep their existing ModifiedDateTime.
					if (!objToUpdate.HasIndexedContent)
						dataRef.ModifiedDateTime = opTime;

					// The list is iterated as a copy, and a null Relations list becomes an empty
					// one, so the loop simply does nothing.
					List<Relation> relationsContainingItemAsSource = dataRef.Relations?.ToList() ?? new List<Relation>();
					foreach (Relation rel in relationsContainingItemAsSource)
					{
						if (!dictionariesUpdated)
							UpdateOrDeleteRelationInDictionaries(rel, false, null);

						// The two checks are independent, so a relation whose Source and Target
						// are both this object has both copies updated.
						if (rel.Source.InfoObjectId == dataRef.InfoObjectId)
						{
							rel.Source.HasInversions = objToUpdate.HasInversions;
							rel.Source.IsRootTopic = objToUpdate.IsRootTopic;
							rel.Source.IsTopic = objToUpdate.IsTopic;
							rel.Source.KeyWords = objToUpdate.KeyWords;
							rel.Source.ObjPreview = objToUpdate.ObjPreview;
							if (!objToUpdate.HasIndexedContent)
								rel.Source.ModifiedDateTime = opTime;
							// Copies the type-specific fields after the common ones, for whichever
							// item types both objects share.
							UpdateExtendedItemTypeProperties(objToUpdate, rel.Source);
						}
						if (rel.Target.InfoObjectId == dataRef.InfoObjectId)
						{
							rel.Target.HasInversions = objToUpdate.HasInversions;
							rel.Target.IsRootTopic = objToUpdate.IsRootTopic;
							rel.Target.IsTopic = objToUpdate.IsTopic;
							rel.Target.KeyWords = objToUpdate.KeyWords;
							rel.Target.ObjPreview = objToUpdate.ObjPreview;
							if (!objToUpdate.HasIndexedContent)
								rel.Target.ModifiedDateTime = opTime;
							UpdateExtendedItemTypeProperties(objToUpdate, rel.Target);
						}
					}


					// A second keyword refresh happens only for a pure topic, and only when the
					// normalized keywords differ from the original text. It indexes the AsTopic
					// view of the reference rather than objToUpdate.
					if (updateKeyWords && (objToUpdate.KeyWords != originalObject.KeyWords) && dataRef.IsTopic && !dataRef.IsItem)
					{
						SearchIndexManager.DeleteObjectFromKeyWordSearchIndex(originalObject.InfoObjectId, originalObject.KeyWords, originalObject.IsTopic, originalObject.IsItem);
						SearchIndexManager.AddItemToKeyWordSearchIndex(dataRef.AsTopic(0, false, false, isUserRequestingData));
					}
				}
				else
					FileOperationsCommon.TraceException(new Exception("The data reference was not found when it should be."), "DataManager.UpdateIntrinsicPropertiesForObject", null, false, GlobalsAkin.ProductVersion);
			}
		}

		// If isItemToTopic is true, the functionality of CreateTopicFromItem is performed, where the item becomes a topic but remains an item as well.
		private void UpdateItemSpecificIntrinsicProperties(InfoObjectRalvotro objToUpdate, InfoObjectRalvotro originalObject, 
			bool updateName, bool isItemToTopic, bool updateKeyWords, bool isUserRequestingData)
		{
			// Here keywords are normalized before any index work, so every index entry added below
			// carries the normalized text.
			if (!string.IsNullOrEmpty(objToUpdate.KeyWords))
				objToUpdate.KeyWords = StringTransformation.DeduplicateAndSortKeyWordsText(objToUpdate.KeyWords);

			DateTime opTime = DateTime.Now;
			string opTimeStr = opTime.ToString();

			// Runs before the reference lookup, so it happens even when the reference is missing.
			UpdateExtendedItemPropertiesTables(objToUpdate, updateName);

			DataReference dataRef = null;
			if (this.dataRefsByIdDict.TryGetValue(objToUpdate.InfoObjectId, out dataRef))
			{
				if (updateName)
				{
					// The old path is saved before it is overwritten, because it is the key under
					// which the reference is stored in dataRefsByNameOrPathDict.
					string oldFilePath = dataRef.FilePath;
					dataRef.Name = objToUpdate.CurrentValue;
					dataRef.FilePath = objToUpdate.FilePath;
                    // deletingData is true only while the path-keyed entry is removed and re-added
                    // under the new path, pointing at the same reference.
                    this.deletingData = true;
					this.dataRefsByNameOrPathDict.Remove(new AkinString(oldFilePath));
					this.dataRefsByNameOrPathDict.Add(new AkinString(objToUpdate.FilePath), dataRef);
                    this.deletingData = false;
				}
				if (objToUpdate.HasInversions)
					dataRef.HasInversions = objToUpdate.HasInversions;
				if (objToUpdate.IsRootTopic)
					dataRef.IsRootTopic = objToUpdate.IsRootTopic;
				dataRef.IsTopic = objToUpdate.IsTopic;
				dataRef.KeyWords = objToUpdate.KeyWords;
				if (!objToUpdate.HasIndexedContent)
					dataRef.ModifiedDateTime = opTime;
				if (dataRef.Relations != null)
				{
					// Unlike UpdateIntrinsicPropertiesForObject, each relation here always goes
					// through UpdateOrDeleteRelationInDictionaries. ObjPreview is not copied on
					// this path.
					foreach (Relation rel in dataRef.GetRelationsAsListCopy())
					{
						UpdateOrDeleteRelationInDictionaries(rel, false, null);

						if (rel.Source.InfoObjectId == dataRef.InfoObjectId)
						{
							rel.Source.HasInversions = objToUpdate.HasInversions;
							rel.Source.IsRootTopic = objToUpdate.IsRootTopic;
							rel.Source.IsTopic = objToUpdate.IsTopic;
							rel.Source.KeyWords = objToUpdate.KeyWords;
							if (!objToUpdate.HasIndexedContent)
								rel.Source.ModifiedDateTime = opTime;
							// On a rename, each endpoint copy gets the new name and path so
							// relations show the same values as the reference.
							if (updateName)
							{
								rel.Source.CurrentValue = objToUpdate.CurrentValue;
								rel.Source.FilePath = objToUpdate.FilePath;
							}
							UpdateExtendedItemTypeProperties(objToUpdate, rel.Source);
						}
						if (rel.Target.InfoObjectId == dataRef.InfoObjectId)
						{
							rel.Target.HasInversions = objToUpdate.HasInversions;
							rel.Target.IsRootTopic = objToUpdate.IsRootTopic;
							rel.Target.IsTopic = objToUpdate.IsTopic;
							rel.Target.KeyWords = objToUpdate.KeyWords;
							if (!objToUpdate.HasIndexedContent)
								rel.Target.ModifiedDateTime = opTime;
							if (updateName)
							{
								rel.Target.CurrentValue = objToUpdate.CurrentValue;
								rel.Target.FilePath = objToUpdate.FilePath;
							}
							UpdateExtendedItemTypeProperties(objToUpdate, rel.Target);
						}
					}
				}

				// The old main-index entry is removed under the original name. A rename re-adds
				// the reference as an item; a conversion to topic re-adds it as a topic. When
				// neither flag is set, the main index is left as it is.
				if (updateName)
				{
					SearchIndexManager.DeleteObjectFromSearchIndex(originalObject.CurrentValue, originalObject.InfoObjectId, originalObject.IsTopic, originalObject.IsItem);
					SearchIndexManager.AddItemToSearchIndex(dataRef.AsItem(0, 0, false));
				}
				else if (isItemToTopic)
				{
					SearchIndexManager.DeleteObjectFromSearchIndex(originalObject.CurrentValue, originalObject.InfoObjectId, originalObject.IsTopic, originalObject.IsItem);
					SearchIndexManager.AddItemToSearchIndex(dataRef.AsTopic(0, false, false, isUserRequestingData));
				}

				// Must be done AFTER update of main index to avoid removing and inserting items
				// into the same index at the same time by the search indexer thread, as that will cause corruption in the index.
				if (updateKeyWords)
				{
					// Without originalObject there is no way to find the old keyword entry, so the
					// keyword index is left unchanged, the change callback is not raised, and the
					// case is traced.
					if (originalObject != null)
					{
						SearchIndexManager.DeleteObjectFromKeyWordSearchIndex(originalObject.InfoObjectId, originalObject.KeyWords, originalObject.IsTopic, originalObject.IsItem);
						// The item view is always re-added. A reference that is also a topic then
						// gets its topic entry re-added too, after the same original entry is
						// removed again.
						SearchIndexManager.AddItemToKeyWordSearchIndex(dataRef.AsItem(0, 0, false));

						if (dataRef.IsTopic)
						{
							SearchIndexManager.DeleteObjectFromKeyWordSearchIndex(originalObject.InfoObjectId, originalObject.KeyWords, originalObject.IsTopic, originalObject.IsItem);
							SearchIndexManager.AddItemToKeyWordSearchIndex(dataRef.AsTopic(0, false, false, isUserRequestingData));
						}
						
						// Subscribers are told only after all keyword index work for this object
						// is done.
						if (AlertKeywordsChangedCallback != null)
							AlertKeywordsChangedCallback();
					}
					else
						FileOperationsCommon.TraceException(new Exception("originalObject was expected but was null."), "DataManager.UpdateItemSpecificIntrinsicProperties", null, false, GlobalsAkin.ProductVersion);
				}
			}
			else
				FileOperationsCommon.TraceException(new Exception("The data reference was not found when it should be."), "DataManager.UpdateItemSpecificIntrinsicProperties", null, false, GlobalsAkin.ProductVersion);
		}

		private void UpdateExtendedItemPropertiesTables(InfoObjectRalvotro objToUpdate, bool updateName)
		{
		}

		// No name field for these, so don't require updating in updateSource (which is really the "original" copy of the item being updated).
		// updateSource contains the source of the desired updated database column values.
		private void UpdateExtendedItemTypeProperties(InfoObjectRalvotro updateSource, InfoObjectRalvotro itemToUpdate)
		{
            if (updateSource.IsPerson && itemToUpdate.IsPerson)
            {
                WCFSharedContracts.PersonItem typedSource = (WCFSharedContracts.PersonItem)updateSource;
                WCFSharedContracts.PersonItem typedItemToUpdate = (WCFSharedContracts.PersonItem)itemToUpdate;

                typedItemToUpdate.Prefix = typedSource.Prefix;
                typedItemToUpdate.FirstName = typedSource.FirstName;
                typedItemToUpdate.MiddleName = typedSource.MiddleName;
                typedItemToUpdate.LastName = typedSource.LastName;
                typedItemToUpdate.LastName2 = typedSource.LastName2;
                typedItemToUpdate.LastName3 = typedSource.LastName3;
                typedItemToUpdate.Suffix = typedSource.Suffix;
				// UniqueId is copied along with the name parts.
				typedItemToUpdate.UniqueId = typedSource.UniqueId;
            }
            if (updateSource.IsOrganization && itemToUpdate.IsOrganization)
            {
                WCFSharedContracts.OrganizationItem typedSource = (WCFSharedContracts.OrganizationItem)updateSource;
                WCFSharedContracts.OrganizationItem typedItemToUpdate = (WCFSharedContracts.OrganizationItem)itemToUpdate;
                
                // If the source has no OrgName, the target takes the source's CurrentValue
                // instead. For example, an empty OrgName with CurrentValue "North Office" leaves
                // OrgName as "North Office".
                typedItemToUpdate.OrgName = typedSource.OrgName;
                if (string.IsNullOrEmpty(typedItemToUpdate.OrgName))
                    typedItemToUpdate.OrgName = typedSource.CurrentValue;
                typedItemToUpdate.DbaName = typedSource.DbaName;
                typedItemToUpdate.EmployerIdNum = typedSource.EmployerIdNum;
                typedItemToUpdate.EmployeeCount = typedSource.EmployeeCount;
                typedItemToUpdate.ComputerCount = typedSource.ComputerCount;
                typedItemToUpdate.IndustryCode1 = typedSource.IndustryCode1;
                typedItemToUpdate.IndustryCode2 = typedSource.IndustryCode2;
                typedItemToUpdate.IndustryCode3 = typedSource.IndustryCode3;
            }
            if (updateSource.IsEmailAddress && itemToUpdate.IsEmailAddress)
            {
                WCFSharedContracts.EmailAddressItem typedSource = (WCFSharedContracts.EmailAddressItem)updateSource;
                WCFSharedContracts.EmailAddressItem typedItemToUpdate = (WCFSharedContracts.EmailAddressItem)itemToUpdate;
                
                // The address, its id and both split parts are copied together so they stay
                // consistent.
                typedItemToUpdate.EmailAddress = typedSource.EmailAddress;
                typedItemToUpdate.EmailAddressId = typedSource.EmailAddressId;
                typedItemToUpdate.LocalPart = typedSource.LocalPart;
                typedItemToUpdate.DomainPart = typedSource.DomainPart;
            }
            if (updateSource.IsLocation && itemToUpdate.IsLocation)
            {
                WCFSharedContracts.LocationItem typedSource = (WCFSharedContracts.LocationItem)updateSource;
                WCFSharedContracts.LocationItem typedItemToUpdate = (WCFSharedContracts.LocationItem)itemToUpdate;
                
                // Ids, the parent link and every address component are copied field by field,
                // including the numeric-street flags.
                typedItemToUpdate.LocationId = typedSource.LocationId;
                typedItemToUpdate.CountryCode = typedSource.CountryCode;
                typedItemToUpdate.AddressLine1 = typedSource.AddressLine1;
                typedItemToUpdate.AddressLine2 = typedSource.AddressLine2;
                typedItemToUpdate.AddressLine3 = typedSource.AddressLine3;
                typedItemToUpdate.AptSuite = typedSource.AptSuite;
                typedItemToUpdate.POBox = typedSource.POBox;
                typedItemToUpdate.City = typedSource.City;
                typedItemToUpdate.StateAbbrev = typedSource.StateAbbrev;
                typedItemToUpdate.StateProvFullName = typedSource.StateProvFullName;
                typedItemToUpdate.PostalCode = typedSource.PostalCode;
                typedItemToUpdate.CountryName = typedSource.CountryName;
                typedItemToUpdate.GPSCoordinates = typedSource.GPSCoordinates;
                typedItemToUpdate.HouseNum = typedSource.HouseNum;
                typedItemToUpdate.StreetName = typedSource.StreetName;
                typedItemToUpdate.StreetNameIsNumeric = typedSource.StreetNameIsNumeric;
                typedItemToUpdate.StreetNameIsNumericString = typedSource.StreetNameIsNumericString;
                typedItemToUpdate.StreetType = typedSource.StreetType;
                typedItemToUpdate.StreetDirection = typedSource.StreetDirection;
                typedItemToUpdate.DirectionBeforeAfterStreet = typedSource.DirectionBeforeAfterStreet;
                typedItemToUpdate.Building = typedSource.Building;
                typedItemToUpdate.Floor = typedSource.Floor;
                typedItemToUpdate.ParentLocationId = typedSource.ParentLocationId;
                typedItemToUpdate.AltLocationName = typedSource.AltLocationName;
            }
            if (updateSource.IsPhoneNumber && itemToUpdate.IsPhoneNumber)
            {
                WCFSharedContracts.PhoneNumberItem typedSource = (WCFSharedContracts.PhoneNumberItem)updateSource;
                WCFSharedContracts.PhoneNumberItem typedItemToUpdate = (WCFSharedContracts.PhoneNumberItem)itemToUpdate;
                
                // The full number and its parts are copied as one set.
                typedItemToUpdate.PhoneNumberId = typedSource.PhoneNumberId;
                typedItemToUpdate.PhoneNumber = typedSource.PhoneNumber;
                typedItemToUpdate.CountryCode = typedSource.CountryCode;
                typedItemToUpdate.AreaCode = typedSource.AreaCode;
                typedItemToUpdate.LocalNumber = typedSource.LocalNumber;
                typedItemToUpdate.Extension = typedSource.Extension;
                typedItemToUpdate.Notes = typedSource.Notes;
            }
        }
	}
}
