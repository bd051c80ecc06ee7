/*
 * Defines two license limits for web applications and their placement enum. DomainNameLimit lets
 * validation or grant through only when the current request host matches one of its stored domain
 * patterns; outside a web request it always passes the host check. HtmlBrandedLimit, when granted
 * during a web request, expands its HTML template with license, support and theme values and hands
 * it to the context for rendering at the chosen HtmlLocation. Both limits save their settings with
 * WriteToXml and restore them with ReadFromXml; reading passes child Limit elements to
 * ReadChildLimit and skips unknown elements.
 */
using System;
using System.Collections.Specialized;
using System.Xml;
using System.ComponentModel;
using System.Globalization;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Win32;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices.ComTypes;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.Hosting;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Schema;
using ZaltaVex.Licensing.v5;
using System.Net.Security;
using System.Collections.Generic;

namespace ZaltaVex.Licensing.v5
{
    /// <summary>
    /// The LimitEditor attribute names the editor, category and icon for this limit; the class
    /// itself restricts a license to request hosts that match its patterns.
    /// </summary>
    [Serializable]
    [LimitEditor("DomainNameLimitEditor",
        Category = "Web Limits",
		IconResource = "asmres://ZaltaVex.Licensing.DlxAddIn.v5/ZaltaVex.Licensing.DlxAddIn.v5.Resources.Limits.Domain.png")]
    public class DomainNameLimit : Limit
    {
        /// <summary>
        /// Holds the host patterns; the constructor hooks its Changed event so edits surface as
        /// changes to "Domains".
        /// </summary>
        internal StringCollection _domains = new StringCollection();

        /// <summary>
        /// allow constructor
        /// </summary>
        public DomainNameLimit()
        {
            // Every collection change is forwarded to OnCollectionChanged under the property name
            // "Domains".
            _domains.Changed += new CollectionEventHandler(_OnCollectionChanged);
        }

        private void _OnCollectionChanged(object sender, CollectionEventArgs e)
        {
            OnCollectionChanged(sender, "Domains", e);
        }

        /// <summary>
        /// Gets a <see cref="StringCollection"/> of domains that are valid for the license.  URL wild cards (* and ?) and regular expresssions are allowed.
        /// </summary>
        public StringCollection Domains
        {
            get { return _domains; }
        }

        /// <inheritdoc/>
        public override string Description
        {
            get { return LicenseLocale.D("Limits", "Domain", "Description"); }
        }

        /// <inheritdoc/>
        public override string Name
        {
            get { return "DomainName"; }
        }

        /// <inheritdoc/>
        protected override bool WriteToXml(XmlWriter writer, LicenseSaveType signing) {
            _domains.WriteToXml(writer, null, "Domains", "Domain");
            return true;
        }

        /// <inheritdoc/>
        protected override bool ReadFromXml(XmlReader reader) {
            // Clearing first makes a read replace the current patterns instead of appending to
            // them.
            _domains.Clear();
            // An empty element has no children, so it is consumed and the read succeeds with an
            // empty pattern list.
            if(reader.IsEmptyElement) {
                reader.Read();
                return true;
            }
            // Steps past the start tag into the children; the loop handles each child element, and
            // the first non-element node, such as the closing tag, is consumed and ends the loop.
            reader.Read();
            while(!reader.EOF) {
                if(reader.NodeType == XmlNodeType.Element)
                    switch(reader.LocalName) {
                        case "Domains":
                            // The loop continues without its own Read, so this call must move the
                            // reader past the Domains element.
                            _domains.ReadFromXml(reader, null, "Domains", "Domain", false);
                            continue;
                        case "Limit":
                            // A failing child limit aborts the whole read with false.
                            if(!ReadChildLimit(reader))
                                return false;
                            continue;
                        default:
                            // Unknown elements are skipped together with their whole subtree.
                            reader.Skip();
                            continue;
                    }
                else {
                    reader.Read();
                    break;
                }
            }

            return true;
        }

        /// <inheritdoc/>
        public override ValidationResult Validate(SecureLicenseContext context) {
            // The host check comes first, so a mismatching host never reaches the base checks; it
            // reports a "Limit" error carrying the host and returns Invalid.
            if(IsDomainValid(context))
                return base.Validate(context);
            context.ReportError("Limit", this, context.HttpRequest.Url.Host);
            return ValidationResult.Invalid;
        }

