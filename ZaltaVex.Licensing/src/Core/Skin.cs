/*
 * Holds the look of a skinned element (a bitmap, an optional flat bitmap, a text colour, four edge
 * sizes, five EdgeScaling modes, text offsets and down-text deltas) plus a nested DropShadow, and
 * persists it to and from a "skin" XML element. Most property setters raise Changed, and changes
 * inside the shadow are forwarded through _Shadow_Changed, so one listener sees both. WriteToXml
 * and ShouldSerialize both measure each field against the same defaults, so they agree on what
 * counts as non-default. ReadFromXml overwrites every field from the element, falling back to
 * those defaults, and loads an image either from a src URL or from inline base64 data.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using System.Xml;

namespace ZaltaVex.Licensing.Core
{
	[Serializable]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class Skin : IXmlPersistable   
	{
		/// <summary>
		/// Set only through MakeReadOnly or SetReadOnly; none of the property setters shown here
		/// check it.
		/// </summary>
		private bool _isReadOnly;
		private System.Drawing.Bitmap _image;
		/// <summary>
		/// Cached base64 text of the bitmap as PNG, filled either when reading inline XML or on the
		/// first write, and then reused by later writes.
		/// </summary>
		private string _imageEncoding;
		/// <summary>
		/// When set, the image is written as a src reference instead of inline data.
		/// </summary>
		private string _imageUrl;
		private System.Drawing.Bitmap _flatImage;
		private System.Drawing.Color _textColor = Color.Black;

		/// <summary>
		/// The four edge sizes start at 1, and their setters reject anything lower, so 1 is the
		/// smallest legal value.
		/// </summary>
		private int _edgeLeftWidth = 1;
		private int _edgeRightWidth = 1;
		private int _edgeTopHeight = 1;
		private int _edgeBottomHeight = 1;

		private EdgeScaling _edgeScalingTop;
		private EdgeScaling _edgeScalingBottom;
		private EdgeScaling _edgeScalingRight;
		private EdgeScaling _edgeScalingLeft;
		private EdgeScaling _edgeScalingCenter;

		private int _textOffsetX;
		private int _textOffsetY;

		/// <summary>
		/// The two down-text deltas default to 1, not 0; a field equal to 1 is left out of the XML.
		/// </summary>
		private int _downTextDeltaY = 1;
		private int _downTextDeltaX = 1;


		public Skin()
		{
			// Subscribes the instance that the _shadow field initializer created, so shadow edits
			// raise this skin's Changed.
			this._shadow.Changed += _Shadow_Changed;
		}
		/// <summary>
		/// Copies every field except _isReadOnly, so a copy of a read-only skin starts writable.
		/// </summary>
		public Skin(Skin skin)
		{
			this._downTextDeltaX = skin._downTextDeltaX;
			this._downTextDeltaY = skin._downTextDeltaY;
			this._edgeBottomHeight = skin._edgeBottomHeight;
			this._edgeLeftWidth = skin._edgeLeftWidth;
			this._edgeRightWidth = skin._edgeRightWidth;
			this._edgeScalingBottom = skin._edgeScalingBottom;
			this._edgeScalingCenter = skin._edgeScalingCenter;
			this._edgeScalingLeft = skin._edgeScalingLeft;
			this._edgeScalingRight = skin._edgeScalingRight;
			this._edgeScalingTop = skin._edgeScalingTop;
			this._edgeTopHeight = skin._edgeTopHeight;
			// The bitmap references are shared with the source skin, not cloned.
			this._image = skin._image;
			this._imageEncoding = skin._imageEncoding;
			this._imageUrl = skin._imageUrl;
			this._flatImage = skin._flatImage;
			this._textOffsetX = skin._textOffsetX;
			this._textOffsetY = skin._textOffsetY;
			this._textColor = skin._textColor;
			// The constructor does not chain to Skin(), so the field-initialized shadow has no
			// handler yet and this removal is a no-op; the copied shadow gets its own
			// subscription.
			this._shadow.Changed -= _Shadow_Changed;
			this._shadow = new DropShadow(skin.Shadow);
			this._shadow.Changed += _Shadow_Changed;
		}

		public event EventHandler Changed;
		/// <summary>
		/// Raises Changed on this skin with the original EventArgs from the shadow.
		/// </summary>
		private void _Shadow_Changed(object sender, EventArgs e)
		{
			OnChanged(e);
		}

		
		private void OnChanged(EventArgs e)
		{
			if (Changed != null)
				Changed(this, e);
		}
		
		public bool IsReadOnly
		{ 
			get
			{
				return _isReadOnly;
			}
		}
		public void MakeReadOnly()
		{
			SetReadOnly(true);
		}
		/// <summary>
		/// Unlike MakeReadOnly, this can also clear the flag.
		/// </summary>
		internal void SetReadOnly(bool value)
		{
			_isReadOnly = value;
		}

		public System.Drawing.Bitmap Image
		{
			get
			{
				return _image;
			}
			// Clearing the URL and encoding ensures the next WriteToXml encodes this bitmap inline
			// rather than writing stale data.
			set
			{
				_image = value;
				_imageEncoding = null;
				_imageUrl = null;
				OnChanged(EventArgs.Empty);
			}
		}
		public System.Drawing.Bitmap FlatImage
		{
			get
			{
				return _flatImage;
			}
			set
			{
				_flatImage = value;
				OnChanged(EventArgs.Empty);
			}
		}

		public System.Drawing.Color TextColor
		{
			get
			{
				return _textColor;
			}
			set
			{
				// The only setter here that skips the event when the value is unchanged; the
				// others raise Changed on every assignment.
				if (_textColor != value)
				{
					_textColor = value;
					OnChanged(EventArgs.Empty);
				}
			}
		}
		
		[DefaultValue(1)]
		public int EdgeLeftWidth
		{ 
			get
			{
				return _edgeLeftWidth;
			}
			set
			{
				// For example, assigning 0 throws and leaves the old width in place.
				if (value < 1)
					throw new ArgumentOutOfRangeException("value", value, "Must be at least 1.");
				_edgeLeftWidth = value;
				OnChanged(EventArgs.Empty);
			}
		}
		[DefaultValue(1)]
		public int EdgeRightWidth
		{ 
			get
			{
				return _edgeRightWidth;
			}
			set
			{
				if (value < 1)
					throw new ArgumentOutOfRangeException("value", value, "Must be at least 1.");
				_edgeRightWidth = value;
				OnChanged(EventArgs.Empty);
			}
		}
		[DefaultValue(1)]
		public int EdgeTopHeight
		{ 
			get
			{
				return _edgeTopHeight;
			}
			set
			{
				if (value < 1)
					throw new ArgumentOutOfRangeException("value", value, "Must be at least 1.");
				_edgeTopHeight = value;
				OnChanged(EventArgs.Empty);
			}
		}
		[DefaultValue(1)]
		public int EdgeBottomHeight
		{ 
			get
			{
				return _edgeBottomHeight;
			}
			set
			{
				if (value < 1)
					throw new ArgumentOutOfRangeException("value", value, "Must be at least 1.");
				_edgeBottomHeight = value;
				OnChanged(EventArgs.Empty);
			}
		}

		
		[DefaultValue(EdgeScaling.Stretch)]
		public EdgeScaling EdgeScalingTop
		{ 
			get
			{
				return _edgeScalingTop;
			}
			set
			{
				_edgeScalingTop = value;
				OnChanged(EventArgs.Empty);
			}
		}
		[DefaultValue(EdgeScaling.Stretch)]
		public EdgeScaling EdgeScalingBottom
		{ 
			get
			{
				return _edgeScalingBottom;
			}
			set
			{
				_edgeScalingBottom = value;
				OnChanged(EventArgs.Empty);
			}
		}
		[DefaultValue(EdgeScaling.Stretch)]
		public EdgeScaling EdgeScalingRight
		{ 
			get
			{
				return _edgeScalingRight;
			}
			set
			{
				_edgeScalingRight = value;
				OnChanged(EventArgs.Empty);
			}
		}
		[DefaultValue(EdgeScaling.Stretch)]
		public EdgeScaling EdgeScalingLeft
		{ 
			get
			{
				return _edgeScalingLeft;
			}
			set
			{
				_edgeScalingLeft = value;
				OnChanged(EventArgs.Empty);
			}
		}
		[DefaultValue(EdgeScaling.Stretch)]
		public EdgeScaling EdgeScalingCenter
		{ 
			get
			{
				return _edgeScalingCenter;
			}
			set
			{
				_edgeScalingCenter = value;
				OnChanged(EventArgs.Empty);
			}
		}

		
		[DefaultValue(0)]
		public int TextOffsetX
		{ 
			get
			{
				return _textOffsetX;
			}
			set
			{
				_textOffsetX = value;
				OnChanged(EventArgs.Empty);
			}
		}
		[DefaultValue(0)]
		public int TextOffsetY
		{ 
			get
			{
				return _textOffsetY;
			}
			set
			{
				_textOffsetY = value;
				OnChanged(EventArgs.Empty);
			}
		}

		[DefaultValue(1)]
		public int DownTextDeltaY
		{ 
			get
			{
				return _downTextDeltaY;
			}
			set
			{
				_downTextDeltaY = value;
				OnChanged(EventArgs.Empty);
			}
		}
		[DefaultValue(1)]
		public int DownTextDeltaX
		{ 
			get
			{
				return _downTextDeltaX;
			}
			set
			{
				_downTextDeltaX = value;
				OnChanged(EventArgs.Empty);
			}
		}
		
		private DropShadow _shadow = new DropShadow();
		public DropShadow Shadow
		{ 
			get
			{
				return _shadow;
			}
			// Passing null installs a fresh default DropShadow, so _shadow is never null
			// afterwards. This setter moves the event subscription but does not raise Changed
			// itself.
			set
			{
				if (_shadow != null)
					_shadow.Changed -= _Shadow_Changed;
				if (value == null)
					value = new DropShadow();
				_shadow = value;
				_shadow.Changed += _Shadow_Changed;
			}
		}
		/// <summary>
		/// Follows the ShouldSerializeX/ResetX naming pattern that the designer and PropertyGrid
		/// use for the Shadow property.
		/// </summary>
		private bool ShouldSerializeShadow()
		{
			return _shadow.ShouldSerialize();
		}
		private void ResetShadow()
		{
			_shadow.Reset();
		}


		public override string ToString()
		{
			return "";
		}
		/// <summary>
		/// Returns false and writes nothing when neither the skin nor its shadow differs from the
		/// defaults; otherwise writes one "skin" element and returns true.
		/// </summary>
		public bool WriteToXml(XmlWriter writer, LicenseSaveType signing)
		{
			if (writer == null)
				throw new ArgumentNullException("writer");
			if (!ShouldSerialize(true))
				return false;
			
			// Write Opening Tag
			writer.WriteStartElement("skin");
			
			// Checking without children lets a skin that differs only in its shadow write an empty
			// "skin" element wrapping the shadow child.
			if (ShouldSerialize(false))
			{
				
				// Write Attributes
				if (_textColor != Color.Black)
					writer.WriteAttributeString("color", Toolbox.ToHtml(_textColor));
				if (_edgeLeftWidth != 1)
					writer.WriteAttributeString("edge-left", _edgeLeftWidth.ToString());
				if (_edgeRightWidth != 1)
					writer.WriteAttributeString("edge-right", _edgeRightWidth.ToString());
				if (_edgeTopHeight != 1)
					writer.WriteAttributeString("edge-top", _edgeTopHeight.ToString());
				if (_edgeBottomHeight != 1)
					writer.WriteAttributeString("edge-bottom", _edgeBottomHeight.ToString());
				// Scaling modes are written as their integer value and only when nonzero.
				if (_edgeScalingLeft != 0)
					writer.WriteAttributeString("edge-scaling-left", ((int)_edgeScalingLeft).ToString());
				if (_edgeScalingRight != 0)
					writer.WriteAttributeString("edge-scaling-right", ((int)_edgeScalingRight).ToString());
				if (_edgeScalingTop != 0)
					writer.WriteAttributeString("edge-scaling-top", ((int)_edgeScalingTop).ToString());
				if (_edgeScalingBottom != 0)
					writer.WriteAttributeString("edge-scaling-bottom", ((int)_edgeScalingBottom).ToString());
				if (_edgeScalingCenter != 0)
					writer.WriteAttributeString("edge-scaling-center", ((int)_edgeScalingCenter).ToString());
				
				if (_textOffsetX != 0)
					writer.WriteAttributeString("text-offsetx", _textOffsetX.ToString());
				if (_textOffsetY != 0)
					writer.WriteAttributeString("text-offsety", _textOffsetY.ToString());

				if (_downTextDeltaX != 1)
					writer.WriteAttributeString("downtext-deltax", _downTextDeltaX.ToString());
				if (_downTextDeltaY != 1)
					writer.WriteAttributeString("downtext-deltay", _downTextDeltaY.ToString());


				// The image source is chosen in this order: a URL as a src attribute, then cached
				// base64, then a fresh PNG encoding of _image.
				if (_image != null || _imageEncoding != null || _imageUrl != null)
				{
					// Write Opening Tag
					writer.WriteStartElement("image");
					
					// Write Text
					if (_imageUrl != null)
						writer.WriteAttributeString("src", _imageUrl);
					else
					{
						if (_imageEncoding == null)
						{
							// Width times height bytes is only a starting capacity; the stream
							// grows if the PNG needs more.
							using (MemoryStream gifStream = new MemoryStream(_image.Width * _image.Height))
							{
	#pragma warning disable
								_image.Save(gifStream, System.Drawing.Imaging.ImageFormat.Png);
	#pragma warning restore
								// Caching the encoding means later writes skip re-encoding until
								// the Image setter clears it.
								_imageEncoding = Convert.ToBase64String(gifStream.ToArray());
							}
						}
						writer.WriteCData(_imageEncoding);
					}

					writer.WriteEndElement();
				}
			}
			
			// The shadow child is written after the image child and inside the skin element.
			if (ShouldSerializeShadow())
				_shadow.WriteToXml(writer, signing);
			
			// Write Closing Tag
			writer.WriteEndElement();
			
			return true;
		}
		/// <summary>
		/// With includeChildren false, only the skin's own fields are checked; true also counts a
		/// non-default shadow.
		/// </summary>
		public bool ShouldSerialize(bool includeChildren)
		{
			// A bitmap counts, whether it came from an encoding, a URL or the Image property.
			if (_textColor != Color.Black ||
				_edgeLeftWidth != 1 ||
				_edgeRightWidth != 1 ||
				_edgeTopHeight != 1 ||
				_edgeBottomHeight != 1 ||
				_edgeScalingLeft != 0 ||
				_edgeScalingRight != 0 ||
				_edgeScalingTop != 0 ||
				_edgeScalingBottom != 0 ||
				_edgeScalingCenter != 0 ||
				_textOffsetX != 0 ||
				_textOffsetY != 0 ||
				_downTextDeltaX != 1 ||
				_downTextDeltaY != 1 ||
				_image != null ||
				_imageEncoding != null ||
				_imageUrl != null)
				return true;
			
			if (includeChildren && ShouldSerializeShadow())
				return true;
				
			return false;
		}
		/// <summary>
		/// The reader must sit on the "skin" start element; on success it is left past the skin
		/// element. A false return can leave fields partly overwritten.
		/// </summary>
		public bool ReadFromXml(XmlReader reader)
		{
			if (reader == null)
				throw new ArgumentNullException("reader");
			
			if (reader.Name != "skin")
				return false;
			
			string value;
			
			// Read Attributes
			value = reader.GetAttribute("color");
			// An absent attribute resets the field to its default, so values from an earlier load
			// never survive a reload.
			if (value != null)
				_textColor = Toolbox.ParseHtml(value);
			else
				_textColor = Color.Black;
			value = reader.GetAttribute("edge-left");
			if (value != null)
				_edgeLeftWidth = Toolbox.FastParseInt32(value);
			else
				_edgeLeftWidth = 1;
			value = reader.GetAttribute("edge-right");
			if (value != null)
				_edgeRightWidth = Toolbox.FastParseInt32(value);
			else
				_edgeRightWidth = 1;
			value = reader.GetAttribute("edge-top");
			if (value != null)
				_edgeTopHeight = Toolbox.FastParseInt32(value);
			else
				_edgeTopHeight = 1;
			value = reader.GetAttribute("edge-bottom");
			if (value != null)
				_edgeBottomHeight = Toolbox.FastParseInt32(value);
			else
				_edgeBottomHeight = 1;
			value = reader.GetAttribute("edge-scaling-left");
			if (value != null)
				_edgeScalingLeft = (EdgeScaling)Toolbox.FastParseInt32(value);
			else
				_edgeScalingLeft = EdgeScaling.Stretch;
			value = reader.GetAttribute("edge-scaling-right");
			if (value != null)
				_edgeScalingRight = (EdgeScaling)Toolbox.FastParseInt32(value);
			else
				_edgeScalingRight = EdgeScaling.Stretch;
			value = reader.GetAttribute("edge-scaling-top");
			if (value != null)
				_edgeScalingTop = (EdgeScaling)Toolbox.FastParseInt32(value);
			else
				_edgeScalingTop = EdgeScaling.Stretch;
			value = reader.GetAttribute("edge-scaling-bottom");
			if (value != null)
				_edgeScalingBottom = (EdgeScaling)Toolbox.FastParseInt32(value);
			else
				_edgeScalingBottom = EdgeScaling.Stretch;
			value = reader.GetAttribute("edge-scaling-center");
			if (value != null)
				_edgeScalingCenter = (EdgeScaling)Toolbox.FastParseInt32(value);
			else
				_edgeScalingCenter = EdgeScaling.Stretch;

			value = reader.GetAttribute("text-offsetx");
			if (value != null)
				_textOffsetX = Toolbox.FastParseInt32(value);
			else
				_textOffsetX = 0;
			value = reader.GetAttribute("text-offsety");
			if (value != null)
				_textOffsetY = Toolbox.FastParseInt32(value);
			else
				_textOffsetY = 0;

			value = reader.GetAttribute("downtext-deltax");
			if (value != null)
				_downTextDeltaX = Toolbox.FastParseInt32(value);
			else
				_downTextDeltaX = 1;
			value = reader.GetAttribute("downtext-deltay");
			if (value != null)
				_downTextDeltaY = Toolbox.FastParseInt32(value);
			else
				_downTextDeltaY = 1;
			
			// Image state is cleared before the children are read, so a skin without an image
			// child ends with no image.
			_image = null;
			_imageUrl = null;
			_imageEncoding = null;
			
			// Check for Empty Element
			if (reader.IsEmptyElement)
			{
				// An empty element has no shadow child, so the shadow returns to defaults and the
				// reader moves past the tag.
				_shadow.Reset();
				reader.Read();
				return true;
			}
			// Advance to Child
			reader.Read();
			// A shadow child, if any, loads over the defaults.
			_shadow.Reset();
			
			// Read Content
			while (!reader.EOF)
			{
				// Read Whitespace
				reader.MoveToContent();
				
				// Process Element
				if (reader.NodeType == XmlNodeType.Element)
				{
					// Only "image" and "shadow" children are handled; any other element is skipped
					// with its whole subtree.
					if (reader.Name == "image")
					{
						if ((value = reader.GetAttribute("src")) != null)
						{
							_imageUrl = reader.GetAttribute("src");
							// Yields null, and the load fails, if GetImage returns nothing or a
							// non-Bitmap image.
							_image = Toolbox.GetImage(_imageUrl, null as SecureLicenseContext) as System.Drawing.Bitmap;
							if (_image == null)
								return false;
							reader.Skip();
						}
						else
						{
							// A self-closing image element with no src has no data to decode, so
							// the load fails.
							if (reader.IsEmptyElement)
								return false;
							// Advance to Child
							reader.Read();
							// Read Base64 Data
							_imageEncoding = reader.ReadString();
							// Advance to Parent
							reader.Read();
							// The bitmap reads from its stream for as long as it lives, so the stream
							// stays open.
							MemoryStream gifStream = new MemoryStream(Convert.FromBase64String(_imageEncoding));
							// Invalid base64 makes FromBase64String throw rather than return
							// false.
							_image = System.Drawing.Image.FromStream(gifStream) as System.Drawing.Bitmap;
						}
					}
					else if (reader.Name == "shadow")
					{
						// Continue without reading further, relying on the shadow's reader to have
						// moved past its own element.
						if (_shadow.ReadFromXml(reader))
							continue;
						return false;
					}
					else
						reader.Skip();
				}
				else
				{
					// Read Past Element
					reader.Read();
					// The first non-element node after MoveToContent is taken as the skin's end
					// tag; reading past it ends the load.
					break;
				}
			}
			return true;
		}
	}
}
