/*
 * Stores encoded picture data as static byte arrays that the static constructor fills once, and
 * turns each array into a GDI+ Image or Icon when it is first asked for. Each public property
 * checks its own cache field. On the first call it decodes its byte array through a MemoryStream
 * and stores the result, and on every later call it returns that same object. From Image10
 * onwards, the cache field names do not follow the property names. All members are static and the
 * constructor is private, so every caller shares the same state.
 */
using System.Drawing;
using System.IO;

namespace ZaltaVex.Licensing.v4
{
	/// <summary>This class provides images used by the library.</summary>
	/// <exclude />
	[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
	public sealed partial class Images
	{
		/// <summary>
		/// Cache fields start as null and, within this class, are set only by a successful first
		/// call to their property; nothing here resets them.
		/// </summary>
		internal static Image BigErrorImage;
		internal static Image BigError7Image;
		internal static Image BigInfoImage;
		internal static Image BigKeysImage;
		internal static Image BigWarningImage;
		internal static Image BulletImage;
		internal static Image ErrorImage;
		internal static Image GoImage;
		internal static Image HelpImage;
		/// <summary>
		/// Image10 to Image14 cache License_png, Notice_png, PanelBack_png, ProtectedSmall_png and
		/// Required_png in that order, and Image15 and Image16 cache Warning_png and WebLink_png.
		/// </summary>
		internal static Image Image10;
		internal static Image Image11;
		internal static Image Image12;
		internal static Image Image13;
		internal static Image Image14;
		/// <summary>
		/// Caches Shield_ico. Inside the class, the bare name Icon means this field, while new
		/// Icon(...) still names the System.Drawing type, as C# allows when a member and its type
		/// share a name.
		/// </summary>
		internal static Icon Icon;
		internal static Image Image15;
		internal static Image Image16;
		/// <summary>
		/// readonly fixes which array each field refers to, but the contents of the array can still
		/// be changed in place.
		/// </summary>
		internal static readonly byte[] BigErrorBytes;
		internal static readonly byte[] BigError7Bytes;
		internal static readonly byte[] BigInfoBytes;
		internal static readonly byte[] BigKeysBytes;
		internal static readonly byte[] BigWarningBytes;
		internal static readonly byte[] BulletBytes;
		internal static readonly byte[] ErrorBytes;
		internal static readonly byte[] GoBytes;
		internal static readonly byte[] HelpBytes;
		internal static readonly byte[] LicenseBytes;
		internal static readonly byte[] NoticeBytes;
		internal static readonly byte[] PanelBackBytes;
		internal static readonly byte[] ProtectedSmallBytes;
		internal static readonly byte[] RequiredBytes;
		internal static readonly byte[] ShieldBytes;
		internal static readonly byte[] WarningBytes;
		internal static readonly byte[] WebLinkBytes;

		/// <summary>
		/// The art is missing: each picture is a blank placeholder, a transparent 1 by 1 PNG, and the
		/// icon a blank 1 by 1 icon.
		/// </summary>
		static Images()
		{
			// Decoded once and assigned to every byte field except ShieldBytes, so those fields
			// all refer to one array. Changing its contents through one field changes what each of
			// those properties decodes later, but images already cached stay as they are.
			byte[] blank = System.Convert.FromBase64String( "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGNgAAIAAAUAAXpeqz8AAAAASUVORK5CYII=" );
			BigErrorBytes = blank;
			BigError7Bytes = blank;
			BigInfoBytes = blank;
			BigKeysBytes = blank;
			BigWarningBytes = blank;
			BulletBytes = blank;
			ErrorBytes = blank;
			GoBytes = blank;
			HelpBytes = blank;
			LicenseBytes = blank;
			NoticeBytes = blank;
			PanelBackBytes = blank;
			ProtectedSmallBytes = blank;
			RequiredBytes = blank;
			// ShieldBytes is the only field given its own array, and it is read by the Icon
			// constructor in Shield_ico rather than by Image.FromStream.
			ShieldBytes = System.Convert.FromBase64String( "AAABAAEAAQEAAAEAIAAwAAAAFgAAACgAAAABAAAAAgAAAAEAIAAAAAAACAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAgAAAAA==" );
			WarningBytes = blank;
			WebLinkBytes = blank;
		}

		/// <exclude />
		public static Image BigError_png
		{
			get
			{
				// Lazy load: for example, two calls to BigError_png decode BigErrorBytes once, and
				// both calls return the same Bitmap object.
				if ( BigErrorImage == null )
				{
					// Each call wraps the array in a new MemoryStream, so properties that read the
					// same shared array never share a stream position.
					using ( MemoryStream stream = new MemoryStream( BigErrorBytes ) )
					{
						// If GDI+ cannot decode the bytes, Image.FromStream throws, the field
						// stays null and the next call tries again.
						Image image = Image.FromStream( stream );
						// Image.FromStream needs its stream kept open for the image's lifetime,
						// and the using block closes the stream right after this line. The pixels
						// are therefore copied into a new Bitmap of the same size that does not
						// depend on the stream.
						BigErrorImage = new Bitmap( image, image.Size );
					}
				}
				// Every caller receives this one shared object. If a caller disposes it, the field
				// still holds it and later calls return the disposed image.
				return BigErrorImage;
			}
		}

		/// <exclude />
		public static Image BigError7_png
		{
			get
			{
				if ( BigError7Image == null )
				{
					using ( MemoryStream stream = new MemoryStream( BigError7Bytes ) )
					{
						Image image = Image.FromStream( stream );
						BigError7Image = new Bitmap( image, image.Size );
					}
				}
				return BigError7Image;
			}
		}

		/// <exclude />
		public static Image BigInfo_png
		{
			get
			{
				if ( BigInfoImage == null )
				{
					using ( MemoryStream stream = new MemoryStream( BigInfoBytes ) )
					{
						Image image = Image.FromStream( stream );
						BigInfoImage = new Bitmap( image, image.Size );
					}
				}
				return BigInfoImage;
			}
		}

		/// <exclude />
		public static Image BigKeys_png
		{
			get
			{
				if ( BigKeysImage == null )
				{
					using ( MemoryStream stream = new MemoryStream( BigKeysBytes ) )
					{
						Image image = Image.FromStream( stream );
						BigKeysImage = new Bitmap( image, image.Size );
					}
				}
				return BigKeysImage;
			}
		}

		/// <exclude />
		public static Image BigWarning_png
		{
			get
			{
				if ( BigWarningImage == null )
				{
					using ( MemoryStream stream = new MemoryStream( BigWarningBytes ) )
					{
						Image image = Image.FromStream( stream );
						BigWarningImage = new Bitmap( image, image.Size );
					}
				}
				return BigWarningImage;
			}
		}

		/// <exclude />
		public static Image Bullet_png
		{
			get
			{
				if ( BulletImage == null )
				{
					using ( MemoryStream stream = new MemoryStream( BulletBytes ) )
					{
						Image image = Image.FromStream( stream );
						BulletImage = new Bitmap( image, image.Size );
					}
				}
				return BulletImage;
			}
		}

		/// <exclude />
		public static Image Error_png
		{
			get
			{
				if ( ErrorImage == null )
				{
					using ( MemoryStream stream = new MemoryStream( ErrorBytes ) )
					{
						Image image = Image.FromStream( stream );
						ErrorImage = new Bitmap( image, image.Size );
					}
				}
				return ErrorImage;
			}
		}

		/// <exclude />
		public static Image Go_png
		{
			get
			{
				if ( GoImage == null )
				{
					using ( MemoryStream stream = new MemoryStream( GoBytes ) )
					{
						Image image = Image.FromStream( stream );
						GoImage = new Bitmap( image, image.Size );
					}
				}
				return GoImage;
			}
		}

		/// <exclude />
		public static Image Help_png
		{
			get
			{
				if ( HelpImage == null )
				{
					using ( MemoryStream stream = new MemoryStream( HelpBytes ) )
					{
						Image image = Image.FromStream( stream );
						HelpImage = new Bitmap( image, image.Size );
					}
				}
				return HelpImage;
			}
		}

		/// <exclude />
		public static Image License_png
		{
			get
			{
				if ( Image10 == null )
				{
					using ( MemoryStream stream = new MemoryStream( LicenseBytes ) )
					{
						Image image = Image.FromStream( stream );
						Image10 = new Bitmap( image, image.Size );
					}
				}
				return Image10;
			}
		}

		/// <exclude />
		public static Image Notice_png
		{
			get
			{
				if ( Image11 == null )
				{
					using ( MemoryStream stream = new MemoryStream( NoticeBytes ) )
					{
						Image image = Image.FromStream( stream );
						Image11 = new Bitmap( image, image.Size );
					}
				}
				return Image11;
			}
		}

		/// <exclude />
		public static Image PanelBack_png
		{
			get
			{
				if ( Image12 == null )
				{
					using ( MemoryStream stream = new MemoryStream( PanelBackBytes ) )
					{
						Image image = Image.FromStream( stream );
						Image12 = new Bitmap( image, image.Size );
					}
				}
				return Image12;
			}
		}

		/// <exclude />
		public static Image ProtectedSmall_png
		{
			get
			{
				if ( Image13 == null )
				{
					using ( MemoryStream stream = new MemoryStream( ProtectedSmallBytes ) )
					{
						Image image = Image.FromStream( stream );
						Image13 = new Bitmap( image, image.Size );
					}
				}
				return Image13;
			}
		}

		/// <exclude />
		public static Image Required_png
		{
			get
			{
				if ( Image14 == null )
				{
					using ( MemoryStream stream = new MemoryStream( RequiredBytes ) )
					{
						Image image = Image.FromStream( stream );
						Image14 = new Bitmap( image, image.Size );
					}
				}
				return Image14;
			}
		}

		/// <exclude />
		public static Icon Shield_ico
		{
			get
			{
				// Unlike the other properties, the icon is built straight from the stream with no
				// Bitmap copy, and that stream is closed when the using block ends.
				if ( Icon == null )
				{
					using ( MemoryStream stream = new MemoryStream( ShieldBytes ) )
					{
						Icon = new Icon( stream );
					}
				}
				return Icon;
			}
		}

		/// <exclude />
		public static Image Warning_png
		{
			get
			{
				if ( Image15 == null )
				{
					using ( MemoryStream stream = new MemoryStream( WarningBytes ) )
					{
						Image image = Image.FromStream( stream );
						Image15 = new Bitmap( image, image.Size );
					}
				}
				return Image15;
			}
		}

		/// <exclude />
		public static Image WebLink_png
		{
			get
			{
				if ( Image16 == null )
				{
					using ( MemoryStream stream = new MemoryStream( WebLinkBytes ) )
					{
						// WebLinkBytes refers to the same array as most other byte fields, so this
						// decodes the same data as, for example, Bullet_png, yet it caches a
						// separate Bitmap in Image16.
						Image image = Image.FromStream( stream );
						Image16 = new Bitmap( image, image.Size );
					}
				}
				return Image16;
			}
		}

		/// <summary>
		/// Private, so no instance can be created from outside the class, and every member is
		/// reached through the type itself.
		/// </summary>
		private Images() {
		}
	}
}
