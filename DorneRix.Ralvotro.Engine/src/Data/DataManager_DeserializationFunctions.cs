/*
 * Turns relation records from a binary stream back into DeserializedRelation objects, reading
 * fields in the same order and under the same conditions as the relation writers in DataManager,
 * so any change to one side must be made on the other. Each record is framed by the
 * RelationRecMarker string, and the reader consumes the marker that follows a record, which is why
 * only the first record reads its leading one. A helper scans forward to the next marker, another
 * resets the shared desRelation for reuse, and a test routine reads every record of the relations
 * file through RelationItemDeserializer.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.Engine.SearchIndexes;
using DorneRix.Ralvotro.WCFSharedContracts;

namespace DorneRix.Ralvotro.Engine.Data
{
    public partial class DataManager
    {
        /// <summary>
        /// Builds a new object on each call rather than filling desRelation. Strings come back
        /// through BinaryReader.ReadString with their length prefix, matching
        /// BinaryWriter.Write(string) on the writing side. A truncated stream makes these reads
        /// throw EndOfStreamException, which is not caught here.
        /// </summary>
        private DeserializedRelation DeserializeRelationFromBinaryStream(BinaryReader br, bool isFirstRecord)
        {
            string relMarkerRead = null;

            DeserializedRelation des = new DeserializedRelation();

            // Only the first record reads its opening marker here; for every later record it was
            // already consumed by the read at the end of the previous record.
            if (isFirstRecord)
            {
                relMarkerRead = br.ReadString();
            }

            des.Id = br.ReadUInt32();
            des.IsDeleted = br.ReadBoolean();
            des.RelationType = (RelationTypes)br.ReadInt32();

            des.ContextPath = br.ReadString();

            des.SourceId = br.ReadUInt32();
            des.TargetId = br.ReadUInt32();

            des.IsSummaryItem = br.ReadBoolean();
            des.IsTopicRelation = br.ReadBoolean();
            des.ParentContextRelationId = br.ReadUInt32();
            des.IsLinkedRelation = br.ReadBoolean();
            des.LinkedContextRelationId = br.ReadUInt32();
            des.IsFirstRelation = br.ReadBoolean();

            des.IsItem = br.ReadBoolean();
            des.IsToDo = br.ReadBoolean();
            des.KeyWords = br.ReadString();
            des.IsProject = br.ReadBoolean();
            des.IsPerson = br.ReadBoolean();
            des.IsOrg = br.ReadBoolean();
            des.IsLocation = br.ReadBoolean();
            string completedDateAsString = br.ReadString();
            // Dates are stored as text, with an empty string meaning no date; Convert.ToDateTime
            // parses with the current culture, so the text written by ToString has to be readable
            // under the same culture.
            if (!string.IsNullOrEmpty(completedDateAsString))
            {
                des.CompletedDate = Convert.ToDateTime(completedDateAsString);
            }
            des.IsIssueBug = br.ReadBoolean();
            des.IsResearch = br.ReadBoolean();
            des.IsTeam = br.ReadBoolean();
            des.IsStakeholder = br.ReadBoolean();
            des.IsAgreement = br.ReadBoolean();
            des.IsCustomer = br.ReadBoolean();
            des.IsProduct = br.ReadBoolean();
            des.ToDoTimeRequiredHours = br.ReadDouble();
            string tdDeadlineRead = br.ReadString();
            if (!string.IsNullOrEmpty(tdDeadlineRead))
            {
                des.ToDoDeadline = Convert.ToDateTime(tdDeadlineRead);
            }
            des.ToDoPriority = br.ReadInt32();
            des.ToDoPriorityGrouped = br.ReadInt32();
            des.ToDoNote = br.ReadString();

            // The two codes are present only when IsItem is true, the same condition the writer of
            // deserialized relations uses; if they disagree, every later field is read from the
            // wrong offset.
            if (des.IsItem)
            {
                des.StatusWithinContextCode = br.ReadInt32();
                des.TypeWithinContextCode = br.ReadInt32();
            }

            des.IsBuiltInObject = br.ReadBoolean();

            //note that whilst these fields would have a null here (NumericValueMultiplierRange) for the TEXTBOX version of this object, 
            //for performance on Load, we need to deserialize it as an AKINITEM and apply an object pool as well as setting the null 
            //so that the TEXTBOX version will use one which uses null.
            des.NumericValue1 = br.ReadDouble();
            des.ValueMultiplier1 = br.ReadDouble();
            des.NumericValue2 = br.ReadDouble();
            des.ValueMultiplier2 = br.ReadDouble();

            des.UseCustomChildOrdering = br.ReadBoolean();
            des.CustomOrderPosition = br.ReadInt32();

            string assocDateStr = br.ReadString();
            if (!string.IsNullOrEmpty(assocDateStr))
            {
                des.AssociationDateTime = Convert.ToDateTime(assocDateStr);
            }

            // A count of 0 or less skips the loop and leaves TopicDirectoryPaths unassigned.
            int tdPathCount = br.ReadInt32();
            if (tdPathCount > 0)
            {
                des.TopicDirectoryPaths = new List<string>(tdPathCount);
                for (int i = 0; i < tdPathCount; i++)
                {
                    des.TopicDirectoryPaths.Add(br.ReadString());
                }
            }

            // Consumes the marker after the record: either the opening marker of the next record
            // or the closing marker SerializeRelations writes after the last one.
            relMarkerRead = br.ReadString();

            return des;
        }

        /// <summary>
        /// Moves the stream to just past the next marker, or to near the end if none is found, by
        /// comparing consecutive non-overlapping chunks of marker-length bytes with the marker. The
        /// marker is ASCII, so its character count equals its UTF-8 byte count. The idx loop only
        /// counts bytes; each ReadByte advances the stream.
        /// </summary>
        private void ReadForwardToNextRelationRecordStart(BinaryReader br)
        {
            bool foundStart = false;
            int bytesLength = DataManager.RelationRecMarker.Length;
            System.Text.UTF8Encoding enc = new System.Text.UTF8Encoding();
            byte[] bytes = new byte[bytesLength];

            // Assumes the stream sits on the length prefix of a marker string; BinaryWriter writes
            // the length of a 4-character string as one byte, so adding 1 skips it.
            long startPos = br.BaseStream.Position + 1;	//move forward to get rid of the length byte for first string
            br.BaseStream.Position = startPos;
            // Stops one byte short of the end; if fewer than four bytes remain, ReadByte returns
            // -1, which the byte cast turns into 255.
            while ((!foundStart) && br.BaseStream.Position < (br.BaseStream.Length - 1))
            {
                int i = 0;
                //read 4 bytes and see if we have start of record
                for (long idx = startPos; idx < startPos + bytesLength; idx++)
                {
                    bytes[i] = (byte)br.BaseStream.ReadByte();
                    i++;
                }
                string checkStr = enc.GetString(bytes);

                if (checkStr == DataManager.RelationRecMarker)
                {
                    foundStart = true;
                }
            }
        }
        
        /// <summary>
        /// Resets the shared desRelation field to defaults so the same instance can be filled
        /// again: RelationType goes back to AssociatedTopic, strings to empty and nullable dates to
        /// null. desRelation must already be assigned.
        /// </summary>
        private void ClearDeserializedRelationObject()
        {
            desRelation.Id = 0;
            desRelation.IsDeleted = false;
            desRelation.RelationType = RelationTypes.AssociatedTopic;

            desRelation.ContextPath = string.Empty;

            desRelation.SourceId = 0;
            desRelation.TargetId = 0;
            desRelation.IsSummaryItem = false;
            desRelation.IsTopicRelation = false;
            desRelation.ParentContextRelationId = 0;
            desRelation.IsLinkedRelation = false;
            desRelation.LinkedContextRelationId = 0;
            desRelation.IsFirstRelation = false;

            desRelation.IsItem = false;
            desRelation.IsToDo = false;
            desRelation.KeyWords = string.Empty;
            desRelation.IsProject = false;
            desRelation.IsPerson = false;
            desRelation.IsOrg = false;
            desRelation.IsLocation = false;
            desRelation.CompletedDate = null;
            desRelation.IsIssueBug = false;
            desRelation.IsResearch = false;
            desRelation.IsTeam = false;
            desRelation.IsStakeholder = false;
            desRelation.IsAgreement = false;
            desRelation.IsCustomer = false;
            desRelation.IsProduct = false;
            desRelation.ToDoTimeRequiredHours = 0;
            desRelation.ToDoDeadline = null;
            desRelation.ToDoPriority = 0;
            desRelation.ToDoPriorityGrouped = 0;
            desRelation.ToDoNote = string.Empty;

            desRelation.StatusWithinContextCode = 0;
            desRelation.TypeWithinContextCode = 0;

            desRelation.IsBuiltInObject = false;

            //note that whilst these fields would have a null here (NumericValueMultiplierRange) for the TEXTBOX version of this object, 
            //for performance on Load, we need to deserialize it as an AKINITEM and apply an object pool as well as setting the null 
            //so that the TEXTBOX version will use one which uses null.
            desRelation.NumericValue1 = 0;
            desRelation.ValueMultiplier1 = 0;
            desRelation.NumericValue2 = 0;
            desRelation.ValueMultiplier2 = 0;

            desRelation.UseCustomChildOrdering = false;
            desRelation.CustomOrderPosition = 0;
            desRelation.AssociationDateTime = null;

            if (desRelation.TopicDirectoryPaths != null)
            {
                //we DON'T want to set to null because this object is being reused; instead, we will clear the list.
                desRelation.TopicDirectoryPaths.Clear();
            }
        }

        /// <summary>
        /// Builds the relations file path from the data directory and the default database name
        /// with "Rel.dat" appended, hands DeserializeRelationFromBinaryStream to
        /// RelationItemDeserializer as the per-record reader, and collects items until NextItemPos
        /// reaches Count. The list stays local and is dropped afterwards. Close runs in finally,
        /// even when a read throws.
        /// </summary>
        public void DeserializeRelationsTest()
        {
            #region check for previous serialization

            //check for serialized relationships
            string serializedRelationsFilePath = GlobalsAkin.AkinDataDirectoryPath + "\\" + GlobalsAkin.DefaultUserDatabaseName + "Rel.dat";

            RelationItemDeserializer relDeserializer = new RelationItemDeserializer(serializedRelationsFilePath, DeserializeRelationFromBinaryStream);
            relDeserializer.Open();
            try
            {
                List<DeserializedRelation> relList = new List<DeserializedRelation>(relDeserializer.Count);
                while (relDeserializer.NextItemPos < relDeserializer.Count)
                {
                    relList.Add((DeserializedRelation)relDeserializer.GetNextItem());
                }
            }
            finally
            {
                relDeserializer.Close();
            }

            #endregion

        }


    }
}
