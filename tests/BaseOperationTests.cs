/*
 * Tests the operations directly, without a server. Codes and names come either from the enums or
 * from overrides. The replies are checked for each outcome: an invalid request gets -1 and skips
 * the handler, and a success gets 0 with its response and changed data. An OperationException gets
 * its own code and response, and any other exception gets the operation's error code. Other tests
 * check that debug messages depend on the shared log level, that events reach the peer, and that
 * ActionCode works as a dictionary key.
 */
using System;
using System.Threading.Tasks;
using Sellerix.Logger;
using Sellerix.Protocol.CustomOperations;
using Sellerix.Protocol.RequestAndResponse;
using Sellerix.Protocol.Types.Structs;
using Xunit;

namespace Sellerix.Protocol.Tests
{
    public class BaseOperationTests
    {
        /// <summary>
        /// xUnit makes a new test-class instance for each test, so every test starts with an empty
        /// Sent list.
        /// </summary>
        private readonly Peer _peer = new Peer();

        // 001's operation: the handler is a delegate set on the operation.
        private static Task<IOperationResponse> Run(BuyOperation operation, Request request, bool async,
            Func<Request, Tuple<Response, Changed>> handler)
        {
            // Both delegates wrap one function, so the sync and async paths meet the same outcome;
            // the tuple is split into the return value and the out parameter.
            operation.OnRequestHandler = (Request r, CustomOperations.IPeer p, out Changed changed) =>
            {
                (var response, changed) = handler(r);
                return response;
            };
            // Task.Run captures a throw from the handler in the returned task, so the async path
            // sees a faulted task.
            operation.OnRequestHandlerAsync = (r, p) => Task.Run(() => handler(r));
            // The sync reply is wrapped in a completed task, so the theory awaits both paths the
            // same way.
            return async
                ? operation.OnOperationRequestAsync(request, new Peer())
                : Task.FromResult(operation.OnOperationRequest(request, new Peer()));
        }

