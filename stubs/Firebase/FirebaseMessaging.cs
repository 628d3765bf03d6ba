// Stand-in for the Firebase SDK's Firebase.Messaging: a device token issued to each TokenReceived handler, messages delivered by the host; raised on the game thread.
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Firebase.Messaging
{
    public static class FirebaseMessaging
    {
        static readonly object gate = new object();
        static EventHandler<MessageReceivedEventArgs> messageReceived;

        // Host: this device's registration token (derived from SystemInfo.deviceUniqueIdentifier).
        public static string Token
        {
            get
            {
                byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes("fcm:" + SystemInfo.deviceUniqueIdentifier));
                return Convert.ToBase64String(hash, 0, 8).TrimEnd('=').Replace('+', '-').Replace('/', '_') + ":APA91b" + Convert.ToHexString(hash, 8, 24).ToLowerInvariant();
            }
        }

        // A new handler is sent the token on the next frame (the game subscribes from a task continuation, off the game thread).
        public static event EventHandler<TokenReceivedEventArgs> TokenReceived
        {
            add { Engine.Post(() => value(null, new TokenReceivedEventArgs(Token))); }
            remove { }
        }

        public static event EventHandler<MessageReceivedEventArgs> MessageReceived
        {
            add { lock (gate) messageReceived += value; }
            remove { lock (gate) messageReceived -= value; }
        }

        // Host: a push message arrives; MessageReceived is raised on the next frame.
        public static void Deliver(string from, string title, string body)
        {
            var message = new FirebaseMessage(from, new FirebaseNotification(title, body));
            Engine.Post(() =>
            {
                EventHandler<MessageReceivedEventArgs> handlers;
                lock (gate) handlers = messageReceived;
                if (handlers != null) handlers(null, new MessageReceivedEventArgs(message));
            });
        }

        // Host: forget every subscriber (a fresh app start).
        public static void Reset()
        {
            lock (gate) messageReceived = null;
        }
    }

    public class TokenReceivedEventArgs : EventArgs
    {
        public string Token { get; private set; }

        public TokenReceivedEventArgs(string token)
        {
            Token = token;
        }
    }

    public class MessageReceivedEventArgs : EventArgs
    {
        public FirebaseMessage Message { get; private set; }

        public MessageReceivedEventArgs(FirebaseMessage message)
        {
            Message = message;
        }
    }

    public class FirebaseMessage
    {
        public string From { get; private set; }
        public FirebaseNotification Notification { get; private set; }

        public FirebaseMessage(string from, FirebaseNotification notification)
        {
            From = from;
            Notification = notification;
        }
    }

    public class FirebaseNotification
    {
        public string Title { get; private set; }
        public string Body { get; private set; }

        public FirebaseNotification(string title, string body)
        {
            Title = title;
            Body = body;
        }
    }
}
