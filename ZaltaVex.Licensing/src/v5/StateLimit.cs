/*
 * Acts as a conditional wrapper around other limits. It sits in another limit's child collection
 * and lets its own child limits validate or be granted only while that owner limit reports one of
 * the listed states. Any other owner state counts as valid. An owner state holding several
 * semicolon-separated states matches when any piece is listed, or every piece if all-match is set.
 * Saving for signing also checks that the listed states are among the owner's validation states.
 */
using System;
using System.Collections.Specialized;
using System.Text;
using System.Xml;

namespace ZaltaVex.Licensing.v5
{
	[LimitEditor("StateLimitEditor", Category="State and Filters", IconResource="asmres://ZaltaVex.Licensing.DlxAddIn.v5/ZaltaVex.Licensing.DlxAddIn.v5.Resources.Limits.Filter.png")]
	public class StateLimit : Limit
	{
		/// <summary>
		/// Lookups go through StringCollection.Contains, which ignores case unless CaseSensitive is
		/// set; States hands out this same instance.
		/// </summary>
		internal readonly StringCollection stateList;
		internal bool allMatchRequired;

		public StateLimit()
		{
			stateList = new StringCollection();
			// Routes each change event of the list through OnCollectionChanged under the states
			// collection name.
			stateList.Changed += new CollectionEventHandler(OnStatesChange);
		}

		public override string Description
		{
			get
			{
				return Strings.StateLimDescription;
			}
		}

		public override string Name
		{
			get
			{
				return Strings.StateLimName;
			}
		}

		public StringCollection States
		{
			get
			{
				return stateList;
			}
		}

		public bool MultiStatesMustAllMatch
		{
			get
			{
				return allMatchRequired;
			}
			set
			{
				AssertNotReadOnly();

				// Assigning the current value returns early, so no change notification is raised.
				if (allMatchRequired == value)
					return;

				allMatchRequired = value;

				OnChanged(Strings.StateLimMatchedValuePNAME);
			}
		}

		public override string SummaryText
		{
			get
			{
				if (stateList.Count == 0)
					return "";

				StringBuilder sb = new StringBuilder();

				for (int i = 0; i < stateList.Count; i++)
				{
					if (sb.Length > 0)
					{
						// For A, B, C with any-match, the separators give "A", comma, "B", then
						// the or-separator before "C". With two states, only the and- or
						// or-separator is placed between them.
						if (stateList.Count > 2 && i != stateList.Count - 1)
							sb.Append(Strings.CommaSpaceSep);
						else if (allMatchRequired)
							sb.Append(Strings.StateLimAndSep);
						else
							sb.Append(Strings.CommaOrSep);
					}

					sb.Append(stateList[i]);
				}
				
				return sb.ToString();
			}
		}

		protected internal override void MakeReadOnly()
		{
			base.MakeReadOnly();

			// The list is exposed through States, so it must be frozen along with the limit
			// itself.
			stateList.MakeReadOnly();
		}

		public override ValidationResult Validate(SecureLicenseContext context)
		{
			Limit otherLimit = this.ParentCollection.Owner as Limit;

			if (otherLimit == null)
				return context.ReportError(Strings.StateLimInvalid, this);

			// When the owner is in none of the listed states, this limit steps aside and reports
			// Valid without checking its children.
			if (!IsLimitInDesiredState(context, otherLimit))
				return ValidationResult.Valid;

			return base.Validate(context);
		}

		protected bool IsLimitInDesiredState(SecureLicenseContext context, Limit limit)
		{
			if (limit.State == null)
				return false;

			// The whole state string is tried first, so a single state or an exact listed string
			// matches directly.
			if (stateList.Contains(limit.State))
				return true;

			// Check for multiple states, check each separately
			string[] sectStates = limit.State.Split(';');

			// A single piece was already covered by the whole-string check above.
			if (sectStates.Length == 1)
				return false;

			bool anyMatched = false;
			bool allMatched = true;

			foreach (string state in sectStates)
				if (stateList.Contains(state.Trim()))
					anyMatched = true;
				else
					allMatched = false;

			// For owner state "Trial; Expired" with only Trial listed: any-match returns true,
			// all-match returns false.
			return allMatchRequired ? allMatched : anyMatched;
		}

		public override ValidationResult Granted(SecureLicenseContext context)
		{
			Limit otherLimit = this.ParentCollection.Owner as Limit;

			if (otherLimit == null)
				return context.ReportError(Strings.StateLimInvalid, this);

			if (!IsLimitInDesiredState(context, otherLimit))
				return ValidationResult.Valid;

			return base.Granted(context);
		}

		protected override bool WriteToXml(XmlWriter writer, LicenseSaveType signing)
		{
			if (signing == LicenseSaveType.Signing)
			{
				AssertMinimumVersion(SecureLicense.v4_0);

				Limit otherLimit = this.ParentCollection.Owner as Limit;

				if (otherLimit == null)
					throw new SecureLicenseException(Strings.StateLimInvalid);
				else if (otherLimit.ValidationStates == null)
					throw new SecureLicenseException(Strings.StateLimHasNoValStates, otherLimit.Name);

				// Signing refuses an empty list or any state the owner does not declare among its
				// validation states.
				if (stateList.Count == 0)
					throw new SecureLicenseException(Strings.StateLimNoStates);

				foreach (string state in stateList)
					if (!otherLimit.ValidationStates.Contains(state))
						throw new SecureLicenseException(Strings.StateLimStateNotInValStates, otherLimit.Name, state);
			}

			if (allMatchRequired)
				writer.WriteAttributeString(Strings.AMustMatchAll, Strings.AValTrue);

			stateList.WriteToXml(writer, Strings.CStates, Strings.EState, Strings.AValue);

			return true;
		}

		protected override bool ReadFromXml(XmlReader reader)
		{
			stateList.Clear();

			allMatchRequired = reader.GetAttribute(Strings.AMustMatchAll) == Strings.AValTrue;

			// An empty element has no children, so the reader is only moved past it.
			if (reader.IsEmptyElement)
			{
				reader.Read();
				return true;
			}

			reader.Read();

			while (!reader.EOF)
			{
				// An end tag closes this limit's element; it is consumed and the loop ends.
				if (!reader.IsStartElement())
				{
					reader.Read();
					break;
				}

				switch (reader.LocalName)
				{
					case Strings.CStates:
						if (!stateList.ReadFromXml(reader, Strings.CStates, Strings.EState, Strings.AValue, false))
							return false;
						break;

					case Strings.ELimit:
						if (!ReadChildLimit(reader))
							return false;
						break;

					default:
						reader.Skip();
						break;
				}
			}

			return true;
		}

		void OnStatesChange(object sender, CollectionEventArgs e)
		{
			OnCollectionChanged(sender, Strings.CStates, e);
		}

		public override string GetNameAndSummary(int maxSummary)
		{
			string sumText = this.SummaryText;
			string displayName = this.DisplayName;

			// Shows the summary only while the display name is unchanged. With maxSummary 10 and a
			// 15-character summary, this returns 7 characters plus the ellipsis.
			if (displayName == this.Name && sumText != null && sumText.Length > 0)
				if (sumText.Length <= maxSummary)
					return sumText;
				else if (maxSummary <= 3)
					return sumText.Substring(0, maxSummary);
				else
					return sumText.Substring(0, maxSummary - 3) + Strings.Ellipse;

			return base.GetNameAndSummary(maxSummary);
		}

	}
}
