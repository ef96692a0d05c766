using System;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace DorneRix.Ralvotro.WCFSharedContracts
{
    /// <summary>
    /// Mono's net.tcp channel takes one call at a time: calls made on it from several threads at once fail as they each
    /// open it ("not at created state but at Opening state"), are lost on the wire, or get each other's replies. A channel
    /// of the program's or the add-in's client is handed out behind this proxy, which makes its calls one at a time under
    /// the gate it is given.
    /// </summary>
    public sealed class OneCallAtATime : RealProxy, IRemotingTypeInfo
    {
        private readonly object channel;
        private readonly object gate;

        private OneCallAtATime(Type contract, object channel, object gate) : base(contract)
        {
            this.channel = channel;
            this.gate = gate;
        }

        public static T Wrap<T>(T channel, object gate)
        {
            return (T)new OneCallAtATime(typeof(T), channel, gate).GetTransparentProxy();
        }

        public string TypeName { get; set; }

        public bool CanCastTo(Type fromType, object o)
        {
            return fromType.IsInstanceOfType(this.channel);
        }

        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            try
            {
                lock (this.gate)
                {
                    object[] args = call.Args;
                    object result = call.MethodBase.Invoke(this.channel, args);
                    return new ReturnMessage(result, args, args.Length, call.LogicalCallContext, call);
                }
            }
            catch (TargetInvocationException ex)
            {
                return new ReturnMessage(ex.InnerException, call);
            }
        }
    }
}
