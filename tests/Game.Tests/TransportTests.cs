/*
 * Checks that a chat message sent by one TCPSession is received intact by a second one. A loopback
 * listener accepts both sessions and relays bytes one way, from the sender's socket to the
 * receiver's, while the receiver's handler queues chat messages for the test thread to take.
 */
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using GameNet.Protocol;
using SOLVATOR;
using Xunit;

namespace Game.Tests
{
	// a CMessage packed on one TCPSession arrives whole at another TCPSession over loopback
	[Collection("game")]
	public class TransportTests
	{
		[Fact]
		public void messageArrivesWholeAtAnotherSession()
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			// Port 0 lets the system choose a free port, read back here.
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			BlockingCollection<CMessage> received = new BlockingCollection<CMessage>();
			TCPSession sender = new TCPSession(msg => { });
			TCPSession receiver = new TCPSession(msg => { if (msg.m_protoBody.cmd == CmdEnum.Chat) received.Add(msg); });
			sender.Connect("127.0.0.1", port, false, false);
			// Accepted before the receiver connects, so this socket is the sender's.
			Socket fromSender = listener.AcceptSocket();
			receiver.Connect("127.0.0.1", port, false, false);
			Socket toReceiver = listener.AcceptSocket();
			Task relay = new NetworkStream(fromSender).CopyToAsync(new NetworkStream(toReceiver));
			Assert.True(System.Threading.SpinWait.SpinUntil(() => sender.IsConnected && receiver.IsConnected, 5000));
			// Long content, compared whole after arrival.
			string text = new string('x', 3000);
			sender.Send(CmdEnum.Chat, new ChatMsg { channel = 4, content = text });

			Assert.True(received.TryTake(out CMessage got, 5000));
			ChatMsg chat = (ChatMsg)got.GetProtoObj(typeof(ChatMsg));
			Assert.Equal(4, chat.channel);
			Assert.Equal(text, chat.content);
			sender.Close();
			receiver.Close();
			listener.Stop();
		}
	}
}
