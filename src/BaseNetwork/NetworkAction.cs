using Sellerix.Logger;
using Sellerix.Types.Interfaces;
using System;

namespace Sellerix.Protocol.BaseNetwork
{
    /// <summary>
    /// Custom server network action
    /// </summary>
    public abstract class NetworkAction: INetworkAction
    {
        #region INetworkAction
        
        /// <summary>
        /// Unique code for detecting action
        /// </summary>
        public abstract byte Code { get; }
        
        /// <summary>
        /// Unique name for detecting action
        /// </summary>
        public abstract string CodeName { get; }
        
        /// <summary>
        /// Actual request type for deserialize incoming data
        /// </summary>
        protected abstract Type ActionRequestType { get; }

        /// <summary>
        /// Actuall request type
        /// </summary>
        public Type RequestType => ActionRequestType;

        /// <summary>
        /// Request and response in operation enabled encryption
        /// </summary>
        protected virtual bool IsEncrypted => false;

        /// <summary>
        /// Logging before change properties
        /// </summary>
        /// <param name="dto"></param>
        protected static void LogPreProcess(IBaseDTO dto)
        {
            LogDTO("PreProcess", dto);
        }
        
        /// <summary>
        /// Logging after change properties
        /// </summary>
        /// <param name="dto"></param>
        protected static void LogPostProcess(IBaseDTO dto)
        {
            LogDTO("PostProcess", dto);
        }
        
        /// <summary>
        /// Logging dto object
        /// </summary>
        /// <param name="prefix"></param>
        /// <param name="dto"></param>
        protected static void LogDTO(string prefix, IBaseDTO dto)
        {
            // The DTO is serialized only when Info logging is on, so disabled logging skips the
            // cost of building the string.
            if (InternalLog.ShouldLog(LogLevel.Info)) {
                // The log line uses the runtime type name, not the declared type, so subclasses
                // show under their own names. A null dto throws here.
                InternalLog.i("{0} '{1}': {2}", prefix, dto.GetType().Name, Serializer.ToString(dto));
            }
        }
        
        #endregion
    }
}
