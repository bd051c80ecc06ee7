/*
 * Defines a licensing limit that ends a beta: when its Peek check fails, Validate may show a form
 * once, reports a low-severity error and returns Invalid. Its settings round-trip through XML
 * attributes, and CreatePanel builds the form page from them. Two event-argument classes carry
 * change details. Check holds static argument guards and stack-walking tests of who called a
 * method; its assembly test uses strong-name verification and a shared cache of accepted assembly
 * names.
 */
using System;
using System.Xml;
using System.Reflection;
using System.ComponentModel;
using System.Windows.Forms;

namespace ZaltaVex.Licensing.v5
{
    /// <summary>
    /// Limit that passes validation to its base while Peek allows the beta to continue, and
    /// otherwise blocks it with a message or an update page.
    /// </summary>
    [Serializable, LimitEditor("BetaLimitEditor", 
        Category="Super Form Limits", 
        IconResource = "asmres://ZaltaVex.Licensing.GarrovelAddIn.v5/ZaltaVex.Licensing.GarrovelAddIn.v5.Resources.Limits.Beta.png")]
	public class BetaLimit : SuperFormLimit
	{
        /// <summary>
        /// Set by Validate after it shows the form, and never cleared in this class, so
        /// ResolveDefaultShouldShowForm gives false from then on for this instance.
        /// </summary>
        internal bool formShown;
        internal string  updateLocation;
        internal bool browseUpdateEnabled;
        internal string messageText;
        /// <summary>
        /// Starts true for a new instance, but ReadFromXml sets it false when the attribute is
        /// missing.
        /// </summary>
        internal bool showFormEnabled = true;

        #region Constructors
		public BetaLimit()
		{
		}
		#endregion		
        #region Public and Protected Properties
        public class PageIds
        {
            public const string Default = "DEFAULT";
        }
        public string UpdateUrl
        {
            get { return this.updateLocation; }
            // Asserts writability first, then raises OnChanged only when the value really differs;
            // setting the same URL again fires nothing.
            set 
            {
                this.AssertNotReadOnly();
                if(this.updateLocation != value)
                {
                    // Runs before the assignment, so if this call throws, the previous URL stays
                    // in place.
                    UriValidator.bwo(value, true);
                    this.updateLocation = value;
                    this.OnChanged(Dispatch.StringTable.alk(1229));
                }
            }
        }

        public bool BrowseUpdate
        {
            get { return this.browseUpdateEnabled; }
            set 
            {
                this.AssertNotReadOnly();
                if(this.browseUpdateEnabled != value)
                {
                    this.browseUpdateEnabled = value;
                    this.OnChanged(Dispatch.StringTable.alk(1230));
                }
            }
        }
        public string Message
        {
            get { return this.messageText; }
            set 
            {
                this.AssertNotReadOnly();
                if(this.messageText != value) 
                {
                    this.messageText = value;
                    this.OnChanged(Dispatch.StringTable.alk(858));
                }
            }
        }
        public bool ShouldShowForm
        {
            get { return this.showFormEnabled; }
            set 
            {
                this.AssertNotReadOnly();
                if(this.showFormEnabled != value)
                {
                    this.showFormEnabled = value;
                    this.OnChanged(Dispatch.StringTable.alk(748));
                }
            }
        }
        #endregion

        #region Form Events & Overridables

		public override string Description
		{
			get
			{
                return StringFormatter.bwt(Dispatch.StringTable.alk(1231), new object[0]);
			}
		}

		public override string Name
		{
			get
			{
                return Dispatch.StringTable.alk(579);
			}
		}

