/*
 * Sends one message to one recipient, with at most one attachment, through the Simple MAPI
 * MAPISendMail call. SendMail fills the message struct and copies the recipient and file structs
 * into unmanaged buffers that the message points to. It then calls the native function and frees
 * those buffers. Attachment bytes, when given, go to a temporary file so that MAPI can read them
 * from disk. A nonzero MAPI result, a COMException or a missing file gives false instead of an
 * exception.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;

namespace ZaltaVex.Licensing.v5
{
    internal sealed class MapiMailer
    {
        private MapiMailer()
        {
        }

        [SuppressUnmanagedCodeSecurity]
        private static class MapiNative
        {
            /// <summary>
            /// These structs mirror the Simple MAPI recipient, file and message structures field by
            /// field, so their field order must not change. String fields are marshalled as
            /// pointers to ANSI text.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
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
            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
            public struct MapiFile
            {
                internal uint Reserved;
                internal int Flags;
                internal int Position; // -1 unrestricted
                [MarshalAs(UnmanagedType.LPStr)]
                internal string PathName;
                [MarshalAs(UnmanagedType.LPStr)]
                internal string FileName;
                internal int Reserved2;
            }
            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
            public struct MapiMessage
            {
                internal uint Reserved;
                [MarshalAs(UnmanagedType.LPStr)]
                internal string Subject;
                [MarshalAs(UnmanagedType.LPStr)]
                internal string Body;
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
            /// <summary>
            /// The parameters are the session handle, the parent window handle, the message, the
            /// flags and a reserved value. Passing zero for the session lets MAPI open a temporary
            /// one.
            /// </summary>
            [DllImport("mapi32", EntryPoint = "MAPISendMail", CharSet = CharSet.Ansi, SetLastError = true)]
            public static extern int MAPISendMail(IntPtr p0, IntPtr p1, ref MapiMessage p2, int p3, int p4);
        }
        [System.Security.SecuritySafeCritical()]
        public static bool SendMail(string to, string from, string subject, string body, string attachmentName, byte[] attachmentData)
        {
            try
            {
                MapiNative.MapiMessage message = new MapiNative.MapiMessage();
                message.Reserved = 0;
                message.Subject = subject;
                message.Body = body;
                message.MessageType = null;
                message.DateReceived = null;
                message.ConversationId = null;
                message.Flags = 0;
                message.Originator = IntPtr.Zero;
                message.RecipientCount = 0;
                message.Recipients = IntPtr.Zero;
                message.FileCount = 0;
                message.Files = IntPtr.Zero;

                MapiNative.MapiRecipient recipient = new MapiNative.MapiRecipient();
                recipient.Reserved = 0; // unresolved
                recipient.RecipientClass = 1; // to
                recipient.Name = to;
                // The SMTP: prefix gives an explicit address type together with the address.
                recipient.Address = "SMTP:" + to;
                recipient.EntryIdSize = 0;
                recipient.EntryId = IntPtr.Zero;

                int recipientSize = Marshal.SizeOf(recipient);
                // The message refers to its recipients by pointer, so the struct is copied into a
                // fresh unmanaged block. False is passed because the block holds no earlier
                // structure to free.
                message.Recipients = Marshal.AllocHGlobal(recipientSize);
                message.RecipientCount = 1;
                Marshal.StructureToPtr(recipient, message.Recipients, false);


                if (null != attachmentName)
                {
                    MapiNative.MapiFile file = new MapiNative.MapiFile();
                    file.Reserved = 0;
                    file.Flags = 0;
                    file.Position = -1;
                    // FileName is the name shown in the message, while PathName is the file that
                    // MAPI actually reads.
                    file.FileName = Path.GetFileName(attachmentName);

                    string tempPath;
                    file.Reserved2 = 0;
                    // With data, GetTempFileName creates an empty file, and FileMode.Create then
                    // overwrites it with the bytes. Without data, attachmentName itself is the
                    // file to attach, resolved against the current directory.
                    if (null != attachmentData)
                    {
                        tempPath = Path.GetTempFileName();
                        file.PathName = tempPath;
                        using (FileStream stream = new FileStream(tempPath, FileMode.Create, FileAccess.Write, FileShare.None))
                        {
                            stream.Write(attachmentData, 0, attachmentData.Length);
                        }
                    }
                    else
                        file.PathName = Path.GetFullPath(attachmentName);

                    message.Files = Marshal.AllocHGlobal(Marshal.SizeOf(file));
                    Marshal.StructureToPtr(file, message.Files, false);
                    message.FileCount = 1;
                }

                // 0x1 is MAPI_LOGON_UI and 0x8 is MAPI_DIALOG. So the mail program may prompt for
                // logon, and it shows the message for the user to edit and send.
                const int flags = 0x00000001 + 0x00000008;
                int result = MapiNative.MAPISendMail(IntPtr.Zero, IntPtr.Zero, ref message, flags, 0);

                // This is read straight after the call, because with SetLastError=true the native
                // error is kept only until the next call that sets it.
                int hr = Marshal.GetHRForLastWin32Error();
                // Throws only for a negative code; a positive MAPI code (the user cancelled, or the
                // mail program failed) is returned as false below, once the buffers are freed.
                Marshal.ThrowExceptionForHR(result);
                if (0 != hr)
                    Marshal.ThrowExceptionForHR(Marshal.GetLastWin32Error());

                // DestroyStructure frees the ANSI strings that StructureToPtr allocated for the
                // string fields. Only after that is the block itself freed.
                Marshal.DestroyStructure(message.Recipients, typeof(MapiNative.MapiRecipient));
                Marshal.FreeHGlobal(message.Recipients);
                if (IntPtr.Zero != message.Files)
                {
                    Marshal.DestroyStructure(message.Files, typeof(MapiNative.MapiFile));
                    Marshal.FreeHGlobal(message.Files);
                }
                if (0 != result)
                    return false;
            }
            catch(COMException)
            {
                // These failures reach the caller as false rather than as exceptions.
                return false;
            }
            catch (FileNotFoundException)
            {
                return false;
            }

            return true;
        }
    }
}
