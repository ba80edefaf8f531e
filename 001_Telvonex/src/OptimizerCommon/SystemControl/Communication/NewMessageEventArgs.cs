/*
 * Hands the host message a MessageListener received to its OnNewMessage handlers.
 */
using System;
using VideoOS.Platform.Messaging;

namespace Telvonex.OptimizerCommon.SystemControl.Communication
{
    internal class NewMessageEventArgs : EventArgs
    {
        public NewMessageEventArgs(Message message)
        {
            Message = message;
        }

        public Message Message { get; }
    }
}
