using System;

namespace ZaltaVex.Licensing.v4
{
	/// <summary>
	/// The EventArgs class used on licensing interface events.
	/// </summary>
	public class LicenseEventArgs : System.EventArgs
	{
		internal SecureLicense LicenseInfo;
		internal SecureLicenseContext ContextInfo;
		internal ValidationRecord RecordInfo;
		/// <summary>
		/// This starts false. A handler sets Handled to true to mark the event as handled.
		/// </summary>
		internal bool HandledState;
		
		/// <summary>
		/// Constructor
		/// </summary>
		public LicenseEventArgs(SecureLicense license, SecureLicenseContext context, ValidationRecord validationRecord)
		{
			// The constructor stores the arguments as given, so any of them may be null.
			this.ContextInfo = context;
			this.LicenseInfo = license;
			this.RecordInfo = validationRecord;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public LicenseEventArgs(SecureLicenseContext context)
		{
			// With this constructor License and ValidationRecord stay null.
			this.ContextInfo = context;
		}
		
		/// <summary>
		/// The license in question. May be null.
		/// </summary>
		public SecureLicense License
		{
			get {return LicenseInfo;}
		}
		
		/// <summary>
		/// The context for the licensing operation.
		/// </summary>
		public SecureLicenseContext Context
		{
			get {return ContextInfo;}
		}

		/// <summary>
		/// A ValidationRecord containing information about the validation.
		/// </summary>
		public ValidationRecord ValidationRecord
		{
			get {return RecordInfo;}
		}

		/// <summary>
		/// Set to true to indicate that the event was handled.
		/// </summary>
		public bool Handled
		{
			get {return HandledState;}
			set {HandledState = value;}
		}
	}
}