        /// <inheritdoc/>
        public override ValidationResult Granted(SecureLicenseContext context) {
            if(IsDomainValid(context))
                return base.Granted(context);
            context.ReportError("Limit", this, context.HttpRequest.Url.Host);
            return ValidationResult.Invalid;
        }

        /// <summary>
        /// Returns true for any non-web call; for a web request it returns true on the first
        /// pattern that matches the request host, so an empty Domains list rejects every web
        /// request.
        /// </summary>
        public bool IsDomainValid(SecureLicenseContext context) {
            if(!Toolbox.IsWebRequest)
                return true;
            string host = context.HttpRequest.Url.Host;
            foreach(string pattern in _domains)
                if(CompareDomain(host, pattern))
                    return true;
            return false;
        }

        protected static bool CompareDomain(string name, string match) {
            // An exact match, ignoring case under the invariant culture, succeeds without building
            // a regex.
            if(string.Compare(name, match, true, CultureInfo.InvariantCulture) == 0)
                return true;
            string pattern = null;
            if(match[0] == '#')
                pattern = match.Substring(1);
            else
                pattern = '^' + match.Replace(".", "[.]").Replace("*", ".*").Replace("?", ".") + '$';
            // IgnoreCase keeps the regex path case-insensitive, like the exact comparison above.
            return Regex.IsMatch(name, pattern, RegexOptions.IgnoreCase);
        }

        /// <inheritdoc/>
        internal protected override void MakeReadOnly() {
            // Freezes the pattern list together with the base limit.
            base.MakeReadOnly();
            _domains.MakeReadOnly();
        }
    }

    /// <summary>
    /// The LimitEditor attribute names the editor, category and icon for this limit; the class
    /// injects template HTML into the page when the license is granted.
    /// </summary>
    [Serializable]
    [LimitEditor("HtmlLimitEditor", 
        Category = "Web Limits",
		IconResource = "asmres://ZaltaVex.Licensing.DlxAddIn.v5/ZaltaVex.Licensing.DlxAddIn.v5.Resources.Limits.Html.png")]
    public class HtmlBrandedLimit : Limit
    {
        /// <summary>
        /// Gets a list of valid format variables that can be used in <see cref="Html"/> and are automatically resolved.
        /// </summary>
        public static readonly string[] TemplateVariables = new string[] { 
            "LimitId", "LicenseId", "SerialNumber", "Url", "ProfileHash", "HelpPhone", "HelpEmail", "Website",
            "TextTopLeftColor", "TextTopRightColor", "TextTopGradEndColor", 
            "TextBottomLeftColor", "TextBottomRightColor", "TextBottomGradEndColor", 
            "BorderTopLeftColor", "BorderTopRightColor", "BorderTopGradEndColor", 
            "BorderBottomLeftColor", "InstanceId"
        }; 

        /// <summary>
        /// Raw template text; it may be null, in which case no Html element is written.
        /// </summary>
        internal string _html;
        /// <summary>
        /// Inline is the default, and only a non-Inline value is written to XML.
        /// </summary>
        internal HtmlLocation _location = HtmlLocation.Inline;

        public HtmlBrandedLimit() {
        }

        /// <summary>
        /// Gets or sets the HTML that will displayed to the end user when the license is granted.
        /// </summary>
        /// <remarks>
        /// <para>You can use the tags from the <c>superform</c> XML namespace to display fromatted information.  You 
        /// should reference the XML namespace in the HTML.
        /// </para>
        /// </remarks>
        public string Html {
            get { return _html; }
            set {
                // Changes are refused once the limit is read-only, and OnChanged fires only when
                // the value actually differs.
                AssertNotReadOnly();
                if(_html != value)
                {
                    _html = value;
                    OnChanged("Html");
                }
            }
        }

        /// <inheritdoc/>
        public override string Description
        {
            get { return LicenseLocale.D("Limits", "HtmlBranded", "Description"); }
        }

        /// <inheritdoc/>
        public override string Name
        {
            get { return "HtmlBranded"; }
        }

