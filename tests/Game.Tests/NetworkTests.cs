using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using GameFramework;
using Xunit;

[Collection("Game")]
public class NetworkTests
{
	readonly GameFixture m_Game;

	public NetworkTests(GameFixture game)
	{
		m_Game = game;
	}

	// Server time: the game's sender puts packet 22 on the socket, the stand-in server answers 23 and
	// the handler registered for 23 sets the clock correction the game keeps.
	[Fact]
	public void ServerTimeRequestIsAnsweredAndApplied()
	{
		m_Game.LogIn();
		int asked = Logged("[game] recv {\"PKID\":22}"), answered = Logged("[game] send {\"PKID\":23,\"iNowTime\":");
		TimeSpan stale = TimeSpan.FromHours(5);
		Project2App.instance.CorrectionTime = stale;
		JsonSlot_SystemCmd.GetServerNowTime();
		Assert.True(m_Game.RunUntil(() => Project2App.instance.CorrectionTime != stale, 2000), "no server time applied");
		Assert.InRange(Project2App.instance.CorrectionTime.TotalSeconds, -3, 3);
		Assert.Equal(asked + 1, Logged("[game] recv {\"PKID\":22}"));
		Assert.Equal(answered + 1, Logged("[game] send {\"PKID\":23,\"iNowTime\":"));
	}

	int Logged(string line)
	{
		return m_Game.ServerLog.ToString().Split(line).Length - 1;
	}

	// Dispatch: a packet whose PKID has no handler is dropped and changes nothing; one with no PKID is refused.
	[Fact]
	public void UnknownOrMissingPacketIDIsNotDispatched()
	{
		Project2App.instance.CorrectionTime = TimeSpan.Zero;
		SwdServerService.ReceiveServerDataHandler(Encoding.UTF8.GetBytes("{\"PKID\":99999,\"iNowTime\":86400}\n\0"));
		Assert.Equal(TimeSpan.Zero, Project2App.instance.CorrectionTime);
		Assert.ThrowsAny<Exception>(() => SwdServerService.ReceiveServerDataHandler(Encoding.UTF8.GetBytes("{\"iNowTime\":86400}\n\0")));
	}

	// Framing: frames cut across reads, several in one read and frames of the wrong type all give exactly
	// the server's bodies, in order.
	[Fact]
	public void FramesAreJoinedAcrossReadsAndSplitWithinOne()
	{
		byte[] a = Frame(11, "{\"PKID\":23,\"iNowTime\":1}\n\0"), b = Frame(11, "{\"PKID\":33}\n\0"), c = Frame(12, "{\"PKID\":5}\n\0");
		byte[] all = a.Concat(b).Concat(c).Concat(a).ToArray();
		using (var peer = new Peer())
		{
			peer.Write(all, 0, 3);
			peer.Write(all, 3, 10);
			peer.Write(all, 13, all.Length - 13 - 5);
			peer.Write(all, all.Length - 5, 5);
			Assert.True(peer.WaitFor(3), "bodies not delivered");
			Assert.Equal(new[] { Body(a), Body(b), Body(a) }, peer.Bodies);
			Assert.True(peer.Connection.IsConnected());
		}
	}

	// A length field too short to hold the type cannot be framed: the connection is dropped.
	[Fact]
	public void BadLengthDropsTheConnection()
	{
		using (var peer = new Peer())
		{
			peer.Write(new byte[] { 2, 0, 11, 0, 0, 0, 1, 2 }, 0, 8);
			Assert.True(SpinWait.SpinUntil(() => peer.Lost, 2000), "connection not dropped");
			Assert.False(peer.Connection.IsConnected());
		}
	}

	static byte[] Frame(int type, string json)
	{
		byte[] body = Encoding.UTF8.GetBytes(json);
		return BitConverter.GetBytes((short)(body.Length + 4)).Concat(BitConverter.GetBytes(type)).Concat(body).ToArray();
	}

	static string Body(byte[] frame)
	{
		return Encoding.UTF8.GetString(frame, 6, frame.Length - 6);
	}

	// A loopback server socket with the project's ServerConnection connected to it.
	sealed class Peer : IDisposable
	{
		public readonly ServerConnection Connection = new ServerConnection();
		public readonly List<string> Bodies = new List<string>();
		public volatile bool Lost;
		readonly TcpListener m_Listener = new TcpListener(IPAddress.Loopback, 0);
		readonly TcpClient m_Socket;

		public Peer()
		{
			m_Listener.Start();
			Connection.OnReceiveServerData = buf => { lock (Bodies) Bodies.Add(Encoding.UTF8.GetString(buf)); };
			Connection.OnConnectionLost = message => Lost = true;
			Connection.OnIOError = message => { };
			Connection.Connect("127.0.0.1", ((IPEndPoint)m_Listener.LocalEndpoint).Port, true);
			m_Socket = m_Listener.AcceptTcpClient();
			Assert.True(SpinWait.SpinUntil(() => Connection.IsConnected(), 2000));
		}

		// Each write is its own read on the other side: the next one waits until it is taken.
		public void Write(byte[] data, int offset, int count)
		{
			m_Socket.GetStream().Write(data, offset, count);
			m_Socket.GetStream().Flush();
			Thread.Sleep(50);
		}

		public bool WaitFor(int count)
		{
			return SpinWait.SpinUntil(() => { lock (Bodies) return Bodies.Count >= count; }, 2000);
		}

		public void Dispose()
		{
			Connection.Disconnect();
			m_Socket.Close();
			m_Listener.Stop();
		}
	}
}
