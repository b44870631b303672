// Stand-in for the RSG promise library: promises that resolve once and then run their Done callbacks.
using System;

namespace RSG
{
    public interface IPromise
    {
        void Done(Action onResolved);
    }

    public interface IPromise<PromisedT>
    {
        void Done(Action<PromisedT> onResolved);
    }

    /// <summary>
    /// Done runs at once when already resolved, otherwise when Resolve comes.
    /// </summary>
    public class Promise : IPromise
    {
        private bool _resolved;
        private Action _waiting;

        public void Resolve()
        {
            _resolved = true;
            var waiting = _waiting;
            _waiting = null;
            waiting?.Invoke();
        }

        public void Done(Action onResolved)
        {
            if (_resolved) onResolved();
            else _waiting += onResolved;
        }
    }

    /// <summary>
    /// Done gets the value; it runs at once when already resolved, otherwise when Resolve comes.
    /// </summary>
    public class Promise<PromisedT> : IPromise<PromisedT>
    {
        private bool _resolved;
        private PromisedT _value;
        private Action<PromisedT> _waiting;

        public void Resolve(PromisedT value)
        {
            _resolved = true;
            _value = value;
            var waiting = _waiting;
            _waiting = null;
            waiting?.Invoke(value);
        }

        public void Done(Action<PromisedT> onResolved)
        {
            if (_resolved) onResolved(_value);
            else _waiting += onResolved;
        }
    }
}
