/*
 * The status codes that IFilter methods return (HRESULT values of the Windows filter interface).
 */
namespace DorneRix.Ralvotro.CommonTypes
{
    /// <summary>
    /// Lists the status codes as unsigned 32-bit values, so codes with the top bit set fit without
    /// becoming negative, as they would as a signed int.
    /// </summary>
    public enum IFilterReturnCode : uint
    {
        S_OK = 0,
        E_ACCESSDENIED = 0x80070005,
        E_HANDLE = 0x80070006,
        E_INVALIDARG = 0x80070057,
        E_OUTOFMEMORY = 0x8007000E,
        E_NOTIMPL = 0x80004001,
        E_FAIL = 0x80000008,
        FILTER_E_PASSWORD = 0x8004170B,
        FILTER_E_UNKNOWNFORMAT = 0x8004170C,
        FILTER_E_NO_TEXT = 0x80041705,
        FILTER_E_NO_VALUES = 0x80041706,
        FILTER_E_END_OF_CHUNKS = 0x80041700,
        FILTER_E_NO_MORE_TEXT = 0x80041701,
        FILTER_E_NO_MORE_VALUES = 0x80041702,
        FILTER_E_ACCESS = 0x80041703,
        /// <summary>
        /// Its top bit is clear, so despite the W_ prefix this counts as success, like S_OK and
        /// both FILTER_S_ codes.
        /// </summary>
        FILTER_W_MONIKER_CLIPPED = 0x00041704,
        FILTER_E_EMBEDDING_UNAVAILABLE = 0x80041707,
        FILTER_E_LINK_UNAVAILABLE = 0x80041708,
        FILTER_S_LAST_TEXT = 0x00041709,
        FILTER_S_LAST_VALUES = 0x0004170A
    }
}
