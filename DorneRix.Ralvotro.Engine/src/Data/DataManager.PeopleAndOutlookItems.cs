using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Data.SQLite;
using System.IO;
using DorneRix.Ralvotro.SearchMatch;
using DorneRix.Ralvotro.WCFSharedContracts;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.Engine.AutomatedScan;
using DorneRix.Ralvotro.ProcessManagement;
using DorneRix.Ralvotro.CommonAnalytics;


namespace DorneRix.Ralvotro.Engine.Data
{
    public sealed partial class DataManager
    {
        /// <summary>
        /// Returns null, creating nothing, unless the parent is a person or organization. Otherwise
        /// it returns a number item with id 0 whose only relation is a MemberOf to the PhoneNumbers
        /// folder; the number itself is not passed to AddInfoObject here.
        /// </summary>
        public PhoneNumberItem CreateNewPhoneNumberItem(string phoneNumber, InfoObjectRalvotro parentItem, bool isUserRequestingData)
        {
            // Artificial object for remote telephone number - If we decide that these numbers are useful to track,
            // we can create them here.
            PhoneNumberItem number = new PhoneNumberItem(0, phoneNumber, string.Empty, string.Empty);

            // Now make sure that the selected item is Person or Organization. 
            // If not, no item is created
            if (parentItem.IsPerson || parentItem.IsOrganization)
            {
                // Now take special actions to make sure that the contact item received has valid info for this name.
                // Right now, we are going to:
                //      -- check that the contact item has contact info listed, if not we'll add the contact info object
                //      -- check that the contact item has PhoneNumber, if not we'll add the phone numbers object
                //      -- associate the name object with the contact info object and contact info object with the phone numbers object
                InfoObjectRalvotro topTopicObject = parentItem;

                if (parentItem.LinkedContextRelationId > 0)
                {
                    // A linked parent is swapped for the topic it links to, so the ContactInfo
                    // folder is looked up and created under the real item rather than under the
                    // link.
                    topTopicObject = GetTopicById(parentItem.InfoObjectId, parentItem.LinkedContextRelationId,
                        0, false, true, isUserRequestingData);
                }

                List<InfoObjectRalvotro> childObjects = this.GetChildTopics(topTopicObject.ContextRelationId,
                    false, topTopicObject.ContextPath, isUserRequestingData).ToList<InfoObjectRalvotro>();

                // Folders are matched by exact, case-sensitive value, so an existing folder named
                // differently (for example "contactinfo") is not found and a second "ContactInfo"
                // folder is created beside it.
                InfoObjectRalvotro contactInfoObj = childObjects.Find(item => item.CurrentValue == "ContactInfo");
                bool contactInfoObjNew = false;
                if (contactInfoObj == null)
                {
                    //Its new, so we better construct it and its relations
                    string path = topTopicObject.ContextPath + "\\ContactInfo";
                    // Id 0 marks an object not yet stored; AddInfoObject is expected to give it
                    // its real id and ContextRelationId before that value is used as the parent id
                    // below.
                    contactInfoObj = new InfoObjectRalvotro(0, "ContactInfo", string.Empty, string.Empty, path, InfoObjectTypes.Topic);
                    contactInfoObj.IsBuiltInObject = true;
                    RelationMemberOfTopic relation = new RelationMemberOfTopic(0, RelationTypes.MemberOf, contactInfoObj,
                        topTopicObject, path, false, true, topTopicObject.ContextRelationId);
                    contactInfoObj.Relations.Add(relation);
                    AddInfoObject(contactInfoObj);
                    contactInfoObjNew = true;
                }

                //Now we try to associate the phone number with the ContactInfo object
                InfoObjectRalvotro phoneNumberObj = null;
                // A ContactInfo folder made just now cannot have children yet, so the second child
                // query is skipped and PhoneNumbers is always created in that case.
                if (!contactInfoObjNew)
                {
                    // It exists, so we want to look if it has the PhoneNumbers object
                    childObjects = GetChildTopics(contactInfoObj.ContextRelationId, false, contactInfoObj.ContextPath, isUserRequestingData).ToList<InfoObjectRalvotro>();
                    phoneNumberObj = childObjects.Find(item => item.CurrentValue == "PhoneNumbers");
                }
                if (phoneNumberObj == null)
                {
                    // This path is built from contactInfoObj.ContextPath, which is only correct if
                    // the object came back from GetChildTopics or was created above with its path
                    // set.
                    string path = contactInfoObj.ContextPath + "\\PhoneNumbers";
                    phoneNumberObj = new InfoObjectRalvotro(0, "PhoneNumbers", string.Empty, string.Empty, path, InfoObjectTypes.Topic);
                    phoneNumberObj.IsBuiltInObject = true;
                    RelationMemberOfTopic personRelation = new RelationMemberOfTopic(0, RelationTypes.MemberOf, phoneNumberObj,
                        contactInfoObj, path, false, true, contactInfoObj.ContextRelationId);
                    phoneNumberObj.Relations.Add(personRelation);
                    AddInfoObject(phoneNumberObj);
                }

                //Now construct the association with the new phone number object
                RelationMemberOfTopic relationToAdd = new RelationMemberOfTopic(0, RelationTypes.MemberOf, number, phoneNumberObj,
                    phoneNumberObj.ContextPath + "\\" + phoneNumber, false, false, phoneNumberObj.ContextRelationId);
                // The relation path is the folder path plus the raw number, e.g. "Ann
                // Lee\ContactInfo\PhoneNumbers\555-0100"; the number is not normalized, so a
                // backslash in it adds a path level.
                number.Relations.Add(relationToAdd);
                //Note we don't need to add it to the engine infoobject collection, for now. Because it has not other connecting objects. 
                //That is, our engine (pass 1) never sees this object, unless we create a link in the data that connects this phone number as a parent
                //to other desired objects.
            }
            else
            {
                return null;
            }

            return number;
        }

