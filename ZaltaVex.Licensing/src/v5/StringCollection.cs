using System;
using System.Collections.Generic;
using System.Xml;

namespace ZaltaVex.Licensing.v5
{
	/// <summary>
	/// Serializable string collection that can be used in limit editors.
	/// </summary>
	[Serializable]
	public class StringCollection : WithEventsCollection
	{
		private bool _caseSensitive;

		/// <summary>
		/// Creates a new <see cref="StringCollection"/>
		/// </summary>
		public StringCollection()
		{
		}

		/// <summary>
		/// Returns or sets an item at the given index in the collection.
		/// </summary>
		public string this[int index] { get { return List[index] as string; } set { List[index] = value; } }

		/// <summary>
		/// Gets or sets whether or not the items added to this collection are case sensitive.
		/// </summary>
		/// <value>True, if this collection should act case sensitivly; otherwise false.</value>
		public bool CaseSensitive { get { return _caseSensitive; } set { _caseSensitive = value; } }

		/// <summary>
		/// Adds an item to the collection.
		/// </summary>
		public int Add(string item)
		{
			// Duplicates are not rejected, and CaseSensitive does not affect what gets stored.
			return List.Add(item);
		}

		/// <summary>
		/// Adds a range of items to the collection.
		/// </summary>
		public void AddRange(string[] items)
		{
			if (items == null)
				return;

			foreach (string item in items)
				Add(item);
		}

		/// <summary>
		/// Adds a range of items to the collection.
		/// </summary>
		public void AddRange(StringCollection items)
		{
			if (items == null)
				return;

			foreach (string item in items)
				Add(item);
		}

		/// <summary>
		/// Inserts an item into the collection.
		/// </summary>
		public void Insert(int index, string item)
		{
			List.Insert(index, item);
		}

		/// <summary>
		/// Removes an item from the collection.
		/// </summary>
		public void Remove(string item)
		{
			List.Remove(item);
		}

		/// <summary>
		/// Copies the entire collection to an array, starting at the index.
		/// </summary>
		public void CopyTo(string[] array, int index)
		{
			List.CopyTo(array, index);
		}

		/// <summary>
		/// Returns the index of the given item.
		/// </summary>
		public int IndexOf(string item)
		{
			int i = List.IndexOf(item);

			// An exact match is tried first. The case-insensitive scan runs only when the
			// collection is not case sensitive and the exact lookup failed.
			if (_caseSensitive || i >= 0)
				return i;

			for (i = 0; i < this.Count; i++)
				if (string.Compare(List[i] as string, item, true) == 0)
					return i;

			return -1;
		}

		/// <summary>
		/// Returns true, if the given item is in the collection; otherwise false.
		/// </summary>
		public bool Contains(string item)
		{
			return IndexOf(item) >= 0;
		}

		/// <summary>
		/// Writes the collection of strings to an XmlWriter.
		/// </summary>
		public void WriteToXml(XmlWriter writer, string collectionName, string itemName, string attributeName)
		{
			WriteToXml(writer, collectionName, itemName, attributeName, 0, this.Count);
		}

		/// <summary>
		/// Writes the collection of strings to an XmlWriter
		/// </summary>
		public virtual void WriteToXml(XmlWriter writer, string collectionName, string itemName, string attributeName, int index, int count)
		{
			// Nothing is written when the list is empty, not even the collection element, so
			// readers must accept that the element can be absent.
			if (count == 0 || this.Count == 0)
				return;

			Check.NotNull(writer, Strings.CheckWriter);

			if (itemName == null)
				itemName = Strings.EString;

			if (attributeName == null)
				attributeName = Strings.AValue;

			if (collectionName != null)
				writer.WriteStartElement(collectionName);

			// index + count must not exceed Count, or the indexer throws.
			for (int i = index; i < index + count; i++)
			{
				writer.WriteStartElement(itemName);
				writer.WriteAttributeString(attributeName, this[i]);
				writer.WriteEndElement();
			}

			if (collectionName != null)
				writer.WriteEndElement();
		}

		/// <summary>
		/// Reads a collection of strings from an Xml Reader.
		/// </summary>
		/// <returns>True, if the collection was successfully read; otherwise false.</returns>
		public virtual bool ReadFromXml(XmlReader reader, string collectionName, string itemName, string attributeName, bool clear)
		{
			Check.NotNull(reader, Strings.CheckReader);

			if (itemName == null)
				itemName = Strings.EString;

			if (attributeName == null)
				attributeName = Strings.AValue;

			if (collectionName != null)
			{
				// Returns false without moving the reader when it is not on the expected element.
				if (reader.LocalName != collectionName)
					return false;

				reader.Read();
			}

			if (clear)
				this.Clear();

			while (!reader.EOF)
			{
				reader.MoveToContent();

				if (reader.IsStartElement())
				{
					if (reader.LocalName == itemName)
					{
						string strVal = reader.GetAttribute(attributeName);

						// Items without the attribute are skipped but still consumed.
						if (strVal != null)
							this.Add(strVal);

						reader.Read();

						// Without a collection element there is no boundary, so only a single item
						// is read.
						if (collectionName == null)
							break;
					}
					else
						reader.Read();
				}
				else
				{
					// Any end element is consumed and ends the loop.
					reader.Read();
					break;
				}
			}

			// Consumes the collection's closing element if the reader is still positioned on it.
			if (collectionName != null && reader.LocalName == collectionName)
				reader.Read();

			return true;
		}

	}
}
