using Newtonsoft.Json;
using Sellerix.Types.Interfaces;

namespace Sellerix.Protocol
{
    public static class Serializer
    {
        /// <summary>
        /// The DTO as JSON, for log lines.
        /// </summary>
        public static string ToString(IBaseDTO dto) => JsonConvert.SerializeObject(dto);
    }
}
