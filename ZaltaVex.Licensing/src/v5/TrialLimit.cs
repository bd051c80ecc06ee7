/*
 * Defines a trial limit with a user interface. It decides when to show a trial form, shows that
 * form during validation, and stores its display settings as XML attributes. Validate asks
 * ResolveShouldShowForm whether to show the default page and turns the form result into a
 * validation result. It then persists a shown flag, which ResolveDefaultShouldShowForm reads for
 * the first-time option. CanContinueTrial rests on base.Peek, so the show option changes what Peek
 * reports but not whether the trial can go on. Settings come either through checked,
 * change-notifying properties or straight into the fields from ReadFromXml, and TrialPanel reads
 * them when it builds the form.
 */
using System;
using System.Xml;
using System.Drawing.Design;
using System.ComponentModel;

namespace ZaltaVex.Licensing.v5
{
	[LimitEditor("TrialLimitEditor", Category="Super Form Limits", IconResource="asmres://ZaltaVex.Licensing.GarrovelAddIn.v5/ZaltaVex.Licensing.GarrovelAddIn.v5.Resources.Limits.Trial.png")]
	[Serializable]
	public class TrialLimit : SuperFormLimit, IPurchaseLimit
	{
		public TrialLimit()
		{
		}

		/// <summary>
		/// Optional image resource for TrialPanel's body; when it yields an image the panel hides
		/// its title, company, version and description labels. Like the other resource setters, it
		/// rejects edits when read-only and only validates and raises OnChanged when the value
		/// differs.
		/// </summary>
		public string BitmapResource
		{
			get { return bitmapResource; }
			set
			{
				AssertNotReadOnly();
				if (Check.NewValueNotEqual(bitmapResource, value))
				{
					UriValidator.Validate(value, true);
					bitmapResource = value;
					OnChanged("BitmapResource");
				}
			}
		}

		/// <summary>
		/// Seconds that TrialPanel keeps the try button hidden and the form uncloseable; 0 means no
		/// wait. A negative value is rejected before the equality test, so it throws even when
		/// unchanged.
		/// </summary>
		public int ContinueDelay
		{
			get { return continueDelay; }
			set
			{
				AssertNotReadOnly();
				Check.GreaterThanEqual(value, 0, "ContinueDelay");
				if (continueDelay != value)
				{
					continueDelay = value;
					OnChanged("ContinueDelay");
				}
			}
		}

		public override string Description
		{
			get { return StringFormatter.GetValue("limit.trial.description"); }
		}

		/// <summary>
		/// When true, which is the default, ResolveDefaultShouldShowForm skips the form once the
		/// context reports that a form has already been shown.
		/// </summary>
		public bool DontShowIfFormAlreadyShown
		{
			get { return dontShowIfFormAlreadyShown; }
			set
			{
				AssertNotReadOnly();
				if (dontShowIfFormAlreadyShown != value)
				{
					dontShowIfFormAlreadyShown = value;
					OnChanged("DontShowIfFormAlreadyShown");
				}
			}
		}

		/// <summary>
		/// Hides the panel's extend button even when some extendable limit could extend.
		/// </summary>
		public bool HideExtendButton
		{
			get { return hideExtendButton; }
			set
			{
				AssertNotReadOnly();
				if (hideExtendButton != value)
				{
					hideExtendButton = value;
					OnChanged("HideExtendButton");
				}
			}
		}

		public string InfoResource
		{
			get { return infoResource; }
			set
			{
				AssertNotReadOnly();
				if (Check.NewValueNotEqual(infoResource, value))
				{
					UriValidator.Validate(value, true);
					infoResource = value;
					OnChanged("InfoResource");
				}
			}
		}

		public override bool IsGui { get { return true; } }

		public string LogoResource
		{
			get { return logoResource; }
			set
			{
				AssertNotReadOnly();
				if (Check.NewValueNotEqual(logoResource, value))
				{
					UriValidator.Validate(value, true);
					logoResource = value;
					OnChanged("LogoResource");
				}
			}
		}

		public override string Name { get { return "trial"; } }

		/// <summary>
		/// When set, TrialPanel adds a buy button.
		/// </summary>
		public string PurchaseUrl
		{
			get { return purchaseUrl; }
			set
			{
				AssertNotReadOnly();
				if (Check.NewValueNotEqual(purchaseUrl, value))
				{
					UriValidator.Validate(value, true);
					purchaseUrl = value;
					OnChanged("PurchaseUrl");
				}
			}
		}

		public ShowFormOption ShouldShowForm
		{
			get { return shouldShowForm; }
			set
			{
				AssertNotReadOnly();
				if (shouldShowForm != value)
				{
					shouldShowForm = value;
					OnChanged("ShouldShowForm");
				}
			}
		}

		/// <summary>
		/// Only matters with ShouldShowForm set to Always, where true shows the form only while
		/// FormShown is still false.
		/// </summary>
		public bool ShowOnce
		{
			get { return showOnce; }
			set
			{
				AssertNotReadOnly();
				if (showOnce != value)
				{
					showOnce = value;
					OnChanged("ShowOnce");
				}
			}
		}

