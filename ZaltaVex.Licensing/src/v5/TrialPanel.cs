/*
 * Builds the trial form page for a TrialLimit: a side column of usage labels and progress bars for
 * extendable limits, and a body that shows either an image or product details. InitializePanel
 * adds the bottom buttons. When a continue delay applies, it also starts a one-second timer whose
 * ticks count down and store the remaining seconds in the context, so a rebuilt panel resumes the
 * count instead of restarting it. Button clicks route to the virtual Handle methods, which end the
 * form through Return or open the extend, details or registration pages and recheck whether the
 * trial can continue.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace ZaltaVex.Licensing.v5
{
	public class TrialPanel : SplitPanel
	{
		public TrialPanel(TrialLimit limit) : base(limit)
		{
			InitializeComponent();
		}

		/// <summary>
		/// Designer-only constructor; it skips InitializeComponent, so the control fields stay
		/// null.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public TrialPanel() : base(null)
		{
		}

		/// <summary>
		/// The timer is created only in InitializePanel, so it may still be null here.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (countdownTimer != null) countdownTimer.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Lays out the side panel, with the limits list above the extend button, and the body,
		/// with a fill-docked picture box under the title, company, version and description labels.
		/// LoadPanel later picks between the picture and the labels.
		/// </summary>
		private void InitializeComponent()
		{
			bitmapBox = new BufferedPictureBox();
			titleLabel = new ShadowLabel();
			extendButton = new SkinnedButton();
			companyLabel = new ShadowLabel();
			versionLabel = new ShadowLabel();
			limitsPanel = new BufferedPanel();
			descriptionLabel = new ShadowLabel();
			SidePanel.SuspendLayout();
			BodyPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.bitmapBox)).BeginInit();
			this.SuspendLayout();
			// 
			// SidePanel
			// 
			SidePanel.Controls.Add(this.limitsPanel);
			SidePanel.Controls.Add(this.extendButton);
			SidePanel.Location = new System.Drawing.Point(0, 0);
			SidePanel.Size = new System.Drawing.Size(170, 421);
			SidePanel.Controls.SetChildIndex(this.extendButton, 0);
			SidePanel.Controls.SetChildIndex(this.limitsPanel, 0);
			// 
			// BodyPanel
			// 
			BodyPanel.Controls.Add(this.descriptionLabel);
			BodyPanel.Controls.Add(this.versionLabel);
			BodyPanel.Controls.Add(this.companyLabel);
			BodyPanel.Controls.Add(this.titleLabel);
			BodyPanel.Controls.Add(this.bitmapBox);
			BodyPanel.Location = new System.Drawing.Point(170, 0);
			BodyPanel.Size = new System.Drawing.Size(514, 421);
			// 
			// bitmapBox
			// 
			bitmapBox.BackColor = System.Drawing.Color.Transparent;
			bitmapBox.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
			bitmapBox.Dock = System.Windows.Forms.DockStyle.Fill;
			bitmapBox.Location = new System.Drawing.Point(0, 0);
			bitmapBox.Name = "mediaBox";
			bitmapBox.OffsetBackgroundImage = false;
			bitmapBox.Size = new System.Drawing.Size(514, 421);
			bitmapBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			bitmapBox.TabIndex = 0;
			bitmapBox.TabStop = false;
			// 
			// titleLabel
			// 
			titleLabel.AutoEllipsis = true;
			titleLabel.Location = new System.Drawing.Point(40, 48);
			titleLabel.Name = "appTitle";
			titleLabel.Size = new System.Drawing.Size(452, 87);
			titleLabel.TabIndex = 1;
			titleLabel.Text = "Title";
			titleLabel.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			titleLabel.ThemeFont = ZaltaVex.Licensing.v5.ThemeFont.Title;
			// 
			// extendButton
			// 
			extendButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			extendButton.Location = new System.Drawing.Point(20, 364);
			extendButton.Name = "btnMoreInfo";
			extendButton.ShouldDrawFocus = false;
			extendButton.Size = new System.Drawing.Size(130, 23);
			extendButton.TabIndex = 3;
			extendButton.Text = "Extend";
			extendButton.TabStop = false;
			extendButton.Click += new EventHandler(HandleBtnMoreInfo_Click);
			// 
			// companyLabel
			// 
			companyLabel.Location = new System.Drawing.Point(107, 135);
			companyLabel.Name = "appPublisher";
			companyLabel.Size = new System.Drawing.Size(184, 39);
			companyLabel.TabIndex = 3;
			companyLabel.Text = "Company";
			companyLabel.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			companyLabel.ThemeFont = ZaltaVex.Licensing.v5.ThemeFont.Medium;
			// 
			// versionLabel
			// 
			versionLabel.Location = new System.Drawing.Point(107, 174);
			versionLabel.Name = "version";
			versionLabel.Size = new System.Drawing.Size(184, 23);
			versionLabel.TabIndex = 4;
			// 
			// limitsPanel
			// 
			limitsPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			limitsPanel.BackColor = System.Drawing.Color.Transparent;
			limitsPanel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
			limitsPanel.Location = new System.Drawing.Point(20, 141);
			limitsPanel.Name = "progressHolder";
			limitsPanel.Size = new System.Drawing.Size(130, 217);
			limitsPanel.TabIndex = 4;
			// 
			// descriptionLabel
			// 
			descriptionLabel.Location = new System.Drawing.Point(19, 321);
			descriptionLabel.Name = "rules";
			descriptionLabel.Size = new System.Drawing.Size(482, 84);
			descriptionLabel.TabIndex = 4;
			descriptionLabel.Text = "Description";
			descriptionLabel.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// TrialPanel
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.Name = "TrialPanel";
			SidePanel.ResumeLayout(false);
			BodyPanel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.bitmapBox)).EndInit();
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Loads the optional logo and bitmap through Toolbox.GetImage, passing the bitmap and the
		/// current image to SuperForm.Stretch. The picture and the text labels are exclusive:
		/// without an image the box is hidden and the labels show product, company and version from
		/// SupportInfo; with one, all four labels are hidden.
		/// </summary>
		protected internal override void LoadPanel(SecureLicenseContext context)
		{
			base.LoadPanel(context);
			var limit = this.Limit as TrialLimit;
			if (limit.LogoResource != null) Logo = Toolbox.GetImage(limit.LogoResource, context);
			if (limit.BitmapResource != null)
			{
				bitmapBox.Image = this.SuperForm.Stretch(Toolbox.GetImage(limit.BitmapResource, context), bitmapBox.Image);
			}

			if (bitmapBox.Image == null)
			{
				bitmapBox.Visible = false;
				titleLabel.Text = context.SupportInfo.Product;
				// A null company hides the label instead of leaving its placeholder text.
				if (context.SupportInfo.Company != null) companyLabel.Text = context.SupportInfo.Company;
				else companyLabel.Visible = false;
				versionLabel.Text = Str.Format("trial.version", StringFormatter.GetValue("trial.version.value"), context.SupportInfo.ProductVersion);
			}
			else
			{
				titleLabel.Visible = false;
				companyLabel.Visible = false;
				versionLabel.Visible = false;
				descriptionLabel.Visible = false;
			}
		}

		protected override void OnParentChanged(EventArgs e)
		{
			base.OnParentChanged(e);
			// Keeps ticks from changing a detached panel; the remaining seconds are already stored
			// in the context.
			if (this.Parent == null && countdownTimer != null) countdownTimer.Stop();
		}

		protected internal override void InitializePanel()
		{
			var b = AddBottomButton("cancel", 30);
			b.Click += new EventHandler(HandleCancel);
			SuperForm.CancelButton = b;

			continueButton = AddBottomButton("trial.try");
			continueButton.Click += new EventHandler(HandleTryButton_Click);
			SuperForm.AcceptButton = continueButton;

			var nLimit = this.Limit as TrialLimit;

			if (nLimit.ShowRegisterIfAvailable && nLimit.License.Limits.FindLimitByType(typeof(RegistrationLimit), true) != null)
			{
				b = AddBottomButton("trial.register");
				b.Click += new EventHandler(HandleRegister);
			}

			// Holds the remaining seconds from the context item, or ContinueDelay on the first
			// showing. Both sources box an int, which the cast below requires.
			object delaySecsStr = null;
			if (!nLimit.CanContinueTrial(this.SuperForm.Context)) continueButton.Visible = false;
			else
			{
				if (nLimit.ContinueDelay > 0)
				{
					delaySecsStr = this.SuperForm.Context.Items["ContinueDelaySeconds"];
					if (delaySecsStr == null) delaySecsStr = nLimit.ContinueDelay;
					// Created once and reused on later InitializePanel calls, so only one Tick
					// handler is ever attached.
					if (countdownTimer == null)
					{
						countdownTimer = new Timer();
						countdownTimer.Tick += new EventHandler(HandleTick);
					}

					countdownTimer.Interval = 1000;
					// Example: with ContinueDelay 3, the first two ticks set the text to show 2
					// and then 1, and the third reaches 0 and brings the button back. A stored 0
					// from a finished countdown still waits one tick, which drops it to -1 and
					// restores the button.
					remainingSeconds = (int)delaySecsStr;
					countdownTimer.Start();
					continueButton.Visible = false;
					CanClose = false;
				}
			}

			if (nLimit.PurchaseUrl != null)
			{
				b = AddBottomButton("buyNow");
				b.Click += new EventHandler(HandleBuy);
			}

			if (nLimit.Terms != null || nLimit.InfoResource != null)
			{
				b = AddBottomButton("trial.details");
				b.Click += new EventHandler(HandleInfo);
			}

			bool canExtend = false;
			int y = 0;

			// Cleared first so that repeated initialization does not stack duplicate labels and
			// bars.
			limitsPanel.Controls.Clear();
			var extendableLimits = this.Limit.Limits.FindExtendableLimits();
			if (extendableLimits != null)
			{
				foreach (var limit in extendableLimits)
				{
					var iLimit = (IExtendableLimit)limit;
					int min, max, actual;
					iLimit.GetUseRange(this.SuperForm.Context, out min, out max, out actual);
					var description = iLimit.GetUseDescription(this.SuperForm.Context);
					if (description != null)
					{
						var lbl = new ShadowLabel();
						lbl.Width = this.limitsPanel.Width;
						lbl.Top = y;
						// Fewer than four extendable limits get taller rows in the medium font;
						// four or more get compact rows.
						if (extendableLimits.Length < 4)
						{
							lbl.Height = 43;
							lbl.ThemeFont = ThemeFont.Medium;
						}
						else
						{
							lbl.Height = 30;
						}

						lbl.TextAlign = ContentAlignment.BottomLeft;
						lbl.Text = description;
						lbl.BackColor = Color.Transparent;
						limitsPanel.Controls.Add(lbl);
						// Each row starts 4 pixels below the previous control.
						y = lbl.Bottom + 4;
						lbl.BringToFront();
					}

					// A bar appears only when actual use is non-negative and max is positive. Its
					// value shows remaining use: min 0, max 30 and actual 10 give Maximum 30 and
					// Value 20. Value never drops below min.
					if (actual >= 0 && max > 0)
					{
						var progress = new ProgressBar();
						progress.Width = this.limitsPanel.Width;
						progress.Top = y;
						if (extendableLimits.Length < 4) progress.Height = 24;
						else progress.Height = 16;
						progress.Minimum = 0;
						progress.Maximum = max - min;
						progress.Value = Num.Max(max - actual, min);
						progress.Step = 1;

						progress.Style = ProgressBarStyle.Continuous;
						limitsPanel.Controls.Add(progress);
						y = progress.Bottom + 4;
						progress.BringToFront();
					}

					canExtend |= iLimit.CanExtend;
				}
			}

			// The extend button shows if any listed limit can extend, unless the limit hides it.
			extendButton.Visible = canExtend && !nLimit.HideExtendButton;

			continueButton.Focus();
		}

		/// <summary>
		/// Returns early when FindExtendableLimits(true) finds nothing; otherwise it opens the
		/// extend page, which TrialLimit.CreatePanel builds as an ExtensionPanel. Only a Success
		/// result rechecks the trial and shows or hides the try button.
		/// </summary>
		protected virtual void HandleExtend()
		{
			var limits = this.Limit.Limits.FindExtendableLimits(true);
			if (limits == null || limits.Length == 0) return;
			ShowPage(TrialLimit.PageIds.Extend, delegate(FormResult result)
			{
				switch (result)
				{
					case FormResult.Success:
						continueButton.Visible = ((TrialLimit)this.Limit).CanContinueTrial(this.SuperForm.Context);
						break;
					default:
						break;
				}
			});
		}
		/// <summary>
		/// With only InfoResource, the resolved and unescaped URL is the panel's main content. With
		/// Terms, the terms are the content and the resolved InfoResource is passed alongside them.
		/// </summary>
		protected virtual void HandleMoreInfo()
		{
			var limit = this.Limit as TrialLimit;
			if (limit.Terms == null && limit.InfoResource == null) return;
			if (limit.Terms == null) ShowPanel(new InfoPanel(Uri.UnescapeDataString(Toolbox.ResolveUrl(limit.InfoResource, this.SuperForm.Context)), null), null);
			else ShowPanel(new InfoPanel(limit.Terms, Toolbox.ResolveUrl(limit.InfoResource, this.SuperForm.Context)), null);
		}

		/// <summary>
		/// Rechecks at click time, so the click does nothing once the trial can no longer continue.
		/// </summary>
		protected virtual void HandleTry()
		{
			if (((TrialLimit)this.Limit).CanContinueTrial(this.SuperForm.Context)) Return(FormResult.Success);
		}

		/// <summary>
		/// Sets IsInRegistrationPage before opening the registration page. Retry or Success from
		/// that page ends this form with the same result; any other result leaves the trial page
		/// open.
		/// </summary>
		protected virtual void HandleRegister()
		{
			var limit = this.Limit.License.Limits.FindLimitByType(typeof(RegistrationLimit), true) as RegistrationLimit;
			if (limit != null)
			{
				IsInRegistrationPage = true;
				ShowPage(limit, null, delegate(FormResult result)
				{
					switch (result)
					{
						case FormResult.Retry:
							Return(FormResult.Retry);
							break;
						case FormResult.Success:
							Return(FormResult.Success);
							break;
					}

				}, true);
			}
		}

		void HandleBuy(object sender, EventArgs e)
		{
			HandleBuyNow();
		}

		void HandleInfo(object sender, EventArgs e)
		{
			HandleMoreInfo();
		}

		void HandleTryButton_Click(object sender, EventArgs e)
		{
			HandleTry();
		}

		/// <summary>
		/// Writes the count back to the context on every tick, so a rebuilt panel picks up where
		/// this one stopped. At zero or below, the timer stops, the try button reappears only if
		/// the trial can still continue, and the form may close again.
		/// </summary>
		void HandleTick(object sender, EventArgs e)
		{
			remainingSeconds--;
			this.SuperForm.Context.Items["ContinueDelaySeconds"] = remainingSeconds;
			if (remainingSeconds > 0)
			{
				continueButton.Text = Str.Format("seconds", StringFormatter.GetValue("trial.tryx"), remainingSeconds);
				return;
			}

			countdownTimer.Stop();
			continueButton.Visible = ((TrialLimit)this.Limit).CanContinueTrial(this.SuperForm.Context);
			continueButton.Text = StringFormatter.GetValue("trial.tryx");
			CanClose = true;
		}
		/// <summary>
		/// Failure is one of the results that TrialLimit.Validate reports as UserCanceled.
		/// </summary>
		void HandleCancel(object sender, EventArgs e)
		{
			Return(FormResult.Failure);
		}

		void HandleBtnMoreInfo_Click(object sender, EventArgs e)
		{
			HandleExtend();
		}

		void HandleRegister(object sender, EventArgs e)
		{
			HandleRegister();
		}

		protected internal override void UpdateFromTheme()
		{
			base.UpdateFromTheme();
			// Runs after the base theme update and halves the alpha of the themed description
			// color.
			descriptionLabel.ForeColor = Color.FromArgb(128, descriptionLabel.ForeColor);
		}

		/// <summary>
		/// F6 runs the extend path even when the extend button is hidden; HandleExtend still
		/// returns early when no extendable limits are found.
		/// </summary>
		protected internal override void HandleKeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.F6)
			{
				e.SuppressKeyPress = true;
				HandleBtnMoreInfo_Click(extendButton, EventArgs.Empty);
			}

			base.HandleKeyDown(sender, e);
		}

		internal BufferedPictureBox bitmapBox;
		internal BufferedPanel limitsPanel;
		internal ShadowLabel titleLabel;
		internal ShadowLabel descriptionLabel;
		internal ShadowLabel companyLabel;
		internal ShadowLabel versionLabel;
		internal SkinnedButton extendButton;

		/// <summary>
		/// Created lazily; remainingSeconds mirrors the ContinueDelaySeconds context item.
		/// </summary>
		internal Timer countdownTimer;
		internal int remainingSeconds;
		internal Button continueButton;
	}
}
