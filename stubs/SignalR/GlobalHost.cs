// Stand-in for SignalR's server API (Microsoft.AspNet.SignalR): hub contexts whose clients accept any
// call. No browser is connected here, so a call reaches nobody.
namespace Microsoft.AspNet.SignalR
{
    using System.Dynamic;

    #region Hubs

    /// <summary>
    /// Base class of the host's hubs.
    /// </summary>
    public abstract class Hub
    {
    }

    /// <summary>
    /// The clients of one hub: all of them, or one connection.
    /// </summary>
    public interface IHubContext
    {
        HubConnectionContext Clients { get; }
    }

    public class HubConnectionContext
    {
        /// <summary>
        /// Every connected client; a method called on it is sent to each of them.
        /// </summary>
        public dynamic All { get { return new ClientProxy(); } }

        /// <summary>
        /// The client of one connection.
        /// </summary>
        public dynamic Client(string connectionId)
        {
            return new ClientProxy();
        }
    }

    /// <summary>
    /// Takes any client method call; with no client connected there is nobody to send it to.
    /// </summary>
    public class ClientProxy : DynamicObject
    {
        public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
        {
            result = null;
            return true;
        }
    }

    #endregion

    #region Connection manager

    public interface IConnectionManager
    {
        IHubContext GetHubContext<T>() where T : Hub;
    }

    public static class GlobalHost
    {
        public static IConnectionManager ConnectionManager { get; } = new HubConnectionManager();

        class HubConnectionManager : IConnectionManager, IHubContext
        {
            public HubConnectionContext Clients { get; } = new HubConnectionContext();

            public IHubContext GetHubContext<T>() where T : Hub
            {
                return this;
            }
        }
    }

    #endregion
}