        [Fact]
        public void CodesAndNamesComeFromTheEnums()
        {
            var buy = new BuyOperation();
            // OpCode.Buy is 3 and ErrCode.BuyFailed is 30; the names are the enum names, and
            // RequestType is the generic request type.
            Assert.Equal((byte)3, buy.Code);
            Assert.Equal("Buy", buy.CodeName);
            Assert.Equal(30, buy.ErrorCode);
            Assert.Equal("BuyFailed", buy.ErrorCodeName);
            Assert.Equal(typeof(Request), buy.RequestType);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public async Task OperationRepliesByOutcome(bool async)
        {
            var called = false;
            // A Count of -1 fails Count >= 0, so the handler never runs, yet the reply still
            // carries code 3.
            var invalid = (Reply)await Run(new BuyOperation(), new Request { Count = -1 }, async,
                r => { called = true; return null; });
            Assert.False(called);
            Assert.Equal(-1, invalid.ReturnCode);
            Assert.Equal((byte)OpCode.Buy, invalid.OperationCode);

            var changed = new Changed();
            var ok = (Reply)await Run(new BuyOperation(), new Request { Count = 2 }, async,
                r => Tuple.Create(new Response { Total = r.Count }, changed));
            Assert.Equal(0, ok.ReturnCode);
            Assert.Equal(2, ((Response)ok.Response).Total);
            // The changed data is the handler's own instance.
            Assert.Same(changed, ok.Changed);

            var partial = new Response();
            // The default Count of 0 is valid; the exception's own 7 takes precedence over 30 and
            // its partial response is attached.
            var own = (Reply)await Run(new BuyOperation(), new Request(), async,
                r => throw new OperationException("no money", 7, partial));
            Assert.Equal(7, own.ReturnCode);
            Assert.Same(partial, own.Response);
            Assert.Null(own.Changed);

            // An exception that is not an OperationException falls back to the operation's 30.
            var other = (Reply)await Run(new BuyOperation(), new Request(), async,
                r => throw new InvalidOperationException());
            Assert.Equal(30, other.ReturnCode);
        }

        // 002's operation: code and error code are its own members.
        private class SellOperation : BaseOperation<Request, Response, Changed>
        {
            /// <summary>
            /// With no code enum, code 5 and error code 50 come straight from these overrides.
            /// </summary>
            public override byte Code => 5;
            public override string CodeName => "Sell";
            public override short ErrorCode => 50;
            public override string ErrorCodeName => "SellFailed";
            protected override IOperationResponse ResponseInstance() => new Reply();
        }

        [Fact]
        public async Task TypedOperationRepliesByOutcomeSyncAndAsync()
        {
            var sell = new SellOperation();
            var changed = new Changed();
            sell.OnRequestHandler = (Request r, CustomOperations.IPeer p, out Changed c) =>
            {
                c = changed;
                return r.Count == 0 ? throw new OperationException("nothing to sell", 8) : new Response();
            };
            // The async delegate throws codeless before returning any task, so the reply falls
            // back to 50 and has no changed data.
            sell.OnRequestHandlerAsync = (r, p) => r.Count == 0
                ? throw new OperationException("nothing to sell")
                : Task.FromResult(Tuple.Create(new Response(), changed));

            var invalid = (Reply)sell.OnOperationRequest(new Request { Count = -1 }, _peer);
            Assert.Equal(-1, invalid.ReturnCode);
            Assert.Equal((byte)5, invalid.OperationCode);

            var ok = (Reply)sell.OnOperationRequest(new Request { Count = 1 }, _peer);
            Assert.Equal(0, ok.ReturnCode);
            Assert.Same(changed, ok.Changed);
            var failed = (Reply)sell.OnOperationRequest(new Request(), _peer);
            // The sync handler threw its own 8, which takes precedence over 50.
            Assert.Equal(8, failed.ReturnCode);

            var okAsync = (Reply)await sell.OnOperationRequestAsync(new Request { Count = 1 }, _peer);
            Assert.Equal(0, okAsync.ReturnCode);
            Assert.Same(changed, okAsync.Changed);
            var failedAsync = (Reply)await sell.OnOperationRequestAsync(new Request(), _peer);
            Assert.Equal(50, failedAsync.ReturnCode);
            Assert.Null(failedAsync.Changed);
        }

        [Fact]
        public void DebugMessageIsSetOnlyWhenDebugLoggingIsOn()
        {
            var reply = new Reply();
            // At the default Info level the return code is set but DebugMessage stays null.
            BaseOperation.SetResponse(reply, "first", 3);
            Assert.Null(reply.DebugMessage);
            Assert.Equal(3, reply.ReturnCode);

            // The level is static, so finally restores Info for later tests.
            InternalLog.Log.Level = LogLevel.Debug;
            try
            {
                // The fourth argument, 9, also sets the OperationCode.
                BaseOperation.SetResponse(reply, "second", 4, 9);
            }
            finally
            {
                InternalLog.Log.Level = LogLevel.Info;
            }
            Assert.Equal("second", reply.DebugMessage);
            Assert.Equal((byte)9, reply.OperationCode);
        }

        [Fact]
        public void EventIsSentToThePeerUnderItsCode()
        {
            var response = new Response();
            // The event sends the response as data to the peer under News, code 4, with null
            // changed data.
            new NewsEvent().Send(response, null, _peer);

            var sent = Assert.Single(_peer.Sent);
            Assert.Equal((byte)OpCode.News, sent.Code);
            Assert.Same(response, sent.Data);
        }

        [Fact]
        public void ActionCodeIsADictionaryKeyByBothBytes()
        {
            // Equal byte pairs find the same entry, while the swapped pair (2, 1) is a different
            // key, so both bytes and their order count.
            var names = new System.Collections.Generic.Dictionary<ActionCode, string> { [new ActionCode(1, 2)] = "a" };
            Assert.Equal("a", names[new ActionCode(1, 2)]);
            Assert.False(names.ContainsKey(new ActionCode(2, 1)));
        }
    }
}
