using System;
using System.Text;
using System.Xml;
using ZaltaVex.Licensing.v5;

namespace ZaltaVex.Licensing.v5 {
	/// <summary>
	/// Represents an arbitrary file or data associated with a <see cref="License"/>. A resource can be a simple
	/// byte array or a file on disk.
	/// </summary>
	/// <remarks>
	/// Use this class to associate any arbitrary data with a <see cref="License"/>. There are two common scenarios in
	/// which resources are typically used. A resource can be used to store a trial file. Another useful way to use a
	/// resource is to store a file that will be unpacked by the client software, such as an updated application binary
	/// or a user manual.
	/// </remarks>
	[Serializable()]
	public sealed class LicenseResource: IChange {
		private bool _isReadOnly;
		private ChangeEventHandler _changedEvent;

		private void CheckReadOnly() {
			if (this._isReadOnly) {
				throw new SecureLicenseException(Resources.ReadOnlyObjectCannotBeModified, "Resource");
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="LicenseResource"/> class.
		/// </summary>
		public LicenseResource() { }

		/// <summary>
		/// Initializes a new instance of the <see cref="LicenseResource"/> class.
		/// </summary>
		/// <param name="name">The uniqiue name of the resource.</param>
		/// <param name="data">The binary data of the resource.</param>
		public LicenseResource(string name, byte[] data) {
			this._name = name;
			this._data = data;
		}

		/// <summary>
		/// Raised as a resource's properties change.
		/// </summary>
		public event ChangeEventHandler Changed {
			add {
				ChangeEventHandler handler;
				// Lock-free add and remove: the handler is recombined and swapped in until no
				// other thread has replaced the delegate between the read and the swap.
				ChangeEventHandler snapshot = _changedEvent;
				do {
					handler = snapshot;
					snapshot = System.Threading.Interlocked.CompareExchange(ref _changedEvent, handler + value, handler);
				} while (snapshot != handler);
			}
			remove {
				ChangeEventHandler handler;
				ChangeEventHandler snapshot = _changedEvent;
				do {
					handler = snapshot;
					snapshot = System.Threading.Interlocked.CompareExchange(ref _changedEvent, handler - value, handler);
				} while (snapshot != handler);
			}
		}

		private void OnChanged(ChangeEventArgs e) {
			// The field is read twice, so a handler removed on another thread between the check
			// and the call can still make this null.
			if (_changedEvent != null) {
				_changedEvent(this, e);
			}
		}

		/// <summary>
		/// Gets or sets the unique name of the resource.
		/// </summary>
		public string Name {
			get { return _name; }
			set {
				this.CheckReadOnly();
				if (_name != value) {
					_name = value;
					OnChanged(new ChangeEventArgs("Name", this));
				}
			}
		}
		private string _name;
		private byte[] _data;

		/// <summary>
		/// Gets or sets the binary data for the resource.
		/// </summary>
		public byte[] Data {
			// Data resolves lazily in priority order: Address, then stored text or Base64, then
			// the Source file. The first result is cached in _data, so later changes to the file
			// or address are not seen until Data is set or the resource is read again.
			get {
				if (_data == null) {
					if (_address != null) {
						this._data = Toolbox.GetResourceData(this._address);
					} else if (this._encodedData != null) {
						// When IsText is set, the stored string is raw text and is converted with
						// the system default code page rather than decoded from Base64.
						if (_isText) {
							this._data = Encoding.Default.GetBytes(this._encodedData);
						} else {
							this._data = Convert.FromBase64String(_encodedData);
						}
					} else if (_source != null) {
						// Any failure reading the source file is swallowed, so Data stays null
						// instead of throwing.
						try {
							using (System.IO.FileStream fs = new System.IO.FileStream(this._source, System.IO.FileMode.Open, System.IO.FileAccess.Read)) {
								this._data = new byte[fs.Length];
								// A single Read call is trusted to fill the whole buffer sized
								// from the file length.
								fs.Read(this._data, 0, this._data.Length);
							}
						} catch { }
					}
				}
				return _data;
			}
			set {
				this.CheckReadOnly();
				// Assigning equal contents raises no event and leaves the other representations in
				// place. A real change drops text, encoded data, address and source so that Data
				// becomes the only source of content.
				if (!Check.ArraysEqual(this._data, value)) {
					this._data = value;
					_text = null;
					_encodedData = null;
					_address = null;
					_source = null;
					OnChanged(new ChangeEventArgs("Data", this));
				}
			}
		}
		private string _encodedData;
		private bool _isText;

		/// <summary>
		/// Gets or sets whether or not the resource is a text value.
		/// </summary>
		public bool IsText {
			get { return _isText; }
			set {
				this.CheckReadOnly();
				if (_isText != value) {
					_isText = value;
					OnChanged(new ChangeEventArgs("IsText", this));
				}
			}
		}

		private string _text;

		/// <summary>
		/// Gets or sets the text value for the resource.
		/// </summary>
		public string Text {
			get {
				if (!_isText) { return null; }
				if (_text == null) {
					// With no address, the stored encoded string is already the text and is
					// returned as is. Otherwise the text is decoded from Data, which may fetch it
					// from the address.
					if (_address == null && _encodedData != null) {
						_text = _encodedData;
					} else if (Data != null) {
						_text = Encoding.Default.GetString(this.Data);
					}
				}
				return _text;
			}
			set {
				// Text compares against the computed Text getter, so setting text on a non-text
				// resource always counts as a change. Unlike the other setters, this one does not
				// call CheckReadOnly.
				if (value != Text) {
					_isText = true;
					_data = null;
					_encodedData = value;
					_text = value;
					_address = null;
					_source = null;
					// The event reports "Data" rather than "Text" because the content itself has
					// been replaced.
					OnChanged(new ChangeEventArgs("Data", this));
				}
			}
		}
		private string _source;

		/// <summary>
		/// Gets or sets the path to a file that is the source for the resource data.
		/// </summary>
		public string Source {
			get { return _source; }
			set {
				this.CheckReadOnly();
				if (_source != value) {
					_source = value;
					OnChanged(new ChangeEventArgs("Source", this));
				}
			}
		}
		private string _address;

		/// <summary>
		/// Gets or sets the URL for a file that is the source for the resource data.
		/// </summary>
		public string Address {
			get { return _address; }
			set {
				this.CheckReadOnly();
				if (_address != value) {
					// The address is validated before it is stored, so an invalid value leaves the
					// previous address in place. Setting an address does not clear cached _data,
					// so Data keeps returning the old bytes if they were already loaded.
					UriValidator.CheckAddress(value, true);
					this._address = value;
					OnChanged(new ChangeEventArgs("Address", this));
				}
			}
		}
		/// <summary>
		/// Gets the underlying location for the resource, which is either the <see cref="Address" /> or the <see cref="Source" /> if an address has not been set.
		/// </summary>
		public string Location {
			get {
				if (_address != null) {
					return _address;
				} else {
					return _source;
				}
			}
		}
		/// <summary>
		/// Writes the resource to an xml document.
		/// </summary>
		/// <param name="writer">The XmlWriter that receives the xml.</param>
		/// <param name="signing">The purpose for which the license is being saved.</param>
		public void WriteToXml(XmlWriter writer, LicenseSaveType signing) {
			Check.NotNull(writer, "writer");
			writer.WriteStartElement(Literals.RESOURCE);
			// A resource with no name takes the file name of its source, for example
			// "C:\docs\manual.pdf" becomes "manual.pdf". This assignment happens even on a
			// read-only resource.
			if (_name == null && _source != null) {
				this._name = System.IO.Path.GetFileName(_source);
			}
			if (_name == null) {
				throw new SecureLicenseException(Resources.Component_NameNotSet, new object[] { "Name", this.GetType() });
			}
			writer.WriteAttributeString(Literals.NAME, _name);
			// Only a save for signing reloads the source file, so the signed XML holds the file's
			// current bytes. Clearing _encodedData forces the fresh bytes to be re-encoded below.
			if (signing == LicenseSaveType.Signing && _source != null) {
				try {
					using (System.IO.FileStream fs = new System.IO.FileStream(this._source, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read)) {
						this._data = new byte[fs.Length];
						this._encodedData = null;
						fs.Read(this._data, 0, this._data.Length);
					}
				} catch {
					// A missing or unreadable source file is tolerated when earlier data exists
					// and that data is written instead. With no data at all, the original I/O
					// exception propagates.
					if (_data == null && _encodedData == null) { throw; }
				}
			}
			if (_source != null) {
				writer.WriteAttributeString(Literals.SOURCE, _source);
			}
			if (_address != null) {
				writer.WriteAttributeString(Literals.ADDRESS, Toolbox.XmlEncode(_address));
			}
			if (_isText) {
				writer.WriteAttributeString(Literals.TYPE, Literals.STRING);
				// The xml:space preserve attribute keeps leading and trailing whitespace of the
				// text content when the license is read back.
				writer.WriteAttributeString(Literals.XML__SPACE, Literals.PRESERVE);
				if (this._data != null || this._encodedData != null) {
					// The encoded form is cached in _encodedData, so the next save reuses it
					// without converting again.
					if (_encodedData == null) {
						this._encodedData = Encoding.Default.GetString(this._data);
					}
					writer.WriteCData(this._encodedData);
				}
			} else {
				if (this._data != null || this._encodedData != null) {
					if (_encodedData == null) {
						this._encodedData = Convert.ToBase64String(this._data);
					}
					writer.WriteString(this._encodedData);
				}
			}
			writer.WriteEndElement();
		}

		/// <summary>
		/// Reads the resource from an xml document.
		/// </summary>
		/// <param name="reader">The XmlReader positioned on the resource element.</param>
		public void ReadFromXml(XmlReader reader) {
			Check.NotNull(reader, "reader");
			this.CheckReadOnly();
			// Cached bytes and encoded data are cleared before reading, so any content not present
			// in the XML element comes out as null.
			_data = null;
			_encodedData = null;
			_name = reader.GetAttribute(Literals.NAME);
			_source = reader.GetAttribute(Literals.SOURCE);
			if (_name == null) {
				if (_source == null) {
					throw new SecureLicenseException(Resources.Element__0__LacksRequiredAttribute__1, new object[] { Literals.NAME, reader.Name });
				} else {
					_name = System.IO.Path.GetFileName(_source);
				}
			}
			string val = reader.GetAttribute(Literals.TYPE);
			// Any type attribute other than the string literal, including a missing one, means the
			// content is Base64 binary.
			_isText = val != null && val == Literals.STRING;
			_address = Toolbox.XmlDecode(reader.GetAttribute(Literals.ADDRESS));
			// ReadElementString consumes the whole element and leaves the reader after it, which
			// the collection's read loop depends on. An empty element is stored as null so that
			// Data falls back to Address or Source.
			_encodedData = reader.ReadElementString();
			if (_encodedData.Length == 0) {
				_encodedData = null;
			}
		}

		#region Interface compliance
		/// <summary>
		/// Once this is set, setters that call CheckReadOnly throw. Text, and names filled in
		/// during writing, are not blocked.
		/// </summary>
		void IChange.MakeReadOnly() {
			this._isReadOnly = true;
		}
		#endregion
	}
	/// <summary>
	/// Represents a list of license resources.
	/// </summary>
	/// <seealso cref="LicenseResource" />
	[Serializable()]
	public sealed class LicenseResourceCollection: WithEventsCollection {
		/// <summary>
		/// Initializes a new instance of the <see cref="LicenseResourceCollection"/> class.
		/// </summary>
		public LicenseResourceCollection() { }
		/// <summary>
		/// Gets or sets an item in the collection.
		/// </summary>
		public LicenseResource this[int index] {
			get { return List[index] as LicenseResource; }
			set { List[index] = value; }
		}
		/// <summary>
		/// Gets the binary value of the first item that matches a specified name.
		/// </summary>
		/// <param name="name">The name of the resource.</param>
		/// <returns></returns>
		public byte[] GetBinary(string name) {
			int index = IndexOf(name);
			if (index == -1) {
				return null;
			}
			return ((LicenseResource)List[index]).Data;
		}
		/// <summary>
		/// Stores a binary value in the first item that matches a specified name, or adds one if it doesn't exist.
		/// </summary>
		/// <param name="name">The name of the resource.</param>
		/// <param name="value">The binary contents of the resource.</param>
		public void SetBinary(string name, byte[] value) {
			int index = IndexOf(name);
			if (index == -1) {
				this.Add(name, value);
				return;
			}
			((LicenseResource)List[index]).Data = value;
		}
		/// <summary>
		/// Adds an initialized <see cref="LicenseResource" /> instance to the list.
		/// </summary>
		/// <param name="resource">The resource to add.</param>
		/// <remarks>
		/// To add a new resource with only a name and a bunch of binary data, use the overload for <see cref="Add(string, byte[])" />.
		/// </remarks>
		public int Add(LicenseResource resource) {
			return List.Add(resource);
		}
		/// <summary>
		/// Replaces an item with the same name as the one provided or adds one if the name isn't found.
		/// </summary>
		/// <param name="resource">The resource to store.</param>
		public void Set(LicenseResource resource) {
			// A null resource is ignored. A resource with a null name matches nothing unless an
			// entry also has a null name.
			if (resource == null ) { return; }
			int index = IndexOf(resource.Name);
			if (index == -1) {
				this.Add(resource);
				return;
			}
			this[index] = resource;
		}
		/// <summary>
		/// Adds a new resource with a name and binary data to the list.
		/// </summary>
		/// <param name="name">The name of the resource.</param>
		/// <param name="data">The binary data of the resource.</param>
		/// <returns>The resource that was added to the collection.</returns>
		public LicenseResource Add(string name, byte[] data) {
			LicenseResource resource = new LicenseResource(name, data);
			List.Add(resource);
			return resource;
		}
		/// <summary>
		/// Adds an array of resources to the collection.
		/// </summary>
		/// <param name="resources">The resources to add to the collection.</param>
		/// <seealso cref="Add(LicenseResource)" />
		public void AddRange(LicenseResource[] resources) {
			if (resources == null) { return; }
			foreach (LicenseResource resource in resources) {
				this.Add(resource);
			}
		}
		/// <summary>
		/// Adds all of the resources from another collection.
		/// </summary>
		/// <param name="resources">The resources to add to the collection.</param>
		/// <seealso cref="Add(LicenseResource)" />
		/// <remarks>
		/// If the source collection is the <see cref="License.Resources" /> collection of another license, the items
		/// are merged into this license. Changes to one affect the other. To avoid this, enumerate the contents of
		/// the source and create new items instead.
		/// </remarks>
		public void AddRange(LicenseResourceCollection resources) {
			if (resources == null) { return; }
			foreach (LicenseResource resource in resources) {
				this.Add(resource);
			}
		}
		/// <summary>
		/// Inserts a resource into the list at a specified index.
		/// </summary>
		/// <param name="index">The numeric index at which to insert the object.</param>
		/// <param name="resource">The resource to insert.</param>
		public void Insert(int index, LicenseResource resource) {
			List.Insert(index, resource);
		}
		/// <summary>
		/// Removes a specified resource from a <see cref="LicenseResourceCollection"/>.
		/// </summary>
		/// <param name="resource">The resource to remove from the list.</param>
		public void Remove(LicenseResource resource) {
			List.Remove(resource);
		}
		/// <summary>
		/// Copies the <see cref="LicenseResource">LicenseResources</see> in the collection to a one-dimensional array.
		/// </summary>
		/// <param name="index">The index in the destination array at which copying begins.</param>
		/// <param name="array">The one-dimensional array that is the destination of the values copied from the collection.</param>
		public void CopyTo(LicenseResource[] array, int index) {
			List.CopyTo(array, index);
		}
		/// <summary>
		/// Gets the index of the specified resource.
		/// </summary>
		/// <param name="resource">The resource for which you want to find the index.</param>
		/// <returns></returns>
		public int IndexOf(LicenseResource resource) {
			return List.IndexOf(resource);
		}
		/// <summary>
		/// Gets the index of the specified resource.
		/// </summary>
		/// <param name="name">The name for which you want to find the index.</param>
		/// <returns></returns>
		public int IndexOf(string name) {
			for (int i = 0; i < this.Count; i++) {
				// Name lookups ignore case, so "Manual" and "manual" match the same entry. Only
				// the first match is ever found.
				if (string.Compare(name, this[i].Name, true) == 0) { return i; }
			}
			return -1;
		}
		/// <summary>
		/// Determines whether a resource is in the current collection.
		/// </summary>
		/// <param name="resource">The resource to search for.</param>
		/// <returns>true if the value is found in the collection; otherwise, false.</returns>
		public bool Contains(LicenseResource resource) {
			return List.Contains(resource);
		}
		/// <summary>
		/// Determines whether a resource is in the current collection.
		/// </summary>
		/// <param name="name">The name of the resource to search for.</param>
		/// <returns>true if the value is found in the collection; otherwise, false.</returns>
		public bool Contains(string name) {
			return this.IndexOf(name) != -1;
		}
		/// <summary>
		/// Reads the resources from an XML serialized license.
		/// </summary>
		/// <param name="reader">The XmlReader instance the contains the XML data.</param>
		public void ReadFromXml(XmlReader reader) {
			Check.NotNull(reader, "reader");
			// Reading replaces the whole contents of the collection rather than merging into it.
			if (this.Count > 0) {
				this.Clear();
			}
			reader.MoveToContent();
			// If the reader is not on the resources element, the collection is left empty and the
			// reader is not advanced.
			if (reader.Name != Literals.RESOURCES) { return; }
			reader.Read();
			while (!reader.EOF) {
				if (reader.IsStartElement()) {
					if (reader.Name == Literals.RESOURCE) {
						LicenseResource res = new LicenseResource();
						res.ReadFromXml(reader);
						this.Add(res);
					} else {
						// Unknown child elements are skipped whole, so extra data in the XML does
						// not stop the read.
						reader.Skip();
					}
				} else {
					// The first non-start node is treated as the end of the resources element. It
					// is consumed and the loop stops.
					reader.Read();
					break;
				}
			}
		}
		/// <summary>
		/// Writes the resources collection to XML.
		/// </summary>
		/// <param name="writer">The XmlWriter instance the contains the XML data.</param>
		/// <param name="signing"></param>
		public void WriteToXml(XmlWriter writer, LicenseSaveType signing) {
			Check.NotNull(writer, "writer");
			// An empty collection writes no element at all, and reading XML without that element
			// also yields an empty collection.
			if (Count == 0) { return; }
			writer.WriteStartElement(Literals.RESOURCES);
			foreach (LicenseResource res in this) {
				res.WriteToXml(writer, signing);
			}
			writer.WriteEndElement();
		}
	}
}