        /// <summary>
        /// This function is used to create a linked email address item. The email will be linked to
        /// a person or organization which is why the object is called "LinkedEmailAddress".
        /// </summary>
        /// <param name="emailAddress">The email address for the EmailAddressItem</param>
        /// <param name="parentItem">Typically the person or organization to link the email address to.</param>
        /// <returns></returns>
        public EmailAddressItem CreateNewEmailAddressItem(string emailAddress, InfoObjectRalvotro parentItem, bool isUserRequestingData)
        {
            // Same flow as CreateNewPhoneNumberItem, but under ContactInfo\EmailAddresses. Returns
            // null for any parent that is not a person or organization.
            EmailAddressItem emailItem = new EmailAddressItem(0, emailAddress, string.Empty, string.Empty);

            // Now we take special actions to make sure that the contact item received has valid info for this name.
            // Right now, we are going to:
            //      -- check that the contact item has contact info listed, if not we'll add the contact info object
            //      -- check that the contact item has EmailAddress, if not we'll add the email addresses object
            //      -- associate the name object with the email addresses object
            if (parentItem.IsPerson || parentItem.IsOrganization)
            {
                InfoObjectRalvotro topTopicObject = parentItem;

                if (parentItem.LinkedContextRelationId > 0)
                {
                    // Resolve a linked parent to its underlying topic so the folders hang under
                    // the real item.
                    topTopicObject = GetTopicById(parentItem.InfoObjectId, parentItem.LinkedContextRelationId,
                        0, false, true, isUserRequestingData);
                }

                List<InfoObjectRalvotro> childObjects = this.GetChildTopics(topTopicObject.ContextRelationId,
                    false, topTopicObject.ContextPath, isUserRequestingData).ToList<InfoObjectRalvotro>();

                InfoObjectRalvotro contactInfoObj = childObjects.Find(item => item.CurrentValue == "ContactInfo");
                bool contactInfoObjNew = false;
                if (contactInfoObj == null)
                {
                    //Its new, so we better construct it and its relations
                    string path = topTopicObject.ContextPath + "\\ContactInfo";
                    contactInfoObj = new InfoObjectRalvotro(0, "ContactInfo", string.Empty, string.Empty, path, InfoObjectTypes.Topic);
                    contactInfoObj.IsBuiltInObject = true;
                    RelationMemberOfTopic relation = new RelationMemberOfTopic(0, RelationTypes.MemberOf, contactInfoObj,
                        topTopicObject, path, false, true, topTopicObject.ContextRelationId);
                    contactInfoObj.Relations.Add(relation);
                    AddInfoObject(contactInfoObj);
                    contactInfoObjNew = true;
                }

                //Now we try to associate the email address with the ContactInfo object
                InfoObjectRalvotro emailAddressesObj = null;
                // If ContactInfo was created in this call it has no children, so EmailAddresses is
                // created without a query.
                if (!contactInfoObjNew)
                {
                    // It exists, so we want to look if it has the EmailAddresses object
                    childObjects = GetChildTopics(contactInfoObj.ContextRelationId, false, contactInfoObj.ContextPath, isUserRequestingData).ToList<InfoObjectRalvotro>();
                    // The value is matched exactly, so a differently cased folder is not reused.
                    emailAddressesObj = childObjects.Find(item => item.CurrentValue == "EmailAddresses");
                }
                if (emailAddressesObj == null)
                {
                    string path = contactInfoObj.ContextPath + "\\EmailAddresses";
                    emailAddressesObj = new InfoObjectRalvotro(0, "EmailAddresses", string.Empty, string.Empty, path, InfoObjectTypes.Topic);
                    emailAddressesObj.IsBuiltInObject = true;
                    RelationMemberOfTopic personRelation = new RelationMemberOfTopic(0, RelationTypes.MemberOf, emailAddressesObj,
                        contactInfoObj, path, false, true, contactInfoObj.ContextRelationId);
                    emailAddressesObj.Relations.Add(personRelation);
                    AddInfoObject(emailAddressesObj);
                }

                //Now construct the association with the new email address object
                RelationMemberOfTopic relationToAdd = new RelationMemberOfTopic(0, RelationTypes.MemberOf, emailItem, emailAddressesObj,
                    emailAddressesObj.ContextPath + "\\" + emailAddress, false, false, emailAddressesObj.ContextRelationId);
                // The address is appended to the path as given; it is never added to the engine
                // collection here.
                emailItem.Relations.Add(relationToAdd);
                //Note we don't need to add it to the engine infoobject collection, for now. Because it has not other connecting objects. 
                //That is, our engine (pass 1) never sees this object, unless we create a link in the data that connects this email address as a parent
                //to other desired objects.
            }
            else
            {
                return null;
            }

            return emailItem;
        }

