using System;
using System.Net;
using System.ComponentModel;
using ZaltaVex.Licensing.v4;

namespace ZaltaVex.Licensing.v4
{
	/// <summary>
	/// Represents a range of valid IP addresses. 
	/// </summary>
	[Serializable]
	public sealed class IPRange : IChange
	{
		#region Fields
		/// <summary>
		/// This is the owning collection, set and cleared only by IPRangeCollection.OnChanged. The
		/// First setter checks it to refuse edits while that collection is read-only.
		/// </summary>
		internal IPRangeCollection _collection = null;
		private bool _isReadOnly = false;
		#endregion

		#region Constructors
		/// <summary>
		/// Initializes a new instance of <see cref="IPRange"/>. 
		/// </summary>
		public IPRange()
		{
		}

		/// <summary>
		/// Initializes a new instance of <see cref="IPRange"/>. 
		/// </summary>
		/// <param name="first">The first IP address in the range.</param>
		/// <param name="last">The last IP address in the range.</param>
		public IPRange( IPAddress first, IPAddress last )
		{
            Check.NotNull(first, "first");
            Check.NotNull(last, "last");

			if ( first.AddressFamily != last.AddressFamily )
				throw new SecureLicenseException( Licensing.Strings.IpRange_MismatchedIpAddresses );

			// This runs after the family check, so a mixed pair reports the mismatch message even
			// when one end is also a None sentinel.
			if ( first == IPAddress.None || first == IPAddress.IPv6None || last == IPAddress.None || last == IPAddress.IPv6None )
				throw new SecureLicenseException( Licensing.Strings.IpRange_InvalidIpAddress );

			// Ensure that IP addresses are in ascending order.
			if ( IPAddressLimit.CompareIPAddresses( first, last ) > 0 )
			{
				// The constructor stores the smaller address in _first, so callers may pass the
				// ends in either order. Contains relies on First not exceeding Last.
				_first = last;
				_last = first;
			}
			else
			{
				_first = first;
				_last = last;
			}
		}
		#endregion

		#region Events
		/// <summary>Occurs when the value of a property changes.</summary>
		public event ChangeEventHandler Changed;

		private void OnChanged( ChangeEventArgs e )
		{
			if ( Changed != null )
				Changed( this, e );
		}
		#endregion

		#region Properties
		private IPAddress _first;
		/// <summary>
		/// Gets or sets the first IP address in the range.
		/// </summary>
		public IPAddress First
		{
			get { return _first; }
			set
			{
				this.AssertNotReadOnly();

				if ( _collection != null && _collection.IsReadOnly )
					throw new SecureLicenseException( Licensing.Strings.IpRange_CannotChangeIpRangeBecauseCollectionIsReadOnly );

				// Setting First does not reorder the ends, so the caller must keep First no
				// greater than Last for Contains to give correct results.
				if ( value == IPAddress.None || value == IPAddress.IPv6None )
					throw new SecureLicenseException( Licensing.Strings.IpRange_InvalidIpAddress );

				if ( _first != value )
				{
					_first = value;
					this.OnChanged( new ChangeEventArgs( "First", this ) );
				}
			}
		}

