namespace ZaltaVex.Licensing.Core
{
    using System;
    using System.Collections;
    using System.Collections.Specialized;
    using System.Configuration;
    using System.IO;
    using System.Net;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Security;
    using System.Security.Cryptography;
    using System.Xml;
    using Microsoft.Win32;

    internal sealed class LicenseSettings
    {
        internal bool ProxyEnabled;
        internal IWebProxy Proxy;
        internal NameValueCollection Values;
        internal int TimeoutMilliseconds;
        internal string ProductName;

        public LicenseSettings()
        {
            // Keys are compared case-insensitively, so "Smtp" and "SMTP" share one entry. Adding
            // an existing key appends another value under it rather than replacing the first.
            this.Values = new NameValueCollection(new CaseInsensitiveHashCodeProvider(), new CaseInsensitiveComparer());
            // 0x1d4c0 is 120000 milliseconds, so the timeout defaults to two minutes unless
            // defaultTimeout overrides it.
            this.TimeoutMilliseconds = 0x1d4c0;
        }
    }

    /// <summary>
    /// Rijndael whose generated keys and IVs, and any key or IV left null when a transform is
    /// created, come from one shared RNGCryptoServiceProvider.
    /// </summary>
    internal class RandomKeyRijndael : Rijndael
    {
        internal static readonly RNGCryptoServiceProvider RandomGenerator = new RNGCryptoServiceProvider();

        public RandomKeyRijndael()
        {
        }

        public override void GenerateIV()
        {
            // BlockSizeValue is in bits, so a 128-bit block gives a 16-byte IV.
            base.IVValue = new byte[base.BlockSizeValue / 8];
            RandomGenerator.GetBytes(base.IVValue);
        }

        public override void GenerateKey()
        {
            // KeySizeValue is in bits, so a 256-bit key gives 32 bytes.
            base.KeyValue = new byte[base.KeySizeValue / 8];
            RandomGenerator.GetBytes(base.KeyValue);
        }

        public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV)
        {
            return ExecuteMethod(rgbKey, base.ModeValue, rgbIV, base.FeedbackSizeValue, 1);
        }

