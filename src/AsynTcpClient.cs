/*
 * Connects a TCP socket to serverIp and serverPort over IPv4, reads messages made of a header and
 * a body from it asynchronously, and sends messages on a thread-pool delegate. Start begins an
 * asynchronous connect and then polls ifWaite, which OnConnect sets on the callback thread, before
 * returning linkState. On success OnConnect raises OnConnection and calls SetupRecieveCallback,
 * which wraps the socket in the shared safeNetworkStream and issues the first header-sized read.
 * OnRecievedData is a state machine over ContextKey: with NetMessage null it gathers the header,
 * otherwise it gathers the body, raises the data or file event on clientEvent once the body is
 * complete, and issues the next read from its finally block. Send queues AsynSend, which writes
 * under a lock on the same stream.
 */
using System;
using System.Reflection;
using System.Net.Sockets;
using System.Net;
using System.IO;
using Melroro.Valsavik.CE.Core;
using log4net;

namespace Melroro.Valsavik.CE
{
	/// <summary>
	/// 异步SOCKET客户端
	/// </summary>
	public class AsynTcpClient
	{

		/// <summary>
		/// Socket from the latest Start; each Start closes the previous one before creating a new
		/// one.
		/// </summary>
		private Socket sockNow;
		private string serverIp;
		private int serverPort;
		private ICommunicationEvent clientEvent;
		private object sender;//事件发送者
		private ISafeNetworkStream safeNetworkStream;//网络流
		private object lockObject = new object();
		/// <summary>
		/// Written by OnConnect on the connect callback thread and read by the polling loop in
		/// WaiteConnection; Start resets it to 1 before every connect.
		/// </summary>
		private int ifWaite = 1;//是否等待，1表示等待，2表示网络连接成功，3表示网络没有连接

		/// <summary>
		/// Bound to AsynSend in the constructor so that Send can run it with BeginInvoke on a
		/// thread-pool thread and collect the result in OnSend.
		/// </summary>
		public AsynTcpClientSendHande asynTcpClientSendEvent;
		/// <summary>
		/// Start sets Connecting and OnConnect moves it to Connected or UnConnect; Start returns
		/// whatever value it holds when the wait ends.
		/// </summary>
		private LinkNetWorkState linkState;//连接网络状态
		/// <summary>
		/// Supplies the header length, header parsing and token check used by the read loop, so a
		/// replacement must be set through the property before Start.
		/// </summary>
		private IContractHelper contractHelper = new ContractHelper();//合同帮助类

		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="serverIp">要连接服务器的IP</param>
		/// <param name="serverPort">要连接服务器的端口</param>
		/// <param name="clientEvent">客户端要触发的事件接口对象</param>
		/// <param name="sender">触发事件的发送者</param>
		public AsynTcpClient(String serverIp,int serverPort,ICommunicationEvent clientEvent,Object sender)
		{
			this.serverIp=serverIp;
			this.serverPort=serverPort;
			this.clientEvent=clientEvent;
			this.sender=sender;
			this.asynTcpClientSendEvent = new AsynTcpClientSendHande(this.AsynSend);
		}

		/// <summary>
		/// 获得或设置合同帮助类的属性
		/// </summary>
		public IContractHelper ContractHelper
		{
			get{return contractHelper;}
			set{contractHelper = value;}
		}

		/// <summary>
		///启动客户端 
		/// </summary>
		public LinkNetWorkState Start()
		{
			// If the connect callback has not finished when the wait ends, Start returns
			// Connecting, and OnConnect may still change the state afterwards.
			this.linkState = LinkNetWorkState.Connecting;
			ifWaite = 1;
			try
			{
				//关闭上一次Start创建的SOCKET
				if(sockNow != null)
					sockNow.Close();
				//创建要连接的SOCKET
				sockNow = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
				//创建要连接的结点
				IPEndPoint ipe = new IPEndPoint(IPAddress.Parse(serverIp), serverPort);
				//异步连接结束方法
				AsyncCallback acb = new AsyncCallback(OnConnect);
				//连接服务器
				sockNow.BeginConnect(ipe, acb, sockNow);
				
				// The loop checks before each 500 ms sleep, so with no result the caller can block
				// for about two and a half seconds: checks pass at 0, 0.5, 1, 1.5 and 2 seconds.
				this.WaiteConnection();
			}
			catch(Exception ex)
			{
				log.Error("连接远程服务错误",ex);
				// Errors raised synchronously here, such as an unparsable serverIp from
				// IPAddress.Parse, are logged and rethrown wrapped; errors of the connect itself
				// are handled in OnConnect instead.
				throw new Exception("连接远程服务错误",ex);
			}
			return this.linkState;
		}

