/*
 * Tests file transfer to a real loopback server. Each test gets a fresh temp directory, a free
 * port and an AsynTcp server whose TestEvent saves received files under FileDir, named after the
 * header's service name. Dispose stops the server and deletes the directory. Files are sent with
 * NetTransferFile or NetHelper over a client's SafeNetworkStream, and their arrival is seen
 * through FilesOver, which the server's per-connection events fill.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Melroro.Valsavik.CE.Core;
using Xunit;

namespace Melroro.Valsavik.CE.Tests
{
	public class FileTransferTests:IDisposable
	{
		private string dir=Path.Combine(Path.GetTempPath(),"ce-files-"+Guid.NewGuid().ToString("N"));
		private int port=TestEvent.FreePort();
		private TestEvent serverEvent=new TestEvent();
		private AsynTcp server;

		public FileTransferTests()
		{
			Directory.CreateDirectory(dir);
			serverEvent.FileDir=Path.Combine(dir,"got");
			Directory.CreateDirectory(serverEvent.FileDir);
			server=new AsynTcp(port,serverEvent);
			server.GateServerStart("127.0.0.1");
		}

		public void Dispose()
		{
			server.Stop();
			Directory.Delete(dir,true);
		}

		private string MakeFile(string name,int size)
		{
			byte[] data=new byte[size];
			// Seeding Random with the size makes each file's content repeatable for a given size.
			new Random(size).NextBytes(data);
			string path=Path.Combine(dir,name);
			File.WriteAllBytes(path,data);
			return path;
		}

		private AsynTcpClient Connect(TestEvent clientEvent)
		{
			AsynTcpClient client=new AsynTcpClient("127.0.0.1",port,clientEvent,null);
			Assert.Equal(LinkNetWorkState.Connected,client.Start());
			return client;
		}

		private void AssertArrived(string sent)
		{
			NetTransferFileEventArgs over;
			// TryTake waits up to 10 seconds for the server to report a finished file.
			Assert.True(serverEvent.FilesOver.TryTake(out over,10000));
			Assert.Equal(File.ReadAllBytes(sent),File.ReadAllBytes(over.FileName));
			// The receiver names the file after the header's service name, and the tests set that
			// to the source file name, so the path is FileDir plus that name.
			Assert.Equal(Path.Combine(serverEvent.FileDir,Path.GetFileName(sent)),over.FileName);
		}

		[Fact]
		public void QueuedFilesOnTwoConnectionsArriveWhole()
		{
			AsynTcpClient first=Connect(new TestEvent());
			AsynTcpClient second=Connect(new TestEvent());
			NetTransferFile sender=new NetTransferFile(this);
			int sendProgress=0;
			sender.OnSendFileEvent+=(s,e)=>Interlocked.Increment(ref sendProgress);
			string[] files={MakeFile("901",5000),MakeFile("902",700),MakeFile("903",3000),MakeFile("904",2000)};

			// The first three files share one connection and the fourth goes over the other, so
			// one connection has to carry several files queued one after another.
			for(int i=0;i<4;i++)
				sender.SendFile(new MessageHeaderForFile(Path.GetFileName(files[i])),files[i],(i<3?first:second).SafeNetworkStream);

			NetTransferFileEventArgs[] over=new NetTransferFileEventArgs[4];
			for(int i=0;i<4;i++)
				Assert.True(serverEvent.FilesOver.TryTake(out over[i],10000));
			// Arrival order is not fixed across connections, so the results are sorted by name;
			// the names 901 to 904 then line up with files[0] to files[3].
			Array.Sort(over,(a,b)=>string.CompareOrdinal(a.FileName,b.FileName));
			for(int i=0;i<4;i++)
			{
				Assert.Equal(Path.Combine(serverEvent.FileDir,Path.GetFileName(files[i])),over[i].FileName);
				Assert.Equal(File.ReadAllBytes(files[i]),File.ReadAllBytes(over[i].FileName));
			}
			// These are lower bounds only: at least 5 send progress events for the four files, and
			// at least 8 receive progress events summed over both server connections through the
			// shared TestEvent.
			Assert.True(sendProgress>=5);
			Assert.True(serverEvent.FileProgress>=8);

			//排队发送失败：错误记入日志
			string missing=Path.Combine(dir,"909");
			// A missing file does not make SendFile throw; it is only reported in the log.
			sender.SendFile(new MessageHeaderForFile("909"),missing,first.SafeNetworkStream);
			Assert.True(TestEvent.Logged(missing+"文件不存在"));
		}

		[Fact]
		public void SendFileForBakAndNetHelperSendFileArrive()
		{
			AsynTcpClient client=Connect(new TestEvent());
			string bak=MakeFile("905",2500);
			// Both transfers use one client connection, and each file is checked before the next
			// is sent.
			new NetTransferFile(null).SendFileForBak(new MessageHeaderForFile("905"),bak,client.SafeNetworkStream);
			AssertArrived(bak);

			string plain=MakeFile("906",1800);
			NetHelper.SendFile(new MessageHeaderForFile("906"),plain,client.SafeNetworkStream);
			AssertArrived(plain);
		}

		[Fact]
		public void ReceiverThatCannotWriteTheFileAnswers808Once()
		{
			// Pointing FileDir at a directory that does not exist makes the receiver fail to
			// create the file.
			serverEvent.FileDir=Path.Combine(dir,"missing");
			using(TcpClient raw=new TcpClient("127.0.0.1",port))
			{
				// A raw TcpClient is used so the test reads the server's answer bytes itself
				// instead of through a client event.
				SafeNetworkStream stream=new SafeNetworkStream(raw.Client);
				new NetTransferFile(null).SendFile(new MessageHeaderForFile("907"),MakeFile("907",5000),stream);

				raw.ReceiveTimeout=10000;
				// The answer is read as a fixed-length header and then a body of the length that
				// header names; RecieveData gathers exactly that many bytes.
				NetMessage answer=new NetMessage(new ContractHelper().ParseMessageHeader(NetHelper.RecieveData(stream.NetworkStream,MessageHeaderForFile.GetHeaderLength()),0));
				Assert.Equal("808",answer.Header.ServiceName);
				answer.Body=NetHelper.RecieveData(stream.NetworkStream,answer.Header.MessageBodyLength);
				NetTransferFileError error=(NetTransferFileError)SerializeHelper.DeserializeBytes(answer);
				// The serialized error carries the failure's message, which names the target path.
				Assert.Contains(Path.Combine(serverEvent.FileDir,"907"),error.NetError.Message);
				// After a pause no further data is waiting, so the receiver answered 808 only once
				// and not again for the rest of the file.
				Thread.Sleep(500);
				Assert.False(stream.DataAvailable);
			}
		}
	}
}
