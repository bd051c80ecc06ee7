/*
 * Builds a LicensingSettings object from a licensing configuration section, reusing the parent
 * section's object when there is one so child sections layer over it. Attributes on the section
 * element set the default public key, signing key and product. Child elements set a web proxy or
 * add features, given directly, read from a registry key's value names, or read from a registry
 * key's default value. An unrecognized attribute or element, or a value that fails to parse,
 * raises ConfigurationErrorsException.
 */
using System;
using System.Configuration;
using System.Xml;
using Microsoft.Win32;

namespace ZaltaVex.Licensing.v5
{
	/// <summary>
	/// Reads config settings from app.config file.
	/// </summary>
	public sealed class LicensingSectionHandler : IConfigurationSectionHandler 
	{
		public LicensingSectionHandler () 
		{
		}

		/// <summary>
		/// Creates the licensing settings from the configuration section.
		/// </summary>
		/// <param name="parent">the configuration settings in a corresponding parent configuration section.</param>
		/// <param name="section">
		/// The XmlNode that contains the configuration information from the configuration file. Provides direct access to the XML contents of the configuration section.
		/// </param>
		/// <returns>The LicensingSettings object.</returns>
		public Object Create(Object parent, Object configContext, XmlNode section) 
		{
			// The parent object is reused by reference, so values set below are written onto it; a
			// parent of any other type is ignored.
			LicensingSettings coll = parent is LicensingSettings ? (LicensingSettings)parent : new LicensingSettings();
			// A null section returns the parent's settings, or fresh defaults, unchanged.
			if (section == null)
				return coll;
			foreach (XmlAttribute att in section.Attributes) {
				switch (att.Name) {
					case "publicKey":
						try {
							// Only a FormatException is wrapped with the section node; other
							// exceptions from parsing propagate as they are.
							coll.DefaultPublicKey = PublicKey.Parse(att.Value);
						}
						catch (FormatException ex) {
							throw new ConfigurationErrorsException(
								Res.GetString("InvalidConfigurationValue", att.Value, "publicKey", "PublicKey.Parse"), 
								ex, section);
						}
						break;
					case "signingKey":
						try {
							coll.DefaultSigningKey = SigningKey.Parse(att.Value);
						}
						catch (FormatException ex) {
							throw new ConfigurationErrorsException(
								Res.GetString("InvalidConfigurationValue", att.Value, "signingKey", "PrivateKey.Parse"), 
								ex, section);
						}
						break;
					case "product":
						coll.DefaultProductGuid = att.Value;
						break;
					default:
						// Any attribute other than these three aborts the whole section.
						throw new ConfigurationErrorsException(Res.GetString("UnrecognizedConfigurationElement", att.Name, "licensing"), section);
				}
			}

			foreach (XmlNode node in section.ChildNodes) {
				// Comments, text and whitespace nodes are skipped.
				if (node.NodeType != XmlNodeType.Element)
					continue;
				switch (node.Name) {
					case "webProxy":
						string CredentialUserName = null, CredentialPassword = null, CredentialDomain = null, Address = null;
						foreach (XmlAttribute att in node.Attributes) {
							switch (att.Name) {
								case "address":
									if (att.Value != null)
										Address = att.Value;
									break;
								case "bypassList":
									// The bypassList value is kept in CredentialDomain and so
									// reaches MakeWebProxy in the domain position.
									if (att.Value != null)
										CredentialDomain = att.Value;
									break;
								case "userName":
									if (att.Value != null)
										CredentialUserName = att.Value;
									break;
								case "password":
									if (att.Value != null)
										CredentialPassword = att.Value;
									break;
								default:
									throw new ConfigurationErrorsException(Res.GetString("UnrecognizedConfigurationElement", att.Name, "webProxy"), section);
							}
						}
						// SplitUserName is tried only when no domain was set by an attribute.
						if (CredentialDomain == null && CredentialUserName != null)
						{
							Toolbox.SplitUserName(CredentialUserName, out CredentialUserName, out CredentialDomain);
						}
						// A later webProxy element replaces an earlier one.
						coll.DefaultWebProxy = Toolbox.MakeWebProxy(Address, CredentialUserName, CredentialPassword, CredentialDomain);
						break;
					case "feature":
						string featureId = null;
						string RegistryBase, Method;
						RegistryBase = Method = null;
						foreach (XmlAttribute att in node.Attributes) {
							switch (att.Name) {
								case "id":
									featureId = att.Value;
									break;
								case "registryBase":
									// registryBase and external exclude each other; the check
									// fires on whichever of the two appears second.
									if (Method != null)
										throw new ConfigurationErrorsException(Res.GetString("FeatureOverloadError", att.Name, "external", "feature"), section);
									RegistryBase = att.Value;
									break;
								case "external":
									if (RegistryBase != null)
										throw new ConfigurationErrorsException(Res.GetString("FeatureOverloadError", att.Name, "registryBase", "feature"), section);
									Method = att.Value;
									break;
								default:
									throw new ConfigurationErrorsException(Res.GetString("UnrecognizedConfigurationElement", att.Name, "feature"), section);
							}
						}
						// The id may be left out only with registryBase, which then imports every
						// value name of the key.
						if (featureId == null && RegistryBase == null)
							throw new ConfigurationErrorsException(Res.GetString("ConfigurationMissingElements", "id", "feature"), node);
						if (featureId != null && Method == null && RegistryBase == null)
							throw new ConfigurationErrorsException(Res.GetString("ConfigurationMissingElements", "external", "feature"), node);
						try {
							if (RegistryBase != null) {
								using (new ComApartmentScope()) {
									using(RegistryKey RegBase = Toolbox.GetRegistryKey(RegistryBase, false)) {
										if (RegBase != null) {
											foreach (string s in RegBase.GetValueNames()) {
												// A case-insensitive prefix match. For example, id
												// "Report" matches the value names "report:pro" and
												// "ReportX", but not "Rep".
												if (featureId == null || String.Compare(s, 0, featureId, 0, featureId.Length, true) == 0) {
													string value = RegBase.GetValue(s) as string;
													if (value != null) {
														// Only string values are used. The key is the name
														// before the first colon, so "report:pro" is stored
														// as "report".
														int pos = s.IndexOf(':');
														if (pos == -1)
															coll.DefaultFeatures.Add(s, value);
														else
															coll.DefaultFeatures.Add(s.Substring(0, pos), value);
													}
												}
											}
										}
									}
								}
								// Moves on to the next child node, skipping the other feature
								// branches.
								continue;
							}
							else if (Method.StartsWith("registry:")) {
								// The whole "registry:" string is passed to GetRegistryKey. The
								// key's default value becomes the feature value, and a missing key
								// or a non-string value leaves the feature unadded.
								using (new ComApartmentScope()) {
									using (RegistryKey key = Toolbox.GetRegistryKey(Method, false)) {
										if (key != null)
											Method = key.GetValue(null) as string;
										else
											Method = null;
									}
								}
								if (Method != null)
									coll.DefaultFeatures.Add(featureId, Method);
							}
							else 
								coll.DefaultFeatures.Add(featureId, Method);
						}
						catch (ConfigurationException) {
							// Configuration exceptions are rethrown unchanged so they are not
							// wrapped a second time; any other failure is wrapped with the section
							// node.
							throw;
						}
						catch (Exception ex) {
							throw new ConfigurationErrorsException(Res.GetString("ConfigurationElementValue"), ex, section);
						}
						break;
					default:
						throw new ConfigurationErrorsException(Res.GetString("UnrecognizedConfigurationElement", node.Name), node);
				}
			}
			return coll;
		}
	}
}