        /// <summary>
        /// Creates a location item for a person or organization. Same flow as
        /// CreateNewEmailAddressItem, but under ContactInfo\Addresses; a second relation names the
        /// person or organization itself, which the caller links after adding the item. Returns
        /// null for any parent that is not a person or organization.
        /// </summary>
        public LocationItem CreateNewLocationItem(string locNameAddrOrGPS, InfoObjectRalvotro parentItem, bool isUserRequestingData)
        {
            LocationItem locationItem = new LocationItem(0, locNameAddrOrGPS, string.Empty, string.Empty);

            if (parentItem.IsPerson || parentItem.IsOrganization)
            {
                InfoObjectRalvotro topTopicObject = parentItem;

                if (parentItem.LinkedContextRelationId > 0)
                {
                    topTopicObject = GetTopicById(parentItem.InfoObjectId, parentItem.LinkedContextRelationId,
                        0, false, true, isUserRequestingData);
                }

                List<InfoObjectRalvotro> childObjects = this.GetChildTopics(topTopicObject.ContextRelationId,
                    false, topTopicObject.ContextPath, isUserRequestingData).ToList<InfoObjectRalvotro>();

                InfoObjectRalvotro contactInfoObj = childObjects.Find(item => item.CurrentValue == "ContactInfo");
                bool contactInfoObjNew = false;
                if (contactInfoObj == null)
                {
                    string path = topTopicObject.ContextPath + "\\ContactInfo";
                    contactInfoObj = new InfoObjectRalvotro(0, "ContactInfo", string.Empty, string.Empty, path, InfoObjectTypes.Topic);
                    contactInfoObj.IsBuiltInObject = true;
                    RelationMemberOfTopic relation = new RelationMemberOfTopic(0, RelationTypes.MemberOf, contactInfoObj,
                        topTopicObject, path, false, true, topTopicObject.ContextRelationId);
                    contactInfoObj.Relations.Add(relation);
                    AddInfoObject(contactInfoObj);
                    contactInfoObjNew = true;
                }

                InfoObjectRalvotro addressesObj = null;
                if (!contactInfoObjNew)
                {
                    childObjects = GetChildTopics(contactInfoObj.ContextRelationId, false, contactInfoObj.ContextPath, isUserRequestingData).ToList<InfoObjectRalvotro>();
                    addressesObj = childObjects.Find(item => item.CurrentValue == "Addresses");
                }
                if (addressesObj == null)
                {
                    string path = contactInfoObj.ContextPath + "\\Addresses";
                    addressesObj = new InfoObjectRalvotro(0, "Addresses", string.Empty, string.Empty, path, InfoObjectTypes.Topic);
                    addressesObj.IsBuiltInObject = true;
                    RelationMemberOfTopic personRelation = new RelationMemberOfTopic(0, RelationTypes.MemberOf, addressesObj,
                        contactInfoObj, path, false, true, contactInfoObj.ContextRelationId);
                    addressesObj.Relations.Add(personRelation);
                    AddInfoObject(addressesObj);
                }

                RelationMemberOfTopic relationToAdd = new RelationMemberOfTopic(0, RelationTypes.MemberOf, locationItem, addressesObj,
                    addressesObj.ContextPath + "\\" + locNameAddrOrGPS, false, false, addressesObj.ContextRelationId);
                locationItem.Relations.Add(relationToAdd);
                RelationMemberOfTopic relationToParent = new RelationMemberOfTopic(0, RelationTypes.MemberOf, locationItem, topTopicObject,
                    topTopicObject.ContextPath + "\\" + locNameAddrOrGPS, false, false, topTopicObject.ContextRelationId);
                locationItem.Relations.Add(relationToParent);
            }
            else
            {
                return null;
            }

            return locationItem;
        }

