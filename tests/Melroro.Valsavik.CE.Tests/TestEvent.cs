/*
 * Implements ICommunicationEvent for the tests. A TestEvent that a test creates is shared by every
 * connection's event, because CreateSelf returns a new TestEvent pointing back at it. Messages,
 * disconnects, received files, counters and failure settings therefore all collect in one place.
 * Each instance has its own NetTransferFile for receiving, whose events feed the shared FilesOver
 * and FileProgress. A static MemoryAppender catches what is logged through log4net so that tests
 * can wait for an expected error.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Melroro.Valsavik.CE.Core;
using log4net.Appender;
using log4net.Config;
using log4net.Core;

namespace Melroro.Valsavik.CE.Tests
{
	/// <summary>
	/// 调用方的事件：记录收到的消息、断开的连接和收到的文件；每个连接一个NetTransferFile
	/// </summary>
	class TestEvent:ICommunicationEvent
	{
		public class Got
		{
			public NetMessage Message;
			public string IP;
			public DateTime Time;
		}
		public BlockingCollection<Got> Messages=new BlockingCollection<Got>();
		public BlockingCollection<ContextKey> Left=new BlockingCollection<ContextKey>();
		public BlockingCollection<NetTransferFileEventArgs> FilesOver=new BlockingCollection<NetTransferFileEventArgs>();
		public int Connections;
		public int FileProgress;
		/// <summary>收到的文件放在此目录下，以指令名称为文件名</summary>
		public string FileDir=Path.GetTempPath();
		/// <summary>服务端收到消息后接连回复几条S_LOGIN_RE，消息体不变</summary>
		public int Replies;
		/// <summary>前几次OnConnection、OnRecieveData抛出异常，如调用方的处理出错</summary>
		public int FailConnections,FailMessages;

		private TestEvent shared;
		/// <summary>
		/// There is one receiver per instance, and so per connection, so transfers on different
		/// connections do not share one.
		/// </summary>
		private NetTransferFile transferFile=new NetTransferFile(null);

		/// <summary>库记入日志的错误</summary>
		public static readonly MemoryAppender Log=new MemoryAppender();

		static TestEvent()
		{
			// Set up in the static constructor, so it runs once, before any member of TestEvent is
			// first used.
			BasicConfigurator.Configure(Log);
		}

		/// <summary>等到有一条错误日志的异常含text，至多10秒</summary>
		public static bool Logged(string text)
		{
			// Scans all logged events every 100 ms for up to 100 rounds. Only events carrying an
			// exception count, and text is matched against the exception string, not the log
			// message.
			for(int i=0;i<100;i++,Thread.Sleep(100))
				foreach(LoggingEvent e in Log.GetEvents())
					if(e.ExceptionObject!=null&&e.GetExceptionString().Contains(text))
						return true;
			return false;
		}

		public TestEvent()
		{
			// An instance created by a test is its own shared target.
			shared=this;
			transferFile.OnReciveFileOver+=(s,e)=>FilesOver.Add(e);
			transferFile.OnReciveFileEvent+=(s,e)=>Interlocked.Increment(ref FileProgress);
		}

		private TestEvent(TestEvent shared)
		{
			this.shared=shared;
			transferFile.OnReciveFileOver+=(s,e)=>shared.FilesOver.Add(e);
			transferFile.OnReciveFileEvent+=(s,e)=>Interlocked.Increment(ref shared.FileProgress);
		}

		public void OnConnection(Socket sock,object sender)
		{
			// The decrement comes first: with FailConnections=1 the first call reaches 0 and
			// throws, and later calls go negative and pass. Interlocked keeps the count right when
			// connections arrive together.
			if(Interlocked.Decrement(ref shared.FailConnections)>=0)
				throw new Exception("OnConnection出错");
			Interlocked.Increment(ref shared.Connections);
		}

		public void OnNnConnection(ContextKey key,object sender)
		{
			shared.Left.Add(key);
		}

		public void OnRecieveData(ContextKey key,object sender)
		{
			if(Interlocked.Decrement(ref shared.FailMessages)>=0)
				throw new Exception("OnRecieveData出错");
			shared.Messages.Add(new Got{Message=key.NetMessage,IP=key.IP,Time=key.ReciveOverTime});
			// Replies use the stream's locked synchronous Write and echo the received body.
			for(int i=0;i<shared.Replies;i++)
				key.NetStream.Write(new NetMessage(new MessageHeaderForFile(CommuInstruction.S_LOGIN_RE),key.NetMessage.Body));
		}

		public void OnRecieveFile(ContextKey key,int offset,int size,object sender)
		{
			// The file is named after the header's service name under the shared FileDir, which a
			// test may change while the server runs.
			transferFile.RecieveFile(key,offset,size,Path.Combine(shared.FileDir,key.NetMessage.Header.ServiceName));
		}

		public ICommunicationEvent CreateSelf()
		{
			return new TestEvent(shared);
		}

		public Got Next()
		{
			Got got;
			// Throws after 10 seconds, so a missing message fails the test instead of blocking it.
			if(!Messages.TryTake(out got,10000))
				throw new TimeoutException("no message");
			return got;
		}

		public static int FreePort()
		{
			TcpListener l=new TcpListener(IPAddress.Loopback,0);
			// Port 0 lets the system choose a port, which is released again before returning.
			l.Start();
			int port=((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return port;
		}

		public static NetMessage Login(string body)
		{
			return new NetMessage(new MessageHeaderForFile(CommuInstruction.E_LOGIN),Encoding.UTF8.GetBytes(body));
		}
	}
}