        /// <summary>
        /// Gets or sets where on the screen the HTML should be displayed.
        /// </summary>
        public HtmlLocation HtmlLocation {
            get { return _location; }
            set {
                AssertNotReadOnly();
                if(_location != value)
                {
                    _location = value;
                    OnChanged("HtmlLocation");
                }
            }
        }

        /// <inheritdoc/>
        public override ValidationResult Granted(SecureLicenseContext context) {
            // Outside a web request this goes straight to the base check. If no control is found,
            // web service requests pass, while other requests report a low-severity "HtmlBranded"
            // error and return its result. If a control is found, attaching the HTML must succeed.
            if(Toolbox.IsWebRequest)
            {
                Control control = context.FindWebControl();
                if(control == null)
                {
                    if(!context.IsWebServiceRequest)
                        return context.ReportError("HtmlBranded", this, null, ErrorSeverity.Low);
                }
                else if(!AttachAspNetForm(context))
                    return ValidationResult.Invalid;
            }
            return base.Validate(context);
        }

        /// <summary>
        /// Adds the HTML to the forms visual tree so that the HTML control renders the HTML
        /// at the location given by <see cref="HtmlLocation"/>.
        /// </summary>
        /// <param name="context">Is a <see cref="SecureLicenseContext"/> object that specifies information about the current
        /// license validation or grant operation.</param>
        protected bool AttachAspNetForm(SecureLicenseContext context) {
            Control form = context.FindWebControl();
            string html = _html;
            HttpContext httpContext = context.GetHttpContext();
            string url = httpContext == null ? null : httpContext.Request.Url.ToString();
            int licenseParam = url.IndexOf("dlxlimit");
            if(licenseParam > -1)
            {
                int next = url.IndexOf('&', licenseParam);
                if(url[licenseParam - 1] == '&' || url[licenseParam - 1] == '?')
                    licenseParam--;
                if(next == -1)
                    url = url.Substring(0, licenseParam);
                else
                    url = url.Remove(licenseParam, next - licenseParam);
            }
            // Picks '?' or '&' depending on whether a query string remains after the removal.
            if(url.IndexOf('?') == -1)
                url = url + "?dlxlimit=" + LimitId;
            else
                url = url + "&dlxlimit=" + LimitId;
            // The URL is HTML-encoded because it is substituted into HTML; passing false makes the
            // real support information be used.
            string[] variables = MakeTemplateVariables(context, HttpUtility.HtmlEncode(url), false);
            // The values come back in the same order as TemplateVariables, so each name lines up
            // with its value by index.
            html = TemplateFormatter.Format(html, TemplateVariables, variables);

            // The result of RenderHtml, which places the expanded HTML under LimitId at _location
            // in the found control, becomes the method's result.
            return context.RenderHtml(html, LimitId, form, _location, false);
        }

