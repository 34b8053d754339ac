// Stand-in for the Ramco VirtualWorks runtime's message object (its assemblies can't be had):
// it keeps each message added, in order, with the five values it was given.
namespace Ramco.VW.RT.Web.Msgs
{
    using System.Collections.Generic;

    public interface IMessage
    {
        void AddMessage(string sErrNumber, string sErrMessage, string sMethod, string sDetail, string sSeverity);
    }

    public class Message : IMessage
    {
        public List<string[]> Messages { get; } = new List<string[]>();

        public void AddMessage(string sErrNumber, string sErrMessage, string sMethod, string sDetail, string sSeverity)
        {
            Messages.Add(new[] { sErrNumber, sErrMessage, sMethod, sDetail, sSeverity });
        }
    }
}
