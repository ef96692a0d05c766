/*
 * Mirrors the native property identifier structure so it marshals field for field: ulKind, then the
 * union at the pointer's alignment (offset 4 in a 32-bit process, 8 in a 64-bit one).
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
    [StructLayoutAttribute(LayoutKind.Sequential)]
    public struct PROPSPEC
    {
        public Int32 ulKind;        // One of PRSPEC_xx
        public PROPSPECUNION union;
    }

    /// <summary>
    /// propid and lpwstr overlap, and ulKind tells which of the two is meaningful.
    /// </summary>
    [StructLayoutAttribute(LayoutKind.Explicit)]
    public struct PROPSPECUNION
    {
        [FieldOffset(0)]
        public Int32 propid;
        [FieldOffset(0)]
        public IntPtr lpwstr;
    }
}
