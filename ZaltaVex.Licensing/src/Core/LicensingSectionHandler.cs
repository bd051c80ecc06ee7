/*
 * Turns a configuration section into a LicenseSettings object. The section's own attributes are
 * read first: defaultTimeout sets TimeoutMilliseconds, isWebGarden sets ProxyEnabled and
 * pingInterval sets ProductName. The child elements are then read in document order. Each
 * defaultProxy child builds the Proxy through Toolbox, and each mapi child adds entries to Values,
 * taken either from a registry key or from its attributes. Parsing is strict: an unknown attribute
 * or element, or a value that cannot be parsed, throws ConfigurationErrorsException. Anything
 * already written to the settings by then stays written.
 */
namespace ZaltaVex.Licensing.Core
{
    using System;
    using System.Configuration;
    using System.Net;
    using System.Xml;
    using Microsoft.Win32;

    /// <summary>
    /// Implements the legacy section-handler interface, so the object that Create returns is what
    /// the configuration system hands back for this section.
    /// </summary>
    public sealed class LicensingSectionHandler : IConfigurationSectionHandler
    {
        /// <summary>
        /// Every path that returns gives back the same settings object. Later attributes and
        /// elements overwrite the scalar properties and the Proxy, while Values only ever has
        /// entries added to it.
        /// </summary>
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
                    // Only FormatException is caught here. A value outside the int range, such as
                    // 3000000000, raises OverflowException, which leaves unwrapped. Example: "
                    // 5000 " is trimmed and stored as 5000.
                    try
                    {
                        // Surrounding whitespace is trimmed before parsing.
                        settings.TimeoutMilliseconds = int.Parse(attribute.Value.Trim());
                    }
                    catch (FormatException exception)
                    {
                        // The original parse error is kept as the inner exception, and the section
                        // node is attached for location.
                        throw new ConfigurationErrorsException($"The value {attribute.Value} of configuration setting {"defaultTimeout"} could not be converted. It must be an {"integer"}.", exception, section);
                    }
                }
                else if (name == "isWebGarden")
                {
                    // Example: " True " gives true, while "1" or "yes" throws FormatException and
                    // is wrapped below.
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
                    // Stored exactly as written, without the trimming that the two settings above
                    // apply.
                    settings.ProductName = attribute.Value;
                }
                else
                {
                    // Raised at the first unknown attribute, so settings from attributes earlier
                    // in the section have already been applied.
                    throw new ConfigurationErrorsException($"The <{attribute.Name}> attribute was not expected within the <{"LicensingReliability"}> element.", section);
                }
            }
            // Child elements are read only after all of the section's attributes, in document
            // order.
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
                    // Each recognised attribute fills one local: enabled fills url, proxyaddress
                    // fills userName, bypassonlocal fills hostname and hostname fills password.
                    // XML forbids repeated attributes, so each local is set at most once.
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
                            // This error attaches the whole section, not the defaultProxy node.
                            throw new ConfigurationErrorsException($"The <{proxyAttribute.Name}> attribute was not expected within the <{"defaultProxy"}> element.", section);
                        }
                    }
                    // The split runs only when the hostname attribute was absent.
                    if ((hostname == null) && (url != null))
                    {
                        // The local hostname is the one filled from bypassonlocal, so the split
                        // happens only when bypassonlocal is absent and enabled is present.
                        // SplitUserName overwrites both url and hostname, deriving both from the
                        // enabled value.
                        Toolbox.SplitUserName(url, out url, out hostname);
                    }
                    // The arguments go in the order password, url, userName, hostname. A proxy is
                    // built even from an element with no attributes, with all four arguments null.
                    settings.Proxy = Toolbox.MakeWebProxy(password, url, userName, hostname);
                }
                else if (node.Name == "mapi")
                {
                    // components and configurationKey exclude each other, whichever comes first;
                    // the second one raises the error.
                    string configuredServer = null;
                    // key holds the components value, until the uninstall branch below may replace
                    // it with a registry value.
                    string key = null;
                    string configurationKey = null;
                    foreach (XmlAttribute mapiAttribute in node.Attributes)
                    {
                        string attributeName = mapiAttribute.Name;
                        if (attributeName == "server")
                        {
                            // Only server is trimmed; components and configurationKey are kept
                            // exactly as written.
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
                        // Example: <mapi components="x"/> fails here, because neither server nor
                        // configurationKey is given.
                        throw new ConfigurationErrorsException($"The <{"mapi"}> element requires that the {"server"} attribute is specified.", node);
                    }
                    if ((configuredServer != null) && ((key == null) && (configurationKey == null)))
                    {
                        // Example: <mapi server="smtp"/> fails here. When server and
                        // configurationKey are both given, the registry branch is taken and server
                        // acts as a name filter.
                        throw new ConfigurationErrorsException($"The <{"mapi"}> element requires that the {"components"} attribute is specified.", node);
                    }
                    // Registry access and Values.Add run inside this try, so their failures reach
                    // the wrapping catch below.
                    try
                    {
                        if (configurationKey != null)
                        {
                            // The scope is created before the key is opened and is disposed after
                            // the key is closed, because nested using blocks dispose the innermost
                            // first.
                            using (ScopedHandle scope = new ScopedHandle())
                            {
                                using (RegistryKey registryKey = Toolbox.GetRegistryKey(configurationKey, false))
                                {
                                    if (registryKey != null)
                                    {
                                        // Example with server "smtp": "SMTP:1" is stored under
                                        // "SMTP" and "smtpHost" under "smtpHost", keeping the
                                        // value name's own letter case, while "pop" is skipped. A
                                        // server given as spaces trims to an empty string, which
                                        // matches every value name.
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
                                // The registry path opened here is the components text itself.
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
                                // A default value that was found is stored under the server name
                                // in place of the components text.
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
                        // This error attaches the whole section, not the mapi node that failed.
                        throw new ConfigurationErrorsException("An error occurred while reading the <mapi> setting.", error, section);
                    }
                }
                else
                {
                    // Any child element other than defaultProxy or mapi is rejected.
                    throw new ConfigurationErrorsException($"The <{node.Name}> element was not expected.", node);
                }
            }
            // With no child elements, only the attribute settings have been applied.
            return settings;
        }
    }
}
