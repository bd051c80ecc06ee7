/*
 * Describes one custom registration field through four settable values. Each real change is
 * reported through the Changed event, with the property name and the field itself in the event
 * arguments. Once IChange.MakeReadOnly has run, every setter throws SecureLicenseException before
 * touching any field. Subscriptions to Changed are combined without locks by retrying a
 * compare-exchange.
 */
using System;
using System.Text;
using System.ComponentModel;

using ZaltaVex.Licensing.v5.Serialization;
using UnicodeEncoding =  System.Text.UnicodeEncoding;

namespace ZaltaVex.Licensing.v5 {
	[Serializable]public sealed class CustomRegistrationField : IChange
	{
		private bool _isReadOnly;
		#region IChange Members
		public event ChangeEventHandler Changed {
			// Retries until CompareExchange confirms that no other thread replaced the delegate
			// between the read and the swap, so concurrent subscriptions are not lost.
			add { ChangeEventHandler current; ChangeEventHandler previous; do { previous = _changed; ChangeEventHandler combined = (ChangeEventHandler)System.Delegate.Combine(previous, value); current = System.Threading.Interlocked.CompareExchange(ref _changed, combined, previous); } while ((object)current != (object)previous); }
			remove { ChangeEventHandler current; ChangeEventHandler previous; do { previous = _changed; ChangeEventHandler reduced = (ChangeEventHandler)System.Delegate.Remove(previous, value); current = System.Threading.Interlocked.CompareExchange(ref _changed, reduced, previous); } while ((object)current != (object)previous); } }
		private void OnChanged(ChangeEventArgs e) {
			if(_changed != null) _changed(this,e);
		}
		#endregion
		private ChangeEventHandler _changed;
		public CustomRegistrationField() {}
		/// <summary>
		/// Assigns the fields directly, which skips the read-only check and raises no Changed
		/// events.
		/// </summary>
		public CustomRegistrationField(string name, string displayName, CustomFieldType fieldType, string customType) { _name = name; _displayName = displayName; _fieldType = fieldType; _customTypeName = customType; }
		private string _name;
		public string Name { get {return _name;}
			set {
				AssertNotReadOnly();
				// Assigning an equal value, such as the same string again, raises no event.
				if(_name != value) {
					_name = value;
					OnChanged(new ChangeEventArgs("Name",this));
				}
			}
		}
		

		private string _displayName;
		public string DisplayName { get {return _displayName;}
			set {
				AssertNotReadOnly();
				if(_displayName != value) {
					_displayName = value;
					OnChanged(new ChangeEventArgs("DisplayName",this));
				}
			}
		}
	
		private CustomFieldType _fieldType;
		public CustomFieldType FieldType { get {return _fieldType;}
			set {
				AssertNotReadOnly();
				if(_fieldType != value) {
					_fieldType = value;
					OnChanged(new ChangeEventArgs("FieldType",this));
				}
			}
		}
		private string _customTypeName;
		public string CustomTypeName { get {return _customTypeName;}
			set {
				AssertNotReadOnly();
				if(_customTypeName != value) {
					_customTypeName = value;
					OnChanged(new ChangeEventArgs("CustomTypeName",this));
				}
			}
		}

		public override string ToString() {
			// For display name "Region" and name "region" this gives "Region (region)"; without a
			// display name, the name alone is returned.
			if (_displayName != null) return string.Format("{0} ({1})",_displayName,_name);
			if (_name != null) return _name;
			return base.ToString();
		}
			
		#region IChange Members
		/// <summary>
		/// Once set, this flag is never cleared by this class.
		/// </summary>
		void IChange.MakeReadOnly() { _isReadOnly = true; }
		#endregion
		/// <summary>
		/// Every setter calls this first, so a read-only field throws before any value or event
		/// changes.
		/// </summary>
		private void AssertNotReadOnly() { if(_isReadOnly) throw new SecureLicenseException(@"Cannot modify object once license's signature has been created"); }
	}
}
