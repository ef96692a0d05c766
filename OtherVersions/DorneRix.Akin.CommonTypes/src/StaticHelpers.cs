/*
 * Shared callback signatures for reporting progress, setting text, creating filter specifications,
 * polling whether processing should stop, and marking an item's indexed content.
 */
using System;


namespace DorneRix.Akin.CommonTypes
{
    public delegate void UpdateProgressDelegate(ProgressOfProcess progress);
    /// <summary>
    /// Reports progress as a bare current value and maximum.
    /// </summary>
    public delegate void UpdateProgressValuesDelegate(int value, int max);
    public delegate void SetTextDelegate(string text);
    public delegate InformationTypesSpecification CreateNewFilterItemTypesObjectDelegate();
    public delegate bool GetShouldTerminateProcessingDelegate();
    public delegate void SetItemHasIndexedContentDelegate(UInt32 infoObjectId, bool hasIndexedContent, bool updateModifiedDate);
    
}
