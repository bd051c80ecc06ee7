/*
 * A double-buffered panel that either draws the slice of its background image lying under it on
 * the form, or imitates transparency by having its parent paint beneath it. A child with the fake
 * background calls back into a parent BufferedPanel through PaintFakeParentBackground, or into a
 * SuperFormPanel parent through PaintTheme.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace ZaltaVex.Licensing.v5
{
	[Serializable]
	public class BufferedPanel : Panel 
	{
		private bool _offsetBackgroundImage;
		private bool _paintFakeBackground;

		public BufferedPanel()
		{
			SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
			BackgroundImageLayout = ImageLayout.None;
		}

		[System.ComponentModel.Category("Appearance")]
		[System.ComponentModel.DefaultValue(false)]
		public bool OffsetBackgroundImage { 
			get {
				return _offsetBackgroundImage;
			}
			set {
				_offsetBackgroundImage = value;
				Invalidate();
			}
		}

		[System.ComponentModel.DefaultValue(false)]
		public bool PaintFakeBackground {
			get { return _paintFakeBackground; }
			// Children are invalidated too, because child panels with a fake background repaint
			// this panel's background under themselves.
			set { _paintFakeBackground = value; Invalidate(true); }
		}

		protected override void OnCreateControl()
		{
			base.OnCreateControl();

			// Runs when the handle is created: below OS major version 2, a transparent BackColor
			// replaces the fake background.
			if (_paintFakeBackground &&	Environment.OSVersion.Version.Major < 2) {
				BackColor = Color.Transparent;
				_paintFakeBackground = false;
			}
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			if (BackgroundImage != null && _offsetBackgroundImage) {
				// Left/Top are summed up the parent chain, stopping before the Form, which gives
				// the offset within the form; at (10,5) inside a panel at (20,30) the image is
				// read from (30,35).
				int x = Left, y = Top;
				Control ctrl = Parent;
				while (ctrl != null && !(ctrl is Form)) {
					x += ctrl.Left;
					y += ctrl.Top;
					ctrl = ctrl.Parent;
				}
				e.Graphics.DrawImage(BackgroundImage, 0, 0, new Rectangle(x, y, Width, Height), GraphicsUnit.Pixel);
			} else {
				if (_paintFakeBackground) 
				{
					if (Parent is BufferedPanel) {
						((BufferedPanel)Parent).PaintFakeParentBackground(e, this);
					} else if (Parent is SuperFormPanel) {
						System.Drawing.Drawing2D.GraphicsState gstate = e.Graphics.Save();
						// Shifting by -Left,-Top aligns the parent's theme with this panel;
						// Save/Restore keeps the shift out of later painting.
						e.Graphics.TranslateTransform(-Left, -Top);
						((SuperFormPanel)Parent).PaintTheme(e);
						e.Graphics.Restore(gstate);
					} else
						base.OnPaintBackground(e);
				} else {
					base.OnPaintBackground(e);
				}
			}
		}

		public void PaintFakeParentBackground(PaintEventArgs e, Control ctrl)
		{
			System.Drawing.Drawing2D.GraphicsState gstate = e.Graphics.Save();
			// Panel's own background and Paint handlers run, not this class's overrides, drawn at
			// the child's offset on the child's graphics.
			e.Graphics.TranslateTransform(-ctrl.Left, -ctrl.Top);
			base.OnPaintBackground(e);
			base.OnPaint(e);
			e.Graphics.Restore(gstate);
		}
	}
}
