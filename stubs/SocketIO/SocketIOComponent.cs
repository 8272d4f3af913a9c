// Stand-in for the SocketIO asset's SocketIOComponent (binary fork): a binary WebSocket client whose events reach the handlers on the main thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using UnityEngine;

namespace SocketIO
{
    public class SocketIOComponent : MonoBehaviour
    {
        // address for the next component added; each component keeps the one it was added with
        public static string url;

        private string m_url;
        private Connection m_conn;
        private bool m_connected;
        private readonly Dictionary<string, List<Action<SocketIOEvent>>> m_handlers = new Dictionary<string, List<Action<SocketIOEvent>>>();

        public bool IsConnected
        {
            get { return m_connected; }
        }

        void Awake()
        {
            // The address is read once, here, from the static url. The public asset instead reads
            // the url field set on each component.
            m_url = url;
        }

        void Start()
        {
            if (m_conn == null)
                Connect();
        }

        void OnDestroy()
        {
            Drop();
        }

        public void On(string ev, Action<SocketIOEvent> callback)
        {
            List<Action<SocketIOEvent>> list;
            if (!m_handlers.TryGetValue(ev, out list))
            {
                list = new List<Action<SocketIOEvent>>();
                m_handlers[ev] = list;
            }
            list.Add(callback);
        }

        public void Connect()
        {
            Drop();
            m_conn = new Connection(this, m_url);
            m_conn.Start();
        }

        // Closes the socket; "close" follows once it is closed.
        public void Close()
        {
            m_connected = false;
            if (m_conn != null)
                m_conn.Close();
        }

        public void Emit(byte[] data)
        {
            if (m_conn == null || !m_conn.Send(data))
                Debug.LogWarning("[SocketIO] " + m_url + " is not open; message of " + data.Length + " bytes dropped");
        }

        // Forgets the current connection: its later events are not raised.
        private void Drop()
        {
            m_connected = false;
            if (m_conn != null)
            {
                m_conn.Close();
                m_conn = null;
            }
        }

        private void Dispatch(Connection conn, SocketIOEvent ev)
        {
            if (this == null || conn != m_conn)
                return;
            if (ev.name == "open")
                m_connected = true;
            else if (ev.name == "close")
            {
                m_connected = false;
                m_conn = null;
            }
            List<Action<SocketIOEvent>> list;
            if (!m_handlers.TryGetValue(ev.name, out list))
                return;
            foreach (Action<SocketIOEvent> handler in list.ToArray())
            {
                try
                {
                    handler(ev);
                }
                catch (Exception e)
                {
                    Debug.LogError("[SocketIO] " + ev.name + " handler failed: " + e);
                }
            }
        }

        // One WebSocket connection, run on background tasks.
        private sealed class Connection
        {
            private readonly SocketIOComponent m_owner;
            private readonly string m_url;
            private readonly ClientWebSocket m_ws = new ClientWebSocket();
            private readonly CancellationTokenSource m_cts = new CancellationTokenSource();
            private readonly Channel<byte[]> m_out = Channel.CreateUnbounded<byte[]>(new UnboundedChannelOptions { SingleReader = true });
            private volatile bool m_closing;

            public Connection(SocketIOComponent owner, string url)
            {
                m_owner = owner;
                m_url = url;
            }

            public void Start()
            {
                Task.Run(Run);
            }

            public bool Send(byte[] data)
            {
                return !m_closing && m_out.Writer.TryWrite(data);
            }

            public void Close()
            {
                if (m_closing)
                    return;
                m_closing = true;
                m_out.Writer.TryComplete();
                if (m_ws.State == WebSocketState.Open)
                    m_cts.CancelAfter(2000);
                else
                    m_cts.Cancel();
            }

            private void Raise(string name, string data, byte[] raw)
            {
                SocketIOEvent ev = new SocketIOEvent(name, data, raw);
                Player.Post(() => m_owner.Dispatch(this, ev));
            }

            private async Task Run()
            {
                try
                {
                    Uri uri = new Uri(Player.MapUrl(m_url));
                    await m_ws.ConnectAsync(uri, m_cts.Token);
                }
                catch (Exception e)
                {
                    if (!m_closing)
                        Raise("error", "cannot connect to " + m_url + ": " + e.Message, null);
                    Raise("close", null, null);
                    m_ws.Dispose();
                    return;
                }

                Raise("open", null, null);
                // Nothing here sends pings or watches for a lost server, unlike the public asset's
                // ping/pong heartbeat.
                Task sending = SendLoop();
                string error = null;
                try
                {
                    await ReceiveLoop();
                }
                catch (Exception e)
                {
                    if (!m_closing)
                        error = e.Message;
                }
                m_out.Writer.TryComplete();
                await Task.WhenAny(sending, Task.Delay(2000));
                m_cts.Cancel();
                if (error != null)
                    Raise("error", error, null);
                // After "close", nothing reconnects: only a new Connect call opens the socket
                // again. The public asset, by contrast, keeps trying to reconnect on its own while
                // it is meant to be connected.
                Raise("close", null, null);
                m_ws.Dispose();
            }

            private async Task SendLoop()
            {
                try
                {
                    ChannelReader<byte[]> reader = m_out.Reader;
                    while (await reader.WaitToReadAsync(m_cts.Token))
                    {
                        byte[] data;
                        while (reader.TryRead(out data))
                            await m_ws.SendAsync(new ArraySegment<byte>(data), WebSocketMessageType.Binary, true, m_cts.Token);
                    }
                    if (m_ws.State == WebSocketState.Open || m_ws.State == WebSocketState.CloseReceived)
                        await m_ws.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, m_cts.Token);
                }
                catch (Exception)
                {
                    // the receive side reports a broken connection
                }
            }

            private async Task ReceiveLoop()
            {
                byte[] buffer = new byte[64 * 1024];
                MemoryStream message = new MemoryStream();
                while (true)
                {
                    WebSocketReceiveResult result = await m_ws.ReceiveAsync(new ArraySegment<byte>(buffer), m_cts.Token);
                    if (result.MessageType == WebSocketMessageType.Close)
                        return;
                    message.Write(buffer, 0, result.Count);
                    if (result.EndOfMessage)
                    {
                        if (result.MessageType == WebSocketMessageType.Binary)
                            Raise("binary", null, message.ToArray());
                        message.SetLength(0);
                    }
                }
            }
        }
    }
}