		/// <summary>
		/// Plain text for the details panel; unlike the resource properties it gets no URI
		/// validation.
		/// </summary>
		public string Terms
		{
			get { return terms; }
			set
			{
				AssertNotReadOnly();
				if (Check.NewValueNotEqual(terms, value))
				{
					terms = value;
					OnChanged("Terms");
				}
			}
		}

		/// <summary>
		/// TrialPanel adds a register button only when this is true and the license also holds a
		/// RegistrationLimit.
		/// </summary>
		public bool ShowRegisterIfAvailable
		{
			get { return showRegisterIfAvailable; }
			set
			{
				AssertNotReadOnly();
				if (showRegisterIfAvailable != value)
				{
					showRegisterIfAvailable = value;
					OnChanged("ShowRegisterIfAvailable");
				}
			}
		}

		/// <summary>
		/// Shows the form when ResolveShouldShowForm allows it and the context can display Windows
		/// Forms. Retry passes straight through, Success continues with base validation, and
		/// Failure or Closed report UserCanceled; each of the last two first sets
		/// CanSkipFailureReport. Any other form result, or no form at all, falls through to the
		/// CanContinueTrial check.
		/// </summary>
		public override ValidationResult Validate(SecureLicenseContext context)
		{
			try
			{
				if (ResolveShouldShowForm(context) && context.CanShowWindowsForm)
				{
					var result = ShowForm(context, PageIds.Default);
					switch (result)
					{
						case FormResult.Retry:
							return ValidationResult.Retry;
						case FormResult.Success:
							context.CanSkipFailureReport = true;
							return base.Validate(context);
						case FormResult.Failure:
						case FormResult.Closed:
							context.CanSkipFailureReport = true;
							return context.ReportError(ErrorIds.UserCanceled, this);
					}
				}

				if (!CanContinueTrial(context))
				{
					context.ReportError(ErrorIds.CannotSkipForm, this);
					return ValidationResult.Invalid;
				}

				return base.Validate(context);
			}
			finally
			{
				// Runs on every exit, including exceptions and the early returns, so a shown form
				// is always recorded; ResolveDefaultShouldShowForm reads this flag for
				// FirstTimeAndExpires.
				if (FormShown) SetPersistentData("TrialLimitShown", true, PersistentDataLocationType.SharedOrUser);
			}
		}

		/// <summary>
		/// Combines the base result with ShouldShowForm. Never passes it through and Always asks
		/// for the user. AfterExpires turns any non-valid result into NeedsUser, and BeforeExpires
		/// turns Valid into NeedsUser. Any other option, FirstTimeAndExpires among them, returns
		/// the base result unchanged; for example, BeforeExpires with a base result of Invalid
		/// returns Invalid.
		/// </summary>
		public override PeekResult Peek(SecureLicenseContext context)
		{
			if (shouldShowForm == ShowFormOption.Never) return base.Peek(context);
			if (shouldShowForm == ShowFormOption.Always) return PeekResult.NeedsUser;
			var result = base.Peek(context);
			if (result != PeekResult.Valid)
			{
				if (shouldShowForm == ShowFormOption.AfterExpires) return PeekResult.NeedsUser;
				return result;
			}

			if (shouldShowForm == ShowFormOption.BeforeExpires) return PeekResult.NeedsUser;
			return result;
		}

		/// <summary>
		/// Uses base.Peek rather than this class's Peek, so the show option cannot turn a running
		/// trial into NeedsUser. Only Invalid or NeedsUser from the base stops the trial; any other
		/// result counts as continuing.
		/// </summary>
		public bool CanContinueTrial(SecureLicenseContext context)
		{
			var c = base.Peek(context);
			if (c == PeekResult.Invalid || c == PeekResult.NeedsUser) return false;
			return true;
		}

		/// <summary>
		/// Checks run in order and the first match wins. Never hides the form. An earlier form
		/// combined with DontShowIfFormAlreadyShown hides it and lets the failure report be
		/// skipped. Always shows unless ShowOnce is set and FormShown is true. FirstTimeAndExpires
		/// shows while the persisted flag is false. After that the trial state decides: with
		/// FirstTimeAndExpires already shown once, nothing shows while CanContinueTrial is true,
		/// and the form shows again once it turns false.
		/// </summary>
		protected override bool ResolveDefaultShouldShowForm(SecureLicenseContext context)
		{
			if (shouldShowForm == ShowFormOption.Never) return false;
			if (dontShowIfFormAlreadyShown && context.HasFormBeenShown)
			{
				context.CanSkipFailureReport = true;
				return false;
			}

			if (shouldShowForm == ShowFormOption.Always)
			{
				if (!showOnce) return true;
				return !FormShown;
			}

			if (shouldShowForm == ShowFormOption.FirstTimeAndExpires)
			{
				var shown = (bool)GetPersistentData("TrialLimitShown", false, PersistentDataLocationType.SharedOrUser);
				if (!shown) return true;
			}

			// CanContinueTrial does not call ShouldShowForm so this does not cause recursion
			if (CanContinueTrial(context))
				return shouldShowForm == ShowFormOption.BeforeExpires;
			else
				return shouldShowForm == ShowFormOption.AfterExpires || shouldShowForm == ShowFormOption.FirstTimeAndExpires;
		}

