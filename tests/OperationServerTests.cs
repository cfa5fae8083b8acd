/*
 * Runs requests through the whole server. The bytes are deserialized, the bound handler is found
 * and run, and one reply is sent to the peer, with changed data only on success. Failures send the
 * handler's own code or fall back to the operation's 30 when there is no handler or a null
 * request. A server without a logger also sends exactly one reply. The binding tests call a sync
 * handler directly and check that an async factory builds a handler for each request.
 */
using System;
using System.Threading.Tasks;
using Sellerix.Protocol.CustomOperations;
using Sellerix.Protocol.Server;
using Xunit;

namespace Sellerix.Protocol.Tests
{
    public class OperationServerTests
    {
        private readonly BuyOperation _buy = new BuyOperation();
        private readonly OperationHandlerBindings<Changed> _bindings = new OperationHandlerBindings<Changed>();
        private readonly Peer _peer = new Peer();

        [Fact]
        public async Task RequestRunsBoundHandlerAndSendsReplyWithChangedData()
        {
            _bindings.BindHandlerAsync(_buy, () => new AsyncHandler(r =>
                Tuple.Create(new Response { Total = r.Count * 2 }, new Changed { Balance = 5 })));

            // Count 3 doubled gives Total 6, and Balance 5 travels as the changed data beside the
            // reply.
            var reply = await new GameServer(_bindings).Handle(_buy, "{\"Count\":3}", _peer);

            var sent = Assert.Single(_peer.Sent);
            Assert.Equal((byte)OpCode.Buy, sent.Code);
            // The object sent is the very Reply that Handle returns.
            Assert.Same(reply, sent.Data);
            Assert.Equal(0, reply.ReturnCode);
            Assert.Equal(6, ((Response)reply.Response).Total);
            Assert.Equal(5, ((Changed)sent.Changed).Balance);
        }

        [Theory]
        [InlineData("own code", 42)]
        [InlineData("operation's code", 30)]
        [InlineData("no handler", 30)]
        [InlineData("no request", 30)]
        public async Task FailureSendsErrorReplyWithoutChangedData(string failure, short code)
        {
            var partial = new Response { ResponseMessage = "partial" };
            // The no-handler case binds nothing; every other case binds a handler that throws,
            // with code 42 and a partial response or with no code.
            if (failure != "no handler")
                _bindings.BindHandlerAsync(_buy, () => new AsyncHandler(_ =>
                    throw (failure == "own code"
                        ? new OperationException("cannot pay", 42, partial)
                        : new OperationException("cannot pay"))));

            // JSON null deserializes to a null request.
            var reply = await new GameServer(_bindings).Handle(_buy, failure == "no request" ? "null" : "{}", _peer);

            var sent = Assert.Single(_peer.Sent);
            Assert.Same(reply, sent.Data);
            Assert.Null(sent.Changed);
            Assert.Equal(code, reply.ReturnCode);
            // Only an exception's own response is attached; the other failures leave Response
            // null.
            Assert.Equal(failure == "own code" ? partial : null, reply.Response);
        }

        [Theory]
        [InlineData(false, "{}", 0)]
        [InlineData(true, "{}", 0)]
        [InlineData(false, "null", 30)]
        public async Task ServerWithoutLoggerSendsOneReply(bool obsoleteMethod, string json, short code)
        {
            // A handler that always succeeds, so the return code depends only on the JSON: {}
            // gives 0 and null gives 30.
            _bindings.BindHandlerAsync(_buy, () => new AsyncHandler(_ => Tuple.Create(new Response(), new Changed())));

            var reply = await new LoggerlessServer(_bindings).Handle(_buy, json, _peer, obsoleteMethod);

            Assert.Same(reply, Assert.Single(_peer.Sent).Data);
            Assert.Equal(code, reply.ReturnCode);
        }
    }

    public class OperationHandlerBindingsTests
    {
        private readonly BuyOperation _buy = new BuyOperation();
        private readonly OperationHandlerBindings<Changed> _bindings = new OperationHandlerBindings<Changed>();

        [Fact]
        public void SyncHandlerIsInvokedWithItsChangedData()
        {
            _bindings.BindHandler(_buy, new SyncHandler(r =>
                Tuple.Create(new Response { Total = r.Count }, new Changed { Balance = 9 })));

            // The response comes back as the return value and the changed data through the out
            // parameter.
            var response = _bindings.InvokeHandler(_buy, new Request { Count = 4 }, new Peer(), out var changed);

            Assert.Equal(4, ((Response)response).Total);
            Assert.Equal(9, changed.Balance);
        }

        [Fact]
        public async Task AsyncFactoryMakesAHandlerForEachRequest()
        {
            var made = 0;
            // Counts the calls to the factory; two requests give 2, so a handler instance is never
            // reused between them.
            _bindings.BindHandlerAsync(_buy, () =>
            {
                made++;
                return new AsyncHandler(r => Tuple.Create(new Response(), new Changed()));
            });

            await _bindings.InvokeHandlerAsync(_buy, new Request(), new Peer(), default);
            await _bindings.InvokeHandlerAsync(_buy, new Request(), new Peer(), default);

            Assert.Equal(2, made);
        }
    }
}
