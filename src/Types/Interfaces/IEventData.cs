/*
 * Empty marker interface for event data, declaring no members at all.
 */
namespace Sellerix.Protocol.Types.Interfaces
{
    public interface IEventData
    {
    }
}