        /// <summary>
        /// Builds values in TemplateVariables order; when sample is true, fixed placeholder
        /// website, phone and email values replace the context's support information.
        /// </summary>
        public string[] MakeTemplateVariables(SecureLicenseContext context, string url, bool sample)
        {
            string website = sample ? "http://localhost/website/" : context.SupportInfo.Website; 
            if(website != null)
            {
                int protocolIndex = website.IndexOf(Uri.SchemeDelimiter);
                if(protocolIndex == -1)
                    website = "http://" + website;
                website = Toolbox.ResolveUrl(website, context).ToString();
            }
            SuperFormTheme safetyTheme = License.LicenseFile.SuperFormTheme;
            // When the license file has no theme, one built from the default base color is used,
            // so the color values always have a source.
            if(safetyTheme == null)
            {
                safetyTheme = new SuperFormTheme(SuperFormTheme.DefaultBaseColor);
            }
            // The position of each entry must match its name in TemplateVariables, so adding a
            // variable means adding a value at the same index. Each color is looked up in the
            // theme's Colors by a group name and a list of keys, then passed through FormatColor.
            string[] variables =  new string[] { 
                LimitId, License.LicenseId, License.SerialNumber, url, MachineProfile.Profile.Hash, 
                sample ? "888-888-8888" : context.SupportInfo.Phone, sample ? "yourname@yourdomain.com" : context.SupportInfo.Email, 
                website,
                Toolbox.FormatColor(safetyTheme.Colors["Text", new string[] { "TopLeft", "BottomRight", "Horizontal", "TopRight", "BottomLeft"}]),                      // TextTopLeftColor
                Toolbox.FormatColor(safetyTheme.Colors["Border", new string[] { "BottomLeft", "TopRight"}]),                                                             // TextTopRightColor
                Toolbox.FormatColor(safetyTheme.Colors["Text", new string[] { "Horizontal", "BottomLeft", "TopLeft", "TopRight"}]),                                      // TextTopGradEndColor 

                Toolbox.FormatColor(safetyTheme.Colors["Text", new string[] { "BottomRight", "TopLeft", "BottomRight", "Horizontal", "TopRight", "BottomLeft"}]),        // TextBottomLeftColor
                Toolbox.FormatColor(safetyTheme.Colors["Text", new string[] { "BottomLeft", "BottomLeft", "TopRight"}]),                                                 // TextBottomRightColor
                Toolbox.FormatColor(safetyTheme.Colors["Text", new string[] { "Horizontal", "Horizontal", "TopLeft", "TopRight"}]),                                      // TextBottomGradEndColor

                Toolbox.FormatColor(safetyTheme.Colors["Border", new string[] { "TopRight", "BottomLeft", "Horizontal"}]),                                               // BorderTopLeftColor
                Toolbox.FormatColor(safetyTheme.Colors["Border", new string[] { "BottomLeft", "TopRight", "TopLeft", "TopRight"}]),                                      // BorderTopRightColor
                Toolbox.FormatColor(safetyTheme.Colors["Border", new string[] { "Horizontal", "TopLeft", "BottomRight", "Horizontal", "TopRight", "BottomLeft"}]),       // BorderTopGradEndColor

                Toolbox.FormatColor(safetyTheme.Colors["Border", new string[] { "BottomRight", "BottomLeft", "TopRight" }]),                                             // BorderBottomLeftColor
                TemplateFormatter.CreateInstanceId(context)
            };    
            return variables;
        }

        /// <inheritdoc/>
        protected override bool WriteToXml(XmlWriter writer, LicenseSaveType signing) {
            // ReadFromXml treats a missing attribute as Inline, so omitting the default still
            // round-trips correctly.
            if(_location != HtmlLocation.Inline)
                writer.WriteAttributeString("HtmlLocation", ((int)_location).ToString());
            // A null template writes no element; ReadFromXml resets _html to null first, so an
            // absent element reads back as null.
            if(_html != null)
            {
                writer.WriteStartElement("Html");
                writer.WriteString(_html);
                writer.WriteEndElement();
            }
            return true;
        }

        /// <inheritdoc/>
        protected override bool ReadFromXml(XmlReader reader) {
            _html = null;
            // The attribute has to be read while the reader is still on the limit's start tag,
            // before the Read calls below move it.
            string attr = reader.GetAttribute("HtmlLocation");
            if(attr != null)
                _location = (HtmlLocation)Toolbox.FastParseInt32(attr);
            else
                _location = HtmlLocation.Inline;

            if(reader.IsEmptyElement) {
                reader.Read();
                return true;
            }
            reader.Read();
            while(!reader.EOF) {
                if(reader.NodeType == XmlNodeType.Element)
                    switch(reader.LocalName) {
                        case "Html":
                            // Steps into the Html element, reads its text, then moves past its
                            // closing tag, leaving the reader on the next sibling for the loop.
                            reader.Read();
                            _html = reader.ReadString();
                            reader.Read();
                            continue;
                        case "Limit":
                            if(!ReadChildLimit(reader))
                                return false;
                            continue;
                        default:
                            reader.Skip();
                            continue;
                    }
                else {
                    reader.Read();
                    break;
                }
            }

            return true;
        }
    }

    /// <summary>
    /// Specifies where on the screen an HTML control should display when the operation is granted.
    /// </summary>
    public enum HtmlLocation
    {
        /// <summary>
        /// Allows only one control to be used.
        /// </summary>
        Top = 0,
        /// <summary>
        /// Allows only one control to be used.
        /// </summary>
        Bottom = 1,
        /// <summary>
        /// Can be used multiple times on forms.
        /// </summary>
        Inline = 2

    }

}
