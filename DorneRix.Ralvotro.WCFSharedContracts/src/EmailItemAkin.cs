/*
 * Holds an e-mail's header fields, body and Outlook location as an item sent over the data
 * contract, and writes part of that state to a binary stream and reads it back. SerializeToStream
 * and DeserializeFromStream share one fixed field order and the reader takes values by position,
 * so a change to one must be matched in the other. The binary form carries CurrentValue, the
 * attachment flag, entry id, folder name and index, context path, both timestamps and keywords;
 * header, body and folder entry and store ids go only through the data contract.
 */
using System.IO;
using System.Runtime.Serialization;
using DorneRix.Ralvotro.CommonTypes;
using System;
namespace DorneRix.Ralvotro.WCFSharedContracts
{	
  /// <summary>
  ///   Various details about Email such as the subject, from and the content of
  ///   the message are all stored in this class. 
  /// </summary>
  [DataContract(IsReference = true)]
  public class EmailItemAkin : Item
  {
    #region Member Fields
    /// <summary>
    /// Strings start empty rather than null, so a fresh instance's getters return empty strings,
    /// though the setters store null as given; an instance built by the data-contract serializer
    /// skips these initializers, so members missing from the message stay null.
    /// </summary>
    private string to = string.Empty;
    private string fromName = string.Empty;
    private string fromEmail = string.Empty;
    private string sentOnBehalfOfName = string.Empty;
    private string cc = string.Empty;
    private string bcc = string.Empty;
    private string subject = string.Empty;
    private string taskSubject = string.Empty;
    private string companies = string.Empty;
    private string body = string.Empty;
    private string bodyFormat = string.Empty;
    private DateTime? sentOn = null;
    private DateTime? receivedOn = null;
    #endregion

    #region Constructors
    public EmailItemAkin(uint setInfoObjectId, string setName
                          , string setDescription, string setKeyWords
                          , string setOutlookEntryId)
        : base(setInfoObjectId, setName, setDescription, setKeyWords, InfoObjectTypes.Email)
    {
      OutlookEntryId = setOutlookEntryId;
			base.IsEmail = true;
    }
    #endregion
        
    #region Serialization 
    public SerializationResult SerializeToStream(BinaryWriter bw)
    {          
      SerializationResult serializationResult = new SerializationResult();

      try
      {        
        // CurrentValue and OutlookEntryId are written with no null fallback; a null string makes
        // BinaryWriter.Write throw, the exception is returned in the result, and the fields
        // already written stay in the stream.
        bw.Write(this.CurrentValue);                
        bw.Write(this.HasAttachements);
        bw.Write(this.OutlookEntryId);

        // Null is written as an empty string because the reader cannot tell the two apart, so
        // after a round trip these properties are empty, not null.
        if (this.OutlookFolderName != null)
          bw.Write(this.OutlookFolderName);
        else
          bw.Write(string.Empty);

        bw.Write(this.OutlookFolderItemIndex);

        if (this.ContextPath != null)
          bw.Write(this.ContextPath);
        else
          bw.Write(string.Empty);        

        if (this.CreateDateTime.HasValue == true)
        {
          // Written as text in the current culture's default format, so sub-second digits and the
          // DateTimeKind are dropped, e.g. 13:45:30.250 reads back as 13:45:30, and reading needs
          // the same culture; an empty string marks no value.
          bw.Write(this.CreateDateTime.ToString());
        }
        else
          bw.Write(string.Empty);


        if (this.ModifiedDateTime.HasValue == true)
        {
          bw.Write(this.ModifiedDateTime.ToString());
        }
        else
          bw.Write(string.Empty);

        if (this.KeyWords != null)
          bw.Write(this.KeyWords);
        else
          bw.Write(string.Empty);

        serializationResult.Succeeded = true;
      }
      catch (Exception ex)
      {
        serializationResult.Exception = ex;
      }

      return serializationResult;
    }

    public SerializationResult DeserializeFromStream(BinaryReader br)
    {
      SerializationResult serializationResult = new SerializationResult();

      try
      {
        this.CurrentValue = br.ReadString();
        this.HasAttachements = br.ReadBoolean();
        this.OutlookEntryId = br.ReadString();
        this.OutlookFolderName = br.ReadString();
        this.OutlookFolderItemIndex = br.ReadInt32();
        this.ContextPath = br.ReadString();

        string tmpDateTimeString = br.ReadString();

        // An empty string leaves CreateDateTime unchanged rather than clearing it, so reading into
        // a used instance can keep an older value.
        if (string.IsNullOrEmpty(tmpDateTimeString) == false)
        {
          this.CreateDateTime = Convert.ToDateTime(tmpDateTimeString);
        }

        tmpDateTimeString = br.ReadString();

        if (string.IsNullOrEmpty(tmpDateTimeString) == false)
        {
          this.ModifiedDateTime = Convert.ToDateTime(tmpDateTimeString);
        }
        
        this.KeyWords = br.ReadString();        

        serializationResult.Succeeded = true;

      }
      catch (Exception ex)
      {
        // Fields read before the failure, such as an EndOfStreamException on a short stream, stay
        // assigned, so the instance may be half updated when Succeeded is not set.
        serializationResult.Exception = ex;
      }

      return serializationResult;
    }

    [DataMember]
    public string OutlookFolderEntryId { get; set; }

    [DataMember]
    public string OutlookFolderName { get; set; }

    [DataMember]
    public string OutlookFolderStoreId { get; set; }

    [DataMember]
    public int OutlookFolderItemIndex { get; set; }
    #endregion

    #region Public Properties
    [DataMember]
    public string BodyFormat
    {
      get { return bodyFormat; }
      set { bodyFormat = value; }
    }

    [DataMember]
    public DateTime? SentOn
    {
      get { return sentOn; }
      set { sentOn = value; }
    }

    [DataMember]
    public DateTime? ReceivedOn
    {
      get { return receivedOn; }
      set { receivedOn = value; }
    }

    [DataMember]
    public string To
    {
      get { return to; }
      set { to = value; }
    }

    [DataMember]
    public string FromName
    {
      get { return fromName; }
      set { fromName = value; }
    }

    [DataMember]
    public string FromEmail
    {
      get { return fromEmail; }
      set { fromEmail = value; }
    }

    [DataMember]
    public string SentOnBehalfOfName
    {
      get { return sentOnBehalfOfName; }
      set { sentOnBehalfOfName = value; }
    }

    [DataMember]
    public string Cc
    {
      get { return cc; }
      set { cc = value; }
    }

    [DataMember]
    public string Bcc
    {
      get { return bcc; }
      set { bcc = value; }
    }

    [DataMember]
    public string Subject
    {
      get { return subject; }
      set { subject = value; }
    }

    [DataMember]
    public string TaskSubject
    {
      get { return taskSubject; }
      set { taskSubject = value; }
    }

    [DataMember]
    public string Companies
    {
      get { return companies; }
      set { companies = value; }
    }

    [DataMember]
    public string Body
    {
      get { return body; }
      set { body = value; }
    }    
    #endregion
  }
}