		/// <summary>
		/// 等待连接，设置一个超时时间，最长等待时间是2秒钟
		/// </summary>
		private void WaiteConnection()
		{
			//线程要休眠500毫秒看服务器是否被连接
			DateTime start = DateTime.Now;
			while(ifWaite == 1 && start.AddSeconds(2)>=DateTime.Now)System.Threading.Thread.Sleep(500);
		}

		/// <summary>
		///远程端是否确认连接 
		/// </summary>
		public void OnConnect(IAsyncResult ar)
		{
			// The socket comes from AsyncState, the one passed to BeginConnect, so a callback
			// always ends the connect it started even if Start has since replaced sockNow.
			Socket _sockNow = (Socket)ar.AsyncState;
			try
			{
				//结束连接操作，连接失败时抛出异常
				_sockNow.EndConnect(ar);
				//如果连接成功
				if(_sockNow.Connected)
				{
					this.linkState = LinkNetWorkState.Connected;
					// The handler runs before the read loop exists and before ifWaite becomes 2,
					// so Start is still waiting while it runs.
					clientEvent.OnConnection(_sockNow,sender);

					// This creates safeNetworkStream, which AsynSend and the SafeNetworkStream
					// property depend on.
					SetupRecieveCallback(_sockNow);
					// Set only after the stream exists, so a Start that sees 2 finds
					// safeNetworkStream ready.
					ifWaite= 2;
				}
				else
				{
					this.linkState = LinkNetWorkState.UnConnect;
					ifWaite= 3;
				}
			}
			catch(Exception e)
			{
				log.Error("客户端开始连接服务器",e);
				// The failed socket is closed; a Start still waiting sees ifWaite 3 and returns
				// UnConnect.
				_sockNow.Close();
				this.linkState = LinkNetWorkState.UnConnect;
				ifWaite= 3;
			}
		}

		/// <summary>
		/// 初始化回调函数设置从套接字收取数据
		/// </summary>
		/// <param name="sock">套接字</param>
		public void SetupRecieveCallback(Socket sock)
		{
			try
			{
				// A fresh stream is made on every successful connect and replaces the one AsynSend
				// locks and writes to.
				this.safeNetworkStream = new SafeNetworkStream(sock);
				//创建包括套接字的内容
				ContextKey key = new ContextKey(this.safeNetworkStream, 1024);
				// The first read asks for exactly MessageHeaderLength bytes at offset 0, so the
				// loop starts in the header state with nothing buffered.
				AsyncCallback recieveData = new AsyncCallback(OnRecievedData);
				//开始从数据流中异步读取数据
				key.NetStream.NetworkStream.BeginRead(key.Buffer, 0, contractHelper.MessageHeaderLength, recieveData, key);
			}
			catch (Exception se)
			{

				throw se;
			}
		}

