namespace ZaltaVex.Licensing.Core
{
    using System;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Security;

    /// <summary>
    /// Static-only helper; the private constructor prevents instances.
    /// </summary>
    internal sealed class MapiMailer
    {
        private MapiMailer()
        {
        }

        [SecuritySafeCritical]
        public static bool SendMail(string recipientName, string sender, string subject, string body, string fileName, byte[] fileData)
        {
            try
            {
                MapiNative.MapiMessage message;
                MapiNative.MapiFile structure;
                // A struct local must have every field assigned before it can be passed by ref or
                // marshaled as a whole.
                message.Reserved = 0;
                message.Subject = subject;
                message.NoteText = body;
                message.MessageType = null;
                message.DateReceived = null;
                message.ConversationId = null;
                message.Flags = 0;
                message.Originator = IntPtr.Zero;
                message.RecipientCount = 0;
                message.Recipients = IntPtr.Zero;
                message.FileCount = 0;
                message.Files = IntPtr.Zero;
                MapiNative.MapiRecipient recipient;
                recipient.Reserved = 0;
                // In Simple MAPI, 1 is MAPI_TO, a primary recipient.
                recipient.RecipientClass = 1;
                recipient.Name = recipientName;
                recipient.Address = string.Format("uuids:{0}", recipientName);
                recipient.EntryIdSize = 0;
                recipient.EntryId = IntPtr.Zero;
                int size = Marshal.SizeOf(recipient);
                message.Recipients = Marshal.AllocHGlobal(size);
                message.RecipientCount = 1;
                // The buffer was just allocated and holds no earlier structure, so there is
                // nothing to delete first.
                Marshal.StructureToPtr(recipient, message.Recipients, false);
                // With a null fileName no attachment is added and fileData is ignored.
                if (fileName != null)
                {
                    structure.Reserved = 0;
                    structure.Flags = 0;
                    // -1 leaves the attachment's position in the body unspecified.
                    structure.Position = -1;
                    // Only the file-name part is shown as the attachment name, whichever path is
                    // attached.
                    structure.FileName = Path.GetFileName(fileName);
                    structure.FileType = 0;
                    if (fileData != null)
                    {
                        // Simple MAPI attaches files by path, so in-memory data is first written
                        // to a temporary file.
                        string path = Path.GetTempFileName();
                        structure.PathName = path;
                        using (FileStream stream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None))
                        {
                            stream.Write(fileData, 0, fileData.Length);
                        }
                    }
                    else
                    {
                        // Without fileData the named file is attached from disk, resolved against
                        // the current directory.
                        structure.PathName = Path.GetFullPath(fileName);
                    }
                    message.Files = Marshal.AllocHGlobal(Marshal.SizeOf(structure));
                    Marshal.StructureToPtr(structure, message.Files, false);
                    message.FileCount = 1;
                }
                // Flags 9 is MAPI_LOGON_UI | MAPI_DIALOG: the user may be asked to log on, and the
                // compose dialog is shown.
                int result = MapiNative.MapiSendMail(IntPtr.Zero, IntPtr.Zero, ref message, 9, 0);
                // Read at once, since SetLastError is on and later interop calls can overwrite the
                // value.
                int lastWin32Error = Marshal.GetLastWin32Error();
                GC.KeepAlive(result);
                if (lastWin32Error != 0)
                {
                    GC.KeepAlive(Marshal.GetLastWin32Error());
                }
                // Frees the recipient and attachment buffers allocated above, with their strings.
                Marshal.DestroyStructure(message.Recipients, typeof(MapiNative.MapiRecipient));
                Marshal.FreeHGlobal(message.Recipients);
                if (message.Files != IntPtr.Zero)
                {
                    Marshal.DestroyStructure(message.Files, typeof(MapiNative.MapiFile));
                    Marshal.FreeHGlobal(message.Files);
                }
                // A nonzero MAPI code means the user cancelled or the mail was not sent.
                if (result != 0)
                {
                    return false;
                }
            }
            catch (COMException)
            {
                return false;
            }
            catch (FileNotFoundException)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Skips the unmanaged-code permission stack walk on calls into mapi32.
        /// </summary>
        [SuppressUnmanagedCodeSecurity]
        private sealed class MapiNative
        {
            private MapiNative()
            {
            }

            /// <summary>
            /// CharSet.Ansi matches the LPStr fields of the structures passed in.
            /// </summary>
            [DllImport("mapi32", SetLastError=true, CharSet=CharSet.Ansi, EntryPoint="MAPISendMail")]
            public static extern int MapiSendMail(IntPtr session, IntPtr uiParam, ref MapiMessage message, int flags, int reserved);

            /// <summary>
            /// Field order follows the native Simple MAPI message layout; reordering fields changes
            /// what mapi32 reads.
            /// </summary>
            public struct MapiMessage
            {
                internal uint Reserved;
                [MarshalAs(UnmanagedType.LPStr)]
                internal string Subject;
                [MarshalAs(UnmanagedType.LPStr)]
                internal string NoteText;
                [MarshalAs(UnmanagedType.LPStr)]
                internal string MessageType;
                [MarshalAs(UnmanagedType.LPStr)]
                internal string DateReceived;
                [MarshalAs(UnmanagedType.LPStr)]
                internal string ConversationId;
                internal uint Flags;
                internal IntPtr Originator;
                internal uint RecipientCount;
                internal IntPtr Recipients;
                internal uint FileCount;
                internal IntPtr Files;
            }

            public struct MapiRecipient
            {
                internal uint Reserved;
                internal uint RecipientClass;
                [MarshalAs(UnmanagedType.LPStr)]
                internal string Name;
                [MarshalAs(UnmanagedType.LPStr)]
                internal string Address;
                internal uint EntryIdSize;
                internal IntPtr EntryId;
            }

            public struct MapiFile
            {
                internal uint Reserved;
                internal int Flags;
                internal int Position;
                [MarshalAs(UnmanagedType.LPStr)]
                internal string PathName;
                [MarshalAs(UnmanagedType.LPStr)]
                internal string FileName;
                internal int FileType;
            }
        }
    }
}
