/*
 * Finds the COM preview handler registered for a file's extension and starts it on that file.
 * GetPreviewHandler asks GetPreviewHandlerGUID for a class ID from the registry and returns null
 * when none is found. Otherwise InitializePreviewHandler creates the object, initializes it by
 * file path, stream or shell item, and returns it as IPreviewHandler or null. StreamWrapper serves
 * the stream case by exposing an in-memory copy of the file through the COM IStream interface.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices.ComTypes;
using System.Security;
using System.Security.Permissions;

namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    public static class PreviewHandlers
    {
        /// <summary>
        /// Interface ID handed to SHCreateItemFromParsingName as riid; IidParameterIndex = 2 makes
        /// the marshaler return ppv as that interface.
        /// </summary>
        internal const string GUID_ISHELLITEM = "43826d1e-e718-42ee-bc55-a1e261c37bfe";

        /// <summary>
        /// Because PreserveSig is false, a failing HRESULT is thrown as an exception, which
        /// InitializePreviewHandler catches as a COMException.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Unicode, PreserveSig = false)]
        static extern void SHCreateItemFromParsingName(
            [In][MarshalAs(UnmanagedType.LPWStr)] string pszPath,
            [In] IntPtr pbc,
            [In][MarshalAs(UnmanagedType.LPStruct)] Guid riid,
            [Out][MarshalAs(UnmanagedType.Interface, IidParameterIndex = 2)] out IShellItem ppv);

        [DllImport("ole32.dll", ExactSpelling = true, CharSet = CharSet.Auto), SecurityCritical]
        public static extern int CreateStreamOnHGlobal(IntPtr hGlobal, bool fDeleteOnRelease, ref IStream istream);

        public static IPreviewHandler GetPreviewHandler(string fileName)
        {
            Guid previewHandlerGUID = GetPreviewHandlerGUID(fileName);
            // No handler registered: activating Guid.Empty aborts the process under Mono, so stop here.
            if (previewHandlerGUID == Guid.Empty)
                return null;
            return InitializePreviewHandler(previewHandlerGUID, fileName);
        }

        /// <summary>
        /// Tries locations under HKEY_CLASSES_ROOT in order and returns the first hit. The order is
        /// the extension key's shellex subkey, a SystemFileAssociations entry for .msg only, the
        /// shellex subkey of the class named by the extension's default value, and last a subkey
        /// under the CLSID named by PersistentHandler. Guid.Empty means no match. A found value
        /// that does not parse as a GUID makes the Guid constructor throw, and this class does not
        /// catch that.
        /// </summary>
        private static Guid GetPreviewHandlerGUID(string fileName)
        {
            string extension = Path.GetExtension(fileName);
            // The using covers the whole if statement, so the extension key is disposed on every
            // return from it.
            using (RegistryKey extensionKey = Registry.ClassesRoot.OpenSubKey(extension))

            if (extensionKey != null)
            {
                RegistryKey shellExKey = extensionKey.OpenSubKey("shellex\\" + "{8895b1c6-b41f-4c1c-a562-0d564250836f}");
                if (shellExKey != null)
                    using (shellExKey) return new Guid(Convert.ToString(shellExKey.GetValue(null)));
                else
                {
                    //for some reason only .msg lookup failing, adding special case for now.
                    if (extension.ToUpperInvariant() == ".MSG")
                    {
                        shellExKey = Registry.ClassesRoot.OpenSubKey("SystemFileAssociations\\.msg\\shellex\\" + "{8895b1c6-b41f-4c1c-a562-0d564250836f}");
                        if (shellExKey != null)
                            using (shellExKey) return new Guid(Convert.ToString(shellExKey.GetValue(null)));
                    }

                    string prevHandler = Convert.ToString(extensionKey.GetValue(null));

                    if (prevHandler != null)
                    {
                        shellExKey = Registry.ClassesRoot.OpenSubKey(prevHandler + "\\shellex\\" + "{8895b1c6-b41f-4c1c-a562-0d564250836f}");
                        if (shellExKey != null)
                            using (shellExKey) return new Guid(Convert.ToString(shellExKey.GetValue(null)));
                    }

                    //some handlers are specified with a PersistentHandler Key instead, probably should look up first then
                    shellExKey = extensionKey.OpenSubKey("PersistentHandler");
                    if (shellExKey != null)
                    {
                        prevHandler = Convert.ToString(shellExKey.GetValue(null));
                        // Closed here because shellExKey is reassigned to the CLSID subkey next.
                        shellExKey.Close();
                        if (prevHandler != null)
                        {
                            shellExKey = Registry.ClassesRoot.OpenSubKey("clsid\\" + prevHandler + "\\PersistentAddinsRegistered\\" + "{89BCB740-6119-101A-BCB7-00DD010655AF}");
                            if (shellExKey != null)
                                using (shellExKey) return new Guid(Convert.ToString(shellExKey.GetValue(null)));
                        }
                    }
                }
            }

            return Guid.Empty;
        }

        /// <summary>
        /// The object is initialized through the first interface it supports, in the order file
        /// path, stream, shell item, so an object that offers several always gets the file path. An
        /// object that does not implement IPreviewHandler yields null from the final cast. COM and
        /// IO failures also yield null.
        /// </summary>
        private static IPreviewHandler InitializePreviewHandler(Guid guid, string fileName)
        {
            try
            {
                Type previewHandlerType = Type.GetTypeFromCLSID(guid);
                object previewHandlerObj = Activator.CreateInstance(previewHandlerType);
                if (previewHandlerObj != null)
                {
                    string typeOfHandler = previewHandlerObj.GetType().ToString();
                    if (!string.IsNullOrEmpty(typeOfHandler))
                    {
                        ////Init File
                        if (previewHandlerObj is IInitializeWithFile)
                        {
                            IInitializeWithFile initHandlers = (IInitializeWithFile)previewHandlerObj;
                            initHandlers.Initialize(fileName, 0);
                        }
                        //Init Stream
                        else if (previewHandlerObj is IInitializeWithStream)
                        {
                            IInitializeWithStream streamHandlers = (IInitializeWithStream)previewHandlerObj;
                            // FileShare.ReadWrite lets the file be read while another process has
                            // it open for writing. StreamWrapper copies the contents and closes
                            // this stream, so no handle stays open.
                            FileStream fileStream = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                            StreamWrapper fileStreamWrapper = new StreamWrapper(fileStream);
                            streamHandlers.Initialize(fileStreamWrapper, 0);
                        }
                        //Init Item
                        else if (previewHandlerObj is IInitializeWithItem)
                        {
                            IShellItem item;
                            // On failure this call throws COMException, which the catch below
                            // turns into a null result.
                            SHCreateItemFromParsingName(fileName, IntPtr.Zero, new Guid(GUID_ISHELLITEM), out item);
                            IInitializeWithItem itemHandlers = (IInitializeWithItem)previewHandlerObj;
                            itemHandlers.Initialize(item, 0);
                        }
                    }
                }

                return (previewHandlerObj as IPreviewHandler);
            }
            //This occurs for certain Previews where there is no preview handler (example msg files without outlook)
            catch (COMException)
            {
            }
            //This occurs in the case of trying to create a handler on a file that is not accessible due to user rights (example C:/pagefile.sys)
            catch (IOException)
            {
            }

            return null;
        }
    }

    /// <summary>
    /// Adapts a .NET Stream to the COM IStream interface over a private MemoryStream copy. Read,
    /// Seek, Stat and Write work on that copy; every other member throws NotSupportedException,
    /// which COM callers receive as a failing HRESULT.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    public class StreamWrapper : IStream
    {
        private Stream innerStream;

        /// <summary>
        /// Takes ownership of setInnerStream: it copies everything from that stream's current
        /// position to its end through a 16384-byte buffer, then closes it. The copy is then
        /// rewound to 0 so the first Read starts at the beginning. The whole content stays in
        /// memory for the wrapper's lifetime.
        /// </summary>
        public StreamWrapper(Stream setInnerStream)
        {
            //Fix for attachment previews, we keep getting ArgumentException on Read when reading directly from the attachment wrapper, my theory right now 
            //is that the base stream does not support position which is a nessesary provider for read (we keep seeking to the end of the inner stream)
            //so solution for now it to just do a copy of the property stream into a memory stream that supports the operations we need.
            innerStream = new System.IO.MemoryStream();
            setInnerStream.CopyTo(innerStream, 16384);
            setInnerStream.Close();
            innerStream.Position = 0;
        }

        #region IStream Members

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

        /// <summary>
        /// Reads up to cb bytes into pv from the current position. The real count goes out through
        /// pcbRead when the caller supplies that pointer; at the end of the copy the count is 0.
        /// </summary>
        public void Read(byte[] pv, int cb, IntPtr pcbRead)
        {
            long bytesRead = innerStream.Read(pv, 0, cb);
            if (pcbRead != IntPtr.Zero)
                Marshal.WriteInt32(pcbRead, (int)bytesRead);
        }

        public void Revert()
        {
            throw new NotSupportedException();
        }

        public void Seek(long dlibMove, int dwOrigin, IntPtr plibNewPosition)
        {
            // The cast relies on the COM seek origins set, current and end matching SeekOrigin's
            // Begin, Current and End values. The new absolute position is written back only when
            // plibNewPosition is not null.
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
            // Only size, type and name are filled; the name is empty unless the inner stream is a
            // FileStream.
            statStg = new System.Runtime.InteropServices.ComTypes.STATSTG();
            statStg.cbSize = innerStream.Length;
            statStg.type = 2; // 2=STGTY_STREAM (IStream)
            statStg.pwcsName = innerStream is FileStream ? ((FileStream)innerStream).Name : String.Empty;
        }

        public void UnlockRegion(long libOffset, long cb, int dwLockType)
        {
            throw new NotSupportedException();
        }

        public void Write(byte[] pv, int cb, IntPtr pcbWritten)
        {
            // Writes go to the memory copy only and never reach the source file; the full cb is
            // reported as written.
            innerStream.Write(pv, 0, cb);
            if (pcbWritten != IntPtr.Zero)
                Marshal.WriteInt32(pcbWritten, cb);
        }

        #endregion
    }
}
