// A game server's part: DTOs, a reply, a peer, a serializer, two operations with their handlers, and a
// server that hands each input line "<operation code> <request JSON>" to the library.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Sellerix.Protocol.CustomOperations;
using Sellerix.Protocol.RequestAndResponse;
using Sellerix.Protocol.Server;
using Sellerix.Protocol.Server.Handlers;
using Sellerix.Protocol.Types.Interfaces;
using Sellerix.Types.Interfaces;
using IPeer = Sellerix.Protocol.Server.IPeer;

// Debug messages go into the replies only while the operations' log is at Debug.
Sellerix.Protocol.InternalLog.Log.Level = Sellerix.Logger.LogLevel.Debug;
// A Trace threshold sends every console log line to standard error, which leaves standard output
// to the replies ConsolePeer prints.
using var loggerFactory = LoggerFactory.Create(builder =>
    builder.AddConsole(options => options.LogToStandardErrorThreshold = LogLevel.Trace));

// Both handlers capture this one wallet, so the gold a deposit adds is the gold a later buy
// spends.
var wallet = new Wallet { Gold = 0 };
var bindings = new OperationHandlerBindings<Wallet>();
var deposit = new DepositOperation();
var buy = new BuyOperation();
// Factories are bound, not instances, and a new handler is made for each request, so lasting state
// has to live in the captured wallet.
bindings.BindHandlerAsync(deposit, () => new DepositHandler(wallet));
bindings.BindHandlerAsync(buy, () => new BuyHandler(wallet));
// Convert.ToByte of the enum gives 1 for deposit and 2 for buy, which are the numbers an input
// line starts with.
var operations = new Dictionary<byte, IBaseOperation> { [deposit.Code] = deposit, [buy.Code] = buy };

var server = new GameServer(bindings, loggerFactory);
var peer = new ConsolePeer();
string line;
while ((line = Console.ReadLine()) != null)
{
    // Splitting at most once keeps JSON with spaces whole: 2 {"Item": "sword", "Price": 3} gives 2
    // and the complete object.
    var parts = line.Split(' ', 2);
    // An unknown code, a non-number, a value over 255 or a line without a space throws and stops
    // the program. JSON names are matched case-sensitively, so Amount, Item and Price must keep
    // this casing. The peer prints the reply.
    await server.Handle(operations[byte.Parse(parts[0])], Encoding.UTF8.GetBytes(parts[1]), peer);
}

enum GameOperation : byte { Deposit = 1, Buy = 2 }

/// <summary>
/// DepositFailed and BuyFailed are the fallback error codes; the NotEnoughGold that BuyHandler
/// throws takes precedence over BuyFailed.
/// </summary>
enum GameError : short { DepositFailed = 10, BuyFailed = 20, NotEnoughGold = 21 }

class Wallet : IBaseDTO
{
    public int Gold { get; set; }
}

class DepositRequest : IBaseRequest
{
    public int Amount { get; set; }
    /// <summary>
    /// An Amount of 0 or less makes the request invalid, and so does JSON without Amount, because
    /// Amount then stays 0.
    /// </summary>
    public bool IsValid => Amount > 0;
    public string GetErrorMessage() => "amount must be positive";
}

class BuyRequest : IBaseRequest
{
    public string Item { get; set; }
    public int Price { get; set; }
    public bool IsValid => Item != null;
    public string GetErrorMessage() => "no item";
}

class ItemResponse : IBaseResponse
{
    public string ResponseMessage { get; set; }
    public string Item { get; set; }
}

/// <summary>
/// Each setter replaces the single stored value, and the getters cast, throwing
/// InvalidCastException on a mismatched type.
/// </summary>
class Reply : IOperationResponse
{
    public byte OperationCode { get; set; }
    public short ReturnCode { get; set; }
    public string DebugMessage { get; set; }
    public IBaseDTO Response { get; private set; }
    public IBaseDTO Changed { get; private set; }
    public void SetParameters<T>(T dataContract) where T : IBaseResponse => Response = dataContract;
    public void AddToParameters<T>(T dataContract) where T : IBaseDTO => Changed = dataContract;
    public T GetResponseFromParameters<T>() where T : IBaseResponse => (T)Response;
    public T GetChangedFromParameters<T>() where T : IBaseDTO => (T)Changed;
}

