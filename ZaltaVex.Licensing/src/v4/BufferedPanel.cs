/*
 * Panel that double-buffers its painting and can fill its background in one of two ways. It can
 * cut its own slice out of a shared background image, using its position within the form, or it
 * can ask its parent to paint itself into this panel's graphics, shifted by this panel's location.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Drawing;
using System.ComponentModel;

namespace ZaltaVex.Licensing.v4
{
	[Serializable]
	public class BufferedPanel : Panel
	{
		private bool _offsetBackgroundImage;
		private bool _paintFakeBackground;

		public BufferedPanel()
		{
			// Background and foreground are drawn into one off-screen buffer to avoid flicker.
			this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
			this.BackgroundImageLayout = ImageLayout.None;
		}

		[Category("Appearance"), DefaultValue(false)]
		public bool OffsetBackgroundImage
		{
			get { return _offsetBackgroundImage; }
			set { _offsetBackgroundImage = value; this.Invalidate(); }
		}
		
		[DefaultValue(false)]
		public bool PaintFakeBackground
		{
			get { return _paintFakeBackground; }
			set { _paintFakeBackground = value; this.Invalidate(true);}
		}
		
		protected override void OnCreateControl()
		{
			base.OnCreateControl();

			// On a runtime whose major version is below 2, the fake painting is dropped and a
			// transparent BackColor is used instead.
			if (_paintFakeBackground && Environment.Version.Major < 2)
			{
				this.BackColor = Color.Transparent;
				_paintFakeBackground = false;
			}
		}
		protected override void OnPaintBackground(PaintEventArgs e)
		{
			if (this.BackgroundImage != null && _offsetBackgroundImage)
			{
				// Sums Left and Top over this control and each ancestor below the Form; e.g. a
				// panel at (5,5) inside a container at (10,10) yields (15,15).
				int x = this.Left, y = this.Top;
				for (Control cntrl = this.Parent; cntrl != null && !(cntrl is Form); cntrl = cntrl.Parent)
				{
					x += cntrl.Left;
					y += cntrl.Top;
				}

				// Copies a Width by Height region from that offset to the panel's origin, so
				// nested panels sharing one image line up.
				e.Graphics.DrawImage(this.BackgroundImage, 0, 0, new Rectangle(x, y, this.Width, this.Height), GraphicsUnit.Pixel);
			}
			else if (_paintFakeBackground)
			{
				if (this.Parent is BufferedPanel)
				{
					((BufferedPanel)this.Parent).PaintFakeParentBackground(e, this);
				}
				else if (this.Parent is SuperFormPanel)
				{
					GraphicsState g = e.Graphics.Save();
					e.Graphics.TranslateTransform(-this.Left, -this.Top);
					((SuperFormPanel)this.Parent).T(e);
					e.Graphics.Restore(g);
				}
				else
				{
					base.OnPaintBackground(e);
				}
			}
			else
			{
				base.OnPaintBackground(e);
			}
		}

		public void PaintFakeParentBackground(PaintEventArgs e, Control ctrl)
		{
			GraphicsState g = e.Graphics.Save();
			// A child at (10,20) sees the parent's pixels from (10,20) onward; a fake-background
			// parent repeats this up its own chain.
			e.Graphics.TranslateTransform(-ctrl.Left, -ctrl.Top);
			this.OnPaintBackground(e);
			this.OnPaint(e);
			e.Graphics.Restore(g);
		}
	}
}
