/*
 * Test helper: an in-memory IDataAccess made with a RealProxy. It records every call the controls make and answers
 * only the calls a test sets up (others return null / default), for the controls' tests while the engine's DataAccess
 * does not build yet.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using DorneRix.Ralvotro.WCFSharedContracts;

namespace Ralvotro.Tests.Controls
{
    class FakeDataAccess : RealProxy
    {
        public readonly List<KeyValuePair<string, object[]>> Calls = new List<KeyValuePair<string, object[]>>();
        public readonly Dictionary<string, Func<object[], object>> Answers = new Dictionary<string, Func<object[], object>>();

        public FakeDataAccess() : base(typeof(IDataAccess)) { }

        public IDataAccess Instance { get { return (IDataAccess)GetTransparentProxy(); } }

        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            var method = (MethodInfo)call.MethodBase;
            Calls.Add(new KeyValuePair<string, object[]>(method.Name, call.Args));
            Func<object[], object> answer;
            object result = Answers.TryGetValue(method.Name, out answer) ? answer(call.Args)
                : method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
            return new ReturnMessage(result, call.Args, call.ArgCount, call.LogicalCallContext, call);
        }
    }
}
