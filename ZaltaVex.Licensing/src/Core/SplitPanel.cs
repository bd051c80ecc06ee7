using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ZaltaVex.Licensing.Core
{
	/// <summary>
	/// <para>A user control that can be used to dynamically change the appearance of an application using themes.</para>
	/// </summary>
	public class SplitPanel : SuperFormPanel
	{

		#region Properties

		internal Boolean iconsDefaulted;

		/// <summary>
		/// <para>Gets or sets the default icon name recognized by themes.</para>
		/// </summary>
		/// <value>
		/// <para>A string containing the icon's name, or a comma separated list of names.</para>
		/// </value>
		/// <remarks>
		/// <para>If a theme has no corresponding icon, an application-specific image will be shown instead.</para>
		/// </remarks>
		[Category("Appearance"), DefaultValue("DefaultIcon")]
		public string DefaultIconName
		{
			get { return this.defaultIconName; }
			set { this.defaultIconName = value; }
		}

		/// <summary>
		/// <para>Gets or sets the small icon shown on the side panel.</para>
		/// </summary>
		/// <value>
		/// <para>An <see cref="Image"/> object containing a 48x48 image.</para>
		/// </value>
		/// <remarks>
		/// <para>Setting a non-null icon hides the logo.</para>
		/// </remarks>
		[Category("Appearance")]
		public Image Icon
		{
			// Before the handle exists, images are held in fields and moved into the picture boxes
			// by OnHandleCreated.
			get { return this.IsHandleCreated ? this.iconPictureBox.Image : iconImage; }
			set
			{
				if (this.IsHandleCreated)
				{
					this.iconPictureBox.Image = this.SuperForm.RegisterNewOrOldImage(value, this.iconPictureBox.Image);
					if (value != null)
					{
						this.logoPictureBox.Visible = false;
						this.logoPictureBox.Image = this.SuperForm.RegisterNewOrOldImage((Image)null, this.logoPictureBox.Image);
					}
					// The icon shows only while the logo is hidden and an icon image is present.
					this.iconPictureBox.Visible = !this.logoPictureBox.Visible && this.iconPictureBox.Image != null;
				}
				else
					iconImage = value;
				// Any assignment, null included, marks the image as caller-chosen, so
				// UpdateFromTheme no longer overrides it while an image is present.
				this.iconsDefaulted = false;
			}
		}

		/// <summary>
		/// <para>Gets or sets the large logo shown on the side panel.</para>
		/// </summary>
		/// <value>
		/// <para>An <see cref="Image"/> object containing an image larger than 48x48.</para>
		/// </value>
		/// <remarks>
		/// <para>While a logo is shown, the <see cref="Icon"/> is hidden.</para>
		/// </remarks>
		[Category("Appearance")]
		public Image Logo
		{
			get { return this.IsHandleCreated ? this.logoPictureBox.Image : logoImage; }
			set
			{
				if (this.IsHandleCreated)
				{
					this.logoPictureBox.Image = this.SuperForm.RegisterNewOrOldImage(value, this.logoPictureBox.Image);
					// A null logo hides the logo box, which lets an existing icon show again.
					this.logoPictureBox.Visible = value != null;
					this.iconPictureBox.Visible = !this.logoPictureBox.Visible && this.iconPictureBox.Image != null;
				}
				else
					logoImage = value;
				this.iconsDefaulted = false;
			}
		}

		#endregion

		#region Fields

		protected GradientPanel SidePanel;
		protected BufferedPanel BodyPanel;
		internal PictureBox iconPictureBox;
		internal BufferedPictureBox logoPictureBox;
		internal GradientPanel dividerPanel;

		internal Image iconImage;
		internal Image logoImage;
		internal String defaultIconName="DefaultIcon";

		#endregion

		#region Constructors

		/// <summary>
		/// <para>Initializes a new instance of the <see cref="SplitPanel"/> class and ties it to an application Limit.</para>
		/// </summary>
		/// <param name="limit">A Limit to bind this control to.</param>
		protected SplitPanel(Limit limit)
			: base(limit)
		{
			// Zero padding lets the docked panels reach the control's edges despite their designer
			// locations.
			this.DockPadding.All=0;
			this.Initialize();
			SidePanel.BackgroundImageLayout = ImageLayout.None;
			BodyPanel.BackgroundImageLayout = ImageLayout.None;
			SidePanel.OffsetBackgroundImage = true;
			this.SidePanel.Paint += new PaintEventHandler(this.DesignPaint);
		}

		private SplitPanel() : this(null)
		{
			// Only the designer may use this constructor. At run time a Limit must be supplied.
			if (LicenseManager.UsageMode != LicenseUsageMode.Designtime)
				throw new NotSupportedException("You cannot use the default constructor for SplitPanel.");
		}

		private void DesignPaint(Object sender, PaintEventArgs e)
		{
			// This pointless looking bit is here to allow the designer to crop large Gradient images for the DesignPanel
			if (this.DesignMode)
				e.Graphics.FillRectangle(SystemBrushes.Control, new Rectangle(0, this.Height - 21, 170, 21));
		}

		#endregion

		#region Designer

		private void Initialize()
		{
			this.SidePanel = new GradientPanel();
			this.logoPictureBox = new BufferedPictureBox();
			this.iconPictureBox = new PictureBox();
			this.dividerPanel = new GradientPanel();
			this.BodyPanel = new SplitBufferedPanel();
			this.SidePanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// SidePanel
			// 
			this.SidePanel.BackColor2 = Color.FromArgb(((System.Byte)(91)), ((System.Byte)(151)), ((System.Byte)(226)));
			this.SidePanel.Controls.Add(this.logoPictureBox);
			this.SidePanel.Controls.Add(this.iconPictureBox);
			this.SidePanel.Controls.Add(this.dividerPanel);
			this.SidePanel.Dock = DockStyle.Left;
			this.SidePanel.GradientOffset = new Point(0, 30);
			this.SidePanel.GradientScale = new Point(200, 75);
			this.SidePanel.GradientStyle = GradientStyle.Radial;
			this.SidePanel.Image = null;
			this.SidePanel.ImageOffset = new Point(15, 45);
			this.SidePanel.Location = new Point(8, 8);
			this.SidePanel.Name = "SidePanel";
			this.SidePanel.Size = new Size(170, 405);
			this.SidePanel.TabIndex = 1;
			// 
			// logoPictureBox
			// 
			this.logoPictureBox.BackColor = Color.Transparent;
			this.logoPictureBox.Location = new Point(20, 20);
			this.logoPictureBox.Name = "IconImage";
			this.logoPictureBox.OffsetBackgroundImage = false;
			this.logoPictureBox.Size = new Size(130, 115);
			this.logoPictureBox.SizeMode = PictureBoxSizeMode.CenterImage;
			this.logoPictureBox.TabIndex = 3;
			this.logoPictureBox.TabStop = false;
			this.logoPictureBox.Visible = false;
			// 
			// iconPictureBox
			// 
			this.iconPictureBox.BackColor = Color.Transparent;
			this.iconPictureBox.Location = new Point(92, 30);
			this.iconPictureBox.Name = "MainImage";
			this.iconPictureBox.Size = new Size(48, 48);
			this.iconPictureBox.SizeMode = PictureBoxSizeMode.CenterImage;
			this.iconPictureBox.TabIndex = 1;
			this.iconPictureBox.TabStop = false;
			this.iconPictureBox.Visible = false;
			// 
			// dividerPanel
			// 
			this.dividerPanel.BackColor2 = Color.FromArgb(((System.Byte)(233)), ((System.Byte)(253)), ((System.Byte)(255)));
			// This is a 1-pixel gradient line along the side panel's right edge.
			this.dividerPanel.Dock = DockStyle.Right;
			this.dividerPanel.GradientAngle = 90f;
			this.dividerPanel.GradientOffset = new Point(0, 25);
			this.dividerPanel.GradientScale = new Point(100, 75);
			this.dividerPanel.GradientStyle = GradientStyle.Reflected;
			this.dividerPanel.Image = null;
			this.dividerPanel.ImageOffset = new Point(0, 0);
			this.dividerPanel.Location = new Point(169, 0);
			this.dividerPanel.Name = "VerticalBar";
			this.dividerPanel.Size = new Size(1, 405);
			this.dividerPanel.TabIndex = 0;
			// 
			// BodyPanel
			// 
			this.BodyPanel.Dock = DockStyle.Fill;
			this.BodyPanel.Location = new Point(178, 8);
			this.BodyPanel.Name = "BodyPanel";
			this.BodyPanel.Size = new Size(498, 405);
			this.BodyPanel.TabIndex = 0;
			// Docking is applied in reverse add order, so SidePanel takes the left strip first and
			// BodyPanel fills the remainder.
			this.Controls.Add(this.BodyPanel);
			this.Controls.Add(this.SidePanel);
			this.Name = "SplitPanel";
			this.Size = new Size(684, 421);
			this.SidePanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		private sealed class SplitBufferedPanel : BufferedPanel
		{
			protected override void OnPaint(PaintEventArgs e)
			{
				var OwnerPanel = this.Parent as SuperFormPanel;
				if (OwnerPanel != null)
				{
					System.Drawing.Drawing2D.GraphicsState s = e.Graphics.Save();
					// Shifts drawing into the owner's coordinates so its background lines up
					// seamlessly. For example, a body at Left 170 shows the owner's column 170 at
					// its own x 0.
					e.Graphics.TranslateTransform(-this.Left, -this.Top);
					OwnerPanel.DrawBackground(e);
					// Restores the transform so later painting in this handler is not offset.
					e.Graphics.Restore(s);
				}
				else
					base.OnPaint(e);
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// <para>Raises the <see cref="Control.HandleCreated"/> event.</para>
		/// </summary>
		/// <param name="e">A <see cref="EventArgs"/> that contains the event data.</param>
		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			// Moves images assigned before handle creation into the picture boxes through the
			// setters, so the visibility rules apply to them.
			if (iconImage != iconPictureBox.Image)
				this.Icon = iconImage;
			if (logoImage != logoPictureBox.Image)
				this.Logo = logoImage;
			this.iconPictureBox.Visible = !logoPictureBox.Visible && iconImage != null;
		}

		protected internal override void UpdateFromTheme()
		{
			base.UpdateFromTheme();
			SidePanel.BackColor = this.SuperForm.Theme.Colors["HeaderBackColor", "HeaderBackColor1", "HeaderBackColor2"];
			SidePanel.BackColor2 = this.SuperForm.Theme.Colors["LogoBackColor", "LogoBackColor1"];
			dividerPanel.BackColor2 = this.SuperForm.Theme.Colors["LogoBarBackColor","LogoBackColor1"];
			dividerPanel.BackColor = this.SuperForm.Theme.Colors["LogoBarBackColor", "HeaderBackColor", "HeaderBackColor1", "HeaderBackColor2"];
			
			// A theme logo-bar image replaces the divider line as the side panel background.
			Bitmap b = (Bitmap) this.SuperForm.Theme.Images["LogoBarImage"];
			if (b == null)
			{
				dividerPanel.Visible = true;
				SidePanel.BackgroundImage = null;
			}
			else
			{
				dividerPanel.Visible = false;
				SidePanel.BackgroundImage = this.SuperForm.RegisterNewOrOldImage(b, SidePanel.BackgroundImage);
			}

			SidePanel.Image = this.SuperForm.RegisterNewOrOldImage(this.SuperForm.Theme.Images["LargeIcon"], SidePanel.Image);

			// Defaults are re-picked on every theme update while iconsDefaulted is set, so a new
			// theme can replace an earlier default. A caller's own Icon or Logo clears the flag
			// and is then kept.
			if (iconsDefaulted || (this.logoPictureBox.Image == null && this.iconPictureBox.Image == null && logoImage == null && iconImage == null))
			{
				// A null name skips the theme lookup and always uses the keys image.
				if (this.defaultIconName != null) // First check default image names
				{
					String[] Values = this.defaultIconName.Split(',');
					Image bi = this.SuperForm.Theme.Images[Values[0], Values];
					if (bi != null)
					{
						// Anything over 48 pixels in either dimension is treated as a logo. For
						// example, 64x32 becomes the Logo, while 48x48 stays an Icon.
						if (bi.Width > 48 || bi.Height > 48)
							this.Logo = bi;
						else
							this.Icon = bi;
					}
					else
					{
						// Falls back to built-in images. Any name other than the two listed,
						// including a blank one from a trailing comma, gives the keys image.
						foreach (String v in Values) // Then whatever is available
						{
							switch (v)
							{
								case "Critical":
									this.Icon = Images.BigError_png; break;
								case "Warning":
									this.Icon = Images.BigWarning_png; break;
								default:
									this.Icon = Images.BigKeys_png; break;
							}
							if (this.Icon != null) break;
						}
					}
				}
				else // If no default image specified, just use this
					this.Icon = Images.BigKeys_png;
				// This must come after the assignments above, because the Icon and Logo setters
				// clear the flag.
				this.iconsDefaulted = true;
			}
		}

		#endregion
	}
}
