// Stand-in for the Ramco VirtualWorks runtime's session state (its assemblies can't be had):
// only what supaddsuppliermain and the example use, written from their calls.
namespace Ramco.VW.RT.State
{
    using Ramco.VW.RT.Web.Msgs;

    public interface ISessionManager
    {
        IMessage GetMessageObject();
    }

    /// <summary>The session manager that the runtime keeps in the ASP.NET session under "SessionManager".</summary>
    public class SessionManager : ISessionManager
    {
        private readonly Message message = new Message();

        public IMessage GetMessageObject()
        {
            return message;
        }
    }

    /// <summary>The state of an asynchronous request, handed to the asynchronous hooks.</summary>
    public class VWRequestState
    {
    }
}