        /// <summary>
        /// Handlers of the query service for Outlook items the add-in reports as changed: each
        /// updates the stored copy that has the same Outlook entry id.
        /// </summary>
        public bool UpdateIndexedContact(InfoObjectRalvotro contact)
        {
            return UpdateIndexedOutlookItem(contact);
        }

        public bool UpdateIndexedTask(TaskItem task)
        {
            return UpdateIndexedOutlookItem(task);
        }

        public bool UpdateIndexedNote(NoteItem note)
        {
            return UpdateIndexedOutlookItem(note);
        }

        public bool UpdateIndexedCalendarEvent(EventItem calendarEvent)
        {
            return UpdateIndexedOutlookItem(calendarEvent);
        }

        /// <summary>
        /// Handler of the query service for an email the add-in drops on a topic: the email is
        /// added as a member of the topic. Without a topic nothing is added.
        /// </summary>
        public AddAkinItemResult AddEmailItemToTopic(InfoObjectRalvotro topic, EmailItemAkin emailItem)
        {
            AddAkinItemResult result = new AddAkinItemResult();
            if (topic == null)
            {
                result.Message = "No topic selected.";
                return result;
            }
            emailItem.ContextPath = topic.ContextPath + @"\" + emailItem.CurrentValue;
            // Relations received from the service are a fixed-size array.
            emailItem.Relations = new List<Relation>(emailItem.Relations);
            emailItem.AddUniqueRelation(new RelationMemberOfTopic(0, RelationTypes.CommonMemberOfTopicRelation, emailItem, topic,
                emailItem.ContextPath, false, false, topic.ContextRelationId));
            AddInfoObjectResult addResult = AddInfoObject(emailItem);
            result.Success = addResult != null && addResult.InfoObject != null;
            result.CurrentSelectedTopic = topic;
            return result;
        }

