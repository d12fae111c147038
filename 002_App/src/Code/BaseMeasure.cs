/*
 * Base class for measurements, with a shared decibel constant, a running flag that is visible
 * across threads, and a disposed flag that Dispose sets.
 */
using System;

namespace App.Code
{
    public abstract class BaseMeasure : IDisposable
    {
        public const double DbOffset = 100;

        #region Private fields

        /// <summary>
        /// Volatile, so a write on one thread becomes visible to reads of IsRunning on other
        /// threads without locking.
        /// </summary>
        private volatile bool _isRunning;

        #endregion // Private fields

        #region IDisposable Members

        public virtual void Dispose()
        {
            IsRunning = false;

            IsDisposed = true;
        }

        #endregion // IDisposable Members

        #region BaseMeasure Members

        public bool IsDisposed { get; set; }

        public bool IsRunning
        {
            get
            {
                return _isRunning;
            }
            set
            {
                _isRunning = value;
            }
        }

        #endregion // BaseMeasure Members
    }
}
