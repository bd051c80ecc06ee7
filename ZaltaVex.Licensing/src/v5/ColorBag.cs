/*
 * Holds named theme colours and derives defaults from one base colour stored under the Lookup(74)
 * key. SetBaseColor fills each derived key from that colour; setting the Lookup(74) key through
 * the indexer re-derives the entries that still held the old defaults. WriteToXml and
 * HasCustomColors compare entries against a fresh bag derived from the same base, so only
 * overrides count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace ZaltaVex.Licensing.v5
{
	[Serializable]
	public sealed class ColorBag : Bag
	{
		public ColorBag() : base(Dispatch.StringTable.Lookup(260))
		{
		}
		
		public Color this[string name]
		{
			get {
				object value = GetValue(name, new string[0]);
				// An absent or null entry reads as Color.Empty.
				return value != null ? (Color)value : Color.Empty;
			}
			set {
				// Case-insensitive match; SetBaseColor runs before the store so it can still see
				// the old base colour when deciding which entries were defaults.
				if (String.Compare(name, Dispatch.StringTable.Lookup(74), true) == 0) {
					SetBaseColor(value, false);
					SetValue(name, value);
				} else if (value == Color.Empty) {
					// Color.Empty is stored as null, which the getter reads back as Color.Empty.
					SetValue(name, null);
				} else {
					SetValue(name, value);
				}
			}
		}
		public Color this[string name, params string[] inherit]
		{
			get {
				object value = GetValue(name, inherit);
				return value != null ? (Color)value : Color.Empty;
			}
		}

		internal override bool WriteToXml(XmlWriter writer, LicenseSaveType signing)
		{
			// An empty bag writes no element and still reports success.
			if (!HasData()) return true;
			// Defaults derived from the current base colour; only entries differing from them are
			// written, so the XML carries just the overrides.
			ColorBag basebag = new ColorBag();
			basebag.SetBaseColor(this[Dispatch.StringTable.Lookup(74)], true);
			writer.WriteStartElement(Dispatch.StringTable.Lookup(250));
			// The base colour gets its own attribute only when it differs from
			// SuperFormTheme.DefaultBaseColor.
			if (this[Dispatch.StringTable.Lookup(74)] != SuperFormTheme.DefaultBaseColor)
				writer.WriteAttributeString(Dispatch.StringTable.Lookup(261), ColorTint.XmlColor(this[Dispatch.StringTable.Lookup(74)]));
			foreach (DictionaryEntry kv in Dictionary) {
				Color color = (Color)kv.Value;
				string name = kv.Key as string;
				if (basebag[name] != color)
					writer.WriteAttributeString(name, ColorTint.XmlColor(color));
			}
			writer.WriteEndElement();
			return true;
		}
		internal override bool HasCustomColors()
		{
			// Has a side effect: an empty base colour is set to the default through the indexer,
			// which also derives the dependent colours.
			if (this[Dispatch.StringTable.Lookup(74)] == Color.Empty)
				this[Dispatch.StringTable.Lookup(74)] = SuperFormTheme.DefaultBaseColor;
			if (this[Dispatch.StringTable.Lookup(74)] != SuperFormTheme.DefaultBaseColor) return true;
			ColorBag basebag = new ColorBag();
			basebag.SetBaseColor(this[Dispatch.StringTable.Lookup(74)], true);
			foreach (DictionaryEntry kv in Dictionary) {
				Color color = (Color)kv.Value;
				string name = kv.Key as string;
				if (basebag[name] != color)
					return true;
			}
			return false;
		}

		internal override bool ReadFromXml(XmlReader reader)
		{
			Check.NotNull(reader, Dispatch.StringTable.Lookup(28));
			AssertNotReadOnly();
			// The bag is cleared before the element name is checked, so a wrong element leaves it
			// empty and returns false.
			Dictionary.Clear();
			if (reader.Name != Dispatch.StringTable.Lookup(250))
				return false;
			if (reader.MoveToFirstAttribute()) {
				do {
					// Entries go straight into Dictionary under each attribute name, bypassing the
					// indexer, so no colours are derived while reading.
					Dictionary[reader.Name] = ColorTint.XmlBrushColor(reader.Value);
				} while (reader.MoveToNextAttribute());
			}
			// Moves the reader past the element just read.
			reader.Read();
			return true;
		}

		public void SetBaseColor(Color color, bool overwriteExisting)
		{
			// Builds the defaults of the current base colour and clears every entry, other than
			// the base, that still equals its default, so the lines below refill it from the new
			// colour. An entry derived from base A is re-derived from the new base B; an entry set
			// to Red stays Red. srcbag uses true, so this does not recurse.
			if (!overwriteExisting) {
				ColorBag srcbag = new ColorBag();
				srcbag.SetBaseColor(this[Dispatch.StringTable.Lookup(74)], true);
				BeginUpdate();
				foreach (DictionaryEntry kv in srcbag.Dictionary)
					if (String.Compare(kv.Key as String, Dispatch.StringTable.Lookup(74), true) != 0 && this[kv.Key as string] == srcbag[kv.Key as string])
						this[kv.Key as string] = Color.Empty;
				EndUpdate();
			}
			SetValue(Dispatch.StringTable.Lookup(74), color);
			// Each derived key is filled only when overwriting or when it is empty, keeping
			// colours set by hand.
			if (overwriteExisting || this[Dispatch.StringTable.Lookup(76)] == Color.Empty)
				this[Dispatch.StringTable.Lookup(76)] = ColorTint.GetColor(color, 32);
			if (overwriteExisting || this[Dispatch.StringTable.Lookup(262)] == Color.Empty)
				this[Dispatch.StringTable.Lookup(262)] = ColorTint.GetColor(color, 64);
			if (overwriteExisting || this[Dispatch.StringTable.Lookup(263)] == Color.Empty)
				this[Dispatch.StringTable.Lookup(263)] = ColorTint.GetColorDarkened(color, 32);
			if (overwriteExisting || this[Dispatch.StringTable.Lookup(102)] == Color.Empty)
				this[Dispatch.StringTable.Lookup(102)] = ColorTint.GetColorDarkened(color, 64);
			if (overwriteExisting || this[Dispatch.StringTable.Lookup(264)] == Color.Empty)
				this[Dispatch.StringTable.Lookup(264)] = ColorTint.GetColorDarkened(color, 160);
			if (overwriteExisting || this[Dispatch.StringTable.Lookup(265)] == Color.Empty)
				this[Dispatch.StringTable.Lookup(265)] = ControlPaint.Light(color, 0.05f);
			if (overwriteExisting || this[Dispatch.StringTable.Lookup(266)] == Color.Empty)
				this[Dispatch.StringTable.Lookup(266)] = ControlPaint.Light(color, 0.3f);
			if (overwriteExisting || this[Dispatch.StringTable.Lookup(104)] == Color.Empty)
				this[Dispatch.StringTable.Lookup(104)] = ColorTint.GetColor(color, 192);
			if (overwriteExisting || this[Dispatch.StringTable.Lookup(41)] == Color.Empty)
				this[Dispatch.StringTable.Lookup(41)] = Color.White;
			if (overwriteExisting || this[Dispatch.StringTable.Lookup(81)] == Color.Empty)
				this[Dispatch.StringTable.Lookup(81)] = Color.Black;
			if (overwriteExisting || this[Dispatch.StringTable.Lookup(185)] == Color.Empty)
				this[Dispatch.StringTable.Lookup(185)] = color;
			if (overwriteExisting || this[Dispatch.StringTable.Lookup(79)] == Color.Empty)
				this[Dispatch.StringTable.Lookup(79)] = Color.Black;
			if (overwriteExisting || this[Dispatch.StringTable.Lookup(267)] == Color.Empty)
				this[Dispatch.StringTable.Lookup(267)] = Color.FromArgb(254, 254, 254);
			if (overwriteExisting || this[Dispatch.StringTable.Lookup(268)] == Color.Empty)
				this[Dispatch.StringTable.Lookup(268)] = Color.FromArgb(240, 240, 240);
			if (overwriteExisting || this[Dispatch.StringTable.Lookup(269)] == Color.Empty)
				this[Dispatch.StringTable.Lookup(269)] = Color.FromArgb(240, 240, 240);
			if (overwriteExisting || this[Dispatch.StringTable.Lookup(270)] == Color.Empty)
				this[Dispatch.StringTable.Lookup(270)] = color;
			if (overwriteExisting || this[Dispatch.StringTable.Lookup(271)] == Color.Empty)
				this[Dispatch.StringTable.Lookup(271)] = Color.Black;
			// Must follow the Lookup(41) line, since it copies that entry's value.
			if (overwriteExisting || this[Dispatch.StringTable.Lookup(272)] == Color.Empty)
				this[Dispatch.StringTable.Lookup(272)] = this[Dispatch.StringTable.Lookup(41)];
			// The Lookup(75) entry is derived only when Lookup(73) holds a colour; this method
			// never sets Lookup(73) itself.
			if (this[Dispatch.StringTable.Lookup(73)] != Color.Empty) {
				if (overwriteExisting || this[Dispatch.StringTable.Lookup(75)] == Color.Empty)
					this[Dispatch.StringTable.Lookup(75)] = ColorTint.GetColor(this[Dispatch.StringTable.Lookup(73)], 32);
			}
		}
	}
}
