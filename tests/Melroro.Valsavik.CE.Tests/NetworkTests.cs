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
			TestEvent serverEvent=new TestEvent{Replies=2};
			AsynTcp server=new AsynTcp(port,serverEvent);
			server.GateServerStart("127.0.0.1");
			try
			{
				TestEvent clientEvent=new TestEvent();
				AsynTcpClient client=new AsynTcpClient("127.0.0.1",port,clientEvent,null);
				Assert.Equal(LinkNetWorkState.Connected,client.Start());

				string body=new string('考',1500);
				DateTime before=DateTime.Now;
				client.Send(TestEvent.Login(body));
				TestEvent.Got got=serverEvent.Next();
				Assert.Equal(CommuInstruction.E_LOGIN,got.Message.Header.ServiceName);
				Assert.Equal(body,Encoding.UTF8.GetString(got.Message.Body));
				Assert.Equal("127.0.0.1",got.IP);
				Assert.True(got.Time>=before);
				Assert.Equal(1,serverEvent.Connections);

				//两条回复接连写出，客户端各自完整收到
				for(int i=0;i<2;i++)
				{
					TestEvent.Got reply=clientEvent.Next();
					Assert.Equal(CommuInstruction.S_LOGIN_RE,reply.Message.Header.ServiceName);
					Assert.Equal(body,Encoding.UTF8.GetString(reply.Message.Body));
				}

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
			server.Stop();
			AsynTcpClient client=new AsynTcpClient("127.0.0.1",port,new TestEvent(),null);
			Assert.Equal(LinkNetWorkState.UnConnect,client.Start());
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
					data[0]=(byte)'#';
					raw.GetStream().Write(data,0,data.Length);
					raw.ReceiveTimeout=10000;
					Assert.Equal(0,raw.GetStream().Read(new byte[16],0,16));
				}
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
				Assert.Equal(LinkNetWorkState.Connected,MainLinkServer.SendMessage("127.0.0.1",port,new TestEvent(),TestEvent.Login("a")));
				Assert.Equal("a",Encoding.UTF8.GetString(serverEvent.Next().Message.Body));
				Assert.Equal(LinkNetWorkState.Connected,MainLinkServer.SendMessage("127.0.0.1",port,new TestEvent(),this,TestEvent.Login("b")));
				Assert.Equal("b",Encoding.UTF8.GetString(serverEvent.Next().Message.Body));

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
