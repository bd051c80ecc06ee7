/*
 * Holds URI strings in a change-notifying collection. While VerifyValues is true, which the
 * constructor sets, each change is passed to UriValidator before the base collection handles it.
 * GetList and ToString join the entries with '|'. AddList and FromList parse that form back into
 * entries.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace ZaltaVex.Licensing.v5
{
	[Serializable]
	public sealed class UriCollection : WithEventsCollection
	{
		public static readonly string[] UrlSchemes = new string[] {"http://", "https://"};
		public static readonly string[] ResourceSchemes = new string[] {"http://", "lxr://", "res://", "https://", "file://", "file///"};
		bool verifyValues;
		public UriCollection() {
			this.VerifyValues = true;
		}
		public string this[int index]
		{
			get { return List[index] as String; }
			set { List[index] = value; }
		}

		public bool VerifyValues
		{
			get { return verifyValues; }
			set { verifyValues = value; }
		}

		/// <summary>
		/// Validation runs before base.OnChanging, so it sees each value before the base class
		/// reports the change.
		/// </summary>
		protected override void OnChanging(CollectionEventArgs e)
		{
			var uri = e.Element as String;

			if(VerifyValues)
				UriValidator.VerifyUri(uri, true);

			base.OnChanging(e);
		}

		public int Add(string uri)
		{
			return List.Add(uri);
		}
		public void AddRange(string[] uris)
		{
			if(uris == null)
				return;

			foreach(var uri in uris)
				Add(uri);
		}

		/// <summary>
		/// Blank segments are skipped, but kept segments are added without trimming: "a| b" adds
		/// "a" and " b".
		/// </summary>
		public void AddList(string list)
		{
			if(list == null || list.Length == 0)
				return;

			var strArray = list.Split(new char[]{'|'});

			foreach (var str in strArray)
			{
				if(str.Trim().Length != 0)
					this.Add(str);
			}
		}

		public void AddRange(UriCollection uris)
		{
			if(uris == null)
				return;

			foreach(string uri in uris)
				Add(uri);
		}

		public void Insert(int index, string uri)
		{
			List.Insert(index, uri);
		}
		public void Remove(string uri)
		{
			List.Remove(uri);
		}


		public void CopyTo(string[] array, int index)
		{
			this.List.CopyTo(array, index);
		}

		public int IndexOf(string uri)
		{
			return List.IndexOf(uri);
		}

		public bool Contains(string uri)
		{
			return this.List.Contains(uri);
		}

		/// <summary>
		/// Returns null rather than an empty string when there are no entries; ["a","b"] gives
		/// "a|b".
		/// </summary>
		public string GetList()
		{
			if(Count == 0)
				return null;

			var sb = new StringBuilder();

			foreach(string uri in this)
			{
				if(sb.Length > 0)
					sb.Append('|');

				sb.Append(uri);
			}

			return sb.ToString();
		}

		/// <summary>
		/// Each segment is trimmed and checked by VerifyUri before the empty test, and only
		/// non-empty ones are added. Null or empty input, or input with no non-blank segment,
		/// returns null instead of an empty collection.
		/// </summary>
		public static UriCollection FromList(string list)
		{
			if(list == null || list.Length == 0)
				return null;

			var array = list.Split(new char[] { '|' });
			var col = new UriCollection();

			foreach(var istr in array)
			{
				var str = istr.Trim();
				UriValidator.VerifyUri(str, true);
			
				if(str.Length != 0)
					col.Add(str);
			}

			if(col.Count == 0)
				return null;

			return col;
		}



		/// <summary>
		/// Like GetList, this returns null for an empty collection.
		/// </summary>
		public override string ToString()
		{
			return this.GetList();
		}
	}
}
