/*
 * Shared enumerations for document structure markers, sync flow control, file categories, cloud
 * providers, comparison operators, operation result kinds, general data types, and region and
 * language codes. Only ProcessSyncType is marked for data-contract serialization.
 */
using System;
using System.Runtime.Serialization;

namespace DorneRix.Akin.CommonTypes
{
    /// <summary>
    /// Unknown is the zero value, so an unset field reads as Unknown; the Start and End members
    /// come in pairs that bracket a region.
    /// </summary>
    public enum DocumentAspectTypes
    {
        Unknown
        , TableOfContentsStart, TableOfContentsEnd
        , Title, SubTitle, Heading
        , StandAlonePhrase
        , ParagraphStart, ParagraphEnd
        , TextInParagraphStart, TextInParagraphEnd
        , TextStyleChangeAreaStart, TextStyleChangeAreaEnd
        , StyleChangeValue
            , Bold
            , Italic
            , Highlighted
            , ForeColorChange
        , BulletOrList
        , HyperLinkText
        , BlankLine
        , Slide
        , WorkSheet

    }

    /// <summary>
    /// Data-contract serialization writes these members by name, so renaming one breaks reading
    /// data that is already stored.
    /// </summary>
    [DataContract]
    public enum ProcessSyncType
    {
        [EnumMember]ContinueProcessing,
        [EnumMember]PauseProcessing,
    }

    public enum FileInfoType
    {
        Document
        , Spreadsheet
        , Presentation
        , Music
        , Image
        , Video
        , Text
        , MSWord
        , MSExcel
        , MSAccess
        , PDF
        , WebPage
    }

    public enum SyncServiceProviderTypes
    {
        Dropbox, GoogleDrive, MSOneDrive, AmazonCloudDrive
    }

    public enum Operators
    {
        EqualTo, NotEqualTo, LessThan, GreaterThan
    }

    public enum OperationOutputTypes
    {
        /// <summary>
        /// NoneOrNull comes first, so default(OperationOutputTypes) is NoneOrNull.
        /// </summary>
        NoneOrNull,
        Boolean,
        String, Integer, Float, Double,
        AttributeValue,
        AttributeValueCollection,
        StringCollection, BooleanCollection, IntegerCollection, FloatCollection, DoubleCollection, ObjectCollection
    }

    public enum DataTypesGeneral
    {
        String, NumberAny, NumberAnyNonNegative,
        NumberWhole, NumberWholeNonNegative,
        NumberFractional, NumberFractionalNonNegative
    }

    public enum TwoLetterStateProvince
    {
        /// <summary>
        /// AnyAllGeneric is the zero value, so a default stands for no specific region.
        /// </summary>
        AnyAllGeneric
    }

    public enum ThreeLetterISOCountryRegion
    {
        AnyAllGeneric,
        USA
    }

    public enum ThreeLetterISOLanguage
    {
        AnyAllGeneric, Eng
    }
}
