// Stand-in for the SignalR server's hub base class, hub name attribute and caller context.
using System;
using System.Threading.Tasks;
using Microsoft.AspNet.SignalR.Hubs;

namespace Microsoft.AspNet.SignalR
{
    /// <summary>
    /// A hub instance lives for one connection event; the server sets Context before the call.
    /// </summary>
    public abstract class Hub
    {
        public HubCallerContext Context { get; set; }

        public virtual Task OnConnected() { return Task.CompletedTask; }

        public virtual Task OnDisconnected(bool stopCalled) { return Task.CompletedTask; }

        public virtual Task OnReconnected() { return Task.CompletedTask; }

        /// <summary>
        /// The name clients use for a hub type: its HubName, else its class name.
        /// </summary>
        internal static string NameOf(Type hubType)
        {
            var attribute = (HubNameAttribute)Attribute.GetCustomAttribute(hubType, typeof(HubNameAttribute));
            return attribute != null ? attribute.HubName : hubType.Name;
        }
    }
}

namespace Microsoft.AspNet.SignalR.Hubs
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class HubNameAttribute : Attribute
    {
        public HubNameAttribute(string hubName)
        {
            HubName = hubName;
        }

        public string HubName { get; }
    }

    public class HubCallerContext
    {
        public HubCallerContext(string connectionId)
        {
            ConnectionId = connectionId;
        }

        public string ConnectionId { get; }
    }
}
