/*
 * Holds the settings for drawing a caption and a picture together in one area. Text and Image each
 * carry their own alignment, offset and related values, while Relation, Shadow, Bounds, IsActive
 * and Canvas describe the layout as a whole. The only computing code is AlignInRectangle, which
 * places a rectangle of a given size inside bounds according to TextFormatFlags alignment bits.
 */
#pragma warning disable
using System;
using System.Drawing;
using System.Windows.Forms;
namespace ZaltaVex.Licensing.Core
{
	internal class TextImageLayout
	{
		public class TextStyle
		{
			public string Caption
			{
				get
				{
					return this.caption;
				}
				set
				{
					this.caption = value;
				}
			}
			public Color Color
			{
				get
				{
					return this.color;
				}
				set
				{
					this.color = value;
				}
			}
			public Font Font
			{
				get
				{
					return this.font;
				}
				set
				{
					this.font = value;
				}
			}
			public Point Offset
			{
				get
				{
					return this.offset;
				}
				set
				{
					this.offset = value;
				}
			}
			public ContentAlignment Alignment
			{
				get
				{
					return this.alignment;
				}
				set
				{
					this.alignment = value;
				}
			}
			public TextFormatFlags Flags
			{
				get
				{
					return this.flags;
				}
				set
				{
					this.flags = value;
				}
			}
			internal string caption;
			internal Color color;
			internal Font font;
			internal Point offset;
			internal ContentAlignment alignment;
			internal TextFormatFlags flags;
		}
		public class ImageStyle
		{
			public Image Picture
			{
				get
				{
					return this.picture;
				}
				set
				{
					this.picture = value;
				}
			}
			public ContentAlignment Alignment
			{
				get
				{
					return this.alignment;
				}
				set
				{
					this.alignment = value;
				}
			}
			public int Spacing
			{
				get
				{
					return this.spacing;
				}
				set
				{
					this.spacing = value;
				}
			}
			public Point Offset
			{
				get
				{
					return this.offset;
				}
				set
				{
					this.offset = value;
				}
			}
			internal Image picture;
			internal ContentAlignment alignment;
			internal int spacing;
			internal Point offset;
		}
		/// <summary>
		/// Both style objects are created here, so Text and Image are not null after construction.
		/// Their setters are private, so code outside the class edits their members rather than
		/// replacing them.
		/// </summary>
		public TextImageLayout()
		{
			this.textStyle = new TextImageLayout.TextStyle();
			this.imageStyle = new TextImageLayout.ImageStyle();
		}
		public TextImageLayout.TextStyle Text
		{
			get
			{
				return this.textStyle;
			}
			private set
			{
				this.textStyle = value;
			}
		}
		public TextImageLayout.ImageStyle Image
		{
			get
			{
				return this.imageStyle;
			}
			private set
			{
				this.imageStyle = value;
			}
		}
		public TextImageRelation Relation
		{
			get
			{
				return this.relation;
			}
			set
			{
				this.relation = value;
			}
		}
		/// <summary>
		/// The property setter is private, so code outside the class can only read Canvas here; the
		/// internal graphics field is the other way to assign it.
		/// </summary>
		public Graphics Canvas
		{
			get
			{
				return this.graphics;
			}
			private set
			{
				this.graphics = value;
			}
		}
		public DropShadow Shadow
		{
			get
			{
				return this.shadow;
			}
			set
			{
				this.shadow = value;
			}
		}
		public Rectangle Bounds
		{
			get
			{
				return this.bounds;
			}
			set
			{
				this.bounds = value;
			}
		}
		public bool IsActive
		{
			get
			{
				return this.isActive;
			}
			set
			{
				this.isActive = value;
			}
		}
		internal TextImageLayout.TextStyle textStyle;
		internal TextImageLayout.ImageStyle imageStyle;
		internal TextImageRelation relation;
		internal Graphics graphics;
		internal DropShadow shadow;
		internal Rectangle bounds;
		internal bool isActive;
		private class LayoutBounds
		{
			internal Rectangle innerBounds;
			internal Rectangle outerBounds;
		}
		/// <summary>
		/// Returns a rectangle of clientSize placed inside bounds. Each alignment bit that is set
		/// shifts it from the top-left corner of bounds.
		/// </summary>
		private static Rectangle AlignInRectangle(Size clientSize, Rectangle bounds, TextFormatFlags flags)
		{
			// Left and Top are zero-valued flags and cannot be tested with a mask, so the
			// rectangle starts at the top-left corner of bounds and is only moved when a centre,
			// right or bottom bit is set.
			Rectangle rectangle = new Rectangle(bounds.X, bounds.Y, clientSize.Width, clientSize.Height);
			if ((flags & TextFormatFlags.HorizontalCenter) == TextFormatFlags.HorizontalCenter)
			{
				// Example: size 40x20 in bounds (10,10,100,50) with HorizontalCenter and
				// VerticalCenter gives X = 10 + 60/2 = 40 and Y = 10 + 30/2 = 25. Integer division
				// drops an odd leftover pixel.
				rectangle.X += (bounds.Width - rectangle.Width) / 2;
			}
			if ((flags & TextFormatFlags.Right) == TextFormatFlags.Right)
			{
				rectangle.X += bounds.Width - rectangle.Width;
			}
			if ((flags & TextFormatFlags.VerticalCenter) == TextFormatFlags.VerticalCenter)
			{
				// If clientSize is larger than bounds, the difference is negative and the
				// rectangle extends past bounds on both sides.
				rectangle.Y += (bounds.Height - rectangle.Height) / 2;
			}
			if ((flags & TextFormatFlags.Bottom) == TextFormatFlags.Bottom)
			{
				rectangle.Y += bounds.Height - rectangle.Height;
			}
			return rectangle;
		}
	}
}