        /// <summary>
        /// Returns false when the item has no Outlook entry id or no stored item has it.
        /// </summary>
        private bool UpdateIndexedOutlookItem(InfoObjectRalvotro outlookItem)
        {
            if (string.IsNullOrEmpty(outlookItem.OutlookEntryId))
            {
                return false;
            }
            InfoObjectRalvotro storedItem = GetAkinItem(null, outlookItem.OutlookEntryId, false);
            if (storedItem == null)
            {
                return false;
            }
            outlookItem.InfoObjectId = storedItem.InfoObjectId;
            outlookItem.ContextPath = storedItem.ContextPath;
            outlookItem.ContextRelationId = storedItem.ContextRelationId;
            outlookItem.ParentContextRelationId = storedItem.ParentContextRelationId;
            outlookItem.Relations = storedItem.Relations;
            bool nameChanged = storedItem.CurrentValue != outlookItem.CurrentValue;
            return UpdateInfoObject(outlookItem, ToDoDeadlineTypes.None, nameChanged, false, false, false).Success;
        }


        /// <summary>
        /// The name is title-cased first and then stripped of non-alphabetic characters, so digits
        /// and punctuation are lost from person names (though organization names keep them). The
        /// result is a root item whose path is just its name and whose parent id is 0.
        /// </summary>
        public PersonItem CreateNewPersonItemObject(string personName)
        {
            personName = StringNormalization.NormalizeToTitleCaseLongString(personName);
            personName = StringNormalization.RemoveNonAlphabeticCharacters(personName);
            PersonItem person = new PersonItem(0, personName, string.Empty, string.Empty);

            string newPath = String.Empty;
            UInt32 parentId = 0;

            newPath = personName;
            person.ContextPath = newPath;
            person.ParentContextRelationId = 0;
            parentId = 0;

            // A root item is made a MemberOf itself with parent relation id 0; AddUniqueRelation
            // keeps this from being added twice.
            RelationMemberOfTopic relationToAdd = new RelationMemberOfTopic(0, RelationTypes.MemberOf, person, person,
                newPath, false, true, parentId);
            person.AddUniqueRelation(relationToAdd);

            return person;
        }

        public OrganizationItem CreateNewOrganizationItemObject(string orgName)
        {
            // Unlike person names, organization names are only title-cased and keep their digits
            // and punctuation.
            orgName = StringNormalization.NormalizeToTitleCaseLongString(orgName);
            OrganizationItem org = new OrganizationItem(0, orgName, string.Empty, string.Empty);

            string newPath = String.Empty;
            UInt32 parentId = 0;

            newPath = orgName;
            org.ContextPath = newPath;
            org.ParentContextRelationId = 0;
            parentId = 0;

            // A root organization is a MemberOf itself with parent id 0, the same as
            // CreateNewPersonItemObject.
            RelationMemberOfTopic relationToAdd = new RelationMemberOfTopic(0, RelationTypes.MemberOf, org, org,
                newPath, false, true, parentId);
            org.AddUniqueRelation(relationToAdd);

            return org;
        }