        public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV)
        {
            return ExecuteMethod(rgbKey, base.ModeValue, rgbIV, base.FeedbackSizeValue, 0);
        }

        /// <summary>
        /// encryptDecrypt is 0 for an encryptor and 1 for a decryptor, and it is passed through as
        /// the constructor's last argument.
        /// </summary>
        private ICryptoTransform ExecuteMethod(byte[] rgbKey, CipherMode mode, byte[] rgbIV, int feedBackSize, int encryptDecrypt)
        {
            // A null key is replaced by fresh random bytes of the current key size.
            if (rgbKey == null)
            {
                rgbKey = new byte[base.KeySizeValue / 8];
                RandomGenerator.GetBytes(rgbKey);
            }
            // ECB uses no IV, so none is made for it. Every other mode gets a random IV when none
            // is given.
            if ((mode != CipherMode.ECB) && (rgbIV == null))
            {
                rgbIV = new byte[base.BlockSizeValue / 8];
                RandomGenerator.GetBytes(rgbIV);
            }
            Type type = typeof(RijndaelManagedTransform);
            // The transform constructor is not public, so it is found by reflection.
            ConstructorInfo[] constructors = type.GetConstructors(BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (ConstructorInfo info in constructors)
            {
                ParameterInfo[] parameters = info.GetParameters();
                // Only a constructor with exactly seven parameters of these types, in this order,
                // is used.
                if (((parameters != null) && (parameters.Length == 7)) && (((parameters[0].ParameterType == typeof(byte[])) && (parameters[1].ParameterType == typeof(CipherMode))) && ((parameters[2].ParameterType == typeof(byte[])) && (parameters[3].ParameterType == typeof(int)))) && (((parameters[4].ParameterType == typeof(int)) && (parameters[5].ParameterType == typeof(PaddingMode))) && (parameters[6].ParameterType.ToString() == "System.Security.Cryptography.RijndaelManagedTransformMode")))
                {
                    return (info.Invoke(new object[] { rgbKey, mode, rgbIV, base.BlockSizeValue, feedBackSize, base.PaddingValue, encryptDecrypt }) as ICryptoTransform);
                }
            }
            // Reached only when no non-public constructor matches the signature above.
            throw new NotSupportedException();
        }
    }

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

    public sealed class LicensingSectionHandler : IConfigurationSectionHandler
    {
        public object Create(object parent, object configContext, XmlNode section)
        {
            // A parent LicenseSettings is reused and filled in place rather than copied.
            LicenseSettings settings = (parent is LicenseSettings) ? (parent as LicenseSettings) : new LicenseSettings();
            // With no section, the parent or the defaults come back unchanged.
            if (section == null)
            {
                return settings;
            }
            // Attribute names are matched case-sensitively, and any unknown attribute is rejected.
            foreach (XmlAttribute attribute in section.Attributes)
            {
                string name = attribute.Name;
                if (name == "defaultTimeout")
                {
                    try
                    {
                        // Surrounding whitespace is trimmed before parsing.
                        settings.TimeoutMilliseconds = int.Parse(attribute.Value.Trim());
                    }
                    catch (FormatException exception)
                    {
                        throw new ConfigurationErrorsException($"The value {attribute.Value} of configuration setting {"defaultTimeout"} could not be converted. It must be an {"integer"}.", exception, section);
                    }
                }
                else if (name == "isWebGarden")
                {
                    try
                    {
                        // bool.Parse accepts "true" or "false" in any letter case.
                        settings.ProxyEnabled = bool.Parse(attribute.Value.Trim());
                    }
                    catch (FormatException formatException)
                    {
                        throw new ConfigurationErrorsException($"The value {attribute.Value} of configuration setting {"isWebGarden"} could not be converted. It must be an {"boolean"}.", formatException, section);
                    }
                }
                else if (name == "pingInterval")
                {
                    settings.ProductName = attribute.Value;
                }
                else
                {
                    throw new ConfigurationErrorsException($"The <{attribute.Name}> attribute was not expected within the <{"LicensingReliability"}> element.", section);
                }
            }
            foreach (XmlNode node in section.ChildNodes)
            {
                // Comments, text and whitespace between elements are skipped.
                if (node.NodeType != XmlNodeType.Element)
                {
                    continue;
                }
                // Each defaultProxy element builds a new proxy, so the last one in the section
                // wins.
                if (node.Name == "defaultProxy")
                {
                    string url = null;
                    string userName = null;
                    string password = null;
                    string hostname = null;
                    foreach (XmlAttribute proxyAttribute in node.Attributes)
                    {
                        string attributeName = proxyAttribute.Name;
                        if (attributeName == "enabled")
                        {
                            if (proxyAttribute.Value != null)
                            {
                                url = proxyAttribute.Value.Trim();
                            }
                        }
                        else if (attributeName == "proxyaddress")
                        {
                            if (proxyAttribute.Value != null)
                            {
                                userName = proxyAttribute.Value.Trim();
                            }
                        }
                        else if (attributeName == "bypassonlocal")
                        {
                            if (proxyAttribute.Value != null)
                            {
                                hostname = proxyAttribute.Value.Trim();
                            }
                        }
                        else if (attributeName == "hostname")
                        {
                            if (proxyAttribute.Value != null)
                            {
                                password = proxyAttribute.Value.Trim();
                            }
                        }
                        else
                        {
                            throw new ConfigurationErrorsException($"The <{proxyAttribute.Name}> attribute was not expected within the <{"defaultProxy"}> element.", section);
                        }
                    }
                    // The split runs only when the hostname attribute was absent.
                    if ((hostname == null) && (url != null))
                    {
                        Toolbox.SplitUserName(url, out url, out hostname);
                    }
                    settings.Proxy = Toolbox.MakeWebProxy(password, url, userName, hostname);
                }
                else if (node.Name == "mapi")
                {
                    // components and configurationKey exclude each other, whichever comes first;
                    // the second one raises the error.
                    string configuredServer = null;
                    string key = null;
                    string configurationKey = null;
                    foreach (XmlAttribute mapiAttribute in node.Attributes)
                    {
                        string attributeName = mapiAttribute.Name;
                        if (attributeName == "server")
                        {
                            configuredServer = mapiAttribute.Value.Trim();
                        }
                        else if (attributeName == "components")
                        {
                            if (configurationKey != null)
                            {
                                throw new ConfigurationErrorsException($"You cannot specify values for both {mapiAttribute.Name} and {"configurationKey"} within the LicensingReliability/{"mapi"} element.", section);
                            }
                            key = mapiAttribute.Value;
                        }
                        else if (attributeName == "configurationKey")
                        {
                            if (key != null)
                            {
                                throw new ConfigurationErrorsException($"You cannot specify values for both {mapiAttribute.Name} and {"components"} within the LicensingReliability/{"mapi"} element.", section);
                            }
                            configurationKey = mapiAttribute.Value;
                        }
                        else
                        {
                            throw new ConfigurationErrorsException($"The <{mapiAttribute.Name}> attribute was not expected within the <{"mapi"}> element.", section);
                        }
                    }
                    // Either server or configurationKey is required. A server without
                    // configurationKey also needs components.
                    if ((configuredServer == null) && (configurationKey == null))
                    {
                        throw new ConfigurationErrorsException($"The <{"mapi"}> element requires that the {"server"} attribute is specified.", node);
                    }
                    if ((configuredServer != null) && ((key == null) && (configurationKey == null)))
                    {
                        throw new ConfigurationErrorsException($"The <{"mapi"}> element requires that the {"components"} attribute is specified.", node);
                    }
                    try
                    {
                        if (configurationKey != null)
                        {
                            using (ScopedHandle scope = new ScopedHandle())
                            {
                                using (RegistryKey registryKey = Toolbox.GetRegistryKey(configurationKey, false))
                                {
                                    if (registryKey != null)
                                    {
                                        foreach (string valueName in registryKey.GetValueNames())
                                        {
                                            // With no server every value is taken. Otherwise the
                                            // server is a case-insensitive prefix: "smtp" matches
                                            // "SMTP:1" and "smtpHost".
                                            if ((configuredServer == null) || (string.Compare(valueName, 0, configuredServer, 0, configuredServer.Length, true) == 0))
                                            {
                                                // Values that are not strings are skipped.
                                                string value = registryKey.GetValue(valueName) as string;
                                                if (value != null)
                                                {
                                                    // The part before the first colon is the key, so
                                                    // "smtp:backup" is added under "smtp" beside any
                                                    // value already stored there.
                                                    int index = valueName.IndexOf(':');
                                                    if (index == -1)
                                                    {
                                                        settings.Values.Add(valueName, value);
                                                    }
                                                    else
                                                    {
                                                        settings.Values.Add(valueName.Substring(0, index), value);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (key.EqualsIgnoreCase("uninstall"))
                        {
                            // For "uninstall", the key's default (unnamed) value replaces
                            // components. If the key is missing or that value is not a string,
                            // nothing is added.
                            using (ScopedHandle uninstallScope = new ScopedHandle())
                            {
                                using (RegistryKey uninstallKey = Toolbox.GetRegistryKey(key, false))
                                {
                                    if (uninstallKey != null)
                                    {
                                        key = uninstallKey.GetValue(null) as string;
                                    }
                                    else
                                    {
                                        key = null;
                                    }
                                }
                            }
                            if (key != null)
                            {
                                settings.Values.Add(configuredServer, key);
                            }
                        }
                        else
                        {
                            // components is stored under the server name as given.
                            settings.Values.Add(configuredServer, key);
                        }
                    }
                    catch (ConfigurationException)
                    {
                        // Configuration errors raised above pass through unchanged. Any other
                        // failure is wrapped with the section attached.
                        throw;
                    }
                    catch (Exception error)
                    {
                        throw new ConfigurationErrorsException("An error occurred while reading the <mapi> setting.", error, section);
                    }
                }
                else
                {
                    // Any child element other than defaultProxy or mapi is rejected.
                    throw new ConfigurationErrorsException($"The <{node.Name}> element was not expected.", node);
                }
            }
            return settings;
        }
    }
}
