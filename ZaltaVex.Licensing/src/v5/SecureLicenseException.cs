namespace ZaltaVex.Licensing.v5 {
	using System;
	using System.Resources;
	using System.Reflection;
	using System.Text;
	using System.Runtime.Serialization;
	using System.Collections.Specialized;
	using System.Diagnostics;
	using System.Globalization;

	/// <summary>Provides a richer exception class which provides detailed information about the error that just occurred, validation runs, etc.</summary>
	[
	Serializable
	]
	public partial class SecureLicenseException : Exception,ISerializable
	{
		// *** SERIALIZABLE DATA. If you add or change any of these fields, you must update
		// *** GetObjectData and the deserialization constructor.
		
		/// <summary>The message string for this exception</summary>
		private string _message;

		/// <summary>The default resource table used to look up messages</summary>
		internal static readonly StaticResources FallbackResources = new StaticResources (msgre);

		/// <summary>A detailed message explaining how to resolve this problem. Can be pretty lengthy.</summary>
		internal string detailedMessage;

		/// <summary>Any arguments to the exception.</summary>
		internal readonly object[] Arguments;

		/// <summary>The error key</summary>
		internal readonly string ErrorKey;

		/// <summary>Name-value pairs that are generated from <see cref="Arguments"/>. The keys are 
		/// named after the parameter number in <see cref="Arguments"/></summary>
		internal readonly NameValueCollection Details = new NameValueCollection ();

		internal readonly ValidationRecordCollection RecordStore = new ValidationRecordCollection ();

		/// <summary>The error severity of the exception</summary>
		internal readonly ErrorSeverity SeverityLevel = ErrorSeverity.Normal;

		/// <summary>Creates a new SecureLicenseException</summary>
		public SecureLicenseException() : base ()
		{
		}

		/// <summary>Creates a new SecureLicenseException with the given errorId and severity</summary>
		/// <param name="errorId">The errorId of the exception</param>
		/// <param name="innerException">The original cause of this exception, if the cause was an exception</param>
		/// <param name="severity">The severity of the exception</param>
		/// <param name="args">An array of arguments for this exception. If a resource string is found using
		/// <paramref name="errorId"/>, this list of objects will be inserted into the value using
		/// format instructions (ie {0}, {1}, etc).
		/// </param>
		public SecureLicenseException (string errorId, Exception innerException, ErrorSeverity severity, params object[] args) : base (null, innerException)
		{
			// The message starts out equal to the key on purpose, because MessageUpdated only
			// resolves text while the two are still equal.
			this._message = errorId;
			
			this.ErrorKey = errorId;
			this.Arguments = args;
			this.SeverityLevel = severity;
			MessageUpdated ();
		}

		/// <inheritdoc cref="SecureLicenseException(string,System.Exception,ZaltaVex.Licensing.v5.ErrorSeverity,object[])"/>
		public SecureLicenseException (string errorId, Exception innerException, params object[] args) : this (errorId, innerException, ErrorSeverity.Normal, args)
		{
		}

		/// <inheritdoc cref="SecureLicenseException(string,System.Exception,ZaltaVex.Licensing.v5.ErrorSeverity,object[])"/>
		public SecureLicenseException (string errorId, Exception innerException) : this (errorId, innerException, ErrorSeverity.Normal)
		{
		}

		/// <inheritdoc cref="SecureLicenseException(string,System.Exception,ZaltaVex.Licensing.v5.ErrorSeverity,object[])"/>
		public SecureLicenseException (string errorId, params object[] args) : this (errorId, null, ErrorSeverity.Normal, args)
		{
		}

		/// <inheritdoc cref="SecureLicenseException(string,System.Exception,ZaltaVex.Licensing.v5.ErrorSeverity,object[])"/>
		public SecureLicenseException (string errorId) : this (errorId, null, ErrorSeverity.Normal)
		{
		}
		
		#region ISerializable implementation
		
		/// <summary>Serialization info</summary>
		/// <param name="info">Serialization information</param>
		/// <param name="context">Serialization context</param>
		[System.Security.SecurityCritical]
		[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
		public override void GetObjectData (SerializationInfo info, StreamingContext context)
		{
			if (info == null) return;
			
			// Resolves the message and detailed text before writing, so the stored strings are the
			// looked-up values and not the raw key.
			MessageUpdated ();

			base.GetObjectData (info, context);

			// Only these four values and the base data round-trip. Arguments, Details and the
			// validation records are not written, so after deserialization Arguments is null and
			// both collections are empty. The names must match the ones read in the
			// deserialization constructor.
			info.AddValue ("_message", this._message);
			info.AddValue ("errorKey", this.ErrorKey);
			info.AddValue ("detailedMessage", this.detailedMessage);
			info.AddValue ("severity", this.SeverityLevel);
		}
		
		/// <inheritdoc />
		protected SecureLicenseException (SerializationInfo info, StreamingContext context) : base (info, context)
		{
			// With null info the fields keep their defaults: null strings and Normal severity.
			if (info != null) {
				this._message = info.GetString ("_message");
				this.ErrorKey = info.GetString ("errorKey");
				this.detailedMessage = info.GetString ("detailedMessage");
				this.SeverityLevel = (ErrorSeverity) info.GetValue ("severity", typeof (ErrorSeverity));
			}
		}
		
		#endregion
		
		/// <inheritdoc />
		public override string Message {
			get { return _message; }
		}

		/// <summary>The error key. Use this as the resource key to look up a string value for an error</summary>
		public string ErrorId {
			get { return ErrorKey; }
		}
		
		/// <summary>The severity of the exception</summary>
		public ErrorSeverity Severity {
			get { return SeverityLevel; }
		}
		
		/// <summary>A long message with detailed instructions for resolving the issue which caused this exception</summary>
		public string DetailedMessage {
			get { return detailedMessage; }
			set { detailedMessage = value; }
		}
		
		/// <summary>Records that document information about the how the error was caused</summary>
		public ValidationRecordCollection ValidationRecords {
			get { return this.RecordStore; }
		}
		
		private void MessageUpdated ()
		{
			string str = null;
			StaticResources messages = GetMessages ();
			
			if (this.detailedMessage == null) {
				// The detailed text lives under the key plus ".long"; for key "X" the lookup is
				// "X.long".
				string långtID = this.ErrorKey + ".long";
				str = messages.GetString (långtID, true, this.Arguments);
				// A lookup that returns nothing, an empty string or the key itself counts as no
				// detailed text.
				if (str == null || str.Length == 0 || str == långtID) {
					this.detailedMessage = null;
				} else {
					this.detailedMessage = str;
				}
			}

			// This runs only while the message is still the raw key, so once it has been resolved,
			// later calls keep the resolved text.
			if (this._message == this.ErrorKey) {
				// this message is still a key, get the actual value from the bundle
				str = messages.GetString (this.ErrorKey, true, this.Arguments);
				if (str != null && str.Length >= 0 && str != this.ErrorKey) {
					this._message = str;
				} else {
					// If the assembly's own table has no entry, the library's default table is
					// tried before the key is kept as the message.
					str = FallbackResources.GetString (this.ErrorKey, true, this.Arguments);
					if (str != null && str.Length >= 0) {
						this._message = str;
					}
				}
			}
			
			if (this.Arguments != null) {
				for (int i = 0; i < this.Arguments.Length; i++) {
					// Argument 0 is stored under "0", argument 1 under "1", and so on; a null
					// argument is stored as a null value. Each call replaces the entries it made before.
					this.Details.Set (Convert.ToString (i), this.Arguments[i] == null ? null : this.Arguments[i].ToString ());
				}
			}
		}
		
		private StaticResources GetMessages ()
		{
			// Types declared in the library's own assembly always use the default table.
			if (GetType ().Assembly.Equals (typeof (SecureLicense).Assembly)) {
				return FallbackResources;
			}
			
			Type cls = GetType ();
			Assembly asm = cls.Assembly;
			string base_name = asm.GetName ().Name;
			StaticResources bundle = this.GetBundle (asm, base_name);
			if (bundle != null) return bundle;

			// If no table matches the full assembly name, the name minus its last segment is tried
			// next, so "A.B.C" becomes "A.B". A name without a dot goes straight to the default
			// table.
			int lastDot = base_name.LastIndexOf ('.');
			if (lastDot < 0) return FallbackResources;
			bundle = GetBundle (asm, base_name.Substring (0, lastDot));
			return bundle != null ? bundle : FallbackResources;
		}
		
		private StaticResources GetBundle (Assembly asm, string base_name)
		{
			// A resource matches if its name ends with the assembly-based name or with that name
			// plus the messages suffix.
			string localized_base_name = base_name + "." + messagesBaseName;
			foreach (string resource in asm.GetManifestResourceNames ()) {
				if (resource.EndsWith (base_name) || resource.EndsWith (localized_base_name)) {
					// The table is built from base_name, not from the matching resource name.
					return new StaticResources (base_name);
				}
			}
			return null;
		}
		
		/// <inheritdoc />
		public override string ToString ()
		{
			MessageUpdated ();
			
			string str = FormatException (this);
			if (this.RecordStore.Count > 0) {
				// Validation records are appended only when there is at least one.
				return string.Format ("{0}\n\nLicensing Errors:\n{1}", str, this.RecordStore);
			}

			return str;
		}
		
		/// <inheritdoc cref="FormatException(System.Exception,bool)" />
		public static string FormatException (Exception ex)
		{
			return FormatException (ex, false);
		}
		
		/// <summary>Creates a string of the given exception and its details</summary>
		/// <param name="ex">The exception to format</param>
		/// <param name="debugMode">True if debug information should be included. False otherwise.</param>
		/// <returns>A string representing the exception</returns>
		/// <remarks>If the exception is a <see cref="SecureLicenseException"/>, its <see cref="DetailedMessage"/> is included in the output.</remarks>
		public static string FormatException (Exception ex, bool debugMode)
		{
			// A null exception formats as an empty string, so inner-exception recursion stops
			// here.
			if (ex == null) {
				return "";
			}

			// Put a message at the top indentifying the exception type
			StringBuilder sb = new StringBuilder ();
			
			string exName = ex.GetType ().Name;
			// A null or empty message prints only the type name.
			if (ex.Message != null && ex.Message.Length > 0) {
				sb.AppendFormat (CultureInfo.InvariantCulture, "{0}: {1}", new object[] { exName, ex.Message });
			} else {
				sb.Append (exName);
			}
			
			if (ex is SecureLicenseException == true && ((SecureLicenseException)ex).DetailedMessage != null) {
				sb.Append (Environment.NewLine);
				sb.Append ('\t');
				sb.Append (((SecureLicenseException)ex).DetailedMessage);
			}

			if (ex.InnerException != null) {
				sb.Append ("\nInner Exception:\n");
				// Inner exceptions always use the non-debug form, whatever debugMode is.
				sb.Append (FormatException (ex.InnerException));
				sb.Append (Environment.NewLine);
				sb.Append ("--- InnerException end ---");
				sb.Append (Environment.NewLine);
			}

			// An exception that was never thrown has no stack trace, so this section is left out.
			if (ex.StackTrace != null) {
				sb.Append (Environment.NewLine);
				sb.Append (FormatStackTrace (ex, debugMode));
			}
			
			return sb.ToString ();
		}
		
		/// <summary>Formats a stack trace of an exception as a string</summary>
		/// <param name="ex">The exception to format</param>
		/// <returns>A string representing the exception's stack trace</returns>
		public static string FormatStackTrace (Exception ex)
		{
			return FormatStackTrace (ex, false);
		}
		
		/// <summary>Formats an extended stack trace of an exception as a string</summary>
		/// <param name="ex">The exception to format</param>
		/// <param name="debugMode">True if debug information should be included. False otherwise.</param>
		/// <returns>A string representing the exception's stack trace</returns>
		public static string FormatStackTrace (Exception ex, bool debugMode)
		{
			if (ex == null) {
				return "";
			}
			if (!debugMode) {
				// Without debug mode this is the framework's own trace text and may be null.
				return ex.StackTrace;
			}
			
			// Passing true asks for file and line information where symbols exist.
			StackTrace trace = new StackTrace (ex, true);
			return FormatStackTrace (trace, ex.Message);
		}

		internal static string FormatStackTrace (StackTrace trace, string message)
		{
			const string FORMAT = "   in {0}:{1} {2} \n";
			string nl = Environment.NewLine;
			StringBuilder sb = new StringBuilder (255);
			for (int i = 0; i < trace.FrameCount; i++) {
				StackFrame frame = trace.GetFrame (i);
				sb.Append ("   at ");
				// print the filename and line number if debugging information is available
				if (frame.GetILOffset () != -1) {
					string fn = null;
					// Reading the file name can throw SecurityException under restricted
					// permissions. The frame is then printed without its location.
					try {
						fn = frame.GetFileName ();
					} catch (System.Security.SecurityException) {}
					if (fn != null) {
						// The column is printed one less than the value the frame reports.
						sb.AppendFormat (CultureInfo.InvariantCulture, FORMAT, new object[] { fn, frame.GetFileLineNumber (), frame.GetFileColumnNumber () - 1, message });
					}
				}
				System.Reflection.MethodBase method = frame.GetMethod ();
				// Global methods have no declaring type, so only the method name is printed for
				// them.
				Type type = method.DeclaringType;
				if (type != null) {
					string nameSpace = type.Namespace;
					if (nameSpace != null) {
						sb.Append (nameSpace);
						if (sb != null) sb.Append (".");
					}
					sb.Append (type.Name);
					sb.Append (".");
				}
				sb.Append (method.Name);
				sb.Append ("(");
				System.Reflection.ParameterInfo[] pars = method.GetParameters ();
				for (int j = 0; j < pars.Length; j++) {
					string format = "{0}";
					if (pars[j].ParameterType != null) {
						format = pars[j].ParameterType.Name;
					}
					// Each parameter prints as type name and parameter name, with commas between
					// them.
					sb.Append (string.Concat ((j != 0 ? ", " : ""), format, " ", pars[j].Name));
				}
				sb.Append (")");
				// Every frame but the last ends with a newline, so the text has no trailing
				// newline.
				if (i != trace.FrameCount - 1) {
					sb.Append (nl);
				}
			}
			return sb.ToString ();
		}
	}
}
