// Stand-in for the game's servers: the chat (town) socket at /client — binary frames of the game's protocol; C2SBind ties a socket to a player, later frames are pushed to him.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;
using ProtoLib;

namespace GameServerStandIn
{
	public class ChatClient
	{
		public WebSocket Socket;
		public int PlayerID;                 // 0 until bound
		public readonly SemaphoreSlim SendLock = new SemaphoreSlim(1, 1);
	}

	public class ChatService
	{
		private readonly GameServer m_Server;
		private readonly World m_World;
		private readonly Dictionary<int, ChatClient> m_Bound = new Dictionary<int, ChatClient>();
		private readonly List<ChatClient> m_Clients = new List<ChatClient>();

		// frames of ids the chat server does not handle itself go here (match rooms, team invites... later)
		public Action<ChatClient, int, byte[]> OnOther;

		public ChatService(GameServer server)
		{
			m_Server = server;
			m_World = server.World;
		}

		public async Task Handle(HttpListenerContext ctx)
		{
			if (!ctx.Request.IsWebSocketRequest || ctx.Request.Url.AbsolutePath.TrimEnd('/') != "/client")
			{
				Answer.NotFound(ctx);
				return;
			}
			HttpListenerWebSocketContext ws = await ctx.AcceptWebSocketAsync(null);
			ChatClient client = new ChatClient { Socket = ws.WebSocket };
			lock (m_Clients)
				m_Clients.Add(client);
			try
			{
				await ReceiveLoop(client);
			}
			finally
			{
				Unbind(client);
				lock (m_Clients)
					m_Clients.Remove(client);
				client.Socket.Dispose();
			}
		}

		public bool IsBound(int playerId)
		{
			lock (m_Bound)
				return m_Bound.ContainsKey(playerId);
		}

		// ---------- receiving ----------

		private Task ReceiveLoop(ChatClient client)
		{
			return ReceiveFrames(client.Socket, "chat", frame => Dispatch(client, frame));
		}

		// reads whole binary frames off a socket until it closes, each handed to dispatch
		public static async Task ReceiveFrames(WebSocket socket, string name, Func<byte[], Task> dispatch)
		{
			byte[] buffer = new byte[8192];
			MemoryStream message = new MemoryStream();
			while (socket.State == WebSocketState.Open)
			{
				WebSocketReceiveResult r;
				try
				{
					r = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
				}
				catch (Exception)
				{
					return;
				}
				if (r.MessageType == WebSocketMessageType.Close)
				{
					try
					{
						await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None);
					}
					catch (Exception)
					{
					}
					return;
				}
				message.Write(buffer, 0, r.Count);
				if (!r.EndOfMessage)
					continue;
				byte[] frame = message.ToArray();
				message.SetLength(0);
				if (r.MessageType != WebSocketMessageType.Binary || frame.Length < 4)
					continue;
				try
				{
					await dispatch(frame);
				}
				catch (Exception e)
				{
					Console.Error.WriteLine("GameServer " + name + ": frame " + MsgIdOf(frame) + ": " + e.Message);
				}
			}
		}

		public static int MsgIdOf(byte[] frame)
		{
			return (frame[0] << 24) | (frame[1] << 16) | (frame[2] << 8) | frame[3];
		}

		private async Task Dispatch(ChatClient client, byte[] frame)
		{
			int id = MsgIdOf(frame);
			switch ((EMsgID)id)
			{
				case EMsgID.MSG_BIND:
					{
						C2SBind bind = new C2SBind();
						bind.Deserialize(frame);
						await Bind(client, bind.PlayerID, bind.Session);
					}
					return;
				case EMsgID.MSG_PING:
					await Send(client, new S2CMsgPong().Serialize());
					return;
				case EMsgID.Priv_ChatReq:
					{
						C2SFriendChat chat = new C2SFriendChat();
						chat.Deserialize(frame);
						await FriendChat(client, chat.PlayerID, chat.Content);
					}
					return;
			}
			Action<ChatClient, int, byte[]> other = OnOther;
			if (other != null)
				other(client, id, frame);
			else
				Console.Error.WriteLine("GameServer chat: message " + id + " not handled");
		}

		// the session must be the one getmyplayers gave this player's account; a newer bind replaces the older socket
		private async Task Bind(ChatClient client, int playerId, string session)
		{
			Character c = m_World.FindCharacter(playerId);
			Account a = m_World.AccountOf(c);
			if (c == null || a == null || string.IsNullOrEmpty(session) || a.SessionId != session)
			{
				await Close(client, WebSocketCloseStatus.PolicyViolation, "bad session");
				return;
			}
			ChatClient old = null;
			lock (m_Bound)
			{
				m_Bound.TryGetValue(playerId, out old);
				m_Bound[playerId] = client;
				client.PlayerID = playerId;
			}
			lock (m_World.Lock)
				c.Online = true;
			if (old != null && old != client)
			{
				old.PlayerID = 0;
				await Close(old, WebSocketCloseStatus.NormalClosure, "logged in elsewhere");
			}
		}

