/*
 * Holds an inclusive range of IP addresses for licensing checks and reports edits through the
 * IChange interface. The two-address constructor requires both endpoints non-null, of one address
 * family and not a "none" address, and stores them in ascending order. The First and Last setters
 * reject "none" addresses, raise Changed only when the value differs, and throw once MakeReadOnly
 * has been called.
 */
using System;
using System.Net;

namespace ZaltaVex.Licensing.Core
{
	[Serializable]
    public sealed class IPRange : IChange 
    {
        /// <summary>
        /// Owning collection; when it is read-only, the First setter refuses edits.
        /// </summary>
        internal IPRangeCollection _collection = null;
        private bool _isReadOnly = false;

        /// <summary>
        /// Leaves both endpoints null, so ToString falls back to the base form until they are set.
        /// </summary>
        public IPRange() { }
        public IPRange(IPAddress first, IPAddress last) 
        {
            Check.NotNull(first, "first");
            Check.NotNull(last, "last");
            if (first.AddressFamily != last.AddressFamily)
                throw new SecureLicenseException(E._232);

            if (first == IPAddress.None || first == IPAddress.IPv6None || 
                last == IPAddress.None || last == IPAddress.IPv6None)
                throw new SecureLicenseException(E._229);

            // Swaps the endpoints when CompareIPAddresses puts first after last, so passing (B, A)
            // with A ordered before B stores First = A and Last = B.
            if (IPAddressLimit.CompareIPAddresses(first, last) > 0)
            {
                _first = last;
                _last = first;
            }
            else
            {
                _first = first;
                _last = last;
            }
        }

        IPAddress _first;
        IPAddress _last;

        public event ChangeEventHandler Changed;
        void OnChanged(ChangeEventArgs c)
        {
            // With no subscribers, nothing is raised.
            if (Changed != null)
                Changed(this, c);
        }

        public IPAddress First
        {
            get
            {
                return _first;
            }
            set
            {
                CheckReadOnly();

                // Only the First setter also consults the owning collection's read-only state.
                if (_collection != null && _collection.IsReadOnly)
                    throw new SecureLicenseException(E._225);

                if (value == IPAddress.None || value == IPAddress.IPv6None)
                    throw new SecureLicenseException(E._229);

                if (_first != value)
                {
                    _first = value;

                    OnChanged(new ChangeEventArgs(E._231, this));
                }
            }
        }
        public IPAddress Last
        {
            get
            {
                return _last;
            }
            set
            {
                CheckReadOnly();

                if (value == IPAddress.None || value == IPAddress.IPv6None)
                    throw new SecureLicenseException(E._229);

                if (_last != value)
                {
                    _last = value;

                    OnChanged(new ChangeEventArgs(E._233, this));
                }
            }
        }

        public bool Contains(IPAddress address)
        {
            int i1 = IPAddressLimit.CompareIPAddresses(address, _first);
            int i2 = IPAddressLimit.CompareIPAddresses(address, _last);
            // Both bounds are inclusive, so an address equal to First or Last counts as inside.
            return (i1 >= 0 && i2 <= 0);			
        }

        public override string ToString()
        {
            if (_first != null && _last != null)
                return String.Format("{0} {1} {2}", _first, E._230, _last);
            return base.ToString();
        }

        #region IChange Members

        /// <summary>
        /// One-way: nothing in this class clears the flag again, so later setter calls throw.
        /// </summary>
        void IChange.MakeReadOnly()
        {
            _isReadOnly = true;
        }

        #endregion

        void CheckReadOnly()
        {
            if (_isReadOnly)
                throw new SecureLicenseException("{0} {1}", E._224, E._234);
        }
    }
}
