using System;
using Service;

namespace ElriVex.Cached
{
    /// <summary>
    /// The client's copy of one server value. Update hands over the copy at once when there is
    /// one, then reads the server value and hands that over too unless it equals the copy.
    /// </summary>
    public abstract class AbstractCache<T> where T : class
    {
        private T _value;

        protected abstract Async<T> ReadFromServer();

        /// <summary>
        /// Null until the first read has answered; edits made through it change the copy.
        /// </summary>
        public T GetCachedValue()
        {
            return _value;
        }

        protected void SetCachedValue(T value)
        {
            _value = value;
        }

        /// <summary>
        /// Drops the copy, e.g. when another player may have signed in.
        /// </summary>
        internal void Invalidate()
        {
            _value = null;
        }

        public void Update()
        {
            Update(null);
        }

        /// <param name="onValue">May be null, to refresh the copy only.</param>
        public void Update(Action<T> onValue)
        {
            var cached = _value;
            if (cached != null && onValue != null)
            {
                onValue(cached);
            }
            ReadFromServer().OnSuccess(value =>
            {
                _value = value;
                if (onValue != null && value != null && !value.Equals(cached))
                {
                    onValue(value);
                }
            });
        }
    }
}
