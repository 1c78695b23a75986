using System;
using System.Collections.Generic;
using WebSocket4Net;

namespace zalrenia
{
    /// <summary>
    /// The socket to the platform's server, over WebSocket4Net. Each text message is handed on
    /// through MessageReceived.
    /// </summary>
    public class WSocketClient
    {
        public WebSocket _webSocket;
        public event Action<string> MessageReceived;

        public WSocketClient(string url, List<KeyValuePair<string, string>> cookies)
        {
            _webSocket = new WebSocket(url, "", cookies);
            _webSocket.MessageReceived += (sender, e) => MessageReceived?.Invoke(e.Message);
        }

        public void Start()
        {
            _webSocket.Open();
        }

        public void SendMessage(string message)
        {
            _webSocket.Send(message);
        }
    }
}