class ConsolePeer : IPeer
{
    public string Id => "player-1";

    public void Send(byte code, IBaseDTO dataContract, IBaseDTO changePropertiesDTO)
    {
        // The server hands its Reply over as the data contract; the changed data comes separately
        // and is null after a failure.
        var reply = (Reply)dataContract;
        Console.WriteLine($"code={code} return={reply.ReturnCode} debug='{reply.DebugMessage}' " +
            $"response={Json(reply.Response)} changed={Json(changePropertiesDTO)}");
    }

    /// <summary>
    /// The runtime type writes the concrete DTO's properties, where IBaseDTO alone would give {};
    /// null prints null.
    /// </summary>
    private static string Json(object value) => JsonSerializer.Serialize(value, value?.GetType() ?? typeof(object));
}

class JsonProtocolSerializer : IProtocolSerializer
{
    public object Deserialize(byte[] bytes, Type type) => JsonSerializer.Deserialize(bytes, type);
}

class DepositOperation : BaseOperation<DepositRequest, ItemResponse, GameOperation, GameError, Wallet>
{
    protected override GameOperation CodeType => GameOperation.Deposit;
    protected override GameError ErrorCodeType => GameError.DepositFailed;
    protected override IOperationResponse ResponseInstance() => new Reply();
}

class BuyOperation : BaseOperation<BuyRequest, ItemResponse, GameOperation, GameError, Wallet>
{
    protected override GameOperation CodeType => GameOperation.Buy;
    protected override GameError ErrorCodeType => GameError.BuyFailed;
    protected override IOperationResponse ResponseInstance() => new Reply();
}

class DepositHandler(Wallet wallet) : OperationHandlerAsync<DepositRequest, ItemResponse, Wallet>
{
    public override Task<Tuple<ItemResponse, Wallet>> OnResponse(DepositRequest request, IPeer peerBase,
        CancellationToken cancellationToken)
    {
        // Returns the shared wallet itself as the changed data: from Gold 0, an Amount of 5
        // reports Gold 5.
        wallet.Gold += request.Amount;
        return Task.FromResult(Tuple.Create(new ItemResponse { Item = "gold" }, wallet));
    }
}

class BuyHandler(Wallet wallet) : OperationHandlerAsync<BuyRequest, ItemResponse, Wallet>
{
    public override Task<Tuple<ItemResponse, Wallet>> OnResponse(BuyRequest request, IPeer peerBase,
        CancellationToken cancellationToken)
    {
        // With Gold 5, a Price of 5 passes and leaves 0. A Price of 6 throws code 21 before any
        // change, so no changed data is sent.
        if (request.Price > wallet.Gold)
            throw new OperationException($"{request.Item} costs {request.Price}, the wallet holds {wallet.Gold}",
                (short)GameError.NotEnoughGold);
        wallet.Gold -= request.Price;
        return Task.FromResult(Tuple.Create(new ItemResponse { Item = request.Item }, wallet));
    }
}

class GameServer(IOperationHandlers<Wallet> handlers, ILoggerFactory loggerFactory)
    : OperationServer<GameOperation, GameError, Wallet, ConsolePeer, Reply>(new JsonProtocolSerializer(), handlers,
        loggerFactory.CreateLogger<OperationServer<GameOperation, GameError, Wallet, ConsolePeer, Reply>>())
{
    /// <summary>
    /// A GameServer-category logger, passed with every request; the base class gets its own logger
    /// through the constructor.
    /// </summary>
    private readonly ILogger _logger = loggerFactory.CreateLogger<GameServer>();

    protected override Reply ResponseInstance() => new Reply();

    public Task<Reply> Handle(IBaseOperation operation, byte[] bytes, ConsolePeer peer) =>
        OnOperationRequestAsync(operation, bytes, peer, CancellationToken.None, _logger);
}
