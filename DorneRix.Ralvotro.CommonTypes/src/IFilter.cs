/*
 * Declares the COM text-extraction filter interface for managed callers: Init is called once, then
 * GetChunk is looped and, for text chunks, GetText is repeated until each reports its end code.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DorneRix.Ralvotro.CommonTypes
{
    /// <summary>
    /// Interface to get Index Server filter.
    /// </summary>
    /// <remarks>
    /// See http://msdn.microsoft.com/en-us/library/windows/desktop/ms692875(v=vs.85).aspx
    /// </remarks>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("89BCB740-6119-101A-BCB7-00DD010655AF")]
    internal interface IFilter
    {
        /// <summary>
        /// PreserveSig hands back the native status as IFilterReturnCode instead of throwing, and
        /// the members must stay in this vtable order.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        IFilterReturnCode Init(
            IFILTER_INIT grfFlags,
            int cAttributes,
            IntPtr aAttributes,
            out IFILTER_FLAGS pdwFlags);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        IFilterReturnCode GetChunk(out STAT_CHUNK pStat);

        /// <summary>
        /// pcwcBuffer carries the buffer capacity in and the count of characters written out.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        IFilterReturnCode GetText(
            ref UInt32 pcwcBuffer,
            [Out][MarshalAs(UnmanagedType.LPArray)]
            char[] awcBuffer);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        Int32 GetValue(ref IntPtr PropVal);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        Int32 BindRegion(ref FILTERREGION origPos, ref Guid riid, ref Object ppunk);
    }
}
