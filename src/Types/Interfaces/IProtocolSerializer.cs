using System;

namespace Sellerix.Protocol.Types.Interfaces
{
    public interface IProtocolSerializer
    {
        /// <summary>
        /// Turns a request's bytes into an object of the given type.
        /// </summary>
        object Deserialize(byte[] bytes, Type type);
    }
}