		/// <summary>
		/// Loads straight into the fields and bypasses the setters, so no read-only check, URI
		/// validation or OnChanged happens. Missing attributes fall back to the field initializers'
		/// defaults, which are the same values WriteToXml leaves out, so an omitted value reads
		/// back unchanged. Resource attributes are XML-decoded to match WriteToXml's encoding,
		/// while terms and purchase are read raw.
		/// </summary>
		protected override bool ReadFromXml(XmlReader reader)
		{
			terms = reader.GetAttribute("terms");
			purchaseUrl = reader.GetAttribute("purchase");

			infoResource = Toolbox.XmlDecode(reader.GetAttribute("infoResource"));
			bitmapResource = Toolbox.XmlDecode(reader.GetAttribute("bitmap"));
			logoResource = Toolbox.XmlDecode(reader.GetAttribute("logo"));

			var value = reader.GetAttribute("show");
			if (value != null) shouldShowForm = (ShowFormOption)Toolbox.FastParseInt32(value);
			else shouldShowForm = ShowFormOption.Always;

			showOnce = reader.GetAttribute("showOnce") != "false";
			hideExtendButton = reader.GetAttribute("hideExtendButton") == "true";
			// The showIfFormAlreadyShown attribute holds the dontShowIfFormAlreadyShown value
			// itself. WriteToXml writes "false" only when the flag is false, and only that value
			// reads back as false.
			dontShowIfFormAlreadyShown = reader.GetAttribute("showIfFormAlreadyShown") != "false";
			showRegisterIfAvailable = reader.GetAttribute("showRegisterIfAvailable") != "false";

			value = reader.GetAttribute("continueDelay");
			if (value != null) continueDelay = Toolbox.FastParseInt32(value);
			else continueDelay = 0;

			// All attributes are taken before base.ReadFromXml and ReadChildLimits run; a false
			// from the base skips the child limits.
			if (!base.ReadFromXml(reader)) return false;
			return ReadChildLimits(reader);
		}

		/// <summary>
		/// Writes only values that differ from the defaults, and ReadFromXml reads them back by
		/// name. The show option is stored as its integer value.
		/// </summary>
		protected override bool WriteToXml(XmlWriter writer, LicenseSaveType signing)
		{
			if (terms != null) writer.WriteAttributeString("terms", terms);
			if (shouldShowForm != ShowFormOption.Always) writer.WriteAttributeString("show", ((int)shouldShowForm).ToString());
			if (hideExtendButton) writer.WriteAttributeString("hideExtendButton", "true");
			if (!showOnce) writer.WriteAttributeString("showOnce", "false");
			if (purchaseUrl != null) writer.WriteAttributeString("purchase", purchaseUrl);
			if (infoResource != null) writer.WriteAttributeString("infoResource", Toolbox.XmlEncode(infoResource));
			if (bitmapResource != null) writer.WriteAttributeString("bitmap", Toolbox.XmlEncode(bitmapResource));
			if (logoResource != null) writer.WriteAttributeString("logo", Toolbox.XmlEncode(logoResource));
			if (!showRegisterIfAvailable) writer.WriteAttributeString("showRegisterIfAvailable", "false");
			if (continueDelay != 0) writer.WriteAttributeString("continueDelay", continueDelay.ToString());
			if (!dontShowIfFormAlreadyShown) writer.WriteAttributeString("showIfFormAlreadyShown", "false");
			return base.WriteToXml(writer, signing);
		}

		/// <summary>
		/// A custom form registered for the page id overrides the built-in panels. The extend page
		/// gets an ExtensionPanel, told whether the trial can no longer continue and given the
		/// IExtendableLimit children. The default page, or a null id, gets a TrialPanel.
		/// </summary>
		protected override SuperFormPanel CreatePanel(string pageId, SecureLicenseContext context)
		{
			if (CustomForms[pageId] != null) return base.CreatePanel(pageId, context);
			switch (pageId)
			{
				case PageIds.Extend:
					return new ExtensionPanel(!CanContinueTrial(context), this.Limits.FindLimitsByType(typeof(IExtendableLimit), true));
				case PageIds.Default:
				case null:
					return new TrialPanel(this);
				default:
					return base.CreatePanel(pageId, context);
			}
		}

		/// <summary>
		/// Their initial values are the defaults that ReadFromXml falls back to and WriteToXml
		/// omits.
		/// </summary>
		internal string terms;
		internal string purchaseUrl;
		internal string infoResource;
		internal string bitmapResource;
		internal string logoResource;
		internal ShowFormOption shouldShowForm = ShowFormOption.Always;
		internal bool showOnce = true;
		internal int continueDelay;
		internal bool hideExtendButton;
		internal bool dontShowIfFormAlreadyShown = true;
		internal bool showRegisterIfAvailable = true;

		/// <summary>
		/// Page ids passed to ShowForm and ShowPage and matched in CreatePanel.
		/// </summary>
		public class PageIds
		{
			public const string Default = "DEFAULT";
			public const string Extend = "EXTEND";
		}
	}
}
