/*
 * A RealProxy over interface T whose Object returns a transparent proxy, so every call on it lands
 * in Invoke. Setters store into Values and getters read back from Values; other names go to
 * Methods, and object's GetHashCode and Equals use this proxy's identity.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace DravoVanSoftware.Tests.Plugins
{
    /// <summary>
    /// An object of interface T that keeps what is set on its properties and answers it back;
    /// methods go to the functions given in Methods. Anything else answers its type's default.
    /// </summary>
    internal class Recorder<T> : RealProxy where T : class
    {
        public readonly Dictionary<string, object> Values = new Dictionary<string, object>();
        public readonly Dictionary<string, Func<object[], object>> Methods = new Dictionary<string, Func<object[], object>>();

        public Recorder() : base(typeof(T))
        {
        }

        public T Object
        {
            get { return (T)GetTransparentProxy(); }
        }

        public override IMessage Invoke(IMessage message)
        {
            IMethodCallMessage call = (IMethodCallMessage)message;
            MethodInfo method = (MethodInfo)call.MethodBase;
            object result = null;
            Func<object[], object> function;
            // Setters always record, even when Methods has a matching name; a getter with no
            // stored value falls through to Methods and then to the default.
            if (method.Name.StartsWith("set_"))
                Values[method.Name.Substring(4)] = call.Args[0];
            else if (method.Name.StartsWith("get_") && Values.ContainsKey(method.Name.Substring(4)))
                result = Values[method.Name.Substring(4)];
            else if (Methods.TryGetValue(method.Name, out function))
                result = function(call.Args);
            else if (method.DeclaringType == typeof(object) && method.Name == "GetHashCode")
                result = System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
            else if (method.DeclaringType == typeof(object) && method.Name == "Equals")
                result = ReferenceEquals(call.Args[0], GetTransparentProxy());
            // Reference and void returns stay null, while a value type gets its default, so an
            // unset float property reads 0 and an unset bool reads false.
            if (result == null && method.ReturnType.IsValueType && method.ReturnType != typeof(void))
                result = Activator.CreateInstance(method.ReturnType);
            // No out arguments are passed back to the caller.
            return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
        }
    }
}
