/*
 * Carries the outcome of one receive operation: a success flag, an error code, an exception and
 * the list of persisted files.
 */
using System;
using System.Collections.Generic;

namespace Solnozo.ReceiveData
{
    public sealed class Result
    {
        /// <summary>
        /// Starts false, so a Result counts as failed until IsSuccess is set; the error code
        /// defaults to 0.
        /// </summary>
        private bool _isSuccess = false;
        private int _errorCode;
        private Exception _exception;
        private IList<PersistResult> _persistResult;

        public bool IsSuccess
        {
            get
            {
                return _isSuccess;
            }
            set
            {
                _isSuccess = value;
            }
        }

        public int ErrorCode
        {
            get { return _errorCode; }
            internal set { _errorCode = value; }
        }

        public Exception Exception
        {
            get { return _exception; }
            internal set { _exception = value; }
        }

        public IList<PersistResult> PersistResult
        {
            get { return _persistResult; }
            internal set { _persistResult = value; }
        }

        internal Result()
        {
        }
    }
}
