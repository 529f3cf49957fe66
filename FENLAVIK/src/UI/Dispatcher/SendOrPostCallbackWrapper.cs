using System.Threading;

namespace FENLAVIK.UI.Dispatcher {
    /// <summary>
    /// Wraps a <see cref="SendOrPostCallback"/>, adding cancellation behavior.
    /// </summary>
    internal class SendOrPostCallbackWrapper : ISendOrPostCallbackWrapper {
        public TaskDispatcher Dispatcher { get; set; }
        public SendOrPostCallback Callback { get; private set; }
        public object Target { get; set; }
        public bool Recurrent { get; private set; }

        public SendOrPostCallbackWrapper(TaskDispatcher dispatcher,
            SendOrPostCallback callback, object target, bool recurrent) {
            this.Dispatcher = dispatcher;
            this.Callback = callback;
            Target = target;
            Recurrent = recurrent;
        }

        /// <summary>
        /// GetHashCode for our callbacks can simply be the hash of the callback's Target, since that's all that we populate wtih.
        /// </summary>
        public override int GetHashCode() {
            // Hash uses only Target, to match Equals; Target must be non-null and stay unchanged
            // while the wrapper sits in a hashed collection.
            return this.Target.GetHashCode();
        }

        /// <summary>
        /// Equality matches when the Target is equal.
        /// </summary>
        public override bool Equals(object obj) {
            SendOrPostCallbackWrapper callbackWrapper = obj as SendOrPostCallbackWrapper;
            if (callbackWrapper != null) {
                return Target.Equals(callbackWrapper.Target);
            }
            // A non-wrapper argument is compared with Target directly, so a wrapper also equals
            // its bare target object.
            return Target.Equals(obj);
        }

        public void Cancel() {
            // Dispatcher must be set before cancelling.
            this.Dispatcher.Remove(this);
        }
    }
}
