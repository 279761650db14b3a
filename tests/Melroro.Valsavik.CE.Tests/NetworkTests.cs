/*
 * Tests AsynTcp and AsynTcpClient over loopback, with TestEvent recording what each side receives.
 * The cases are long messages and back-to-back replies, stopping and restarting the listener,
 * errors thrown from the caller's handlers and headers split across writes. The rest are wrong
 * tokens, the MainLinkServer and MultLink helpers, the listen address, a failed asynchronous write
 * and NetHelper.RecieveData. Each test starts its own server on a free port and stops it in
 * finally.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Melroro.Valsavik.CE.Core;
using Xunit;

namespace Melroro.Valsavik.CE.Tests
{
	public class NetworkTests
	{
		[Fact]
		public void ServerAndClientExchangeMessagesLongerThanTheReadBuffer()
		{
			int port=TestEvent.FreePort();
			// With Replies=2 the server answers each message with two S_LOGIN_RE messages that
			// echo its body.
			TestEvent serverEvent=new TestEvent{Replies=2};
			AsynTcp server=new AsynTcp(port,serverEvent);
			server.GateServerStart("127.0.0.1");
			try
			{
				TestEvent clientEvent=new TestEvent();
				AsynTcpClient client=new AsynTcpClient("127.0.0.1",port,clientEvent,null);
				Assert.Equal(LinkNetWorkState.Connected,client.Start());

				// 1500 copies of 考 make a 4500-byte UTF-8 body.
				string body=new string('考',1500);
				DateTime before=DateTime.Now;
				client.Send(TestEvent.Login(body));
				TestEvent.Got got=serverEvent.Next();
				Assert.Equal(CommuInstruction.E_LOGIN,got.Message.Header.ServiceName);
				Assert.Equal(body,Encoding.UTF8.GetString(got.Message.Body));
				Assert.Equal("127.0.0.1",got.IP);
				// ReciveOverTime must not be earlier than the send, so a stale or default time
				// fails.
				Assert.True(got.Time>=before);
				Assert.Equal(1,serverEvent.Connections);

				//两条回复接连写出，客户端各自完整收到
				for(int i=0;i<2;i++)
				{
					TestEvent.Got reply=clientEvent.Next();
					Assert.Equal(CommuInstruction.S_LOGIN_RE,reply.Message.Header.ServiceName);
					Assert.Equal(body,Encoding.UTF8.GetString(reply.Message.Body));
				}

				// Closing the client's stream makes the server report the connection through
				// OnNnConnection, which adds it to Left.
				client.SafeNetworkStream.Close();
				ContextKey left;
				Assert.True(serverEvent.Left.TryTake(out left,10000));
			}
			finally
			{
				server.Stop();
			}
		}

		[Fact]
		public void StopClosesTheListenerSoClientsGetUnConnect()
		{
			int port=TestEvent.FreePort();
			AsynTcp server=new AsynTcp(port,new TestEvent());
			server.GateServerStart("127.0.0.1");
			// The server is stopped before the client exists, so nothing listens on the port.
			server.Stop();
			AsynTcpClient client=new AsynTcpClient("127.0.0.1",port,new TestEvent(),null);
			//连接之前发送：错误记入日志
			client.Send(TestEvent.Login("x"));
			// Send before Start does not throw; the error is only logged.
			Assert.True(TestEvent.Logged("Must be connected to Send a message"));
			// Start reports UnConnect instead of throwing when the connection is refused.
			Assert.Equal(LinkNetWorkState.UnConnect,client.Start());

			//服务重新启动后，同一客户端再次Start等到连接建立
			server=new AsynTcp(port,new TestEvent());
			server.GateServerStart("127.0.0.1");
			try
			{
				// The same client object can Start again once a listener is back on the port.
				Assert.Equal(LinkNetWorkState.Connected,client.Start());
			}
			finally
			{
				server.Stop();
			}
		}

		[Fact]
		public void ErrorsInTheCallersHandlersStopNeitherServerNorClient()
		{
			int port=TestEvent.FreePort();
			// The server's first OnConnection and first OnRecieveData throw. The counters live on
			// serverEvent because each connection's event comes from CreateSelf and points back at
			// it.
			TestEvent serverEvent=new TestEvent{Replies=2,FailConnections=1,FailMessages=1};
			AsynTcp server=new AsynTcp(port,serverEvent);
			server.GateServerStart("127.0.0.1");
			try
			{
				//OnConnection出错：该连接被关闭，服务照常接受下一个连接
				using(TcpClient raw=new TcpClient("127.0.0.1",port))
				{
					raw.ReceiveTimeout=10000;
					// A read returning 0 means the server closed the socket, and ReceiveTimeout
					// turns a hang into a failure after 10 seconds.
					Assert.Equal(0,raw.GetStream().Read(new byte[16],0,16));
				}
				Assert.True(TestEvent.Logged("OnConnection出错"));

				//服务端OnRecieveData出错：该连接被关闭
				TestEvent firstEvent=new TestEvent();
				AsynTcpClient first=new AsynTcpClient("127.0.0.1",port,firstEvent,null);
				Assert.Equal(LinkNetWorkState.Connected,first.Start());
				first.Send(TestEvent.Login("a"));
				ContextKey left;
				// firstEvent.Left being filled shows that the client side saw the server drop its
				// connection.
				Assert.True(firstEvent.Left.TryTake(out left,10000));

				//客户端OnRecieveData出错：接着收到下一条回复
				TestEvent secondEvent=new TestEvent{FailMessages=1};
				AsynTcpClient second=new AsynTcpClient("127.0.0.1",port,secondEvent,null);
				Assert.Equal(LinkNetWorkState.Connected,second.Start());
				second.Send(TestEvent.Login("b"));
				// The server's FailMessages was used up by the first client, so this message
				// reaches the handler.
				Assert.Equal("b",Encoding.UTF8.GetString(serverEvent.Next().Message.Body));
				// Of the two replies, the first hits the failing client handler and the second
				// still arrives.
				Assert.Equal("b",Encoding.UTF8.GetString(secondEvent.Next().Message.Body));
			}
			finally
			{
				server.Stop();
			}
		}

		/// <summary>消息头分两次写出，中间停顿</summary>
		private static void WriteInPieces(Socket socket,byte[] data)
		{
			// NoDelay keeps Nagle's algorithm from merging the two sends, so the receiver first
			// sees only 100 bytes.
			socket.NoDelay=true;
			socket.Send(data,0,100,SocketFlags.None);
			Thread.Sleep(300);
			socket.Send(data,100,data.Length-100,SocketFlags.None);
		}

		[Fact]
		public void HeadersThatArriveInPiecesAreReadWhole()
		{
			int port=TestEvent.FreePort();
			TestEvent serverEvent=new TestEvent();
			AsynTcp server=new AsynTcp(port,serverEvent);
			server.GateServerStart("127.0.0.1");
			try
			{
				using(TcpClient raw=new TcpClient("127.0.0.1",port))
				{
					// The same split write is tried in both directions: here the server receives
					// it, and below the client does.
					WriteInPieces(raw.Client,TestEvent.Login("服务端").ToStream());
					Assert.Equal("服务端",Encoding.UTF8.GetString(serverEvent.Next().Message.Body));
				}
			}
			finally
			{
				server.Stop();
			}

			// A plain TcpListener on port 0 gets a port from the system and acts as the peer for
			// the client.
			TcpListener listener=new TcpListener(IPAddress.Loopback,0);
			listener.Start();
			try
			{
				TestEvent clientEvent=new TestEvent();
				AsynTcpClient client=new AsynTcpClient("127.0.0.1",((IPEndPoint)listener.LocalEndpoint).Port,clientEvent,null);
				Assert.Equal(LinkNetWorkState.Connected,client.Start());
				using(Socket peer=listener.AcceptSocket())
				{
					WriteInPieces(peer,TestEvent.Login("客户端").ToStream());
					Assert.Equal("客户端",Encoding.UTF8.GetString(clientEvent.Next().Message.Body));
				}
			}
			finally
			{
				listener.Stop();
			}
		}

		[Fact]
		public void WrongTokenClosesTheConnection()
		{
			int port=TestEvent.FreePort();
			TestEvent serverEvent=new TestEvent();
			AsynTcp server=new AsynTcp(port,serverEvent);
			server.GateServerStart("127.0.0.1");
			try
			{
				using(TcpClient raw=new TcpClient("127.0.0.1",port))
				{
					byte[] data=TestEvent.Login("x").ToStream();
					// Overwriting the first byte spoils the token; the server must then close the
					// socket without passing the message on.
					data[0]=(byte)'#';
					raw.GetStream().Write(data,0,data.Length);
					raw.ReceiveTimeout=10000;
					Assert.Equal(0,raw.GetStream().Read(new byte[16],0,16));
				}
				// No message reached OnRecieveData.
				Assert.Empty(serverEvent.Messages);
			}
			finally
			{
				server.Stop();
			}
		}

		[Fact]
		public void MainLinkServerAndMultLinkConnectAndSend()
		{
			int port=TestEvent.FreePort();
			TestEvent serverEvent=new TestEvent();
			AsynTcp server=new AsynTcp(port,serverEvent);
			server.GateServerStart("127.0.0.1");
			try
			{
				// Both SendMessage overloads connect, send one message and report the link state;
				// the second one also takes a sender object.
				Assert.Equal(LinkNetWorkState.Connected,MainLinkServer.SendMessage("127.0.0.1",port,new TestEvent(),TestEvent.Login("a")));
				Assert.Equal("a",Encoding.UTF8.GetString(serverEvent.Next().Message.Body));
				Assert.Equal(LinkNetWorkState.Connected,MainLinkServer.SendMessage("127.0.0.1",port,new TestEvent(),this,TestEvent.Login("b")));
				Assert.Equal("b",Encoding.UTF8.GetString(serverEvent.Next().Message.Body));

				// MultLink sends its Message over a client that has already been started.
				MultLink link=new MultLink();
				link.Client=new AsynTcpClient("127.0.0.1",port,new TestEvent(),null);
				link.Client.Start();
				link.Message=TestEvent.Login("c");
				link.Send();
				Assert.Equal("c",Encoding.UTF8.GetString(serverEvent.Next().Message.Body));
			}
			finally
			{
				server.Stop();
			}
		}

		[Fact]
		public void StartListensOnTheHostAddressThatGetLocalGives()
		{
			AsynTcp server=new AsynTcp(TestEvent.FreePort(),new TestEvent());
			// Start with no address binds to the host's address, which must equal GetLocal.IP and
			// appear among GetLocal.AllLocalIP and NetHelper.GetLocalIp.
			server.Start();
			try
			{
				string ip=((IPEndPoint)server.Listener.LocalEndPoint).Address.ToString();
				Assert.Equal(GetLocal.IP(),ip);
				Assert.Contains(ip,GetLocal.AllLocalIP().ToArray());
				Assert.Contains(NetHelper.GetLocalIp(),a=>a.ToString()==ip);
			}
			finally
			{
				server.Stop();
			}
		}

		[Fact]
		public void BeginWriteToAPeerThatHasGoneClosesTheStream()
		{
			TcpListener listener=new TcpListener(IPAddress.Loopback,0);
			listener.Start();
			try
			{
				using(TcpClient writer=new TcpClient("127.0.0.1",((IPEndPoint)listener.LocalEndpoint).Port))
				{
					//对方不读，写入未完成时断开：本连接随之关闭
					Socket peer=listener.AcceptSocket();
					SafeNetworkStream stream=new SafeNetworkStream(writer.Client);
					// 64<<20 is 67108864 bytes, far more than socket buffers hold while the peer
					// does not read, so the write is still pending when the peer resets.
					stream.BeginWrite(new byte[64<<20],0,64<<20);
					Thread.Sleep(300);
					// Linger enabled with a zero timeout makes Close send a reset, so the pending
					// write fails instead of waiting.
					peer.LingerState=new LingerOption(true,0);
					peer.Close();
					// EndWrite runs on a pool thread, so IsClose is polled for up to 10 seconds.
					for(int i=0;i<100&&!stream.IsClose;i++)
						Thread.Sleep(100);
					Assert.True(stream.IsClose);
				}
			}
			finally
			{
				listener.Stop();
			}
		}

		[Fact]
		public void NetHelperRecieveDataReadsAllPieces()
		{
			TcpListener listener=new TcpListener(IPAddress.Loopback,0);
			listener.Start();
			try
			{
				using(TcpClient reader=new TcpClient("127.0.0.1",((IPEndPoint)listener.LocalEndpoint).Port))
				using(Socket writer=listener.AcceptSocket())
				{
					Thread sending=new Thread(()=>
					{
						foreach(string piece in new string[]{"abc","defg","hi"})
						{
							writer.Send(Encoding.ASCII.GetBytes(piece));
							Thread.Sleep(100);
						}
					});
					sending.Start();
					// The nine bytes arrive as 3, 4 and 2 with pauses between them, and
					// RecieveData returns only after all nine.
					Assert.Equal("abcdefghi",Encoding.ASCII.GetString(NetHelper.RecieveData(reader.GetStream(),9)));
					sending.Join();
				}
			}
			finally
			{
				listener.Stop();
			}
		}
	}
}
