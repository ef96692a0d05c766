/*
 * Finds a Windows shell preview handler for a file and returns it already initialized.
 * GetPreviewHandler gathers candidate class IDs from the registry under HKEY_CLASSES_ROOT.
 * InitializePreviewHandler then creates the first one that can be instantiated through
 * TryCreatePreviewHandlerInst and initializes it with the file path, a stream or a shell item,
 * whichever interface the object supports. StreamWrapper serves the stream case by exposing an
 * in-memory copy of the file as a COM IStream. No state is kept between calls, so every lookup
 * reads the registry afresh.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security;

namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    /// <summary>
    /// Callers need only GetPreviewHandler, which returns null when nothing is registered for the
    /// extension or when creation or initialization fails with a COM or IO exception.
    /// </summary>
    public static class PreviewHandlers
    {
        /// <summary>
        /// Interface guid
        /// </summary>
        internal const string GUID_ISHELLITEM = "43826d1e-e718-42ee-bc55-a1e261c37bfe"; // IShellItem

        /// <summary>
        /// Create a IShellItem from a file or folder
        /// </summary>
        /// <param name="pszPath">File or folder path</param>
        /// <param name="pbc">Bind context</param>
        /// <param name="riid">Interface guid</param>
        /// <param name="ppv">Output object</param>
        [DllImport("shell32.dll", CharSet = CharSet.Unicode, PreserveSig = false)]
        private static extern void SHCreateItemFromParsingName([In][MarshalAs(UnmanagedType.LPWStr)] string pszPath,
           [In] IntPtr pbc, [In][MarshalAs(UnmanagedType.LPStruct)] Guid riid, [MarshalAs(UnmanagedType.Interface, IidParameterIndex = 2)] out IShellItem ppv);

        [SecurityCritical]
        [DllImport("ole32.dll", ExactSpelling = true, CharSet = CharSet.Auto)]
        public static extern int CreateStreamOnHGlobal(IntPtr hGlobal, bool fDeleteOnRelease, ref IStream istream);

        /// <summary>
        /// We get the required CLSIDs from registry.
        /// Create instances of the IPreviewHandler
        /// If IPreviewHandler failed to Initialize try taking the next IPreviewHandler instance 
        /// until we get the correct IPreviewHandler(which can load the stream).
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static IPreviewHandler GetPreviewHandler(string fileName)
        {
            // Candidates come back in registry priority order; an empty list means nothing usable
            // was found for the extension.
            List<Guid> handlerGuids = GetPreviewHandlerGUIDs(fileName);          
            if (handlerGuids != null && handlerGuids.Count > 0)
            {
                return InitializePreviewHandler(handlerGuids, fileName);
            }
            return null;
        }

        /// <summary>
        /// Builds the ordered candidate list, and the order matters because
        /// InitializePreviewHandler uses the first CLSID that can be created. When the extension
        /// has no key under HKEY_CLASSES_ROOT, the list is returned empty. Each default value that
        /// is found is parsed as a Guid.
        /// </summary>
        private static List<Guid> GetPreviewHandlerGUIDs(string fileName)
        {
            string extension = Path.GetExtension(fileName);
            // Path.GetExtension keeps the leading dot, for example ".png", which matches the
            // extension key names under HKEY_CLASSES_ROOT.
            RegistryKey extensionKey = Registry.ClassesRoot.OpenSubKey(extension);
            List<Guid> handlerGuids = new List<Guid>(3);

            if (extensionKey != null)
            {
                //HKEY_CLASSES_ROOT\.msg\shellex\{8895b1c6-b41f-4c1c-a562-0d564250836f}
                RegistryKey prevHandlerReg = extensionKey.OpenSubKey(@"shellex\{8895b1c6-b41f-4c1c-a562-0d564250836f}");

                // First candidate: the handler registered directly under the extension's shellex
                // subkey.
                if (prevHandlerReg != null)
                    handlerGuids.Add(new Guid(Convert.ToString(prevHandlerReg.GetValue(null))));

                //http://stackoverflow.com/questions/4665835/preview-handler-for-msg-files
                if (extension.ToUpperInvariant() == ".MSG")
                {
                    // Only for .msg files, compared case-insensitively through ToUpperInvariant, a
                    // second lookup is made under SystemFileAssociations.
                    if (prevHandlerReg != null)
                        prevHandlerReg.Close();
                    prevHandlerReg = Registry.ClassesRoot.OpenSubKey(@"SystemFileAssociations\.msg\shellex\{8895b1c6-b41f-4c1c-a562-0d564250836f}");
                    if (prevHandlerReg != null)
                        handlerGuids.Add(new Guid(Convert.ToString(prevHandlerReg.GetValue(null))));
                }

                // The extension key's default value names its ProgID, and that ProgID's own
                // shellex subkey may register a further handler.
                string extensionProgId = Convert.ToString(extensionKey.GetValue(null));
                if (extensionProgId != null)
                {
                    //HKEY_CLASSES_ROOT\{ProgID}\shellex\{8895b1c6-b41f-4c1c-a562-0d564250836f}
                    if (prevHandlerReg != null)
                        prevHandlerReg.Close();
                    prevHandlerReg = Registry.ClassesRoot.OpenSubKey(extensionProgId + @"\shellex\{8895b1c6-b41f-4c1c-a562-0d564250836f}");

                    if (prevHandlerReg != null)
                        handlerGuids.Add(new Guid(Convert.ToString(prevHandlerReg.GetValue(null))));
                }

                //HKEY_CLASSES_ROOT\.msg\PersistentHandler
                if (prevHandlerReg != null)
                    prevHandlerReg.Close();
                prevHandlerReg = extensionKey.OpenSubKey("PersistentHandler");
                if (prevHandlerReg != null)
                {
                    // The persistent handler's default value is itself added as a candidate. It is
                    // then used to look up the add-in registered for it under clsid.
                    extensionProgId = Convert.ToString(prevHandlerReg.GetValue(null)); // "{bf03d803-e762-11ce-90ce-00aa0051e510}"
                    handlerGuids.Add(new Guid(extensionProgId));
                    if (extensionProgId != null)
                    {
                        //HKEY_CLASSES_ROOT\clsid\{89BCB740-6119-101A-BCB7-00DD010655AF}
                        prevHandlerReg.Close();
                        prevHandlerReg = Registry.ClassesRoot.OpenSubKey(@"clsid\" + extensionProgId + @"\PersistentAddinsRegistered\" +
                           "{89BCB740-6119-101A-BCB7-00DD010655AF}");
                        if (prevHandlerReg != null)
                            handlerGuids.Add(new Guid(Convert.ToString(prevHandlerReg.GetValue(null))));
                    }
                }
                if (prevHandlerReg != null)
                    prevHandlerReg.Close();
                extensionKey.Close();
            }
            return handlerGuids;
        }

        /// <summary>
        /// http://msdn.microsoft.com/en-in/library/windows/desktop/bb776770(v=vs.85).aspx
        /// </summary>
        /// <param name="guids"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private static IPreviewHandler InitializePreviewHandler(List<Guid> guids, string fileName)
        {
            // Only COM and IO failures are turned into a null result; any other exception
            // propagates to the caller.
            try
            {
                object previewHandlerObj = null;

                if (guids != null && guids.Count > 0)
                {
                    // The loop stops at the first CLSID that instantiates, so later candidates are
                    // not tried even if initializing this one fails.
                    foreach (Guid handlerGuid in guids)
                    {
                        previewHandlerObj = TryCreatePreviewHandlerInst(handlerGuid);
                        if (previewHandlerObj != null)
                            break;
                    }

                    if (previewHandlerObj != null)
                    {
                        // Initialization interfaces are checked in a fixed order: file path, then
                        // stream, then shell item. An object supporting none of them is still
                        // returned, uninitialized, if it implements IPreviewHandler.
                        if (previewHandlerObj is IInitializeWithFile)
                            ((IInitializeWithFile)previewHandlerObj).Initialize(fileName, 0u);
                        else
                            //IInitializeWithStream - http://msdn.microsoft.com/en-in/library/windows/desktop/bb774741(v=vs.85).aspx
                            if (previewHandlerObj is IInitializeWithStream)
                            {
                                // The file is opened for reading only, sharing access with other
                                // programs. StreamWrapper then copies the whole file into memory
                                // and closes this stream, so the handler works on the copy.
                                FileStream fs = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                                StreamWrapper wrapper = new StreamWrapper(fs);
                                ((IInitializeWithStream)previewHandlerObj).Initialize(wrapper, 0u);
                            }
                            else if (previewHandlerObj is IInitializeWithItem)
                            {
                                IShellItem item;
                                // PreserveSig = false on the import makes a failing HRESULT
                                // surface as an exception instead of a return code.
                                SHCreateItemFromParsingName(fileName, IntPtr.Zero, new Guid(GUID_ISHELLITEM), out item);
                                ((IInitializeWithItem)previewHandlerObj).Initialize(item, (uint)0);
                            }

                    }
                }

                // The as-cast yields null when the created object does not implement
                // IPreviewHandler, or when no candidate could be created.
                return (previewHandlerObj as IPreviewHandler);
            }
            catch (System.Runtime.InteropServices.COMException) { }
            catch (System.IO.IOException) { }
            return null;
        }

        /// <summary>
        /// Some times while creating a instance of an outlook preview handler, I got COMException.
        /// So TryCatch for creating the instance..
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        private static object TryCreatePreviewHandlerInst(Guid guid)
        {
            Type previewHandlerType; 
            try
            {
                // GetTypeFromCLSID does not check whether the class is registered. A missing or
                // failing class shows up when Activator.CreateInstance throws COMException, and
                // that yields null so the caller moves to the next CLSID.
                previewHandlerType = Type.GetTypeFromCLSID(guid);
                return Activator.CreateInstance(previewHandlerType); 
            }
            catch (System.Runtime.InteropServices.COMException) { }
            catch (System.IO.IOException) { }
            return null;
        }
    }

    /// <summary>
    /// Presents an in-memory copy of a stream through the COM IStream interface. Only Read, Seek,
    /// Write and Stat do work. Every other member throws NotSupportedException, so a consumer that
    /// needs cloning, commits, locking or resizing fails.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    public class StreamWrapper : IStream
    {
        private Stream innerStream;

        public StreamWrapper(Stream setInnerStream)
        {
            // The source is copied in 16 KB chunks into a MemoryStream and then closed, so the
            // wrapper owns its data and the caller's stream is finished once construction returns.
            innerStream = new MemoryStream();
            setInnerStream.CopyTo(innerStream, 0x4000);
            innerStream.Seek(0, SeekOrigin.Begin);
            setInnerStream.Close();
        }

        public void Clone(out IStream stream)
        {
            throw new NotSupportedException();
        }

        public void Commit(int commitFlags)
        {
            throw new NotSupportedException();
        }

        public void CopyTo(IStream pstm, long cb, IntPtr pcbRead, IntPtr pcbWritten)
        {
            throw new NotSupportedException();
        }

        public void LockRegion(long libOffset, long cb, int dwLockType)
        {
            throw new NotSupportedException();
        }

        public void Read(byte[] pv, int cb, IntPtr pcbRead)
        {
            // Reads at most cb bytes from the current position; the actual count, which is zero at
            // the end, is written to pcbRead only when the caller supplied a pointer.
            long bytesRead = this.innerStream.Read(pv, 0, cb);
            if (pcbRead != System.IntPtr.Zero)
                System.Runtime.InteropServices.Marshal.WriteInt32(pcbRead, (int)bytesRead);
        }

        public void Revert()
        {
            throw new NotSupportedException();
        }

        public void Seek(long dlibMove, int dwOrigin, IntPtr plibNewPosition)
        {
            // dwOrigin is cast straight to SeekOrigin, which works because the COM seek origins
            // and SeekOrigin share the values 0, 1 and 2 for start, current and end.
            long newPosition = innerStream.Seek(dlibMove, (SeekOrigin)dwOrigin);
            if (plibNewPosition != IntPtr.Zero)
                Marshal.WriteInt64(plibNewPosition, newPosition);
        }

        public void SetSize(long libNewSize)
        {
            throw new NotSupportedException();
        }

        public void Stat(out System.Runtime.InteropServices.ComTypes.STATSTG statStg, int statFlag)
        {
            statStg = new System.Runtime.InteropServices.ComTypes.STATSTG();
            // innerStream is always the MemoryStream from the constructor, so cbSize is the copied
            // length and pwcsName is always empty.
            statStg.cbSize = this.innerStream.Length;
            statStg.type = 2;
            statStg.pwcsName = this.innerStream is FileStream ? ((FileStream)this.innerStream).Name : string.Empty;
        }

        public void UnlockRegion(long libOffset, long cb, int dwLockType)
        {
            throw new NotSupportedException();
        }

        public void Write(byte[] pv, int cb, IntPtr pcbWritten)
        {
            // Writes go only to the in-memory copy and never reach the original file; the reported
            // count is always cb.
            this.innerStream.Write(pv, 0, cb);
            if (pcbWritten != System.IntPtr.Zero)
                System.Runtime.InteropServices.Marshal.WriteInt32(pcbWritten, cb);
        }
    }
}