        /// <summary>
        /// Forces the limit to count as GUI whenever the form is enabled; otherwise the base class
        /// decides.
        /// </summary>
        public override bool IsGui
        {
            get
            {
                if(this.showFormEnabled) return true;
                return base.IsGui;
            }
        }
        /// <summary>
        /// The first line returns the base result when the beta can continue. Every other path ends
        /// in Invalid after reporting exactly one Low-severity error.
        /// </summary>
        public override ValidationResult Validate(SecureLicenseContext context)
        {
            if(this.CanContinueBeta(context)) return base.Validate (context);
            // The form page id passed here is the same one CreatePanel handles itself.
            // CanSkipFailureReport is set only when the form was actually shown.
            if(this.ResolveShouldShowForm(context) && context.CanShowWindowsForm)
            {
                this.ShowForm(context, Dispatch.StringTable.alk(629));
                context.CanSkipFailureReport = true;
                this.formShown = true;
            }
            // A non-null messageText wins even when it is empty. Otherwise the text depends on
            // whether an update URL exists, and that URL is passed as an extra argument.
            if(this.messageText != null)
            {
                context.ReportError(this.messageText, this, ErrorSeverity.Low);
            }
            else if(this.updateLocation == null)
            {
                context.ReportError(Dispatch.StringTable.alk(1225), this, null, ErrorSeverity.Low);
            }
            else
            {
                context.ReportError(Dispatch.StringTable.alk(1226), this, null, ErrorSeverity.Low, this.updateLocation);
            }
		    return ValidationResult.Invalid;
        }

        /// <summary>
        /// Gives false once Validate has shown the form, so by default the form is offered at most
        /// once per instance.
        /// </summary>
        protected override bool ResolveDefaultShouldShowForm(SecureLicenseContext context)
        {
            return this.showFormEnabled && !this.formShown;
        }
        #endregion

        /// <summary>
        /// Each boolean is true only when its attribute equals the same string-table value that
        /// WriteToXml writes, so a missing attribute reads as false. The URL is XML-decoded, while
        /// the message is taken as is.
        /// </summary>
        protected override bool ReadFromXml(XmlReader reader)
        {
            this.browseUpdateEnabled = reader.GetAttribute(Dispatch.StringTable.alk(1227)) == Dispatch.StringTable.alk(83);
            this.showFormEnabled = reader.GetAttribute(Dispatch.StringTable.alk(699)) == Dispatch.StringTable.alk(83);
            this.updateLocation = Toolbox.XmlDecode(reader.GetAttribute(Dispatch.StringTable.alk(1228)));
            this.messageText = reader.GetAttribute(Dispatch.StringTable.alk(458));
            // The limit's own attributes are read first; if the base read fails, child limits are
            // not read at all.
            if(!base.ReadFromXml(reader)) return false;
            return base.ReadChildLimits(reader);
        }

        /// <summary>
        /// Writes only non-null strings and true flags. A false flag is left out, which ReadFromXml
        /// turns back into false.
        /// </summary>
        protected override bool WriteToXml(XmlWriter writer, LicenseSaveType signing)
        {
            Check.NotNull(writer, Dispatch.StringTable.alk(20));
            if(this.updateLocation != null)
            {
                // Encoded here to match the Toolbox.XmlDecode call in ReadFromXml.
                writer.WriteAttributeString(Dispatch.StringTable.alk(1228), Toolbox.XmlEncode(this.updateLocation));
            }
            if(this.browseUpdateEnabled)
            {
                writer.WriteAttributeString(Dispatch.StringTable.alk(1227), Dispatch.StringTable.alk(83));
                    
            }
            if(this.showFormEnabled)
            {
                writer.WriteAttributeString(Dispatch.StringTable.alk(699), Dispatch.StringTable.alk(83));
            }
            if(this.messageText != null)
            {
                writer.WriteAttributeString(Dispatch.StringTable.alk(458), this.messageText);
            }
            return base.WriteToXml(writer, signing);
        }
        /// <summary>
        /// Handles its own page only when no custom form is registered for that id. Every other
        /// page, and a page with a custom form, goes to the base class.
        /// </summary>
        protected override SuperFormPanel CreatePanel(string pageId, SecureLicenseContext context)
        {
            if(Dispatch.SerializationReader.axk(this.CustomForms, pageId) == null && pageId == Dispatch.StringTable.alk(629))
            {
                // Browsing needs both the flag and a URL. With both set, the panel shows the
                // resolved URL instead of a message.
                if(this.browseUpdateEnabled && this.updateLocation != null)
                {
                    return new InfoPanel(new Uri(Toolbox.ResolveUrl(this.updateLocation, context)), null);
                }
                string message = this.messageText;
                // Unlike Validate, this treats an empty message like a missing one. For example,
                // with messageText "" and no URL, Validate reports "" but the panel shows the
                // formatted default text.
                if(message == null || message.Length == 0)
                {
                    if(this.updateLocation == null)
                    {
                        message = StringFormatter.bwt(Dispatch.StringTable.alk(1225), new object[0]);
                    }
                    else
                    {
                        message = StringFormatter.bwt(Dispatch.StringTable.alk(1226), new object[] { this.updateLocation });
                    }
                }
                // The URL is resolved even when it is null, and passed along with the message.
                return new InfoPanel(message, Toolbox.ResolveUrl(this.updateLocation, context));
            }
            return base.CreatePanel(pageId, context);
        }

