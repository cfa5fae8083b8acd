/*
 * Supplies what the tests plug into the library: code enums, a valid-if-non-negative request, a
 * response and a changed DTO. It also supplies a Reply holding one of each, a peer that records
 * every send, a System.Text.Json deserializer, an operation and an event keyed by enum codes, and
 * handlers that wrap a function. There are two servers: one logs to NullLogger, the other takes
 * the logger-less constructor and methods. Parallel test runs are turned off for the assembly
 * because tests change the static log level.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging.Abstractions;
using Sellerix.Protocol.CustomEvents;
using Sellerix.Protocol.CustomOperations;
using Sellerix.Protocol.RequestAndResponse;
using Sellerix.Protocol.Server;
using Sellerix.Protocol.Server.Handlers;
using Sellerix.Protocol.Types.Interfaces;
using Sellerix.Types.Interfaces;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Sellerix.Protocol.Tests
{
    // What a game server supplies to the library: DTOs, a reply, a peer, a serializer, operations.
    public enum OpCode : byte { Buy = 3, News = 4 }

    /// <summary>
    /// The fallback return code the tests expect when a failure has no code of its own.
    /// </summary>
    public enum ErrCode : short { BuyFailed = 30 }

    public class Request : IBaseRequest
    {
        public int Count { get; set; }
        /// <summary>
        /// The default Count of 0 is valid, while -1 is invalid.
        /// </summary>
        public bool IsValid => Count >= 0;
        public string GetErrorMessage() => "negative count";
    }

    public class Response : IBaseResponse
    {
        public string ResponseMessage { get; set; }
        public int Total { get; set; }
    }

    public class Changed : IBaseDTO
    {
        public int Balance { get; set; }
    }

    public class Reply : IOperationResponse
    {
        public byte OperationCode { get; set; }
        public short ReturnCode { get; set; }
        public string DebugMessage { get; set; }
        /// <summary>
        /// Plain fields the tests read directly; each set replaces the earlier value.
        /// </summary>
        public IBaseDTO Response;
        public IBaseDTO Changed;
        public void SetParameters<T>(T dataContract) where T : IBaseResponse => Response = dataContract;
        public void AddToParameters<T>(T dataContract) where T : IBaseDTO => Changed = dataContract;
        public T GetResponseFromParameters<T>() where T : IBaseResponse => (T)Response;
        public T GetChangedFromParameters<T>() where T : IBaseDTO => (T)Changed;
    }

    /// <summary>
    /// It implements both peer interfaces, so one type serves both the server tests and the direct
    /// operation tests.
    /// </summary>
    public class Peer : Server.IPeer, CustomOperations.IPeer
    {
        /// <summary>
        /// Kept in send order; Assert.Single on it checks that exactly one message went out.
        /// </summary>
        public readonly List<(byte Code, IBaseDTO Data, IBaseDTO Changed)> Sent = new();
        public string Id => "peer-1";
        public void Send(byte code, IBaseDTO dataContract, IBaseDTO changePropertiesDTO) =>
            Sent.Add((code, dataContract, changePropertiesDTO));
    }

    public class JsonProtocolSerializer : IProtocolSerializer
    {
        /// <summary>
        /// JSON null gives a null request, and {} gives a Request with Count 0.
        /// </summary>
        public object Deserialize(byte[] bytes, Type type) => JsonSerializer.Deserialize(bytes, type);
    }

    public class BuyOperation : BaseOperation<Request, Response, OpCode, ErrCode, Changed>
    {
        protected override OpCode CodeType => OpCode.Buy;
        protected override ErrCode ErrorCodeType => ErrCode.BuyFailed;
        protected override IOperationResponse ResponseInstance() => new Reply();
    }

    public class NewsEvent : BaseEvent<Response, OpCode, Changed>
    {
        protected override OpCode CodeType => OpCode.News;
    }

    public class AsyncHandler(Func<Request, Tuple<Response, Changed>> run) : OperationHandlerAsync<Request, Response, Changed>
    {
        /// <summary>
        /// run is called before Task.FromResult, so an exception from it is thrown by OnResponse
        /// itself, not stored in a task.
        /// </summary>
        public override Task<Tuple<Response, Changed>> OnResponse(Request request, Server.IPeer peerBase,
            CancellationToken cancellationToken) => Task.FromResult(run(request));
    }

    public class SyncHandler(Func<Request, Tuple<Response, Changed>> run) : OperationHandler<Request, Response, Changed>
    {
        protected override Response OnResponse(Request request, Server.IPeer peerBase, out Changed changedProperties)
        {
            (var response, changedProperties) = run(request);
            return response;
        }
    }

    public class GameServer(IOperationHandlers<Changed> handlers)
        : OperationServer<OpCode, ErrCode, Changed, Peer, Reply>(new JsonProtocolSerializer(), handlers,
            NullLogger<OperationServer<OpCode, ErrCode, Changed, Peer, Reply>>.Instance)
    {
        protected override Reply ResponseInstance() => new Reply();

        /// <summary>
        /// UTF-8 bytes, no cancellation, and a logger that discards everything.
        /// </summary>
        public Task<Reply> Handle(IBaseOperation operation, string json, Peer peer) =>
            OnOperationRequestAsync(operation, System.Text.Encoding.UTF8.GetBytes(json), peer, CancellationToken.None,
                NullLogger.Instance);
    }

#pragma warning disable CS0618 // the obsolete constructor and method leave the server without a logger
    /// <summary>
    /// Built with the constructor that takes no logger.
    /// </summary>
    public class LoggerlessServer(IOperationHandlers<Changed> handlers)
        : OperationServer<OpCode, ErrCode, Changed, Peer, Reply>(new JsonProtocolSerializer(), handlers)
    {
        protected override Reply ResponseInstance() => new Reply();

        public Task<Reply> Handle(IBaseOperation operation, string json, Peer peer, bool obsoleteMethod)
        {
            var bytes = System.Text.Encoding.UTF8.GetBytes(json);
            // Picks the four-argument overload or the five-argument one with a null logger, so
            // both get exercised.
            return obsoleteMethod
                ? OnOperationRequestAsync(operation, bytes, peer, CancellationToken.None)
                : OnOperationRequestAsync(operation, bytes, peer, CancellationToken.None, null);
        }
    }
#pragma warning restore CS0618
}
