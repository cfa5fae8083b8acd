using System;
using Sellerix.Types.Interfaces;

namespace Sellerix.Protocol.BaseNetwork
{
    /// <summary>
    /// Network action whose code and code name come from a TCodeType enum value, and whose
    /// incoming data is of type T.
    /// </summary>
    public abstract class NetworkAction<T, TCodeType> : NetworkAction
        where TCodeType : struct
    {
        private byte? _code;
        private string _codeName;

        public override byte Code => _code ?? (_code = Convert.ToByte(CodeType)).Value;

        public override string CodeName => _codeName ?? (_codeName = CodeType.ToString());

        protected abstract TCodeType CodeType { get; }

        protected override Type ActionRequestType => typeof(T);

        /// <summary>
        /// Logs the changed data when there is any.
        /// </summary>
        protected static void LogChanged(IBaseDTO dto)
        {
            if (dto != null)
            {
                LogDTO("Changed", dto);
            }
        }
    }
}