		private void Unbind(ChatClient client)
		{
			int pid = client.PlayerID;
			if (pid == 0)
				return;
			lock (m_Bound)
			{
				ChatClient cur;
				if (m_Bound.TryGetValue(pid, out cur) && cur == client)
					m_Bound.Remove(pid);
				else
					return;
			}
			Character c = m_World.FindCharacter(pid);
			if (c != null)
			{
				lock (m_World.Lock)
					c.Online = false;
			}
		}

		// a private chat line: kept in the world and pushed to the target when he is bound (his do-not-disturb
		// only keeps the red dot off); a refused line is answered to the sender (S2CMsgChatRtn, Result 1 = the
		// target blocked the sender, 2 = the target does not follow the sender or is gone)
		private async Task FriendChat(ChatClient client, int targetId, string content)
		{
			if (client.PlayerID == 0)
				return;
			Character from = m_World.FindCharacter(client.PlayerID);
			Character to = m_World.FindCharacter(targetId);
			int result = 0;
			if (to == null || from == null)
				result = 2;
			else if (to.Bans.ContainsKey(from.Pid))
				result = 1;
			else if (!to.Attentions.Contains(from.Pid))
				result = 2;

			if (result != 0)
			{
				ByteBuffer rtn = ByteBuffer.Allocate(64);
				rtn.WriteInt((int)MessageID.S2C_CHAT_RTN);
				rtn.WriteInt(result);
				rtn.WriteInt(targetId);
				rtn.WriteString(content ?? string.Empty);
				await Send(client, rtn.ToArray());
				return;
			}

			ChatMessage m = m_World.AddChat(from.Pid, to.Pid, content);
			await Push(to.Pid, FriendChatFrame(from, m));
		}

		public static byte[] FriendChatFrame(Character from, ChatMessage m)
		{
			ByteBuffer b = ByteBuffer.Allocate(64);
			b.WriteInt((int)MessageID.S2C_FRIEND_CHAT);
			b.WriteInt(from.Pid);
			b.WriteInt(from.Icon);
			b.WriteInt(from.Border);
			b.WriteLong(m.Time);
			b.WriteString(from.Name);
			b.WriteString(m.Content);
			return b.ToArray();
		}

		// ---------- pushing ----------

		// sends a whole frame to a bound player; false when he has no chat socket
		public async Task<bool> Push(int playerId, byte[] frame)
		{
			ChatClient client;
			lock (m_Bound)
				m_Bound.TryGetValue(playerId, out client);
			if (client == null)
				return false;
			return await Send(client, frame);
		}

		// WD_SHARE_ROOM_INVITE: S2CMsgRoomInvite{RoomID, LimitPlayer, InviterName, RoomName}
		public Task<bool> SendRoomInvite(int playerId, int roomId, int limitPlayer, string inviterName, string roomName)
		{
			ByteBuffer b = ByteBuffer.Allocate(64);
			b.WriteInt((int)MessageID.S2C_ROOM_INVITE);
			b.WriteInt(roomId);
			b.WriteInt(limitPlayer);
			b.WriteString(inviterName ?? string.Empty);
			b.WriteString(roomName ?? string.Empty);
			return Push(playerId, b.ToArray());
		}

		// a private chat line from one player to another, as if sent on the socket by the first
		public Task<bool> SendFriendChat(int fromId, int toId, string content)
		{
			Character from = m_World.FindCharacter(fromId);
			if (from == null || m_World.FindCharacter(toId) == null)
				return Task.FromResult(false);
			ChatMessage m = m_World.AddChat(fromId, toId, content);
			return Push(toId, FriendChatFrame(from, m));
		}

		public async Task<bool> Send(ChatClient client, byte[] frame)
		{
			await client.SendLock.WaitAsync();
			try
			{
				if (client.Socket.State != WebSocketState.Open)
					return false;
				await client.Socket.SendAsync(new ArraySegment<byte>(frame), WebSocketMessageType.Binary, true, CancellationToken.None);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
			finally
			{
				client.SendLock.Release();
			}
		}

		private async Task Close(ChatClient client, WebSocketCloseStatus status, string why)
		{
			await client.SendLock.WaitAsync();
			try
			{
				if (client.Socket.State == WebSocketState.Open)
					await client.Socket.CloseOutputAsync(status, why, CancellationToken.None);
			}
			catch (Exception)
			{
			}
			finally
			{
				client.SendLock.Release();
			}
		}

		// closes every chat socket (on Stop)
		public void CloseAll()
		{
			List<ChatClient> all;
			lock (m_Clients)
				all = new List<ChatClient>(m_Clients);
			foreach (ChatClient c in all)
			{
				try
				{
					c.Socket.Abort();
				}
				catch (Exception)
				{
				}
			}
		}
	}
}
