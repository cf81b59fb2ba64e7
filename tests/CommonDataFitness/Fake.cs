using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace DravoVanSoftware.Tests.CommonDataFitness
{
    /// <summary>
    /// An object of interface T whose properties answer the values given with Set; a delegate
    /// value is called with the member's arguments. Other members answer their type's default,
    /// NaN for floats. Event handlers added are kept under the event's name.
    /// </summary>
    internal class Fake<T> : RealProxy where T : class
    {
        /// <summary>
        /// Keys are member names with any "get_" removed, or "add_" plus the event name for
        /// subscriptions.
        /// </summary>
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public Fake() : base(typeof(T))
        {
        }

        public Fake<T> Set(string member, object value)
        {
            values[member] = value;
            return this;
        }

        public T Object
        {
            get { return (T)GetTransparentProxy(); }
        }

        /// <summary>
        /// Returns the combined delegate of every current subscriber, or null if none remain.
        /// </summary>
        public Delegate Handler(string eventName)
        {
            object handler;
            return values.TryGetValue("add_" + eventName, out handler) ? (Delegate)handler : null;
        }

        public override IMessage Invoke(IMessage message)
        {
            IMethodCallMessage call = (IMethodCallMessage)message;
            MethodInfo method = (MethodInfo)call.MethodBase;
            object result;
            // Calls made through object's methods never reach the values. Hashing follows the
            // proxy's identity, Equals is true only for a proxy of this same Fake, and ToString
            // gives the interface name.
            if (method.DeclaringType == typeof(object))
            {
                if (method.Name == "GetHashCode")
                    result = RuntimeHelpers.GetHashCode(this);
                else if (method.Name == "Equals")
                    result = call.Args[0] != null && RemotingServices.IsTransparentProxy(call.Args[0]) && RemotingServices.GetRealProxy(call.Args[0]) == this;
                else
                    result = typeof(T).Name;
            }
            else if (method.Name.StartsWith("add_"))
            {
                // Delegate.Combine accepts null, so the first subscriber starts the list.
                values[method.Name] = Delegate.Combine(Handler(method.Name.Substring(4)), (Delegate)call.Args[0]);
                result = null;
            }
            else if (method.Name.StartsWith("remove_"))
            {
                // Removing the last subscriber leaves null under the key, which makes Handler
                // return null.
                values["add_" + method.Name.Substring(7)] = Delegate.Remove(Handler(method.Name.Substring(7)), (Delegate)call.Args[0]);
                result = null;
            }
            else
            {
                // Stripping "get_" lets a property and a method share one key. An indexer's getter
                // becomes "Item" and passes its index to a stored delegate.
                string name = method.Name.StartsWith("get_") ? method.Name.Substring(4) : method.Name;
                if (values.TryGetValue(name, out result))
                {
                    Delegate function = result as Delegate;
                    // A delegate is only called when the member does not itself return a delegate
                    // type; otherwise the delegate is the answer.
                    if (function != null && !typeof(Delegate).IsAssignableFrom(method.ReturnType))
                        result = function.DynamicInvoke(call.Args);
                }
                else if (method.ReturnType == typeof(float))
                    result = float.NaN;
                else if (method.ReturnType.IsValueType && method.ReturnType != typeof(void))
                    result = Activator.CreateInstance(method.ReturnType);
                else
                    result = null;
            }
            // The reply carries no out arguments.
            return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
        }
    }
}
