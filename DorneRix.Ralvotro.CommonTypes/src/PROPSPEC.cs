/*
 * Mirrors the native property identifier structure with explicit offsets so it marshals field for
 * field.
 */
using System;
using System.Runtime.InteropServices;

namespace DorneRix.Ralvotro.CommonTypes
{
    /// <summary>
    /// This structure is the basic building block for identifying properties.
    /// </summary>
    /// <remarks>
    /// Documentation for PROPSPEC:
    /// http://msdn.microsoft.com/en-us/library/windows/desktop/aa380518(v=vs.85).aspx
    /// </remarks>
    [StructLayoutAttribute(LayoutKind.Explicit)]
    public struct PROPSPEC
    {
        [FieldOffset(0)]
        public Int32 ulKind;        // One of PRSPEC_xx
        /// <summary>
        /// propid and lpwstr overlap at offset 4, and ulKind tells which of the two is meaningful.
        /// </summary>
        [FieldOffset(4)]
        public Int32 propid;
        [FieldOffset(4)]
        public IntPtr lpwstr;
    }
}