        /// <summary>
        /// Only Invalid and NeedsUser stop the beta; any other Peek result lets Validate defer to
        /// the base class.
        /// </summary>
        public bool CanContinueBeta(SecureLicenseContext context)
        {
            PeekResult res = this.Peek(context);
            if(res == PeekResult.Invalid || res == PeekResult.NeedsUser) return false;
            return true;
        }

    }

    /// <summary>
    /// Describes a change by name and element, plus optional collection details and a stack that
    /// belongs to this instance.
    /// </summary>
    public class ChangeEventArgs : EventArgs
    {
        internal string changeName;
        internal object changeElement, changeItem;
        internal CollectionChangeAction changeAction;
        /// <summary>
        /// Created once per instance. BubbleStack has no setter, so callers can push and pop
        /// entries but cannot swap the stack.
        /// </summary>
        internal System.Collections.Stack bubbleEntries = new System.Collections.Stack();
        
		/// <summary>
		/// Leaves the item null and the action at its zero value, which is none of the named
		/// members Add, Remove or Refresh.
		/// </summary>
		public ChangeEventArgs(string name, object element)
		{
			this.changeName = name;
			this.changeElement = element;
		}

		public ChangeEventArgs(string name, object element, 
            object item, System.ComponentModel.CollectionChangeAction action)
		{
			this.changeName = name;
			this.changeElement = element;
			this.changeItem = item;
			this.changeAction = action;
		}


        public string Name
        {
            get 
            {
                return this.changeName;
            }
            set
            {
                this.changeName = value;
            }
        }

        public object Element
        {
            get
            {
                return this.changeElement;
            }
            set
            {
                this.changeElement = value;
            }
        }

		public object CollectionItem
		{
			get
			{
				return this.changeItem;
			}
            set
            {
                this.changeItem = value;
            }
		}

		public CollectionChangeAction CollectionAction
		{
			get
			{
				return this.changeAction;
			}
            set
            {
                this.changeAction = value;
            }
		}
        
        public System.Collections.Stack BubbleStack
        {
            get
            {
                return this.bubbleEntries;
            }
        }
       	
    }

