// Stand-in for NDde (Windows DDE for .NET): DdeClient, only the members the project calls.
// DDE is a Windows host mechanism that does not exist here, so no server ever answers: Connect
// fails as a DDE client does when no server answers, and a client without a conversation cannot
// execute.
using System;

namespace NDde.Client
{
    public class DdeClient
    {
        private readonly string service;
        private readonly string topic;

        public DdeClient(string service, string topic)
        {
            this.service = service;
            this.topic = topic;
        }

        public void Connect()
        {
            throw NoConversation();
        }

        public void Execute(string command, int timeout)
        {
            throw NoConversation();
        }

        private Exception NoConversation()
        {
            return new InvalidOperationException("No DDE server answers for service \"" + service + "\" and topic \"" + topic + "\".");
        }
    }
}
