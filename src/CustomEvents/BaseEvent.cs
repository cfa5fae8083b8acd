/*
 * Event types inherit from NetworkAction and log responses through LogDTO under the label Event.
 */
using Sellerix.Protocol.BaseNetwork;
using Sellerix.Protocol.RequestAndResponse;

namespace Sellerix.Protocol.CustomEvents
{
    public abstract class BaseEvent : NetworkAction
    {
        protected static void LogEvent(IBaseResponse response) => LogDTO("Event", response);
    }
}
