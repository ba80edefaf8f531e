// Stand-in for the video management host's client SDK: only the members this plug-in calls.
namespace VideoOS.Platform.Messaging
{
    /// <summary>
    /// Chooses the messages a receiver registered with EnvironmentManager gets.
    /// </summary>
    public class MessageIdFilter
    {
        public MessageIdFilter(string messageId)
        {
            MessageId = messageId;
        }

        internal string MessageId { get; }
    }
}