        /// <summary>
        /// Converts a person into an organization! Associated items are moved to the new organization and the old person is removed.
        /// </summary>
        /// <param name="person"></param>
        /// <param name="isUserRequestingData"></param>
        /// <returns></returns>
        public OrganizationItem ConvertPersonToOrganization(PersonItem person, bool isUserRequestingData)
        {
            //Setup the new object
            OrganizationItem newOrg = CreateNewOrganizationItemObject(person.CurrentValue);
            // GetAllMembersOfTopic sets this to the real item when a linked item is passed in.
            InfoObjectRalvotro outInfoObj = null;
            // The Outlook entry id and creation time are carried over so the new item keeps the
            // identity of the old one. The type set is then replaced so the item is typed only as
            // an organization.
            newOrg.OutlookEntryId = person.OutlookEntryId;
            newOrg.CreateDateTime = person.CreateDateTime;
            InformationTypesSpecification typeSpec = new InformationTypesSpecification(GlobalsAkin.InfoTypesMap);   
            typeSpec.SetType(GlobalsAkin.Organization);
            newOrg.GeneralItemTypes = typeSpec;
            // The organization must exist in the data manager before AssociateObject is called,
            // since members are attached to it in the loop below.
            AddInfoObject(newOrg); //Add the object to the Data Manager

            IEnumerable<InfoObjectRalvotro> associatedObjects = GetAllMembersOfTopic
                (person, false, false, false, out outInfoObj, isUserRequestingData);

            if (outInfoObj != null)
            {
                // From here on, "person" is the underlying item, so the relations deleted below
                // belong to the real person and not to the link that was passed in.
                person = (PersonItem)outInfoObj; //allow people to send in a linked item, but deal with it like its the true item
            }

            // Each member is associated with the new organization. Nothing here removes the
            // members from the person; that happens when the person's relations are deleted below.
            foreach (InfoObjectRalvotro contextObject in associatedObjects)
            {
                //If they were visible in the person context, they should remain visible for the org context
                AssociateObject(contextObject, newOrg, true, false, true, isUserRequestingData);
            }

            DataReference reference;

            // Waits for a delete that is already running to finish before this method reads and
            // deletes references, so the two deletes do not work on the same cache at once.
            if (deletingData)
            {
                WaitForDataDeleteToFinish();
            }

            // If the person has no data reference, nothing is deleted and the new organization
            // sits beside the person.
            if (dataRefsByIdDict.TryGetValue(person.InfoObjectId, out reference))
            {
                // Delete any relations that still exist for the old person
                foreach (Relation relation in reference.GetRelationsAsListCopy())
                {
                    // The loop runs over a copy of the list because DeleteRelation changes the
                    // reference's relations while the loop is going.
                    DeleteRelation(relation, true, false, null, isUserRequestingData); //Properly update & cleanup the children/parent's cache
                }
                // Now Delete the Person Object reference
                DeleteDataReference(reference);
            }

            return newOrg;
        }

        /// <summary>
        /// Converts an organization item object to a person item object. Associated items are moved to the new person and the old organization is removed.
        /// </summary>
        /// <param name="organization"></param>
        /// <param name="isUserRequestingData"></param>
        /// <returns></returns>
        public PersonItem ConvertOrganizationToPerson(OrganizationItem organization, bool isUserRequestingData)
        {
            //Setup the new object
            PersonItem newPerson = CreateNewPersonItemObject(organization.CurrentValue);
            // This mirrors ConvertPersonToOrganization. The name goes through person
            // normalization, so any digits and punctuation in the organization's name are dropped.
            InfoObjectRalvotro outInfoObj = null;
            newPerson.OutlookEntryId = organization.OutlookEntryId;
            newPerson.CreateDateTime = organization.CreateDateTime;
            InformationTypesSpecification typeSpec = new InformationTypesSpecification(GlobalsAkin.InfoTypesMap);
            typeSpec.SetType(GlobalsAkin.Person);
            newPerson.GeneralItemTypes = typeSpec;
            AddInfoObject(newPerson); //Add the object to the Data Manager


            IEnumerable<InfoObjectRalvotro> associatedObjects = GetAllMembersOfTopic
                (organization, false, false, false, out outInfoObj, isUserRequestingData);

            if (outInfoObj != null)
            {
                // The organization is swapped for the real item when a linked one was passed in,
                // so the real item is the one deleted below.
                organization = (OrganizationItem)outInfoObj; //allow people to send in a linked item, but deal with it like its the true item
            }

            // Members must be moved to the new person before the organization's relations are
            // deleted below.
            foreach (InfoObjectRalvotro contextObject in associatedObjects)
            {
                //If they were visible in the org context, they should remain visible for the person context
                AssociateObject(contextObject, newPerson, true, false, true, isUserRequestingData);
            }

            DataReference reference;
            // Wait for a delete in progress before touching dataRefsByIdDict.
            if (deletingData)
            {
                WaitForDataDeleteToFinish();
            }

            if (dataRefsByIdDict.TryGetValue(organization.InfoObjectId, out reference))
            {
                // Delete any relations that still exist for the old organization
                foreach (Relation relation in reference.GetRelationsAsListCopy())
                {
                    // The loop runs over a copy because DeleteRelation changes the reference's
                    // relations.
                    DeleteRelation(relation, true, false, null, isUserRequestingData); //Properly update & cleanup the children/parent's cache
                }
                // Now Delete the Organization Object reference
                DeleteDataReference(reference);
            }

            return newPerson;
        }