		private IPAddress _last;
		/// <summary>
		/// Gets or sets the last IP address in the range.
		/// </summary>
		public IPAddress Last
		{
			get { return _last; }
			set
			{
				this.AssertNotReadOnly();

				if ( value == IPAddress.None || value == IPAddress.IPv6None )
					throw new SecureLicenseException( Licensing.Strings.IpRange_InvalidIpAddress );

				if ( _last != value )
				{
					_last = value;
					this.OnChanged( new ChangeEventArgs( "Last", this ) );
				}
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// Gets a value indicating whether an IP address falls within the range.
		/// </summary>
		/// <param name="address">The IP address to evaluate.</param>
		/// <returns><c>true</c> if the IP address is within the range; otherwise, <c>false</c>.</returns>
		public bool Contains( IPAddress address )
		{
			if ( IPAddressLimit.CompareIPAddresses( address, _first ) >= 0 && IPAddressLimit.CompareIPAddresses( address, _last ) <= 0 )
				return true;

			return false;
		}

		/// <exclude/>
		public override string ToString()
		{
			// The parameterless constructor leaves both ends null, so the text form falls back to
			// the type name until both ends are set.
			if ( _first != null && _last != null )
				return _first.ToString() + " to " + _last.ToString();

			return base.ToString ();
		}

		void IChange.MakeReadOnly()
		{
			// This is one-way: nothing clears the flag, so every later set of First or Last
			// throws.
			_isReadOnly = true;
		}

		private void AssertNotReadOnly()
		{
			if ( _isReadOnly )
				throw new SecureLicenseException( Licensing.Strings.Error_ObjectIsReadOnly, "IPRange" );
		}
		#endregion
	}


	/// <summary>
	/// A collection of <see cref="IPRange"/> objects that also fires events when adding or removing items.
	/// </summary>
	[Serializable]
	public sealed class IPRangeCollection : WithEventsCollection
	{
		#region Constructors
		/// <summary>
		/// Initializes a new instance of <see cref="IPRangeCollection"/>.
		/// </summary>
		public IPRangeCollection()
		{
		}

		#endregion

		#region Properties
		/// <summary>
		/// Gets or sets the <see cref="IPRange"/> at the specified <see cref="index"/>.
		/// </summary>
		/// <value></value>
		public new IPRange this[ int index ]
		{
			// An item that is not an IPRange reads back as null instead of throwing.
			get { return List[ index ] as IPRange; }
			set { List[ index ] = value; }
		}
		#endregion

		#region Methods
		/// <summary>
		/// Notify thread subscribers that collection has changed.
		/// </summary>
		/// <param name="e">Provides data for the <see cref="CollectionChanged"/> event.</param>
		protected override void OnChanged( CollectionEventArgs e )
		{
			// Add refuses a range that already has an owner. One range can therefore belong to
			// only one collection and cannot be added twice to the same one. Remove releases it so
			// it can be added again.
			IPRange range = e.Element as IPRange;

			if ( e.Action == CollectionChangeAction.Add )
			{
				if ( range._collection != null )
					throw new NotSupportedException();

				range._collection = this;
			}
			else if ( e.Action == CollectionChangeAction.Remove )
			{
				range._collection = null;
			}

			base.OnChanged( e );
		}

		/// <summary>
		/// Adds a new <see cref="IPRange"/> to the collection
		/// </summary>
		/// <param name="range">The <see cref="IPRange"/> to add.</param>
		public void Add( IPRange range )
		{
			List.Add( range );
		}

		/// <summary>
		/// Adds a new <see cref="IPRange"/> to the collection at the specified position.
		/// </summary>
		/// <param name="index">The position in the collection to insert the item.</param>
		/// <param name="range">The <see cref="IPRange"/> to add.</param>
		public void Insert( int index, IPRange range )
		{
			List.Insert( index, range );
		}

		/// <summary>
		/// Removes an <see cref="IPRange"/> from the collection.
		/// </summary>
		/// <param name="range">The <see cref="IPRange"/> to remove.</param>
		public void Remove( IPRange range )
		{
			List.Remove( range );
		}

		/// <summary>
		/// Copies the collection to an array.
		/// </summary>
		/// <param name="array">The destination array.</param>
		/// <param name="index">The index to start copying.</param>
		public void CopyTo( IPRange[] array, int index )
		{
			List.CopyTo( array, index );
		}

		/// <summary>
		/// Gets the index of a <see cref="IPRange"/> in the collection.
		/// </summary>
		/// <param name="range">The <see cref="IPRange"/> to get the index for.</param>
		/// <returns>The index of the element, or -1 if the element is not in the collection.</returns>
		public int IndexOf( IPRange range )
		{
			return List.IndexOf( range );
		}

		/// <summary>
		/// Gets a value indicating whether a <see cref="IPRange"/> is in the collection.
		/// </summary>
		/// <param name="range">The <see cref="IPRange"/> to check for.</param>
		/// <returns><c>true</c> if the <see cref="IPRange"/> is in the collection; otherwise, <c>false</c>.</returns>
		public bool Contains( IPRange range )
		{
			return List.Contains( range );
		}
		#endregion
	}
}