		/// <summary>
		///接受数据输入数据结束操作 
		/// </summary>
		public void OnRecievedData(IAsyncResult ar)
		{
			//获取接受者从异步读取数据方法传过来的信息
			ContextKey key=(ContextKey)ar.AsyncState;
			// If the stream can no longer be read, the loop ends here without issuing another
			// read.
			if(!key.NetStream.NetworkStream.CanRead)
			{
				return;
			}
			//指示数据读出了多少字节
			int nBytesRead = 0;
			// A failing EndRead is treated as a disconnect: OnNnConnection is raised, the stream
			// is closed and no further read is issued.
			try
			{
				//数据端结束读取
				nBytesRead = key.NetStream.NetworkStream.EndRead(ar);
			}
			catch (Exception)
			{
				//客户端断开连接操作，触发客户端断开事件
				clientEvent.OnNnConnection(key,sender);
				key.NetStream.Close();
				return;
			}
			int len = 0;
			try
			{
				// A read of zero bytes means the peer closed the connection; the finally still
				// runs after the return below.
				if(nBytesRead <= 0)//客户端断开连接操作，触发客户端断开事件
				{
					clientEvent.OnNnConnection(key,sender);
					key.NetStream.NetworkStream.Close();
					return;
				}
				//每次开始获取数据需要解码
				if(key.NetMessage == null)
				{
					//消息头可能分几次到达：收齐之前BodyPosition记已收到的头字节数
					key.BodyPosition += nBytesRead;
					// The return still runs the finally block, which reads the missing header
					// bytes at offset BodyPosition; with a 20-byte header and a first read of 12,
					// the next read asks for 8 bytes at offset 12.
					if(key.BodyPosition < contractHelper.MessageHeaderLength)
						return;
					// From here nBytesRead counts every byte gathered in Buffer for this header,
					// not just the last read.
					nBytesRead = key.BodyPosition;
					key.BodyPosition = 0;
					key.NetMessage = new NetMessage();
					//解析客户端信息的包头
					key.NetMessage.Header = contractHelper.ParseMessageHeader(key.Buffer, 0);
					// If the token check fails, the stream is closed and no message event is
					// raised.
					if(contractHelper.ValidateMessageToken(key.NetMessage.Header))
					{
						// Common messages collect the body into Body, sized from the header; every
						// other service type passes its bytes straight to OnRecieveFile and sets
						// Flag.
						if(key.NetMessage.Header.ServiceType == (int)ServiceType.Common)							
						{
							key.NetMessage.Body= new byte[key.NetMessage.Header.MessageBodyLength];
							if(key.NetMessage.Header.MessageBodyLength > 0)
								Array.Copy(key.Buffer, key.NetMessage.Header.GetStreamLength(), key.NetMessage.Body, 0, nBytesRead-key.NetMessage.Header.GetStreamLength());
						}
						else
						{
							clientEvent.OnRecieveFile(key, key.NetMessage.Header.GetStreamLength(),nBytesRead-key.NetMessage.Header.GetStreamLength(), sender);
							key.Flag = 1;
						}
						// BodyPosition now counts the body bytes that arrived in Buffer after the
						// header.
						key.BodyPosition = nBytesRead-key.NetMessage.Header.GetStreamLength();
					}
					else
					{
						key.NetStream.NetworkStream.Close();
						return;
					}
				}
				else
				{
					// len is the number of body bytes still missing; the copy is capped at it, so
					// with a body of 3000, 2500 already held and a read of 1024, only 500 bytes go
					// into Body.
					len = key.NetMessage.Header.MessageBodyLength - key.BodyPosition;
					if ((int)ServiceType.Common==key.NetMessage.Header.ServiceType)
					{
						if (len < nBytesRead)
							Array.Copy(key.Buffer, 0, key.NetMessage.Body, key.BodyPosition, len);
						else
							Array.Copy(key.Buffer, 0, key.NetMessage.Body, key.BodyPosition, nBytesRead);
					}
						//如果主体未解析结束，接着取主体信息
					else
						clientEvent.OnRecieveFile(key, 0, nBytesRead, sender);

					// BodyPosition advances by the whole read even when the copy was capped, which
					// makes the completion test below pass.
					key.BodyPosition += nBytesRead;
				}

				// On completion Common messages raise OnRecieveData, File messages get a last
				// OnRecieveFile call, and the context returns to the header state.
				if(key.BodyPosition >= key.NetMessage.Header.MessageBodyLength)
				{
					if(key.NetMessage.Header.ServiceType == (int)ServiceType.Common)
					{
						key.ReciveOverTime=DateTime.Now;
						clientEvent.OnRecieveData(key, sender);
					}
					if(key.NetMessage.Header.ServiceType == (int)ServiceType.File)
					{
						key.ReciveOverTime=DateTime.Now;
						clientEvent.OnRecieveFile(key,0,nBytesRead, sender);
					}

					// Optional monitor hook, active only when Config.IfShowMonitorForNet is the
					// string "1".
					if (Config.IfShowMonitorForNet=="1")
					{
						key.ReciveOverTime=DateTime.Now;
						MonitorNet.MonitorForm.InvokeContextKey("客返收",key);
					}
					//解析包头被准备好进入到下次循环开始解析包头信息
					key.BodyPosition = 0;
					// Clearing NetMessage makes the finally issue a header-sized read, so the next
					// message is parsed from its header.
					key.NetMessage = null;
					key.Flag = 0;
				}
			}
			catch(Exception me)
			{
				//出错后修改状态，不出错再继续监听
				key.BodyPosition = 0;
				// Any error while parsing or inside an event handler drops the partial message and
				// returns to the header state; the finally still issues the next read.
				key.NetMessage = null;
				key.Flag = 0;
				log.Error("客户端接受信息",me);
			}
			finally
			{
				try
				{
					//只读到本条消息的结尾，下一条消息从消息头读起
					int size = key.NetMessage == null ? contractHelper.MessageHeaderLength - key.BodyPosition : Math.Min(key.Buffer.Length, key.NetMessage.Header.MessageBodyLength - key.BodyPosition);
					// In the header state the read fills the rest of the header at offset
					// BodyPosition; in the body state it reads at offset 0 up to the smaller of
					// Buffer.Length and the missing body, e.g. 1024 of 3000 remaining with a
					// 1024-byte buffer, or 500 when 500 remain.
					if(key.NetStream.NetworkStream.CanRead)key.NetStream.NetworkStream.BeginRead  (key.Buffer, key.NetMessage == null ? key.BodyPosition : 0, size, new AsyncCallback(OnRecievedData), key);
				}
				catch (Exception me)
				{
					//出错后修改状态，不出错再继续监听
					key.BodyPosition = 0;
					// If issuing the read fails, the state is reset but no read is pending, so
					// reception stops for this connection.
					key.NetMessage = null;
					key.Flag = 0;
					log.Error("客户端继续监听",me);
				}
			}
		}