        private void AddExistingAncestorDirectoryToScanJob(string pathToScan, bool isForFile)
        {
            //It needs to be this task style, so that we don't have deadlocking issues with lots of data when we start the app.
            //The system will wait until the entire database has loaded to run tasks like this one.
            Task.Factory.StartNew(() =>
            {
                // This runs on a background task. It returns null when no ancestor exists, and
                // then no scan is queued.
                string parentFolderPath = GetExistingAncestorPath(pathToScan, isForFile); //If this path doesn't exist, it keeps moving up the ancestors until it finds one that does

                //Only scan when an existing ancestor directory was found
                if (!String.IsNullOrEmpty(parentFolderPath))
                {
                    ScanManager.Instance.AddBasicScanJobForFileDirectory(parentFolderPath); //go ahead and scan it.
                }
            });
        }

        /// <summary>
        /// Walks up from the parent of "path" to the nearest directory that exists. For
        /// C:\a\b\f.txt it checks C:\a\b, then C:\a. It returns null once a missing path has no
        /// backslash left.
        /// </summary>
        private string GetExistingAncestorPath(string path, bool isForFile)
        {
            string parentFolderPath = String.Empty;
            parentFolderPath = StringParsing.ParseParentDirectoryFromFileOrDirPath(path);

            bool existsCode = false;

            // Paths of 255 characters or more go through FileOperationsCommon, because
            // Directory.Exists on this framework fails on long paths.
            if (parentFolderPath.Length >= 255)
            {
                //Use the long path lib if this one is too long
                existsCode = FileOperationsCommon.GetFileDirPathExists(parentFolderPath, isForFile);
            }
            else
            {
                //short path, use normal C# IO libs
                existsCode = Directory.Exists(parentFolderPath);
            }

            if (!existsCode) //If this directory doesnt actually exist...
            {
                //At this point, we should see if one of the previous directories in the path still exists!
                if (parentFolderPath.Contains("\\"))
                {
                    // The recursion goes one level per call, so the depth is bounded by how many
                    // levels the path has.
                    parentFolderPath = GetExistingAncestorPath(parentFolderPath, isForFile); //go check the next ancestor directory
                }
                else
                {
                    return null; //No more ancestors to check
                }
            }

            return parentFolderPath;
        }

