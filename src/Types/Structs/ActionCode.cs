/*
 * Identifies an action by a plugin byte and an operation byte, with value equality and a matching
 * hash so it can key dictionaries.
 */
namespace Sellerix.Protocol.Types.Structs
{
    public struct ActionCode
    {
        public byte PluginId { get; }
        public byte OperationId { get; }

        public ActionCode(byte pluginId, byte operationId)
        {
            PluginId = pluginId;
            OperationId = operationId;
        }

        public override int GetHashCode()
        {
            int hashCode = 43270662;
            // Multiplying before each add makes order matter, so (1,2) and (2,1) usually hash
            // differently.
            hashCode = hashCode * -1521134295 + PluginId.GetHashCode();
            hashCode = hashCode * -1521134295 + OperationId.GetHashCode();
            return hashCode;
        }

        public override bool Equals(object obj)
        {
            return obj is ActionCode code &&
                   PluginId == code.PluginId &&
                   OperationId == code.OperationId;
        }

        public override string ToString()
        {
            // For example, plugin 3 and operation 7 give "3/7".
            return $"{PluginId}/{OperationId}";
        }
    }
}
