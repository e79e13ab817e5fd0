// A plain stand-in for the messenger's add-in API (MessengerClient.dll): the messenger is a host
// program that this machine lacks. It holds only what the add-in calls, and one member by which
// the host side delivers an incoming message.
namespace Microsoft.Messenger
{
    using System;

    public interface IMessengerAddIn
    {
        void Initialize(MessengerClient messenger);
    }

    public enum UserStatus
    {
        Online,
        Busy
    }

    public class AddInProperties
    {
        public string Creator { get; set; }
        public string FriendlyName { get; set; }
        public string Description { get; set; }
        public string PersonalStatusMessage { get; set; }
        public UserStatus Status { get; set; }
    }

    public class User
    {
        public string FriendlyName { get; internal set; }
    }

    public class IncomingTextMessageEventArgs : EventArgs
    {
        public User UserFrom { get; internal set; }
        public string TextMessage { get; internal set; }
    }

    public class MessengerClient
    {
        private AddInProperties addInProperties = new AddInProperties();

        public event EventHandler<IncomingTextMessageEventArgs> IncomingTextMessage;

        public AddInProperties AddInProperties
        {
            get
            {
                return this.addInProperties;
            }
        }

        /// <summary>
        /// The host's side: a text message from the sender of that friendly name arrives, and the
        /// add-in's handlers are called with it.
        /// </summary>
        public void ReceiveTextMessage(string friendlyName, string textMessage)
        {
            EventHandler<IncomingTextMessageEventArgs> handler = this.IncomingTextMessage;
            if (handler != null)
            {
                handler(this, new IncomingTextMessageEventArgs { UserFrom = new User { FriendlyName = friendlyName }, TextMessage = textMessage });
            }
        }
    }
}