		/// <summary>
		/// 客户端发送数据
		/// </summary>
		/// <param name="netMessage">要发送的数据</param>
		public void Send(NetMessage netMessage)
		{
			// Returns at once; any failure in AsynSend reaches only the log written by OnSend.
			this.asynTcpClientSendEvent.BeginInvoke(netMessage,new AsyncCallback(OnSend),null);
		}
		/// <summary>
		/// 异步发送结束，发送失败时记录日志
		/// </summary>
		private void OnSend(IAsyncResult ar)
		{
			try
			{
				// EndInvoke rethrows exceptions raised by AsynSend, including the not-connected
				// exception.
				this.asynTcpClientSendEvent.EndInvoke(ar);
			}
			catch(Exception e)
			{
				log.Error("客户端发送数据",e);
			}
		}
		/// <summary>
		/// 异步发送数据
		/// </summary>
		/// <param name="netMessage">要发送的数据</param>
		public void AsynSend(NetMessage netMessage)
		{
			// Checks sockNow, not the stream, so a send before the first successful connect throws
			// here.
			if(sockNow == null || !sockNow.Connected)
				throw new Exception("Must be connected to Send a message");
			// Locking the stream object serialises concurrent Send calls so that two messages are
			// never written at the same time.
			lock(safeNetworkStream)
			{
				safeNetworkStream.Write(netMessage);
				// The sleep is held inside the lock, so consecutive writes are spaced by at least
				// 20 ms.
				System.Threading.Thread.Sleep(20);
			}
		}
		/// <summary>
		/// 获得网络连接流
		/// </summary>
		public ISafeNetworkStream SafeNetworkStream
		{
			// Null until the first successful connect, and replaced on each later one.
			get{return this.safeNetworkStream;}
		}
		/// <summary>
		/// 记录日志的log4net接口
		/// </summary>
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
	}
}
