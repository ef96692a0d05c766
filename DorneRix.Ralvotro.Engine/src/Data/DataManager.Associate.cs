/*
 * Links an object under a topic, or moves it there, by creating MemberOfTopic relations in the
 * data manager's shared stores. AssociateObject builds the new context path, reloads the source's
 * relations if it has none, and runs ValidateAssociateMoveObject. It then calls AddRelationUnique
 * for the object and, for topics, AddRelationsForDescendants, which walks the subtree depth-first.
 * When moving, each old relation is deleted after the new one is added. AddRelationUnique reads
 * and updates dataRefsByIdDict, relationsByParentContextIdDict and maxRelationId, waiting on any
 * running delete first. UpdateObjectsContextSpecificProperties copies per-context fields from an
 * object onto the stored relation whose id matches its ContextRelationId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.Engine.SatelliteClients;
using DorneRix.Ralvotro.WCFSharedContracts;
using Item = DorneRix.Ralvotro.WCFSharedContracts.Item;
using ObjectCloning = DorneRix.Ralvotro.WCFSharedContracts.ObjectCloning;
using System.Timers;
using DorneRix.Ralvotro.CommonOperationsAndControls;
using DocumentFormat.OpenXml;

namespace DorneRix.Ralvotro.Engine.Data
{
    public sealed partial class DataManager
    {
        /// <summary>
        /// Returns the id of a matching relation if one exists, otherwise a new id taken from
        /// maxRelationId. The caller's sourceObject is never changed: all changes go to a clone,
        /// which becomes the relation's source.
        /// </summary>
        public uint AddRelationUnique(RelationTypes relationType, string contextPath, InfoObjectRalvotro sourceObject, uint targetId,
            bool isSummaryItem, bool isTopicRelation, uint parentContextRelationId, bool isLinked, uint linkedContextRelationId, bool isFirstRelation, bool isUserRequestingData)
        {
            uint contextRelationId = 0;
            InfoObjectRalvotro associatedSourceObject = null;
            InfoObjectRalvotro tmpObject = sourceObject;
            InfoObjectRalvotro targetObject = null;
            Item tmpItem = sourceObject as Item;
            Item copiedItem = null;

            // For items the clone lives in copiedItem; for topics it lives in targetObject, which
            // here holds the copied source rather than a target. An existing nonzero
            // LinkedContextRelationId is kept, so a link that is already chained keeps its first
            // origin.
            if (sourceObject.IsItem)
            {
                copiedItem = ObjectCloning.CopyItem(tmpItem);
                copiedItem.IsFirstRelation = isFirstRelation;
                if (isLinked)
                {
                    copiedItem.IsLinkedRelation = true;
                    if (copiedItem.LinkedContextRelationId == 0)
                    {
                        copiedItem.LinkedContextRelationId = linkedContextRelationId;
                    }
                }

                associatedSourceObject = copiedItem;
            }
            else
            {
                targetObject = ObjectCloning.CopyTopic(tmpObject);
                targetObject.IsFirstRelation = isFirstRelation;
                if (isLinked)
                {
                    targetObject.IsLinkedRelation = true;
                    if (targetObject.LinkedContextRelationId == 0)
                    {
                        targetObject.LinkedContextRelationId = linkedContextRelationId;
                    }
                }

                associatedSourceObject = targetObject;
            }

            associatedSourceObject.AssociationDateTime = DateTime.Now;

            uint existingRelationId = 0;

            //Check if the same relation already exists
            ICollection<Relation> possibleRelations;
            // Waits for any running delete before reading the relation dictionary.
            if (deletingData)
            {
                WaitForDataDeleteToFinish();
            }
            // A duplicate is looked for only among relations under the same parent context. It
            // must match source id, target id and context path exactly, and the first match wins.
            // ToList iterates over a snapshot of the collection.
            if (relationsByParentContextIdDict.TryGetValue(parentContextRelationId, out possibleRelations) && possibleRelations != null)
            {
                foreach (Relation possibleRelation in possibleRelations.ToList())
                {
                    if (possibleRelation.Source.InfoObjectId == associatedSourceObject.InfoObjectId && possibleRelation.Target.InfoObjectId == targetId && possibleRelation.ContextPath == contextPath)
                    {
                        existingRelationId = possibleRelation.RelationId;
                        break;
                    } 
                }
            }

            // Zero means no match was found, so zero is never a valid relation id. For example,
            // with maxRelationId at 41 the new relation gets id 42.
            if (existingRelationId == 0)
            {
                //Then we should create a new relation.
                maxRelationId++;
                contextRelationId = maxRelationId;

                DataReference tmpSource = null;
                DataReference tmpTarget = null;
                InfoObjectRalvotro possibleRootTopic = null;
                RelationMemberOfTopic relationMemberOfTopic = null;
                InfoObjectRalvotro tmpAssociatedSourceObject = null;
                bool rootTopicWasUpdated = false;

                // If the source has no data reference, relationMemberOfTopic stays null. The
                // target and parent-context registration below are then skipped, yet the new id is
                // still returned.
                if (dataRefsByIdDict.TryGetValue(associatedSourceObject.InfoObjectId, out tmpSource))
                {
                    // Which clone to use depends on the stored reference's IsItem flag, not on the
                    // caller's object.
                    if (tmpSource.IsItem)
                    {
                        tmpAssociatedSourceObject = copiedItem;
                    }
                    else
                    {
                        tmpAssociatedSourceObject = targetObject;
                    }

                    tmpAssociatedSourceObject.ContextPath = contextPath;
                    tmpAssociatedSourceObject.ContextRelationId = contextRelationId;
                    tmpAssociatedSourceObject.ParentContextRelationId = parentContextRelationId;
                    tmpAssociatedSourceObject.AssociationDateTime = associatedSourceObject.AssociationDateTime;

                    //The target should be the topic this relation is going to
                    if (parentContextRelationId == 0 && targetId == sourceObject.InfoObjectId)
                    {
                        // There is no parent context and the object targets itself, as happens
                        // when AssociateObject gets a null target. The clone becomes a root topic
                        // and acts as its own relation target.
                        tmpAssociatedSourceObject.IsRootTopic = true;
                        rootTopicWasUpdated = true;
                        possibleRootTopic = tmpAssociatedSourceObject;
                    }
                    else if (dataRefsByIdDict.TryGetValue(targetId, out tmpTarget))
                    {
                        if (tmpTarget.IsItem)
                        {
                            // The target is built in the parent context so the relation points at
                            // the copy of the target that sits in that context.
                            possibleRootTopic = tmpTarget.AsItem(parentContextRelationId, 0, false);
                        }
                        else
                        {
                            possibleRootTopic = tmpTarget.AsTopic(parentContextRelationId, false, false, isUserRequestingData);
                        }
                    }
                    else
                    {
                        // A missing target is only logged, so the relation is still created with a
                        // null target object.
                        FileOperationsCommon.TraceException(new Exception("target should not be null!"), "DataManager.AddRelationUnique", null, false, GlobalsAkin.ProductVersion);
                    }

                    // The relation is built with id 0 and then given the reserved id. This one
                    // instance is shared by the source reference, the target reference and the
                    // parent-context index. The clone gets only a copy of it in its own Relations
                    // list.
                    relationMemberOfTopic = new RelationMemberOfTopic(0, RelationTypes.MemberOfTopic, tmpAssociatedSourceObject, possibleRootTopic, contextPath, isSummaryItem, isTopicRelation, parentContextRelationId);
                    relationMemberOfTopic.IsFirstRelation = tmpAssociatedSourceObject.IsFirstRelation;
                    relationMemberOfTopic.RelationId = contextRelationId;
                    tmpAssociatedSourceObject.Relations = new List<Relation>();
                    tmpAssociatedSourceObject.Relations.Add(ObjectCloning.CopyRelation(relationMemberOfTopic));

                    tmpSource.AddRelation(relationMemberOfTopic);
                    // A topic placed under a different topic is marked as having inversions and
                    // saved at once.
                    if (tmpAssociatedSourceObject.IsTopic && possibleRootTopic != null && tmpAssociatedSourceObject.InfoObjectId != possibleRootTopic.InfoObjectId)
                    {
                        tmpAssociatedSourceObject.HasInversions = true;
                        UpdateInfoObject(tmpAssociatedSourceObject, ToDoDeadlineTypes.None, false, false, false, isUserRequestingData);
                    }
                }

                //Add to the target
                if (relationMemberOfTopic != null && sourceObject.InfoObjectId != targetId && tmpTarget != null)
                {
                    // A self-relation is skipped here because the same reference already got it as
                    // the source above.
                    tmpTarget.AddRelation(relationMemberOfTopic);
                }

                // Only relations with a parent context are indexed by parent; root relations with
                // parent id 0 are not added to either dictionary.
                if (parentContextRelationId > 0 && relationMemberOfTopic != null)
                {
                    bool relationsUpdated = false;
                    //It should be super unlikely the deserialized dict has been populated by the time this runs
                    ICollection<DeserializedRelation> deserializedRelationList;
                    // When the deserialized dictionary already holds a list for this parent, the
                    // relation goes there and the live dictionary is left alone.
                    if (relationsByParentContextIdDeserializedDict != null)
                    {
                        if (relationsByParentContextIdDeserializedDict.TryGetValue(parentContextRelationId, out deserializedRelationList) && deserializedRelationList != null)
                        {
                            DeserializedRelation tmpRelation = GetDeserializedRelationFromRelation(relationMemberOfTopic);
                            deserializedRelationList.Add(tmpRelation);
                            relationsUpdated = true;
                        }
                    }

                    if (!relationsUpdated && relationsByParentContextIdDict != null)
                    {
                        ICollection<Relation> relationList = null;
                        if (relationsByParentContextIdDict.TryGetValue(parentContextRelationId, out relationList))
                        {
                            // A key present with a null list gets replaced through the indexer,
                            // because the key already exists.
                            if (relationList == null)
                            {
                                relationList = new List<Relation>();
                                relationList.Add(relationMemberOfTopic);
                                relationsByParentContextIdDict[parentContextRelationId] = relationList;
                            }
                            else
                            {
                                relationList.Add(relationMemberOfTopic);
                            }
                        }
                        else
                        {
                            relationList = new List<Relation>();
                            relationList.Add(relationMemberOfTopic);
                            relationsByParentContextIdDict.Add(parentContextRelationId, relationList);
                        }
                    }
                }

                // While importing, context properties and the follow-up save are skipped.
                if (!importingItems)
                {
                    bool setExplorerProperties = SetContextProperties(tmpAssociatedSourceObject);
                    if (rootTopicWasUpdated || setExplorerProperties)
                    {
                        UpdateInfoObject(tmpAssociatedSourceObject, ToDoDeadlineTypes.None, false, false, false, isUserRequestingData);
                    }
                }
            }
            else
            {
                // For a duplicate, nothing is stored and the existing id is returned. The linked
                // and first-relation arguments have no effect in that case.
                contextRelationId = existingRelationId;
            }

            return contextRelationId;
        }

        /// <summary>
        /// Returns a result with Validated false and a Message when validation fails. Otherwise it
        /// returns the new or existing relation id in NewRelationCreatedId.
        /// </summary>
        public AssociateMoveObjectResult AssociateObject(InfoObjectRalvotro sourceObject, InfoObjectRalvotro targetObject, bool doMove, bool isLinked, bool associateChildren, bool isUserRequestingData)
        {
            AssociateMoveObjectResult result = new AssociateMoveObjectResult();

            // Linking is kept only for items, or for topics whose children are associated as well.
            if (!associateChildren && !sourceObject.IsItem)
            {
                isLinked = false;
            }

            string contextPath = null;
            // The path is the target's path plus the source's value, so target "Work\Projects" and
            // source "Alpha" give "Work\Projects\Alpha". If the target path is empty, that is
            // logged and the association goes on with a null path. With no target, the source
            // becomes a root whose path is just its own value.
            if (targetObject != null)
            {
                if (String.IsNullOrEmpty(targetObject.ContextPath))
                {
                    FileOperationsCommon.TraceException(new Exception("The targetObject.ContextPath is null or empty!"), "DataManager.AssociateObject", null, false, GlobalsAkin.ProductVersion);
                }
                else
                {
                    contextPath = targetObject.ContextPath + "\\" + sourceObject.CurrentValue;
                }
            }
            else
            {
                contextPath = sourceObject.CurrentValue;
            }

            if (sourceObject.Relations == null || sourceObject.Relations.Count == 0)
            {
                // Validation and fromRelation below read Relations[0], so missing relations are
                // reloaded first, from the saved form when they are not yet populated.
                PopulateRelationsForDataReferenceOrObject(null, sourceObject.InfoObjectId, null, false, sourceObject.ContextRelationId, false, isUserRequestingData);
                InfoObjectRalvotro tmp = GetObjectByKeyOrId(sourceObject.InfoObjectId, null, sourceObject.ContextRelationId, false, isUserRequestingData);
                sourceObject.Relations = tmp.Relations;
            }

            result = ValidateAssociateMoveObject(sourceObject, targetObject, doMove, associateChildren, isLinked, isUserRequestingData);
            if (!result.Validated)
            {
                return result;
            }
            else
            {
                // Validation may return a replacement source, the topic form of an inversion root,
                // which is then used from here on.
                if (result.SourceObject != null)
                {
                    sourceObject = result.SourceObject;
                }
            }

            // An item used as a target is made into a topic and saved before any relation points
            // at it.
            if (targetObject != null && targetObject.IsItem && !targetObject.IsTopic)
            {
                targetObject.IsTopic = true;
                UpdateInfoObject(targetObject, ToDoDeadlineTypes.None, false, true, false, isUserRequestingData);
            }

            sourceObject.IsInversion = false;

            // The current first relation is taken before the new one is added. On a move it is the
            // relation deleted below.
            Relation fromRelation = sourceObject.Relations.ToList()[0];
            uint linkedContextRelationId = 0;
            // When linking, the link points at the source's current context. A
            // LinkedContextRelationId that is already set takes priority, so with
            // ContextRelationId 7 and LinkedContextRelationId 3 the result is 3.
            if (isLinked)
            {
                linkedContextRelationId = sourceObject.ContextRelationId;
            }
            if (sourceObject.LinkedContextRelationId > 0)
            {
                linkedContextRelationId = sourceObject.LinkedContextRelationId;
            }

            uint targetId = 0;
            uint targetNewRelationId = 0;
            // With no target, the source becomes its own target with parent context 0, which
            // AddRelationUnique handles as a root topic.
            if (targetObject != null)
            {
                targetId = targetObject.InfoObjectId;
                targetNewRelationId = targetObject.ContextRelationId;
            }
            else 
            {
                targetId = sourceObject.InfoObjectId;
            }

            bool isFirstRelation = false;
            // The first-relation flag moves with the object only when it is a move.
            if (doMove && fromRelation.IsFirstRelation)
            {
                isFirstRelation = true;
            }

            uint newRelationId = AddRelationUnique(RelationTypes.MemberOfTopic, contextPath, sourceObject, targetId, false, true, targetNewRelationId, isLinked, linkedContextRelationId, isFirstRelation, isUserRequestingData);

            bool isBuiltInTopicBeingMoved = false;
            // Marks a person that sits directly under the root topic "People".
            if (sourceObject.IsPerson && fromRelation.Target.IsRootTopic && fromRelation.Target.CurrentValue == "People")
            {
                isBuiltInTopicBeingMoved = true;
            }

            // The old relation is removed only after the new one has been created.
            if (doMove)
            {
                DeleteRelation(fromRelation, false, false, null, isUserRequestingData);
                result.ItemsMoved = true;                       
            }

            // Descendants are handled only for topics that got a relation id. A person under
            // built-in People has its children handled only when moved, not when merely
            // associated.
            if (sourceObject.IsTopic && newRelationId > 0)
            {
                if (associateChildren || doMove)
                {
                    //Do not associate built-in Person children to e.g., Ancestry.com, because it'll associate only the ancestry Children topic.
                    if (isBuiltInTopicBeingMoved == false || doMove)
                    {
                        AddRelationsForDescendants(sourceObject, contextPath, newRelationId, isLinked, doMove, isUserRequestingData);
                    }
                }
            }
            result.NewRelationCreatedId = newRelationId;

            // targetObject is null for root associations and is passed to the notifier as it is.
            if (!importingItems)
            {
                SatelliteClientManager.NotifyClientsOfItemContextChange(sourceObject);
                SatelliteClientManager.NotifyClientsOfItemContextChange(targetObject);
            }

            return result;
        }

        /// <summary>
        /// Runs its checks in order, and the first that fails returns with Validated still false. A
        /// failure with DisplayMessage set to false is meant to be rejected without showing the
        /// message.
        /// </summary>
        public AssociateMoveObjectResult ValidateAssociateMoveObject(InfoObjectRalvotro sourceObject, InfoObjectRalvotro targetObject, bool doMove, 
            bool associatingChildren, bool isLinking, bool isUserRequestingData)
        {
            AssociateMoveObjectResult result = new AssociateMoveObjectResult();
            // Same object: it is rejected only when the source's context relation equals the
            // target's own or linked context relation. Two different contexts of one object pass
            // this check.
            if (targetObject != null && sourceObject.InfoObjectId == targetObject.InfoObjectId)
            {
                //You can't move a child with same info object id to its parent, and the relation id of the child is the same as the relation id of the parent.
                //If the relation ids are not the same, then topic badly moved as its a completely different relation that needs to update the context
                if (sourceObject.ContextRelationId == targetObject.LinkedContextRelationId || sourceObject.ContextRelationId == targetObject.ContextRelationId)
                {
                    result.Message = "You cannot associate a topic or item with itself!";
                    result.DisplayMessage = false;
                    return result;
                }
            }

            //If the source is a built-in topic and they want to associate all of its child nodes OR associate this topic to another one
            if (sourceObject.IsBuiltInObject)
            {
                // A built-in source may be moved or associated on its own, but it cannot be linked
                // or have its children associated.
                if (associatingChildren || isLinking)
                {
                    result.Message = "The topic you are trying to associate is a general built-in topic. Built-in topics cannot be linked with other topics or have their children linked to other topics.";
                    return result;
                }
            }

            if (targetObject != null)
            {
                // Checks whether the target lies below the source. Source "A\B" with target
                // "A\B\C" is rejected, while target "A\BC" is allowed.
                bool isIllegalMove = GetIsAncestorOf(targetObject, sourceObject);
                if (isIllegalMove)
                {
                    result.Message = "You cannot associate or move a parent topic into one of it's own children or descendants";
                    return result;
                }
            }

            // A source that is an inversion root without root-topic status does not fail. It is
            // swapped for its topic fetched by id with no context.
            if (sourceObject != null && sourceObject.HasInversions && sourceObject.ParentContextRelationId == 0 && sourceObject.IsRootTopic == false)
            {
                result.SourceObject = GetTopicById(sourceObject.InfoObjectId, 0, 0, false, true, isUserRequestingData);
            }

            // A target with inversions and no context relation cannot receive drops. When it is
            // also the source, the message is hidden.
            if (targetObject != null && targetObject.HasInversions && targetObject.ContextRelationId == 0)
            {
                if (sourceObject.InfoObjectId == targetObject.InfoObjectId)
                {
                    result.DisplayMessage = false;
                }
                
                result.Message = "You cannot drop topics and items on an inversion root since it doesn't have any context.";                
                return result;
            }

            bool isBuiltInTopicBeingMoved = false;
            // Needs at least one relation on the source; AssociateObject reloads relations
            // beforehand for this reason.
            Relation fromRelation = sourceObject.Relations.ToList()[0];
            if (sourceObject.IsPerson && fromRelation.Target.IsRootTopic && fromRelation.Target.CurrentValue == "People")
            {
                isBuiltInTopicBeingMoved = true;
            }

            // Only moves of a person under People are blocked; associating such a person is
            // allowed.
            if (doMove)
            {
                if (isBuiltInTopicBeingMoved)
                {
                    result.Message = "You cannot move built-in Topics or Items!";
                    return result;
                }                
            }

            result.Validated = true;
            return result;
        }

        /// <summary>
        /// True when possibleAncestor's path is a strict prefix of objectToCheck's path, for
        /// example "A\B" against "A\B\C". The prefix must end at a path separator, so "A\B" does
        /// not match "A\BC". Empty paths never match.
        /// </summary>
        private bool GetIsAncestorOf(InfoObjectRalvotro objectToCheck, InfoObjectRalvotro possibleAncestor)
        {
            // The Length check keeps Substring in range. If both lengths were equal, the prefix
            // test could only pass for equal strings, which the != test already rules out. So the
            // separator index is read only when possibleAncestor is strictly shorter and is always
            // in range.
            if (!String.IsNullOrEmpty(objectToCheck.ContextPath) && !String.IsNullOrEmpty(possibleAncestor.ContextPath) &&
                possibleAncestor.ContextPath != objectToCheck.ContextPath && possibleAncestor.ContextPath.Length <= objectToCheck.ContextPath.Length &&
                 objectToCheck.ContextPath.Substring(0, possibleAncestor.ContextPath.Length) == possibleAncestor.ContextPath &&
                 objectToCheck.ContextPath[possibleAncestor.ContextPath.Length] == '\\')
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Depth-first copy of a topic's subtree into a new context. Each child gets a relation
        /// under parentNewRelationId whose target is the parent's object id. The child is then
        /// recursed into with its own new relation id and path. On a move, each child's first
        /// relation is deleted after its new one is added.
        /// </summary>
        private void AddRelationsForDescendants(InfoObjectRalvotro parentTopic, string newParentContext, uint parentNewRelationId, 
            bool isLinked, bool doMove, bool isUserRequestingData)
        {
            InfoObjectRalvotro updatedParentTopic = null;
            // The members call may return a fresher copy of the parent, which is then used for the
            // id comparisons below.
            ICollection<InfoObjectRalvotro> existingChildrenAndDecendants = GetAllMembersOfTopic(parentTopic, false, false, false, out updatedParentTopic, isUserRequestingData);
            if (updatedParentTopic != null)
            {
                parentTopic = updatedParentTopic;
            }

            foreach (InfoObjectRalvotro infoObject in existingChildrenAndDecendants)
            {
                //This first check excludes any weird topics that contain themselves as children for whatever reason.
                if (infoObject.InfoObjectId != parentTopic.InfoObjectId || infoObject.ContextRelationId <= 0 || infoObject.ContextRelationId != parentTopic.ContextRelationId)
                {
                    Relation fromRelation = infoObject.Relations.ToList()[0];
                    // Paths grow one level at a time, so child "Tasks" under "Work\Alpha" gets
                    // "Work\Alpha\Tasks".
                    string contextPath = newParentContext + "\\" + infoObject.CurrentValue;
                    // The child's current context is always passed as the link origin, but
                    // AddRelationUnique uses it only when isLinked is true. An existing
                    // LinkedContextRelationId takes priority here as well.
                    uint linkedContextRelationId = infoObject.ContextRelationId;

                    if (infoObject.LinkedContextRelationId > 0)
                    {
                        linkedContextRelationId = infoObject.LinkedContextRelationId;
                    }

                    bool isFirstRelation = false;
                    if (doMove && fromRelation.IsFirstRelation)
                    {
                        isFirstRelation = true;
                    }

                    //Create relation
                    uint relationId = AddRelationUnique(RelationTypes.MemberOfTopic, contextPath, infoObject, parentTopic.InfoObjectId,
                        false, infoObject.IsTopic, parentNewRelationId, isLinked, linkedContextRelationId, isFirstRelation, isUserRequestingData);

                    //If moving delete old relation
                    if (doMove)
                    {
                        DeleteRelation(fromRelation, false, false, null, isUserRequestingData);
                    }

                    // A duplicate also returns a nonzero existing id, so the recursion still goes
                    // into subtrees that are already associated.
                    if (relationId > 0)
                    {
                        if (infoObject != null)
                        {
                            AddRelationsForDescendants(infoObject, contextPath, relationId, isLinked, doMove, isUserRequestingData);
                        }
                    }
                }
            }
        }

        public void UpdateObjectsContextSpecificProperties(InfoObjectRalvotro infoObject)
        {
            if (infoObject.IsToDo && infoObject.ToDoPriority < 1 && infoObject.ParentContextRelationId > 0)
            {
                //This will set the ToDo priority for the grouping(s) to fix corruption
                GetToDoPriorityGroupedBasedOnParent(infoObject);
            }

            Item tmpItem = infoObject as Item;
            DataReference tmpRef = null;
            if (dataRefsByIdDict.TryGetValue(infoObject.InfoObjectId, out tmpRef))
            {
                // Waits for any running delete before reading this object's relations.
                if (deletingData)
                {
                    WaitForDataDeleteToFinish();
                }

                foreach (Relation tmp in tmpRef.GetRelationsAsListCopy())
                {
                    if (tmp.RelationId == infoObject.ContextRelationId)
                    {
                        if (tmpItem != null)
                        {
                            // When infoObject is an Item, the matching relation's source is cast
                            // to Item so the item-only context fields can be copied.
                            Item source = (Item)tmp.Source;
                            source.IsSummaryItem = tmpItem.IsSummaryItem;
                            source.StatusWithinContextCode = tmpItem.StatusWithinContextCode;
                            source.TypeWithinContextCode = tmpItem.TypeWithinContextCode;
                        }

                        tmp.Source.IsToDo = infoObject.IsToDo;
                        tmp.Source.ToDoPriority = infoObject.ToDoPriority;
                        tmp.Source.CompletedDate = infoObject.CompletedDate;

                        tmp.Source.KeyWords = infoObject.KeyWords;
                        tmp.Source.Description = infoObject.Description;

                        tmp.Source.IsAgreement = infoObject.IsAgreement;
                        tmp.Source.IsCustomer = infoObject.IsCustomer;
                        tmp.Source.IsIssueBug = infoObject.IsIssueBug;
                        tmp.Source.IsLocation = infoObject.IsLocation;
                        tmp.Source.IsAddress = infoObject.IsAddress;
                        tmp.Source.IsOrganization = infoObject.IsOrganization;
                        tmp.Source.IsPerson = infoObject.IsPerson;
                        tmp.Source.IsProduct = infoObject.IsProduct;
                        tmp.Source.IsProject = infoObject.IsProject;
                        tmp.Source.IsResearch = infoObject.IsResearch;
                        tmp.Source.IsStakeholder = infoObject.IsStakeholder;
                        tmp.Source.IsTeam = infoObject.IsTeam;
                        tmp.Source.UseCustomChildOrdering = infoObject.UseCustomChildOrdering;
                    }
                    else if (tmp.Target.InfoObjectId == infoObject.InfoObjectId)
                    {
                        // Relations that point at this object as their target mirror its priority.
                        tmp.Target.ToDoPriority = infoObject.ToDoPriority;
                    }
                }
            }
        }
    }
}
