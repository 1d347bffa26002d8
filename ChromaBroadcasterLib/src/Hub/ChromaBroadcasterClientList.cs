/*
 * Thread-safe list of broadcaster hub clients, registered as the singleton IThreadSafeList; its
 * Name override gives the base list a fixed name.
 */
using Common.Internal;

namespace ChromaBroadcasterLib.Hub
{
    public class ChromaBroadcasterClientList : ThreadSafeList<ChromaBroadcasterClient>
    {
        public ChromaBroadcasterClientList(ITextLogger logger)
            : base(logger)
        {
        }

        protected override string Name
        {
            get
            {
                return "ChromaBroadcasterClientList";
            }
        }
    }
}
