/*
 * Finds the Windows content filter (IFilter) registered for a file's extension, loads its DLL,
 * creates the filter through the DLL's class factory, loads the file into it and initializes it.
 * The DLL and class found for an extension are kept in a cache. Returns null when no filter is
 * registered (as under Mono, whose registry has no ClassesRoot entries).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using Microsoft.Win32;

namespace DorneRix.Ralvotro.CommonTypes
{
    /// <summary>
    /// Keeps registry lookups per extension in a process-wide cache, but every call to
    /// GetIFilterInstance loads and creates a fresh filter object, which the caller then owns.
    /// </summary>
    internal static class ContentIFilterLoader
    {
        private const string IFilterIid = "{89BCB740-6119-101A-BCB7-00DD010655AF}";

        /// <summary>
        /// Keys ignore case, so ".PDF" and ".pdf" share one entry; a null entry is cached as well,
        /// so an extension with no filter is never looked up again.
        /// </summary>
        private static readonly Dictionary<string, FilterInfo> filtersByExtension = new Dictionary<string, FilterInfo>(StringComparer.OrdinalIgnoreCase);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr LoadLibrary(string lpFileName);

        [DllImport("kernel32.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern IntPtr GetProcAddress(IntPtr hModule, string lpProcName);

        private delegate int DllGetClassObjectDelegate(ref Guid clsid, ref Guid iid, [MarshalAs(UnmanagedType.Interface)] out object ppv);

        public static IFilter GetIFilterInstance(string fileName)
        {
            var extension = Path.GetExtension(fileName);
            // A name such as "README" has no extension and gives null before any registry or cache
            // access.
            if (string.IsNullOrEmpty(extension))
                return null;

            FilterInfo filterInfo;
            // The lock makes the check-then-add on the shared dictionary one step across threads.
            lock (filtersByExtension)
            {
                if (!filtersByExtension.TryGetValue(extension, out filterInfo))
                {
                    filterInfo = FindFilterForExtension(extension);
                    filtersByExtension[extension] = filterInfo;
                }
            }
            if (filterInfo == null)
                return null;

            // Only the DLL path and class id come from the cache; the DLL load and class factory
            // call run on every request.
            var filter = LoadFilterFromDll(filterInfo.NameOfDLL, filterInfo.NameOfClass);
            if (filter == null)
                return null;

            // The file must be loaded through IPersistFile before Init; a throw from either step
            // is swallowed and treated like a failed Init.
            try
            {
                ((IPersistFile)filter).Load(fileName, 0);
                IFILTER_FLAGS flags;
                var initFlags = IFILTER_INIT.CANON_HYPHENS | IFILTER_INIT.CANON_PARAGRAPHS | IFILTER_INIT.CANON_SPACES
                    | IFILTER_INIT.APPLY_INDEX_ATTRIBUTES | IFILTER_INIT.HARD_LINE_BREAKS | IFILTER_INIT.FILTER_OWNED_VALUE_OK;
                // Zero attributes with a null attribute array; any return code other than S_OK
                // counts as failure.
                if (filter.Init(initFlags, 0, IntPtr.Zero, out flags) == IFilterReturnCode.S_OK)
                    return filter;
            }
            catch (Exception)
            {
            }
            // Reached only on failure, so the half-built filter is released here and null is
            // returned.
            Marshal.ReleaseComObject(filter);
            return null;
        }

        /// <summary>
        /// Extension -> persistent handler -> IFilter class -> in-process server DLL.
        /// </summary>
        private static FilterInfo FindFilterForExtension(string extension)
        {
            // Tries the extension's own PersistentHandler first, then falls back through its
            // ProgID, that ProgID's CLSID, and the CLSID's PersistentHandler; any missing link
            // gives null.
            var persistentHandler = ReadClassesRootValue(extension + @"\PersistentHandler");
            if (persistentHandler == null)
            {
                var progId = ReadClassesRootValue(extension);
                var clsid = progId == null ? null : ReadClassesRootValue(progId + @"\CLSID");
                persistentHandler = clsid == null ? null : ReadClassesRootValue(@"CLSID\" + clsid + @"\PersistentHandler");
            }
            if (persistentHandler == null)
                return null;

            // The handler's PersistentAddinsRegistered key, under the IFilter interface id, names
            // the filter class.
            var filterClass = ReadClassesRootValue(@"CLSID\" + persistentHandler + @"\PersistentAddinsRegistered\" + IFilterIid);
            if (filterClass == null)
                return null;

            // The class's InprocServer32 default value is the DLL path, which may hold environment
            // variables expanded when it is loaded.
            var dllName = ReadClassesRootValue(@"CLSID\" + filterClass + @"\InprocServer32");
            if (dllName == null)
                return null;

            return new FilterInfo(dllName, filterClass);
        }

        private static string ReadClassesRootValue(string keyPath)
        {
            try
            {
                using (var key = Registry.ClassesRoot.OpenSubKey(keyPath))
                {
                    // Reads the key's default value; a missing key or a non-string value both give
                    // null, as does any registry exception.
                    return key == null ? null : key.GetValue(null) as string;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static IFilter LoadFilterFromDll(string dllName, string filterClass)
        {
            var dllHandle = LoadLibrary(Environment.ExpandEnvironmentVariables(dllName));
            if (dllHandle == IntPtr.Zero)
                return null;

            var procAddress = GetProcAddress(dllHandle, "DllGetClassObject");
            if (procAddress == IntPtr.Zero)
                return null;

            var dllGetClassObject = (DllGetClassObjectDelegate)Marshal.GetDelegateForFunctionPointer(procAddress, typeof(DllGetClassObjectDelegate));
            // A registry value that is not a valid GUID throws here, outside the caller's try
            // block.
            var classId = new Guid(filterClass);
            var classFactoryIid = new Guid("00000001-0000-0000-C000-000000000046");
            object factoryObject;
            // A nonzero HRESULT or a null factory both give null.
            if (dllGetClassObject(ref classId, ref classFactoryIid, out factoryObject) != 0 || factoryObject == null)
                return null;

            var filterIid = new Guid(IFilterIid);
            object filterObject;
            ((IClassFactory)factoryObject).CreateInstance(null, ref filterIid, out filterObject);
            // The "as" cast gives null when the created object does not expose IFilter.
            return filterObject as IFilter;
        }
    }
}
