/*
 * Shows a form panel where the user types an upgrade license code and either accepts or cancels
 * it. LoadPanel configures the code box from the license's upgrade limits and any previously
 * stored code. InitializePanel wires Cancel and Upgrade buttons into the hosting SuperForm. The
 * Upgrade button runs HandleUpgrade, which records a valid code in the context's registration info
 * and returns Success. When the panel is shown or the form is reactivated, an empty code box is
 * filled from a serial found on the clipboard.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace ZaltaVex.Licensing.v5
{
	public class UpgradePanel : SplitPanel
	{
		internal RegistrationLimit Restriction;
		internal Button UpgradeButton;
		internal ShadowLabel HeaderLabel;
		internal SkinnedPanel LicenseCodePanel;
		internal LicenseCodeTextBox LicenseCodeBox;
		internal ThemeLabel PromptLabel;
		internal ShadowLabel DescriptionLabel;
		internal SecureLicense License;
		public UpgradePanel(SecureLicense license, RegistrationLimit registrationLimit) : base(null)
		{
			Check.NotNull(license, "license");
			Check.NotNull(registrationLimit, "registrationLimit");
			InitializeComponent();
			this.Restriction = registrationLimit;
			this.License = license;

		}

		#region Designer generated code
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}
		private void InitializeComponent()
		{
			this.HeaderLabel = new ShadowLabel();
			this.LicenseCodePanel = new SkinnedPanel();
			this.PromptLabel = new ThemeLabel();
			this.LicenseCodeBox = new LicenseCodeTextBox();
			this.DescriptionLabel = new ShadowLabel();
			this.BodyPanel.SuspendLayout();
			this.LicenseCodePanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// SidePanel
			// 
			this.SidePanel.Location = new System.Drawing.Point(0, 0);
			this.SidePanel.Size = new System.Drawing.Size(170, 421);
			this.SidePanel.TabIndex = 0;
			// 
			// BodyPanel
			// 
			this.BodyPanel.Controls.Add(this.DescriptionLabel);
			this.BodyPanel.Controls.Add(this.LicenseCodePanel);
			this.BodyPanel.Controls.Add(this.HeaderLabel);
			this.BodyPanel.Location = new System.Drawing.Point(170, 0);
			this.BodyPanel.Size = new System.Drawing.Size(514, 421);
			// 
			// HeaderLabel
			// 
			this.HeaderLabel.Location = new System.Drawing.Point(14, 16);
			this.HeaderLabel.Name = "Label1";
			this.HeaderLabel.Size = new System.Drawing.Size(482, 34);
			this.HeaderLabel.TabIndex = 0;
			this.HeaderLabel.Text = "If you've purchased legal upgrades for this product, please enter the license cod" +
			"es and click the Upgrade button.";
			this.HeaderLabel.ThemeColor = new string[] { "ForeColor", "SubtitleColor" };
			// 
			// LicenseCodePanel
			// 
			this.LicenseCodePanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.LicenseCodePanel.BackColor = System.Drawing.Color.Transparent;
			this.LicenseCodePanel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
			this.LicenseCodePanel.Controls.Add(this.PromptLabel);
			this.LicenseCodePanel.Controls.Add(this.LicenseCodeBox);
			this.LicenseCodePanel.Location = new System.Drawing.Point(13, 132);
			this.LicenseCodePanel.Name = "SkinnedPanel1";
			this.LicenseCodePanel.PaintFakeBackground = true;
			this.LicenseCodePanel.Size = new System.Drawing.Size(488, 90);
			this.LicenseCodePanel.TabIndex = 0;
			// 
			// PromptLabel
			// 
			this.PromptLabel.AutoSize = true;
			this.PromptLabel.Location = new System.Drawing.Point(15, 15);
			this.PromptLabel.Name = "Label1";
			this.PromptLabel.Size = new System.Drawing.Size(147, 15);
			this.PromptLabel.TabIndex = 1;
			this.PromptLabel.Text = "Upgrade license code:";
			this.PromptLabel.ThemeFont = ThemeFont.Bold;
			// 
			// LicenseCodeBox
			// 
			this.LicenseCodeBox.CharacterSet = null;
			this.LicenseCodeBox.Location = new System.Drawing.Point(15, 37);
			this.LicenseCodeBox.Mask = null;
			this.LicenseCodeBox.Name = "UpgradeTextBox";
			this.LicenseCodeBox.Prompt = null;
			this.LicenseCodeBox.Size = new System.Drawing.Size(458, 23);
			this.LicenseCodeBox.TabIndex = 0;
			// 
			// DescriptionLabel
			// 
			this.DescriptionLabel.Location = new System.Drawing.Point(16, 49);
			this.DescriptionLabel.Name = "Label3";
			this.DescriptionLabel.Size = new System.Drawing.Size(482, 80);
			this.DescriptionLabel.TabIndex = 13;
			this.DescriptionLabel.Text = "Your product is not registered. Registration allows you to remove the time or use" +
			" limit and start using your product.";
			this.DescriptionLabel.ThemeFont = ThemeFont.Medium;
			// 
			// UpgradePanel
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.Name = "UpgradePanel";
			this.BodyPanel.ResumeLayout(false);
			this.LicenseCodePanel.ResumeLayout(false);
			this.LicenseCodePanel.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

		public SecureLicense UpgradeLicense
		{
			get { return License; }
		}
		protected internal override void LoadPanel(SecureLicenseContext context)
		{
			base.LoadPanel(context);

			if(Restriction.LogoResource != null)
				this.Logo = Toolbox.GetImage(Restriction.LogoResource, context);

			string currentMask = null;
			string currentCharSet = null;

			// The mask and character set are applied only when every upgrade limit found shares
			// them. The first mismatch clears both and stops the loop, so the box takes free-form
			// input. For example, masks "AAAA" and "BBBB" leave both values null.
			foreach(var limit in License.Limits.FindLimitsByType(typeof(UpgradeLimit), true))
			{
				var nlimit = (UpgradeLimit)limit;

				if(currentCharSet == null)
					currentCharSet = nlimit.SerialNumberInfo.CharacterSet;
				else if(currentCharSet != nlimit.SerialNumberInfo.CharacterSet)
				{
					currentCharSet = null;
					currentMask = null;

					break;
				}

				if(currentMask == null)
					currentMask = nlimit.SerialNumberMask;
				else if(currentMask != nlimit.SerialNumberMask)
				{
					currentCharSet = null;
					currentMask = null;

					break;
				}
			}

			LicenseCodeBox.Mask = currentMask;
			LicenseCodeBox.CharacterSet = currentCharSet;

			// No mask, or a mask under 41 characters, gets a 14-point font; a longer mask gets 10
			// points.
			LicenseCodeBox.Font = new Font("Courier New", currentMask == null || currentMask.Length < 41 ? 14 : 10, FontStyle.Regular);
			
			LicenseCodeBox.HideMaskOnLeave = true;

			// Any exception from looking up or assigning the stored code is ignored, so loading
			// still finishes.
			try
			{
				LicenseCodeBox.Text = context.RequestInfo.RegistrationInfo["LicenseCode"];
			}
			catch { }
		}

		protected internal override void InitializePanel()
		{
			var cancelButton = AddBottomButton(Strings.Cancel, 30);
			cancelButton.Click += this.CancelButton_Clicked;
			SuperForm.CancelButton = cancelButton;

			UpgradeButton = AddBottomButton(Strings.Upgrade, 30);
			UpgradeButton.Click += this.UpgradeButton_Clicked;
			SuperForm.AcceptButton = UpgradeButton;
		}

		protected virtual void HandleUpgrade()
		{
			// Trimming first makes input that is only whitespace count as empty.
			LicenseCodeBox.Text = LicenseCodeBox.Text.Trim();

			if(LicenseCodeBox.Text.Length == 0)
			{
				ShowMessageBox(InvariantString.Format(Strings.YouMustEnterX, Strings.UpgradeLicenseCode), null, MessageBoxButtons.OK, MessageBoxIcon.Error);
				LicenseCodeBox.Clear();

				return;
			}

			// A code is accepted only if it resolves to an upgrade limit and that limit's
			// CanUnlock passes. It is then stored under Restriction.Name, where later readers of
			// the registration info find it.
			var upgradeLimit = Restriction.FindTargetUpgrade(this.SuperForm.Context, License, LicenseCodeBox.Text);
			
			if(upgradeLimit != null && upgradeLimit.CanUnlock(this.SuperForm.Context, LicenseCodeBox.Text))
			{
				this.SuperForm.Context.RequestInfo.RegistrationInfo.Set(Restriction.Name, LicenseCodeBox.Text);
				this.Return(FormResult.Success);
			}
			else
				ShowMessageBox(Strings.NotAValidUpgradeCode, null, MessageBoxButtons.OK, MessageBoxIcon.Error);
			
		}

		private void UpgradeButton_Clicked(object sender, EventArgs e)
		{
			this.HandleUpgrade();
		}

		private void CancelButton_Clicked(object sender, EventArgs e)
		{
			Return(FormResult.Failure);
		}

		protected internal override void PanelShown(bool safeToChange)
		{
			base.PanelShown(safeToChange);

			// Moves focus into the license code panel, which holds the code box.
			SelectNextControl(this.LicenseCodePanel, true, true, true, true);

			// The clipboard is read only when the caller signals it is safe to change the panel.
			if(safeToChange)
				this.CheckForPeriodsInClipboard();
		}

		void CheckForPeriodsInClipboard()
		{
			// Returns early so a code the user already typed is never overwritten.
			if (LicenseCodeBox.Text.Length > 0)
				return;

			var sSerial = SuperForm.Context.GetPotentialSerialFromClipboard();

			if(sSerial != null)
			{
				// If the box rejects the clipboard text with ArgumentOutOfRangeException, it stays
				// empty.
				try
				{
					LicenseCodeBox.Text = sSerial;
				}
				catch (ArgumentOutOfRangeException) { }
			}
		}

		protected internal override void FormActivated()
		{
			base.FormActivated();

			// Checking again on activation picks up a code copied while the form was in the
			// background.
			this.CheckForPeriodsInClipboard();

		}

		protected internal override void UpdateFromTheme()
		{
			base.UpdateFromTheme();

			this.HeaderLabel.Font = this.SuperForm.TitleFont;
		}
	}
}
