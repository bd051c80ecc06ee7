/*
 * A double-buffered PictureBox that, when OffsetBackgroundImage is on, draws the part of its
 * background image matching its position on the form, so that neighbouring controls show one
 * continuous image.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace ZaltaVex.Licensing.v5
{
	[Serializable]
	public class BufferedPictureBox : PictureBox
	{
		private bool _offsetBackgroundImage;

		public BufferedPictureBox()
		{
			SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
			BackgroundImageLayout = ImageLayout.None;
		}

		[System.ComponentModel.Category("Appearence")]
		public bool OffsetBackgroundImage
		{
			get { return _offsetBackgroundImage; }
			set { _offsetBackgroundImage = value; Invalidate(); }
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			if (BackgroundImage != null && _offsetBackgroundImage) {
				// The offset is the sum of Left/Top over the parents below the Form, used as the
				// source rectangle's corner.
				int x = Left, y = Top;
				Control ctrl = Parent;
				while (ctrl != null && !(ctrl is Form)) {
					x += ctrl.Left;
					y += ctrl.Top;
					ctrl = ctrl.Parent;
				}
				e.Graphics.DrawImage(BackgroundImage, 0, 0, new Rectangle(x, y, Width, Height), GraphicsUnit.Pixel);
			} else {
				base.OnPaintBackground(e);
			}
		}
	}
}