        private void CheckObjectForKeywordsToTransferAndAutoRepair(InfoObjectRalvotro infoObject, string topicDirPath)
        {
            //This function takes an info object, and checks to see if it has keywords. If so the keywords will be
            // added to the Repair Queue List, and to a cache file - to be added later
            DataReference dataRef = null;

            // A missing reference leaves dataRef null, and the object is then skipped.
            dataRefsByIdDict.TryGetValue(infoObject.InfoObjectId, out dataRef);

            if (dataRef != null && !String.IsNullOrEmpty(dataRef.KeyWords))
            {
                string path = infoObject.FilePath; //default
                // Topics use the directory passed in instead of FilePath when one is given.
                if (infoObject.IsTopic && !String.IsNullOrEmpty(topicDirPath))
                {
                    path = topicDirPath;
                }
                // The count is taken before the null-or-empty check below, so the helper sees the
                // path even when it is empty.
                int backSlashCount = StringFeatures.GetCountOfBackSlashesInPath(path);

                if (!String.IsNullOrEmpty(path))
                {
                    //We'll determine when this info object was last modified
                    DateTime lastModTime = DateTime.Now.Subtract(TimeSpan.FromDays(5)); //if it doesnt exist we'll use 5 days ago

                    // When there is no modified time, five days before now is used.
                    if (dataRef.ModifiedDateTime != null)
                    {
                        lastModTime = (DateTime)dataRef.ModifiedDateTime; //This is the modified time from the win32 file api
                    }

                    //Create an item for the Candidate List
                    KeywordRepairItem repairItem = new KeywordRepairItem(dataRef.Name, infoObject.IsTopic, path,
                        backSlashCount, dataRef.KeyWords, DateTime.Now, KeywordRepairFixType.NotFixed, lastModTime);
                    // The item is always queued, even when the file write below is skipped because
                    // the file is busy or the write fails.
                    keywordRepairItemQueue.Enqueue(repairItem);

                    //Now append this to the cache file
                    if (!keywordAutoRepairFileInUse)
                    {
                        // This flag is a plain check-then-set, not a lock. When the flag is
                        // already set, the entry goes to the queue only and is not written to the
                        // file.
                        keywordAutoRepairFileInUse = true;

                        FileStream outStream = null;
                        BinaryWriter writer = null;
                        try
                        {
                            // Append mode creates the file if it is missing and adds one record
                            // per call.
                            outStream = new FileStream(GlobalsAkin.AkinDataDirectoryPath +
                                @"\" + GlobalsAkin.KeyWordAutoRepairQueueFileName, FileMode.Append, FileAccess.Write);
                            writer = new BinaryWriter(outStream);
                            //We don't timestamp these values, because we really want to wait until the keywords file is finished with, and then import these
                            writer.Write(repairItem.Name);
                            writer.Write(repairItem.IsTopic);
                            writer.Write(repairItem.FileDirPath);
                            writer.Write(repairItem.BackSlashCount);
                            writer.Write(repairItem.Keywords);
                            writer.Write(repairItem.TimeStamp.ToString());
                            writer.Write((int)repairItem.FixedType);
                            writer.Write(repairItem.LastModifiedTime.ToString());
                            writer.Flush();
                            outStream.Flush();
                            outStream.Close();
                        }
                        catch (Exception ex)
                        {
                            // The streams are closed on failure as well, so the file is not left
                            // open. The exception is only traced and does not reach the caller.
                            try { if (writer != null) { writer.Flush(); } } catch (Exception) { }
                            if (outStream != null)
                            {
                                try { outStream.Flush(); } catch (Exception) { }
                                try { outStream.Close(); } catch (Exception) { }
                            }

                            FileOperationsCommon.TraceException(ex, "Trapped in CheckObjectForKeywordsToTransferAndAutoRepair trying to write file.",
                                null, false, GlobalsAkin.ProductVersion);
                        }

                        // The flag is reset after both success and failure, because the catch does
                        // not rethrow.
                        keywordAutoRepairFileInUse = false; //Only when we are done, set back to false
                    }
                }
            }
        }

        public void WaitForDatabaseSaveToComplete()
        {
            // Polls every two seconds and does not return while savingDatabase stays true; there
            // is no timeout.
            while (savingDatabase)
            {
                System.Threading.Thread.Sleep(TimeSpan.FromSeconds(2));
            }
        }

        /// <summary>
        /// Simply waits until the keywords file is done with any use.
        /// </summary>
        public void WaitForKeywordsFileAvailable()
        {
            // Polls every second until keywordsFileInUse is cleared, with no timeout.
            while (keywordsFileInUse)
            {
                System.Threading.Thread.Sleep(TimeSpan.FromSeconds(1));
            }
        }
    }
}
