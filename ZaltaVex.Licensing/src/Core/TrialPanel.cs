/*
 * Builds the trial screen a license shows while it is in its trial period. The side panel lists
 * each extendable limit's usage as a label and an optional progress bar. The body shows either a
 * splash bitmap or product, company and version text. InitializePanel adds the bottom buttons and
 * can hold the continue button disabled behind a one-second countdown. The countdown stores its
 * remaining seconds in the shared context Items, so a later display resumes from that value.
 * Button clicks go to Handle* methods, which either return a FormResult or open another page whose
 * result is handled here.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace ZaltaVex.Licensing.Core {
	public class TrialPanel : SplitPanel {
		internal BufferedPictureBox LogoPicture;
		internal ShadowLabel TitleLabel;
		internal SkinnedButton ExtendButton;
		internal ShadowLabel CompanyLabel;
		internal ShadowLabel VersionLabel;
		internal BufferedPanel UsagePanel;
		internal ShadowLabel DescriptionLabel;
		/// <summary>
		/// Created lazily by InitializePanel and only when the trial has a continue delay;
		/// RemainingDelay is the count of seconds it still has to run.
		/// </summary>
		internal Timer ContinueTimer;
		internal int RemainingDelay;
		internal Button ContinueButton;
		
		#region Designer Code
		
		/// <summary>
		/// Passes a null limit and skips InitializeComponent, so every child control field stays
		/// null on this path.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public TrialPanel(): base((Limit)null) {
		}

		public TrialPanel(TrialLimit limit)
			: base(limit) {
			InitializeComponent();
		}
		protected override void Dispose(bool disposing) {
			// The timer is not registered with any container, so it is released here explicitly.
			if (ContinueTimer != null) ContinueTimer.Dispose();
			base.Dispose(disposing);
		}
		private void InitializeComponent() {
			this.LogoPicture = new BufferedPictureBox();
			this.TitleLabel = new ShadowLabel();
			this.ExtendButton = new SkinnedButton();
			this.VersionLabel = new ShadowLabel();
			this.CompanyLabel = new ShadowLabel();
			this.UsagePanel = new BufferedPanel();
			this.DescriptionLabel = new ShadowLabel();
			this.SidePanel.SuspendLayout();
			this.BodyPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.LogoPicture)).BeginInit();
			this.SuspendLayout();

			this.SidePanel.Controls.Add(this.UsagePanel);
			this.SidePanel.Controls.Add(this.ExtendButton);
			this.SidePanel.Location = new System.Drawing.Point(0, 0);
			this.SidePanel.Size = new System.Drawing.Size(170, 421);
			this.SidePanel.Controls.SetChildIndex(this.ExtendButton, 0);
			this.SidePanel.Controls.SetChildIndex(this.UsagePanel, 0);

			this.BodyPanel.Controls.Add(this.DescriptionLabel);
			this.BodyPanel.Controls.Add(this.VersionLabel);
			this.BodyPanel.Controls.Add(this.CompanyLabel);
			this.BodyPanel.Controls.Add(this.TitleLabel);
			this.BodyPanel.Controls.Add(this.LogoPicture);
			this.BodyPanel.Location = new System.Drawing.Point(170, 0);
			this.BodyPanel.Size = new System.Drawing.Size(514, 421);

			this.LogoPicture.BackColor = System.Drawing.Color.Transparent;
			this.LogoPicture.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
			this.LogoPicture.Dock = System.Windows.Forms.DockStyle.Fill;
			this.LogoPicture.Location = new System.Drawing.Point(0, 0);
			this.LogoPicture.Name = "LogoPicture";
			this.LogoPicture.OffsetBackgroundImage = false;
			this.LogoPicture.Size = new System.Drawing.Size(514, 421);
			this.LogoPicture.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.LogoPicture.TabIndex = 0;
			this.LogoPicture.TabStop = false;

			this.TitleLabel.AutoSize = true;
			this.TitleLabel.Location = new System.Drawing.Point(40, 48);
			this.TitleLabel.Name = "Product Name Over Two Lines";
			this.TitleLabel.Size = new System.Drawing.Size(452, 87);
			this.TitleLabel.TabIndex = 1;
			this.TitleLabel.Text = "Product v2.0";
			this.TitleLabel.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			this.TitleLabel.ThemeFont = ThemeFont.Title;

			this.ExtendButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.ExtendButton.Location = new System.Drawing.Point(20, 364);
			this.ExtendButton.Name = "Buy";
			this.ExtendButton.ShouldDrawFocus = false;
			this.ExtendButton.Size = new System.Drawing.Size(130, 23);
			this.ExtendButton.TabIndex = 3;
			this.ExtendButton.Text = "&Buy Now";
			this.ExtendButton.UseVisualStyleBackColor = false;
			this.ExtendButton.Click += new System.EventHandler(ExtendButton_Click);

			this.CompanyLabel.Location = new System.Drawing.Point(107, 135);
			this.CompanyLabel.Name = "Category";
			this.CompanyLabel.Size = new System.Drawing.Size(184, 39);
			this.CompanyLabel.TabIndex = 3;
			this.CompanyLabel.Text = "Company Name";
			this.CompanyLabel.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			this.CompanyLabel.ThemeFont = ThemeFont.Medium;

			this.VersionLabel.Location = new System.Drawing.Point(107, 174);
			this.VersionLabel.Name = "Version";
			this.VersionLabel.Size = new System.Drawing.Size(184, 23);
			this.VersionLabel.TabIndex = 4;

			this.UsagePanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
			this.UsagePanel.BackColor = System.Drawing.Color.Transparent;
			this.UsagePanel.BackgroundImageLayout = ImageLayout.None;
			this.UsagePanel.Location = new System.Drawing.Point(20, 141);
			this.UsagePanel.Name = "UsagePanel";
			this.UsagePanel.Size = new System.Drawing.Size(130, 217);
			this.UsagePanel.TabIndex = 4;
			
			this.DescriptionLabel.Location = new System.Drawing.Point(19, 321);
			this.DescriptionLabel.Name = "Logo";
			this.DescriptionLabel.Size = new System.Drawing.Size(482, 84);
			this.DescriptionLabel.TabIndex = 4;
			this.DescriptionLabel.Text = "Your trial period has expired.";
			this.DescriptionLabel.TextAlign = System.Drawing.ContentAlignment.BottomLeft;

			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.Name = "TrialPanel";
			this.SidePanel.ResumeLayout(false);
			this.BodyPanel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.LogoPicture)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion
		/// <summary>
		/// A loaded splash bitmap replaces the text labels entirely. Without one, the picture is
		/// hidden and the labels are filled from SupportInfo.
		/// </summary>
		protected internal override void LoadPanel(SecureLicenseContext context) {
			base.LoadPanel(context);
			TrialLimit limit = this.Limit as TrialLimit;
			if (limit.LogoResource != null) Logo = Toolbox.GetImage(limit.LogoResource, context);
			if (limit.BitmapResource != null) LogoPicture.Image = this.SuperForm.ResizeForSplashScreen(Toolbox.GetImage(limit.BitmapResource, context), LogoPicture.Image);
			if (LogoPicture.Image == null) {
				LogoPicture.Visible = false;
				TitleLabel.Text = context.SupportInfo.Product;
				if (context.SupportInfo.Company != null)
					CompanyLabel.Text = context.SupportInfo.Company;
				else
					CompanyLabel.Visible = false;
				VersionLabel.Text = String.Format("{0} {1}", Resource.GetString("TrialPanel_Version"), context.SupportInfo.ProductVersion);
			} else {
				TitleLabel.Visible = false;
				CompanyLabel.Visible = false;
				VersionLabel.Visible = false;
				DescriptionLabel.Visible = false;
			}
		}
		/// <summary>
		/// Stops the countdown once the panel is detached, so ticks no longer touch buttons or the
		/// context after it leaves the form.
		/// </summary>
		protected override void OnParentChanged(EventArgs e) {
			base.OnParentChanged(e);
			if (this.Parent == null && ContinueTimer != null)
				ContinueTimer.Stop();
		}
		protected internal override void InitializePanel() {
			// This first button is both the dialog's cancel button and a handler that returns
			// Failure, so Escape also ends the panel with Failure.
			Button btnPurchase = AddBottomButton("Shared_&Purchase", 30);
			btnPurchase.Click += new EventHandler(btnCancel_Click);
			ButtonPanel.CancelButton = btnPurchase;
			this.ContinueButton = AddBottomButton("TrialCaption_&UseTrial");
			this.ContinueButton.Click += new EventHandler(btnStart_Click);
			ButtonPanel.AcceptButton = ContinueButton;
			TrialLimit trialLimit = this.Limit as TrialLimit;
			// A Register button appears only when the limit asks for it and the license actually
			// contains a registration limit.
			if (trialLimit.ShowRegisterIfAvailable && trialLimit.License.Limits.FindLimitByType(typeof(RegistrationLimit), true) != null) {
				btnPurchase = AddBottomButton("Shared_&Register");
				btnPurchase.Click += new EventHandler(btnRegister_Click);
			}

			bool extendable;
			object obj;
			if (!trialLimit.CanContinueTrial(ButtonPanel.Context)) {
				this.ContinueButton.Enabled = false;
			} else if (trialLimit.ContinueDelay > 0) {
				// A value saved by an earlier display wins over the configured delay. With a delay
				// of 10, leaving after 3 ticks stores 7, and the next display starts at 7. A
				// stored 0 still waits one tick before re-enabling.
				obj = ButtonPanel.Context.Items["RemainingContinueDelay"];
				if (obj == null)
					obj = trialLimit.ContinueDelay;
				if (ContinueTimer == null) {
					ContinueTimer = new Timer();
					ContinueTimer.Tick += new EventHandler(trialTimer_Tick);
				}
				ContinueTimer.Interval = 1000;
				this.RemainingDelay = (int)obj;
				ContinueTimer.Start();
				this.ContinueButton.Enabled = false;
				// Closing is blocked until the countdown reaches zero.
				this.CanClose = false;
			}
			if (trialLimit.PurchaseUrl != null) {
				btnPurchase = AddBottomButton("Shared_&BuyNow");
				btnPurchase.Click += new EventHandler(btnPurchase_Click);
			}
			if (trialLimit.Terms != null || trialLimit.InfoResource != null) {
				btnPurchase = AddBottomButton("TrialCaption_&MoreInfoButton");
				btnPurchase.Click += new EventHandler(btnMoreInfo_Click);
			}
			extendable = false;

			// Running top offset, so each label and bar stacks below the previous one with a
			// 4-pixel gap.
			int y = 0;
			UsagePanel.Controls.Clear();
			Limit[] extendables = this.Limit.Limits.FindExtendableLimits();
			if (extendables != null) {
				foreach (Limit extendableLimit in extendables) {
					IExtendableLimit iel = (IExtendableLimit)extendableLimit;
					int start, end, remaining;
					iel.GetUseRange(ButtonPanel.Context, out start, out end, out remaining);
					string desc = iel.GetUseDescription(ButtonPanel.Context);
					if (desc != null) {
						ShadowLabel label = new ShadowLabel();
						label.Width = UsagePanel.Width;
						label.Top = y;
						// The size choice depends on how many extendable limits exist, including
						// ones with no description. Three or fewer get 43-pixel labels and
						// 24-pixel bars; four or more get 30 and 16.
						if (extendables.Length < 4) {
							label.Height = 43;
							label.ThemeFont = ThemeFont.Medium;
						} else
							label.Height = 30;
						label.TextAlign = ContentAlignment.BottomLeft;
						label.Text = desc;
						label.BackColor = Color.Transparent;
						UsagePanel.Controls.Add(label);
						y = label.Bottom + 4;
						label.BringToFront();
					}
					// A bar is drawn only for a non-negative remaining count and a positive end.
					// Its range runs from 0 to end minus start.
					if (remaining >= 0 && end > 0) {
						ProgressBar bar = new ProgressBar();
						bar.Width = UsagePanel.Width;
						bar.Top = y;
						if (extendables.Length < 4) {
							bar.Height = 24;
						} else
							bar.Height = 16;
						bar.Minimum = 0;
						bar.Maximum = end - start;
						bar.Value = Math.Min(end - remaining, start);
						bar.Step = 1;
						bar.Style = ProgressBarStyle.Continuous;
						UsagePanel.Controls.Add(bar);
						y = bar.Bottom + 4;
						bar.BringToFront();
					}
					// The extend button becomes possible if any one listed limit can be extended.
					extendable |= iel.CanExtend;
				}
			}
			this.ExtendButton.Visible = extendable && !trialLimit.HideExtendButton;
			ContinueButton.Select();
		}

		protected virtual void HandleExtend() {
			Limit[] limits = this.Limit.Limits.FindExtendableLimits(true);
			if (limits == null || limits.Length == 0) return;
			// Once the extend page reports success, ExtendFormResult re-checks whether the trial
			// may continue.
			ShowPage("FormCaption_ExtendLicense", new PanelResultHandler(ExtendFormResult));	// See if now valid to continue
		}

		private void ExtendFormResult(FormResult result) {
			switch (result) {
				case FormResult.Success:
					// Only Success changes the button. Any other result leaves the continue button
					// as it was.
					this.ContinueButton.Enabled = ((TrialLimit)this.Limit).CanContinueTrial(ButtonPanel.Context);
					break;
			}
		}
		
		protected virtual void HandleMoreInfo() {
			TrialLimit trialLimit = this.Limit as TrialLimit;
			if (trialLimit.Terms == null && trialLimit.InfoResource == null) return;
			// Without terms, the resolved info resource is shown as a page by itself. With terms,
			// the terms are shown and the resolved URL is passed alongside.
			if (trialLimit.Terms == null)
				ShowPanel(new InfoPanel(new Uri(Toolbox.ResolveUrl(trialLimit.InfoResource, ButtonPanel.Context)), null), null);
			else
				ShowPanel(new InfoPanel(trialLimit.Terms, Toolbox.ResolveUrl(trialLimit.InfoResource, ButtonPanel.Context)), null);
		}
		protected virtual void HandleTry() {
			// Re-checks the trial at click time, so an ineligible trial leaves the panel open.
			if (((TrialLimit)this.Limit).CanContinueTrial(ButtonPanel.Context))
				Return(FormResult.Success);
		}
		protected virtual void HandleRegister() {
			RegistrationLimit limit = this.Limit.License.Limits.FindLimitByType(typeof(RegistrationLimit), true) as RegistrationLimit;
			if (limit != null) {
				// Set before the registration page is shown.
				this.AutoSubmit = true;
				ShowPage(limit, null, new PanelResultHandler(RegisterResult), true);
			}
		}

		private void RegisterResult(FormResult result) {
			switch (result) {
				// Only Retry and Success close this panel with that same result. Any other result
				// keeps the trial screen open.
				case FormResult.Retry:
					Return(FormResult.Retry);
					break;
				case FormResult.Success:
					Return(FormResult.Success);
					break;
			}
		}
		private void btnPurchase_Click(object s, EventArgs e) {
			HandleBuyNow();
		}
		private void btnMoreInfo_Click(object s, EventArgs e) {
			HandleMoreInfo();
		}
		private void btnStart_Click(object s, EventArgs e) {
			HandleTry();
		}
		private void trialTimer_Tick(object sender, EventArgs e) {
			// The value is saved before the check. At 3 the tick stores 2 and shows "(2)"; at 1 it
			// stores 0, stops the timer, restores the caption and allows closing.
			--this.RemainingDelay;
			ButtonPanel.Context.Items["RemainingContinueDelay"] = this.RemainingDelay;
			if (this.RemainingDelay > 0)
				this.ContinueButton.Text = String.Format("{0} ({1})", Resource.GetString("TrialCaption_&UseTrial"), this.RemainingDelay);
			else {
				this.ContinueTimer.Stop();
				this.ContinueButton.Enabled = ((TrialLimit)this.Limit).CanContinueTrial(ButtonPanel.Context);
				this.ContinueButton.Text = Resource.GetString("TrialCaption_&UseTrial");
				this.CanClose = true;
			}
		}
		private void btnCancel_Click(object s, EventArgs e) {
			Return(FormResult.Failure);
		}
		private void ExtendButton_Click(object s, EventArgs e) {
			HandleExtend();
		}
		private void btnRegister_Click(object s, EventArgs e) {
			HandleRegister();
		}
		protected internal override void UpdateFromTheme() {
			base.UpdateFromTheme();
			// Keeps the theme colour but sets alpha to 128, drawing the description half
			// transparent.
			DescriptionLabel.ForeColor = Color.FromArgb(128, DescriptionLabel.ForeColor);
		}

		protected internal override void HandleKeyDown(object sender, KeyEventArgs e) {
			// F6 runs the extend path even while the extend button is hidden. HandleExtend then
			// does nothing if no extendable limits are found.
			if (e.KeyCode == Keys.F6) {
				e.SuppressKeyPress = true;
				ExtendButton_Click(this.ExtendButton, EventArgs.Empty);
			}
			base.HandleKeyDown(sender, e);
		}
	}
}
