/*
 * An IAsyncResult that is complete from the moment it is created: IsCompleted and
 * CompletedSynchronously are always true, and AsyncWaitHandle is always null, so there is no
 * handle to wait on. AsyncState can be set through either its setter or SetAsyncState, which do
 * the same thing.
 */
using System;
using System.Threading;

namespace Melnolio.Credit.Web
{
    public class MelnolioProtocolAsyncResult
        : IAsyncResult
    {

        public object AsyncState
        {
            get { return _asyncState; }
            set { _asyncState = value; }
        }
        private object _asyncState;

        public void SetAsyncState(object asyncState)
        {
            this._asyncState = asyncState;
        }


        public WaitHandle AsyncWaitHandle
        {
            get { return _asyncWaitHandle; }
        }
        private WaitHandle _asyncWaitHandle = null;

        public bool CompletedSynchronously
        {
            get { return _completedSynchronously; }
        }
        private bool _completedSynchronously = true;

        public bool IsCompleted
        {
            get { return _isCompleted; }
        }
        private bool _isCompleted = true;
    }
}
