/*
 * Builds comma-separated SQL value lists from in-memory info objects, relations and typed items
 * (persons, organizations, locations, email addresses, phone numbers). Each list is meant to fill
 * a VALUES clause, so its column order is fixed by the order of the Append calls. Text is written
 * mostly as N'...' with single quotes doubled, and for many fields double quotes are removed;
 * booleans become 'TRUE' or 'FALSE', and null dates become an unquoted NULL.
 * GetRelationBasicPropertiesSqlValues writes the relation's own columns, then calls
 * GetObjectPropertyValuesForRelationSql to append its source object's columns, giving one row.
 * GetAllRelationsForDataReference works with a shared user-request counter and a pending-delete
 * wait, fills a data reference's relations on first use and returns them as readable text.
 */
using DorneRix.Ralvotro.CommonAnalytics;
using DorneRix.Ralvotro.CommonOperationsAndControls;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.SearchMatch;
using DorneRix.Ralvotro.WCFSharedContracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DorneRix.Ralvotro.Engine.Data
{
    public sealed partial class DataManager
    {
        #region Public Fields and Properties

        /// <summary>
        /// Public, static and not readonly, so any code can reassign it, and the one value is
        /// shared by every DataManager.
        /// </summary>
        public static string ClassId = "1";

        static object lockObj = new object();

        #endregion Public Fields and Properties


        #region Private Methods

        /// <summary>
        /// Returns the text form of <paramref name="value"/> with single quotes doubled, so it can sit inside a SQL string literal.
        /// </summary>
        static string EscapeSqlText(object value)
        {
            // A null value gives an empty string, so the caller writes N'' instead of throwing.
            if (value == null)
            {
                return string.Empty;
            }
            // Only single quotes are doubled, e.g. O'Neil becomes O''Neil; unlike the inline
            // Replace chains elsewhere, double quotes are kept.
            return value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// Gets the SQL compatible string of property values for the passed <paramref name="infoObject"/>.
        /// </summary>
        /// <param name="infoObject"></param>
        /// <returns></returns>
        string GetInfoObjectBasicPropertiesSqlValues(InfoObjectRalvotro infoObject)
        {
            // Builds 33 values in fixed order for the object's base columns; the last value has no
            // trailing comma, so the caller can close the list directly.
            if (infoObject == null)
            {
                throw new ArgumentNullException("infoObject");
            }

            // Starts as null and is not set before the WebUrl step, so a null WebUrl leaves it
            // null and string concatenation turns it into nothing between the quotes.
            string tempString = null;
            StringBuilder objectSqlValues = new StringBuilder(200);

            // CurrentValue is used directly, so a null value throws NullReferenceException; text
            // such as He said "hi" is written as N'He said hi'.
            objectSqlValues.Append("N'" + infoObject.CurrentValue.Replace("'", "''").Replace("\"", string.Empty) + "',");
            objectSqlValues.Append("N'" + EscapeSqlText(infoObject.Description) + "',");
            // bool.ToString gives "True" or "False", and upper-casing turns it into 'TRUE' or
            // 'FALSE'.
            objectSqlValues.Append("'" + infoObject.IsTopic.ToString().ToUpper() + "',");
            objectSqlValues.Append("'" + infoObject.IsItem.ToString().ToUpper() + "',");
            // KeyWords has no null guard, so a null value throws here.
            objectSqlValues.Append("N'" + infoObject.KeyWords.Replace("'", "''").Replace("\"", string.Empty) + "',");
            // Writes an empty string back into the passed object's FilePath, so the caller's
            // object is changed as a side effect of building the SQL.
            if (infoObject.FilePath == null)
            {
                infoObject.FilePath = string.Empty;
            }
            objectSqlValues.Append("N'" + infoObject.FilePath.Replace("'", "''").Replace("\"", string.Empty) + "',");
            objectSqlValues.Append("N'" + EscapeSqlText(infoObject.FileExtension) + "',");

            // When IsEmail is true the object is cast to EmailItemAkin; any other type throws
            // InvalidCastException. The email preview has single quotes doubled but keeps double
            // quotes.
            if (infoObject.IsEmail)
            {
                objectSqlValues.Append("N'" + GetObjPreviewTextForEmail((EmailItemAkin)infoObject).Replace("'", "''") + "',");
            }
            else
            {
                objectSqlValues.Append("N'" + EscapeSqlText(infoObject.ObjPreview) + "',");
            }

            objectSqlValues.Append("'" + infoObject.IsPerson.ToString().ToUpper() + "',");
            objectSqlValues.Append("'" + infoObject.IsOrganization.ToString().ToUpper() + "',");
            objectSqlValues.Append("'" + infoObject.IsLocation.ToString().ToUpper() + "',");
            objectSqlValues.Append("'" + infoObject.IsAddress.ToString().ToUpper() + "',");
            objectSqlValues.Append("'" + infoObject.IsPhoneNumber.ToString().ToUpper() + "',");
            objectSqlValues.Append("'" + infoObject.IsNote.ToString().ToUpper() + "',");
            objectSqlValues.Append("'" + infoObject.IsEmail.ToString().ToUpper() + "',");
            objectSqlValues.Append("'" + infoObject.IsImage.ToString().ToUpper() + "',");
            objectSqlValues.Append("'" + infoObject.IsVideo.ToString().ToUpper() + "',");
            objectSqlValues.Append("'" + infoObject.IsMusic.ToString().ToUpper() + "',");
            objectSqlValues.Append("'" + infoObject.IsWebSite.ToString().ToUpper() + "',");
            objectSqlValues.Append("'" + infoObject.IsRootTopic.ToString().ToUpper() + "',");
            objectSqlValues.Append("'" + infoObject.HasInversions.ToString().ToUpper() + "',");
            // OutlookEntryId is written as a plain '...' literal without the N prefix.
            objectSqlValues.Append("'" + EscapeSqlText(infoObject.OutlookEntryId) + "',");
            objectSqlValues.Append("'" + infoObject.IsEmailAddress.ToString().ToUpper() + "',");
            objectSqlValues.Append("'" + infoObject.IsWord.ToString().ToUpper() + "',");
            objectSqlValues.Append("'" + infoObject.IsExcel.ToString().ToUpper() + "',");
            objectSqlValues.Append("'" + infoObject.IsPowerPoint.ToString().ToUpper() + "',");
            objectSqlValues.Append("'" + infoObject.IsTask.ToString().ToUpper() + "',");
            // A null WebUrl is written as an empty literal N''.
            if (infoObject.WebUrl != null)
            {
                tempString = infoObject.WebUrl.Replace("'", "''").Replace("\"", string.Empty);
            }
            objectSqlValues.Append("N'" + tempString + "',");

            // The date is formatted with the current culture's ToString and quoted; a null date is
            // written as an unquoted NULL.
            if (infoObject.CreateDateTime != null)
            {
                tempString = infoObject.CreateDateTime.ToString();
                objectSqlValues.Append("'" + tempString + "',");
            }
            else
            {
                objectSqlValues.Append("NULL,");
            }

            if (infoObject.ModifiedDateTime != null)
            {
                // Same rule as the creation date: quoted text when set, NULL when not.
                tempString = infoObject.ModifiedDateTime.Value.ToString();
                objectSqlValues.Append("'" + tempString + "',");
            }
            else
            {
                objectSqlValues.Append("NULL,");
            }

            objectSqlValues.Append("'" + infoObject.IsScannedFile.ToString().ToUpper() + "',");
            objectSqlValues.Append("'" + infoObject.IsScannedDir.ToString().ToUpper() + "',");
            // The final column, written without a trailing comma.
            objectSqlValues.Append("'" + infoObject.IsEvent.ToString().ToUpper() + "'");

            return objectSqlValues.ToString();
        }

        /// <summary>
        /// Gets the SQL compatible string of property values for the passed <paramref name="relation"/>.
        /// </summary>
        /// <param name="relation"></param>
        /// <returns></returns>
        string GetRelationBasicPropertiesSqlValues(Relation relation)
        {
            // A null relation throws ArgumentNullException before any text is built.
            if (relation == null)
            {
                throw new ArgumentNullException("relation");
            }

            // Kept for the last step, which appends the source object's own columns to this
            // relation row.
            InfoObjectRalvotro sourceObject = relation.Source;

            StringBuilder relationSqlValues = new StringBuilder(200);
            // The relation type is written as its underlying integer, unquoted.
            relationSqlValues.Append(((int)relation.RelationType).ToString() + ",");
            // ContextPath is used directly, so a null path throws; quotes are doubled and double
            // quotes are removed.
            string tempString = relation.ContextPath.Replace("'", "''").Replace("\"", string.Empty);
            relationSqlValues.Append("N'" + tempString + "',");
			// Source and target IDs are written as bare numbers, so both Source and Target must be
			// non-null.
			relationSqlValues.Append(relation.Source.InfoObjectId + ",");
			relationSqlValues.Append(relation.Target.InfoObjectId + ",");
			
            // The as cast gives null for any relation that is not a RelationMemberOfTopic, which
            // selects the else branch.
            RelationMemberOfTopic rmot = relation as RelationMemberOfTopic;
            if (rmot != null)
            {
                // A topic-membership relation writes its two flag columns (summary item, topic
                // relation); other relations write 'FALSE' for both.
                relationSqlValues.Append("'" + rmot.IsSummaryItem.ToString().ToUpper() + "'" + ", '" + rmot.IsTopicRelation.ToString().ToUpper() + "', ");
            }
            else
            {
                relationSqlValues.Append("'FALSE', 'FALSE', ");
            }
            // Ends with ", " because the source object's columns follow straight after with no
            // separator of their own.
            relationSqlValues.Append(relation.ParentContextRelationId + ", ");
            relationSqlValues.Append(GetObjectPropertyValuesForRelationSql(sourceObject));
            return relationSqlValues.ToString();
        }

        /// <summary>
        /// Builds 10 values: the ID, then name parts, the current value and UniqueId. Every name
        /// field is used directly, so a null one throws, while a null UniqueId becomes N''.
        /// </summary>
        string GetPersonItemPropertiesSqlValues(PersonItem person)
        {
            if (person == null)
            {
                throw new ArgumentNullException("person");
            }

            StringBuilder personSqlValues = new StringBuilder(200);
			personSqlValues.Append(person.InfoObjectId + ",");
            personSqlValues.Append("N'" + person.Prefix.Replace("'", "''").Replace("\"", string.Empty) + "',");
            personSqlValues.Append("N'" + person.FirstName.Replace("'", "''").Replace("\"", string.Empty) + "', ");
            personSqlValues.Append("N'" + person.MiddleName.Replace("'", "''").Replace("\"", string.Empty) + "', ");
            personSqlValues.Append("N'" + person.LastName.Replace("'", "''").Replace("\"", string.Empty) + "', ");
            personSqlValues.Append("N'" + person.Suffix.Replace("'", "''").Replace("\"", string.Empty) + "',");
            personSqlValues.Append("N'" + person.LastName2.Replace("'", "''").Replace("\"", string.Empty) + "', ");
            personSqlValues.Append("N'" + person.LastName3.Replace("'", "''").Replace("\"", string.Empty) + "', ");
            personSqlValues.Append("N'" + person.CurrentValue.Replace("'", "''").Replace("\"", string.Empty) + "', ");
            personSqlValues.Append("N'" + EscapeSqlText(person.UniqueId) + "'");

            return personSqlValues.ToString();
        }

        /// <summary>
        /// Builds 9 values; every text field goes through EscapeSqlText, so nulls become N''.
        /// </summary>
        string GetOrganizationItemPropertiesSqlValues(OrganizationItem org)
        {
            if (org == null)
            {
                throw new ArgumentNullException("org");
            }

            StringBuilder orgSqlValues = new StringBuilder(200);

			orgSqlValues.Append(org.InfoObjectId + ",");

            orgSqlValues.Append("N'" + EscapeSqlText(org.OrgName) + "',");
            orgSqlValues.Append("N'" + EscapeSqlText(org.DbaName) + "', ");
            orgSqlValues.Append("N'" + EscapeSqlText(org.EmployerIdNum) + "', ");
            // The two counts are written as bare numbers without quotes.
            orgSqlValues.Append(org.EmployeeCount + ", ");
            orgSqlValues.Append(org.ComputerCount + ",");
            orgSqlValues.Append("N'" + EscapeSqlText(org.IndustryCode1) + "', ");
            orgSqlValues.Append("N'" + EscapeSqlText(org.IndustryCode2) + "', ");
            orgSqlValues.Append("N'" + EscapeSqlText(org.IndustryCode3) + "'");

            return orgSqlValues.ToString();
        }

        /// <summary>
        /// Builds 24 values: the ID, address and street parts, three flags and the parent location
        /// ID; every text field goes through EscapeSqlText, so nulls become N''.
        /// </summary>
        string GetLocationItemPropertiesSqlValues(LocationItem location)
        {
            if (location == null)
            {
                throw new ArgumentNullException("location");
            }

            StringBuilder locSqlValues = new StringBuilder(200);
						
			locSqlValues.Append(location.InfoObjectId + ",");

            locSqlValues.Append("N'" + EscapeSqlText(location.CountryCode) + "', ");
            locSqlValues.Append("N'" + EscapeSqlText(location.AddressLine1) + "', ");
            locSqlValues.Append("N'" + EscapeSqlText(location.AddressLine2) + "', ");
            locSqlValues.Append("N'" + EscapeSqlText(location.AddressLine3) + "',");
            locSqlValues.Append("N'" + EscapeSqlText(location.AptSuite) + "', ");
            locSqlValues.Append("N'" + EscapeSqlText(location.POBox) + "', ");
            locSqlValues.Append("N'" + EscapeSqlText(location.City) + "',");
            locSqlValues.Append("N'" + EscapeSqlText(location.StateAbbrev) + "',");
            locSqlValues.Append("N'" + EscapeSqlText(location.StateProvFullName) + "',");
            locSqlValues.Append("N'" + EscapeSqlText(location.PostalCode) + "',");
            locSqlValues.Append("N'" + EscapeSqlText(location.CountryName) + "',");
            locSqlValues.Append("N'" + EscapeSqlText(location.GPSCoordinates) + "',");
            locSqlValues.Append("N'" + EscapeSqlText(location.HouseNum) + "',");
            locSqlValues.Append("N'" + EscapeSqlText(location.StreetName) + "',");
            // ToUpperInvariant gives 'TRUE' or 'FALSE' no matter what the current culture is.
            locSqlValues.Append("'" + location.StreetNameIsNumeric.ToString().ToUpperInvariant() + "',");
            locSqlValues.Append("'" + location.StreetNameIsNumericString.ToString().ToUpperInvariant() + "',");
            locSqlValues.Append("N'" + EscapeSqlText(location.StreetType) + "',");
            locSqlValues.Append("N'" + EscapeSqlText(location.StreetDirection) + "',");
            // The ToString text of this value is upper-cased and quoted.
            locSqlValues.Append("'" + location.DirectionBeforeAfterStreet.ToString().ToUpperInvariant() + "',");
            locSqlValues.Append("N'" + EscapeSqlText(location.Building) + "',");
            locSqlValues.Append("N'" + EscapeSqlText(location.Floor) + "',");
            // The parent location ID is written unquoted, as a number.
            locSqlValues.Append(location.ParentLocationId + ",");
            locSqlValues.Append("N'" + EscapeSqlText(location.AltLocationName) + "'");

            return locSqlValues.ToString();
        }

        /// <summary>
        /// Builds 4 values: the ID, the full address and its local and domain parts.
        /// </summary>
        string GetEmailAddressItemPropertiesSqlValues(EmailAddressItem emailAddr)
        {
            if (emailAddr == null)
            {
                throw new ArgumentNullException("emailAddr");
            }

            StringBuilder emailAddrSqlValues = new StringBuilder(200);

			emailAddrSqlValues.Append(emailAddr.InfoObjectId + ",");
            emailAddrSqlValues.Append("N'" + EscapeSqlText(emailAddr.EmailAddress) + "',");
            emailAddrSqlValues.Append("N'" + EscapeSqlText(emailAddr.LocalPart) + "', ");
            emailAddrSqlValues.Append("N'" + EscapeSqlText(emailAddr.DomainPart) + "'");

            return emailAddrSqlValues.ToString();
        }

        /// <summary>
        /// Builds 7 values: the ID, the number, its country, area, local and extension parts, and
        /// notes.
        /// </summary>
        string GetPhoneNumberItemPropertiesSqlValues(PhoneNumberItem phoneNumber)
        {
            if (phoneNumber == null)
            {
                throw new ArgumentNullException("phoneNumber");
            }

            StringBuilder phoneNumSqlValues = new StringBuilder(200);

			phoneNumSqlValues.Append(phoneNumber.InfoObjectId + ",");
            phoneNumSqlValues.Append("N'" + EscapeSqlText(phoneNumber.PhoneNumber) + "',");
            phoneNumSqlValues.Append("N'" + EscapeSqlText(phoneNumber.CountryCode) + "',");
            phoneNumSqlValues.Append("N'" + EscapeSqlText(phoneNumber.AreaCode) + "', ");
            phoneNumSqlValues.Append("N'" + EscapeSqlText(phoneNumber.LocalNumber) + "',");
            phoneNumSqlValues.Append("N'" + EscapeSqlText(phoneNumber.Extension) + "',");
            phoneNumSqlValues.Append("N'" + EscapeSqlText(phoneNumber.Notes) + "'");

            return phoneNumSqlValues.ToString();
        }

        /// <summary>
        /// There is no null check, so a null source object throws NullReferenceException on the
        /// first property read. The output ends with five topic-directory columns and no trailing
        /// comma.
        /// </summary>
        string GetObjectPropertyValuesForRelationSql(InfoObjectRalvotro sourceObject)
        {
            StringBuilder relTableSqlString = new StringBuilder(200);
            string tempString = string.Empty;
            relTableSqlString.Append("'" + sourceObject.IsToDo.ToString().ToUpperInvariant() + "', ");
            // KeyWords is used directly, so a null value throws here.
            relTableSqlString.Append("N'" + sourceObject.KeyWords.Replace("'", "''").Replace("\"", string.Empty) + "',");
            relTableSqlString.Append("'" + sourceObject.IsProject.ToString().ToUpperInvariant() + "',");
            relTableSqlString.Append("'" + sourceObject.IsPerson.ToString().ToUpperInvariant() + "',");
            relTableSqlString.Append("'" + sourceObject.IsOrganization.ToString().ToUpperInvariant() + "',");
            relTableSqlString.Append("'" + sourceObject.IsLocation.ToString().ToUpperInvariant() + "',");

            // Quoted current-culture text when set, an unquoted NULL when not; the deadline and
            // association date follow the same rule.
            if (sourceObject.CompletedDate != null)
            {
                tempString = sourceObject.CompletedDate.Value.ToString();
                relTableSqlString.Append("'" + tempString + "',");
            }
            else
            {
                relTableSqlString.Append("NULL,");
            }

            relTableSqlString.Append("'" + sourceObject.IsIssueBug.ToString().ToUpperInvariant() + "',");
            relTableSqlString.Append("'" + sourceObject.IsResearch.ToString().ToUpperInvariant() + "',");
            relTableSqlString.Append("'" + sourceObject.IsTeam.ToString().ToUpperInvariant() + "',");
            relTableSqlString.Append("'" + sourceObject.IsStakeholder.ToString().ToUpperInvariant() + "',");
            relTableSqlString.Append("'" + sourceObject.IsAgreement.ToString().ToUpperInvariant() + "',");
            relTableSqlString.Append("'" + sourceObject.IsCustomer.ToString().ToUpperInvariant() + "',");
            relTableSqlString.Append("'" + sourceObject.IsProduct.ToString().ToUpperInvariant() + "',");

            // Numeric to-do fields are written unquoted using their ToString text.
            relTableSqlString.Append(sourceObject.ToDoTimeRequiredHours.ToString() + ",");
            if (sourceObject.ToDoDeadline != null)
            {
                tempString = sourceObject.ToDoDeadline.Value.ToString();
                relTableSqlString.Append("'" + tempString + "',");
            }
            else
            {
                relTableSqlString.Append("NULL,");
            }

            relTableSqlString.Append(sourceObject.ToDoPriority.ToString() + ",");
            relTableSqlString.Append(sourceObject.ToDoPriorityGrouped.ToString() + ",");
            relTableSqlString.Append(sourceObject.LinkedContextRelationId.ToString() + ",");
            relTableSqlString.Append("'" + sourceObject.IsFirstRelation.ToString().ToUpperInvariant() + "',");
            relTableSqlString.Append("'" + sourceObject.IsLinkedRelation.ToString().ToUpperInvariant() + "',");
            relTableSqlString.Append("N'" + EscapeSqlText(sourceObject.ToDoNote) + "',");

            // Only Item objects have status and type codes; any other object writes 0 for both so
            // the column count stays the same.
            Item item = sourceObject as Item;
            if (item != null)
            {
                relTableSqlString.Append(item.StatusWithinContextCode + ", ");
                relTableSqlString.Append(item.TypeWithinContextCode + ", ");
            }
            else
            {
                relTableSqlString.Append("0, 0,");
            }

            relTableSqlString.Append("'" + sourceObject.IsBuiltInObject.ToString().ToUpperInvariant() + "',");


            // The numeric values and multipliers are written with their default string form,
            // unquoted.
            relTableSqlString.Append(sourceObject.NumericValue1 + ",");
            relTableSqlString.Append(sourceObject.ValueMultiplier1 + "," );
            relTableSqlString.Append(sourceObject.NumericValue2 + ",");
            relTableSqlString.Append(sourceObject.ValueMultiplier2 + ",");

            relTableSqlString.Append("'" + sourceObject.UseCustomChildOrdering.ToString().ToUpperInvariant() + "',");
            relTableSqlString.Append(sourceObject.CustomOrderPosition.ToString() + ",");

            if (sourceObject.AssociationDateTime != null)
            {
                tempString = sourceObject.AssociationDateTime.Value.ToString();
                relTableSqlString.Append("'" + tempString + "',");
            }
            else
            {
                relTableSqlString.Append("NULL,");
            }
			
			// TopicDirectoryPaths is turned into a list so it can be read by position; null leaves
			// the list null, and every slot is then written empty.
			List<string> topicDirsList = null;
			if (sourceObject.TopicDirectoryPaths != null)
			{
				topicDirsList = sourceObject.TopicDirectoryPaths.ToList();
			}
			// Always writes exactly five quoted values: paths past the fifth are dropped, and
			// missing ones are filled with ''. For example, two paths A and B give
			// 'A','B','','',''.
			for (int i = 1; i <= 5; i++)
			{
				if (topicDirsList != null && topicDirsList.Count >= i)
				{
					// These values use plain '...' without the N prefix; a null entry in the list
					// throws here.
					relTableSqlString.Append("'" + topicDirsList[i-1].Replace("'", "''").Replace("\"", string.Empty) + "'");
				}
				else
				{
					relTableSqlString.Append("''");
				}


				// Commas go only between the five values, so the list ends without one.
				if (i < 5)
				{
					relTableSqlString.Append(",");
				}
				
				
            }

            return relTableSqlString.ToString();
        }

        ManagedConnection GetAvailableConnection(string userMethodName)
        {
            return null;
        }
        #endregion Private Methods


        #region Public Methods

        /// <summary>
        /// Returns a value-delimited string that contains all relations, including the full ContextPath, IDs for Source and Target nodes, and the ParentContextRelationId.
        /// </summary>
        /// <param name="infoObjectId"></param>
        /// <returns></returns>
        public string GetAllRelationsForDataReference(uint infoObjectId, bool isUserRequestingData)
        {
            // Stays null if the ID is unknown or the reference has no relations, so callers get
            // null, not an empty string.
            string relationsList = null;
            DataReference targetDataRef = null;

            // A user request raises the shared request count, while a non-user call waits until
            // user requests are done. This lets user reads go first.
            if (isUserRequestingData)
            {
                Instance.IncrementUserDataRequests();
            }
            else
            {
                Instance.WaitWhileUsersGetData();
            }

            // If a delete is running, this waits for it to finish before the dictionary is read.
            if (deletingData)
            {
                WaitForDataDeleteToFinish();
            }

            // An unknown ID skips straight to the end and returns null.
            if (dataRefsByIdDict.TryGetValue(infoObjectId, out targetDataRef))
            {
                // Relations are loaded on first use, then the flag is checked on later calls so
                // they are not loaded again.
                if (!targetDataRef.RelationsArePopulated)
                {
                    PopulateRelationsForDataReferenceOrObject(targetDataRef, 0, null, false, 0, true, isUserRequestingData);
                }

                List<Relation> relationsListCopy = targetDataRef.GetRelationsAsListCopy();
                foreach (Relation rel in relationsListCopy)
                {
                    // Each relation becomes one line such as SourceId=5 TargetId=9 ContextPath=...
                    // SourceContextPath=... ParentContextRelationId=0, ended by a lone carriage
                    // return. The values are written as they are, with no escaping.
                    relationsList += "SourceId=" + rel.Source.InfoObjectId + " TargetId=" + rel.Target.InfoObjectId + " ContextPath=" + rel.ContextPath + " SourceContextPath=" + rel.Source.ContextPath + " ParentContextRelationId=" + rel.ParentContextRelationId + "\r";
                }
            }

            // Only user requests lower the count, matching the increment made at the start for the
            // same flag.
            if (isUserRequestingData)
            {
                Instance.DecramentUserDataRequests();
            }

            return relationsList;
        }
        #endregion Public Methods
    }
}
