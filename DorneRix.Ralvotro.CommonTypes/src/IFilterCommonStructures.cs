/*
 * Shared delegate signatures and interop shapes. One delegate asks whether processing should stop,
 * one creates an InformationTypesSpecification, and one turns RTF text into plain text. The
 * structs and enums mirror the Windows IFilter and COM class-factory definitions, so their layouts
 * and numeric values must match the native ones.
 */
using System;

namespace DorneRix.Ralvotro.CommonTypes
{
    public delegate bool GetShouldTerminateProcessingDelegate();
    public delegate InformationTypesSpecification CreateNewFilterItemTypesObjectDelegate();
    public delegate string ExtractTextFromRtfDelegate(string rtf);

    public struct FULLPROPSPEC
    {
        public Guid guidPropSet;
        public PROPSPEC psProperty;
    }

    /// <summary>
    /// Bit flags combined with OR. The values are not listed in ascending order, because
    /// APPLY_CRAWL_ATTRIBUTES at 256 comes before 32. Add new members by value, not by position.
    /// </summary>
    [Flags]
    enum IFILTER_INIT
    {
        NONE = 0,
        CANON_PARAGRAPHS = 1,
        HARD_LINE_BREAKS = 2,
        CANON_HYPHENS = 4,
        CANON_SPACES = 8,
        APPLY_INDEX_ATTRIBUTES = 16,
        APPLY_CRAWL_ATTRIBUTES = 256,
        APPLY_OTHER_ATTRIBUTES = 32,
        INDEXING_ONLY = 64,
        SEARCH_LINKS = 128,
        FILTER_OWNED_VALUE_OK = 512
    }

    [Flags]
    enum IFILTER_FLAGS
    {
        IFILTER_FLAGS_OLE_PROPERTIES = 1
    }

    /// <summary>
    /// Members take implicit values 0 to 4 in declaration order, so reordering them changes the
    /// numbers passed across interop.
    /// </summary>
    public enum CHUNK_BREAKTYPE
    {
        CHUNK_NO_BREAK,
        CHUNK_EOW,
        CHUNK_EOS,
        CHUNK_EOP,
        CHUNK_EOC
    }

    /// <summary>
    /// Single-bit values, so a chunk state can be tested with a bitwise AND.
    /// </summary>
    public enum CHUNKSTATE
    {
        CHUNK_TEXT = 0x1,
        CHUNK_VALUE = 0x2,
        CHUNK_FILTER_OWNED_VALUE = 0x4
    }

    /// <summary>
    /// Marks a span inside a chunk: the chunk id, then the start offset and the length, counted in
    /// characters.
    /// </summary>
    struct FILTERREGION
    {
        public int idChunk;
        public int cwcStart;
        public int cwcExtent;
    }

    /// <summary>
    /// Declared as an IUnknown-based COM import, so the method order here fixes the vtable slots:
    /// CreateInstance must stay before LockServer.
    /// </summary>
    [System.Runtime.InteropServices.ComImport, System.Runtime.InteropServices.Guid("00000001-0000-0000-C000-000000000046"), System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown), System.Runtime.InteropServices.ComVisible(false)]
    interface IClassFactory
    {
        void CreateInstance([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] object pUnkOuter, ref Guid refiid, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] out object ppunk);
        void LockServer(bool fLock);
    }
}
