/*
 * Picture box that double-buffers its painting. When OffsetBackgroundImage is set, it fills its
 * background with the slice of BackgroundImage lying under it within the form.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace ZaltaVex.Licensing.v4
{
	[Serializable]
	public class BufferedPictureBox : PictureBox
	{
		private bool _offsetBackgroundImage;

		public BufferedPictureBox()
		{
			// UserPaint makes the control paint itself, so this override governs its background.
			this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
			this.BackgroundImageLayout = ImageLayout.None;
		}

		[Category("Appearence")]
		public bool OffsetBackgroundImage
		{
			get { return _offsetBackgroundImage; }
			set { _offsetBackgroundImage = value; this.Invalidate(); }
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			if (this.BackgroundImage != null && _offsetBackgroundImage)
			{
				// Own Left and Top plus each ancestor's below the Form give the image region to
				// copy.
				int x = this.Left, y = this.Top;
				for (Control cntrl = this.Parent; cntrl != null && !(cntrl is Form); cntrl = cntrl.Parent)
				{
					x += cntrl.Left;
					y += cntrl.Top;
				}

				e.Graphics.DrawImage(this.BackgroundImage, 0, 0, new Rectangle(x, y, this.Width, this.Height), GraphicsUnit.Pixel);
			}
			else
			{
				base.OnPaintBackground(e);
			}
		}
	}
}
