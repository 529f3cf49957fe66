using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace FENLAVIK.Tests
{
    /// <summary>
    /// A view interface's user side for controller tests: each call of the view goes to answer
    /// (method name, arguments; null gives the default), each call is kept in Calls, and the
    /// handlers the controller adds to the view's events are raised with Raise.
    /// </summary>
    internal class FakeView<T> : RealProxy
    {
        private readonly Func<string, object[], object> answer;
        private readonly ConcurrentDictionary<string, Delegate> events = new ConcurrentDictionary<string, Delegate>();

        public ConcurrentQueue<string> Calls { get; } = new ConcurrentQueue<string>();
        public T View { get; }

        public FakeView(Func<string, object[], object> answer = null) : base(typeof(T))
        {
            this.answer = answer;
            View = (T)GetTransparentProxy();
        }

        public void Raise(string name, params object[] args)
        {
            if (events.TryGetValue(name, out var handler))
                handler?.DynamicInvoke(new object[] { View }.Concat(args).ToArray());
        }

        public override IMessage Invoke(IMessage message)
        {
            var call = (IMethodCallMessage)message;
            var method = (MethodInfo)call.MethodBase;
            object result = null;
            if (method.Name.StartsWith("add_"))
                events.AddOrUpdate(method.Name.Substring(4), (Delegate)call.Args[0], (name, old) => Delegate.Combine(old, (Delegate)call.Args[0]));
            else if (method.Name.StartsWith("remove_"))
                events.AddOrUpdate(method.Name.Substring(7), (Delegate)null, (name, old) => Delegate.Remove(old, (Delegate)call.Args[0]));
            else
            {
                Calls.Enqueue(method.Name + " " + string.Join(" ", call.Args));
                result = answer?.Invoke(method.Name, call.Args);
            }
            if (result == null && method.ReturnType.IsValueType && method.ReturnType != typeof(void))
                result = Activator.CreateInstance(method.ReturnType);
            return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
        }
    }
}