    /// <summary>
    /// Holds only static members; the private constructor blocks instances, and the attribute hides
    /// the class from editor member lists.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class Check
    {
        /// <summary>
        /// Full names of assemblies already accepted by CalledByAssembly, shared by all callers so
        /// each one is verified once.
        /// </summary>
        internal static System.Collections.ArrayList trustedAssemblies = new System.Collections.ArrayList();
        [System.Runtime.InteropServices.DllImport("mscoree", EntryPoint="StrongNameSignatureVerification",
            CharSet=System.Runtime.InteropServices.CharSet.Unicode)]
        private static extern int VerifyStrongNameLegacy(string filePath, [System.Runtime.InteropServices.In]int inFlags, out int outFlags);

        /// <summary>
        /// Same native entry point as above, loaded from clr; Crc picks between the two by runtime
        /// version.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("clr", EntryPoint="StrongNameSignatureVerification",
            CharSet=System.Runtime.InteropServices.CharSet.Unicode)]
        private static extern int VerifyStrongName(string filePath, [System.Runtime.InteropServices.In]int inFlags, out int outFlags);

        private Check()
        {
        }

        public static void NotNull(object value, string name, string details)
        {
            if(value == null) throw new System.ArgumentNullException(name, details);
        }

        public static void NotNull(object value, string name)
        {
            Check.NotNull(value, name, null);
        }

        /// <summary>
        /// An empty string also raises ArgumentNullException rather than ArgumentException.
        /// </summary>
        public static void NotNullOrEmpty(string value, string name, string details)
        {
            if(value == null || value.Length == 0) throw new System.ArgumentNullException(name, details);
        }

        public static void NotNullOrEmpty(string value, string name)
        {
            Check.NotNullOrEmpty(value, name, null);
        }

        /// <summary>
        /// Strict bound: GreaterThan(5, 5, "n") throws, while GreaterThanEqual(5, 5, "n") passes.
        /// </summary>
        public static void GreaterThan(int value, int minValue, string name)
        {
            if(value <= minValue) throw new System.ArgumentOutOfRangeException(name, value, null);
        }

        public static void GreaterThanEqual(int value, int minValue, string name)
        {
            if(value < minValue) throw new System.ArgumentOutOfRangeException(name, value, null);
        }

        public static void LessThan(int value, int maxValue, string name)
        {
            if(value >= maxValue) throw new System.ArgumentOutOfRangeException(name, value, null);
        }

        public static void LessThanEqual(int value, int maxValue, string name)
        {
            if(value > maxValue) throw new System.ArgumentOutOfRangeException(name, value, null);
        }

        
        /// <summary>
        /// mb2 is the method that called Check, and mb1 is the first different method below it. The
        /// result compares only mb1's type; for example, if B.Run calls A.Foo and A.Foo calls this,
        /// the result is true only for typeof(B).
        /// </summary>
        public static bool CalledByType(System.Type type)
        {
            var stackTrace = new System.Diagnostics.StackTrace(1, false);
            MethodBase mb2;
            var mb1 = GetStackUserMethod(stackTrace, out mb2);
            if(mb1 == null || mb1.ReflectedType == null) return false;
            if(mb2 == null || mb2.ReflectedType == null) return false;
            return(type.Equals(mb1.ReflectedType));
        }

        /// <summary>
        /// True when the caller's caller is declared in the same reflected type as the caller.
        /// </summary>
        public static bool CalledByThisType()
        {
            var stackTrace = new System.Diagnostics.StackTrace(1, false);
            MethodBase mb2;
            var mb1 = GetStackUserMethod(stackTrace, out mb2);
            if(mb1 == null || mb1.ReflectedType == null) return false;
            if(mb2 == null || mb2.ReflectedType == null) return false;
            return(mb2.ReflectedType.Equals(mb1.ReflectedType));
        }

        public static bool CalledByAssembly(System.Reflection.Assembly asm)
        {
			// When Toolbox.dxc is true, the check passes without walking the stack.
			if(Toolbox.dxc) return true;
            var stackTrace = new System.Diagnostics.StackTrace(1, false);
            MethodBase mb2;
            var mb1 = GetStackUserMethod(stackTrace, out mb2);
            if(mb1 == null || mb1.ReflectedType == null) return false;
            if(mb2 == null || mb2.ReflectedType == null) return false;
            // The caller's caller must come from asm. Only then is asm accepted, either from the
            // cache or because it has no public key token or its strong-name signature verifies.
            if(asm != mb1.Module.Assembly) return false;
            
            if(Check.trustedAssemblies.Contains(asm.FullName)) return true;
            var name = Toolbox.GetAssemblyName(asm);
            var publicKeyToken = name.GetPublicKeyToken();
            if((publicKeyToken == null || publicKeyToken.Length == 0) || Check.Crc(asm.Location))
            {
                Check.trustedAssemblies.Add(asm.FullName);
                return true;
            }
            return false;

        }
        public static  bool CheckCalledByThisAssembly()
        {
            // GetCallingAssembly gives the assembly of the method that called this one, so the
            // test asks whether that method's own caller shares its assembly.
            return Check.CalledByAssembly(Assembly.GetCallingAssembly());
        }
        /// <summary>
        /// The first loop skips frames whose reflected type is Check and keeps the first other
        /// method as m2. The second loop skips frames of that same method, such as recursion, and
        /// returns the first frame that differs in type, name, abstractness or parameter types. Any
        /// missing frame or method returns null.
        /// </summary>
        static MethodBase GetStackUserMethod(System.Diagnostics.StackTrace s, out MethodBase m2)
        {
            var checkType = typeof(Check);
            int l1 = 0;
            m2 = null;
            for(; l1 < s.FrameCount; l1++)
            {
                var sf = s.GetFrame(l1);
                if(sf == null) return null;
                m2 = sf.GetMethod();
                if(m2 == null || m2.ReflectedType == null) return null;
                if(m2.ReflectedType != checkType) break;
                m2 = null;
            }
            if(m2 == null) return null;
            l1++;

            for(; l1 < s.FrameCount; l1++)
            {
                var sf = s.GetFrame(l1);
                if(sf == null) return null;
                var mb = sf.GetMethod();
                if(mb == null || mb.ReflectedType == null) return null;
                if(m2.ReflectedType != mb.ReflectedType || 
                    m2.Name != mb.Name)
                {
                    return mb;
                }
                if(m2.IsAbstract)
                {
                    if(!mb.IsAbstract)
                    {
                        return mb;
                    }
                }
                else
                {
                    if(mb.IsAbstract) return mb;
                    var m2Params = m2.GetParameters();
                    var mbParams = mb.GetParameters();
                    if((m2Params == null && mbParams == null)) return mb;
                    if(mbParams != null)
                    {
                        if(m2Params == null) return mb;
                        // Only the shared leading parameters are compared; a frame that matches on
                        // all of them counts as the same method and is skipped.
                        for(int i = 0; i < mbParams.Length;i++)
                        {
                            if(i >= m2Params.Length) break;
                            if(m2Params[i].ParameterType != mbParams[i].ParameterType)
                               return mb;
                        }
                    }
                }
            }
            return null;
        }
        
        /// <summary>
        /// Returns true only when the native call sets its out flag to 1; the call's return value
        /// is not checked.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        public static bool Crc(string path)
        {
            int pwzVerify;
            // Runtimes with major version 2 or lower use the mscoree export; later ones use clr.
            if(Environment.Version.Major <= 2) 
            {
                Check.VerifyStrongNameLegacy(path, 1, out pwzVerify);
            }
            else
            {
                Check.VerifyStrongName(path, 1, out pwzVerify);
            }
            return pwzVerify == 1;
        }
    }

    public class CollectionEventArgs : EventArgs
	{
        internal object eventElement;
        internal CollectionChangeAction eventAction;

		/// <summary>
		/// Leaves the element null and the action at its zero value.
		/// </summary>
		public CollectionEventArgs()
		{
		}

		public CollectionEventArgs(CollectionChangeAction action, object element)
		{
			this.eventElement = element;
			this.eventAction = action;
		}

		public object Element
		{
			get
			{
				return this.eventElement;
			}
            set
            {
			    this.eventElement = value;
            }
		}

		public CollectionChangeAction Action
		{
			get
			{
				return this.eventAction;
			}
			set
			{
				this.eventAction = value;
			}
		}
    }
}
