/*
 * Runs a server and a client in one process to show a login round trip followed by a file upload.
 * The client sends the first argument as a login body, and the server answers it with a greeting
 * that the client prints. The client then sends the file named by the second argument, which the
 * server stores as received.bin. Both sides signal the shared static Arrived event, and Main waits
 * on it after each step.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Melroro.Valsavik.CE;
using Melroro.Valsavik.CE.Core;

namespace Melroro.Valsavik.CE.Example
{
	/// <summary>
	/// 调用方的事件：每个连接一个NetTransferFile，服务端回复登录并接收文件，客户端打印回复
	/// </summary>
	class ExampleEvent:ICommunicationEvent
	{
		/// <summary>
		/// Static, so every instance signals the one event Main waits on; auto-reset means each Set
		/// releases a single WaitOne.
		/// </summary>
		public static AutoResetEvent Arrived=new AutoResetEvent(false);
		private NetTransferFile transferFile=new NetTransferFile(null);

		public ExampleEvent()
		{
			transferFile.OnReciveFileOver+=new NetTransferFileHandle(FileOver);
		}

		public void OnConnection(Socket sock,object sender)
		{
		}

		public void OnNnConnection(ContextKey key,object sender)
		{
		}

		public void OnRecieveData(ContextKey key,object sender)
		{
			IMessageHeader header=key.NetMessage.Header;
			string body=Encoding.UTF8.GetString(key.NetMessage.Body);
			// Only a login gets an answer, and any other service name is printed as a reply.
			if(header.ServiceName==CommuInstruction.E_LOGIN)
			{
				byte[] reply=Encoding.UTF8.GetBytes("欢迎 "+body);
				key.NetStream.Write(new NetMessage(new MessageHeaderForFile(CommuInstruction.S_LOGIN_RE),reply));
			}
			else
			{
				Console.WriteLine("reply "+header.ServiceName+": "+body);
				Arrived.Set();
			}
		}

		public void OnRecieveFile(ContextKey key,int offset,int size,object sender)
		{
			// Every chunk goes to "received.bin", a path relative to the current directory.
			transferFile.RecieveFile(key,offset,size,"received.bin");
		}

		private void FileOver(object sender,NetTransferFileEventArgs e)
		{
			Console.WriteLine("file arrived at "+Path.GetFullPath(e.FileName)+", "+new FileInfo(e.FileName).Length+" bytes");
			Arrived.Set();
		}

		/// <summary>
		/// Each instance has its own NetTransferFile and shares only the static Arrived.
		/// </summary>
		public ICommunicationEvent CreateSelf()
		{
			return new ExampleEvent();
		}
	}

	class Program
	{
		static int Main(string[] args)
		{
			if(args.Length!=2)
			{
				Console.WriteLine("usage: mono Melroro.Valsavik.CE.Example.exe <login body> <file>");
				return 2;
			}
			AsynTcp server=new AsynTcp(Config.ServerPort,new ExampleEvent());
			server.GateServerStart(Config.ServerIp);

			AsynTcpClient client=new AsynTcpClient(Config.ServerIp,Config.ServerPort,new ExampleEvent(),null);
			Console.WriteLine("client "+client.Start());
			client.Send(new NetMessage(new MessageHeaderForFile(CommuInstruction.E_LOGIN),Encoding.UTF8.GetBytes(args[0])));
			// A timeout returns false, but the file is still sent.
			bool replied=ExampleEvent.Arrived.WaitOne(10000);

			new NetTransferFile(null).SendFile(new MessageHeaderForFile(CommuInstruction.UPLOAD_PACKAGE_FILES),args[1],client.SafeNetworkStream);
			bool arrived=ExampleEvent.Arrived.WaitOne(10000);

			server.Stop();
			Console.WriteLine("server stopped");
			// The exit code is 0 only if both waits succeed, 1 on either timeout, and 2 for wrong
			// usage.
			return replied&&arrived?0:1;
		}
	}
}
