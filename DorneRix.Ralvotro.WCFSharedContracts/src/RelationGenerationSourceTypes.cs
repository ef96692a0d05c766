using System.Runtime.Serialization;

namespace DorneRix.Ralvotro.WCFSharedContracts
{
    [DataContract]
    public enum RelationGenerationSourceTypes
    {
        /// <summary>
        /// From an Akin built in process that's listed in parameters table that's run simultaneously
        /// with each scan.  Basically code within Akin's highest level files.
        /// </summary>
        [EnumMember]
        BuiltIn,
        [EnumMember]
        FileSystem,
        [EnumMember]
        Outlook,
        [EnumMember]
        MSWord,
        [EnumMember]
        MSExcel,
        [EnumMember]
        MSPowerPoint,
        [EnumMember]
        ExternalAppOther,
        [EnumMember]
        AkinSuggested,
        [EnumMember]
        KeywordTagDerived,
        [EnumMember]
        HumanExplicit
    }
}
