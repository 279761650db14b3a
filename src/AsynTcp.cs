/*
 * Accepts TCP connections asynchronously on one port and starts a receive loop for each
 * connection. Start binds to the first address resolved for the local host name, and
 * GateServerStart binds to a given address. Both listen with a backlog of 1000 and issue one
 * BeginAccept, and OnConnectRequest issues it again after each attempt until the listener is
 * closed. Each accepted socket is reported through the event interface and wrapped in a context
 * key. It then gets a first read sized to the contract helper's header length, whose callback is a
 * RecieveData object that keeps reading that connection.
 */
using System;
using System.Net;
using System.Net.Sockets;

using Melroro.Valsavik.CE.Core;
using log4net;
using System.Reflection;
namespace Melroro.Valsavik.CE
{

	public class AsynTcp
	{

		private static readonly ILog log=LogManager.GetLogger((MethodInfo.GetCurrentMethod().DeclaringType));
		private int port;//服务端端口
		private Socket listener;//侦听Socket
        private ICommunicationEvent serverEvent;//服务端事件接口
		private object sender;
		/// <summary>
		/// This can be replaced through ContractHelper. NewConnection reads it for each connection,
		/// so a new helper affects only connections accepted afterwards.
		/// </summary>
		private IContractHelper contractHelper=new ContractHelper();

		public AsynTcp(int port)
		{
			this.port=port;
		}

		public Socket Listener
		{
			get{return listener;}
		}

		public IContractHelper ContractHelper
		{
			get{return contractHelper;}
			set{contractHelper=value;}
		}
		public AsynTcp(int port,ICommunicationEvent serverEvent)
		{
			this.port=port;
			this.serverEvent=serverEvent;
		}

		public AsynTcp(int port,ICommunicationEvent serverEvent,object sender)
		{
			this.port=port;
			this.serverEvent=serverEvent;
			this.sender=sender;
		}

		public void Start()
		{
			try
			{
				IPAddress[] iPAddresses=null;
				string hostName="";
				try
				{
					hostName=Dns.GetHostName();
					IPHostEntry hostInfo=Dns.GetHostByName(hostName);
					iPAddresses=hostInfo.AddressList;
				}
				catch(Exception e)
				{
					throw e;
				}

				if(iPAddresses==null||iPAddresses.Length<1)
					throw new Exception("Unable to get local address");

				listener=new Socket(AddressFamily.InterNetwork,SocketType.Stream,ProtocolType.Tcp);
				// Only the first resolved address is bound, so which interface listens depends on
				// the order of the host's address list.
				listener.Bind(new IPEndPoint(iPAddresses[0],port));
				listener.Listen(1000);
				listener.BeginAccept(new AsyncCallback(OnConnectRequest),listener);

			}
			catch(Exception e)
			{
				log.Error("当准备监听服务时发生错误",e);
				throw new Exception("当准备监听服务时发生错误",e);
			}
			
		}

		public void GateServerStart(string serverIP)
		{
            try
            {
            	if(serverIP==null||serverIP=="")
					throw new Exception("serverIP为空,启动监听失败!");
				IPAddress iPAddress=IPAddress.Parse(serverIP);
				if(iPAddress==null)
					throw new Exception("iPAddress为空,启动监听失败!");

				listener=new Socket(AddressFamily.InterNetwork,SocketType.Stream,ProtocolType.Tcp);
				listener.Bind(new IPEndPoint(iPAddress,port));
				listener.Listen(1000);
				listener.BeginAccept(new AsyncCallback(OnConnectRequest),listener);
			}
			catch(Exception e)
			{
				log.Error("当准备监听服务时发生错误",e);
				throw new Exception("当准备监听服务时发生错误",e);
			}
		}
		//监听到新的连接请求时的响应函数
		private void OnConnectRequest(IAsyncResult ar)
		{
			// This local hides the field. It is set to null only when the listener was disposed,
			// which is what stops the finally block from issuing another accept.
			Socket listener=(Socket)ar.AsyncState;
			Socket client=null;
			try
			{
				//为新建连接做好准备
				client=listener.EndAccept(ar);
				NewConnection(client);
			}
			catch(ObjectDisposedException)
			{
				//监听已被Stop关闭，不再接受连接请求
				listener=null;
			}
			catch(Exception e)
			{
				//关闭出错的连接，照常接受下一个连接请求
				log.Error("当有新连接进入的时候发生错误",e);
				// Any other failure, including one thrown by the event handler inside
				// NewConnection, closes only this client and leaves the listener accepting.
				if(client!=null)
					client.Close();
			}
			finally
			{
				//继续接受连接请求
				if(listener!=null)
					listener.BeginAccept(new AsyncCallback(OnConnectRequest),this.listener);
			}
		}

		//新连接到来时的处理
		private void NewConnection(Socket client)
		{
			//串行操作
			serverEvent.OnConnection(client,sender);
			//记下状态信息，等待新连接的处理			
			ISafeNetworkStream netStream=new SafeNetworkStream(client);
			ContextKey key=new ContextKey(netStream,1024);
			System.IO.Stream s=key.NetStream.NetworkStream;
			IPEndPoint point=(IPEndPoint)client.RemoteEndPoint;
			key.IP=point.Address.ToString();
			// Each connection gets a new RecieveData, whose constructor asks the event interface
			// for its own instance through CreateSelf.
			AsyncCallback callback=new RecieveData(this.serverEvent,this.sender,this.contractHelper).OnRecieveData;
            // The first read asks for exactly the header length at offset 0, so that length must
            // not exceed the key's buffer.
            s.BeginRead(key.Buffer,0,contractHelper.MessageHeaderLength,callback,key);
		}

		public void Stop()
		{
			// Closing makes the pending accept complete; EndAccept then throws
			// ObjectDisposedException and no new accept is issued.
			if(listener!=null)
				listener.Close();
		}
	}
}
