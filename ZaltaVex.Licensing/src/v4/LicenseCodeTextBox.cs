using System;
using System.Windows.Forms;

namespace ZaltaVex.Licensing.v4
{
	/// <summary>
	/// A special purpose text box to make creation simpler.
	/// </summary>
	[Serializable]
	public class LicenseCodeTextBox : PromptMaskedEdit
	{
		private string _characterSet;
		private string _characterSetUpper;

		/// <summary>
		/// Constructor
		/// </summary>
		public LicenseCodeTextBox() {}

		/// <summary>
		/// Indicates what characters are allowed in the license code. The default is null which allows any characters.
		/// </summary>
		public string CharacterSet
		{
			get {return _characterSet;}
			// Clearing the cached uppercase copy makes it rebuild from the new set on next use.
			set {_characterSet = value; _characterSetUpper = null;}
		}
		
		/// <summary>
		/// An override of the base class.
		/// </summary>
		/// <param name="c">An override of the base class requiring a special prompt mask character.</param>
		/// <param name="position">An override of the base class requiring a special prompt mask character.</param>
		/// <returns></returns>
		internal override ce T(char c, int position)
		{
			// Mask character 'C' is checked against CharacterSet. Every other mask character goes
			// to the base class.
			if (c == 'C')
				return AllowCharacter;
			return base.T(c, position);
		}

		private bool AllowCharacter(ref char character, System.Windows.Forms.CharacterCasing casing)
		{
			if (_characterSet == null) return false;
			if (casing == System.Windows.Forms.CharacterCasing.Upper)
			{
				char upper = char.ToUpper(character);
				// The uppercase copy is built lazily, once per assigned set.
				if (_characterSetUpper == null) _characterSetUpper = _characterSet.ToUpper();
				// With a set of "abc", a typed 'b' passes because "ABC" contains 'B', and it is
				// stored as 'B'.
				if (_characterSetUpper.IndexOf(character) != -1 || _characterSetUpper.IndexOf(upper) != -1)
				{
					// Through the ref parameter, the accepted character is replaced by its
					// uppercase form.
					character = upper;
					return true;
				}
				else
					return false;
			}
			else
				return (_characterSet.IndexOf(character) != -1 ? true : false);
		}
	}
}
