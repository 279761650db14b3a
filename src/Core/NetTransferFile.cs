/*
 * Sends files over a shared stream under a process-wide limit, and writes received file bodies to
 * disk chunk by chunk. SendFile puts this instance in a static queue. DispatchSendFile starts
 * queued sends on the thread pool through the delegate's BeginInvoke while fewer than
 * MaxSameSendCount are running. Each SendFile1 gives back its slot in finally and dispatches
 * again, and SendFileForBak sends synchronously but still takes a slot. On receiving, the first
 * chunk creates the file and later chunks are written and reported. A final call closes the file,
 * and a failure sends back an 808 message.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using log4net;

namespace Melroro.Valsavik.CE.Core
{
	/// <summary>
	/// NetTransferFile 的摘要说明。
	/// </summary>
	public class NetTransferFile
	{
		#region 事件
		public event NetTransferFileHandle OnReciveFileEvent;
		public event NetTransferFileHandle OnSendFileEvent;
		public event NetTransferFileHandle OnReciveFileOver;

		private event SendFileHandle onSendFile;
		#endregion

		private static readonly ILog log=LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		/// <summary>
		/// These are static, so the limit and the queue are shared by every instance; the queue
		/// object is also the lock that guards NowSameSendCount.
		/// </summary>
		private static Queue queueSendFileObject=new Queue();
		private static int MaxSameSendCount=10;
		private static int NowSameSendCount=0;

        private object sender;
		public NetTransferFile(object sender)
		{
			this.sender=sender;
		}

		public void SendFile(IMessageHeader header,string fileName,ISafeNetworkStream netStream)
		{
			onSendFile=new SendFileHandle(this.SendFile1);
			// The send arguments wait in instance fields until dispatch, so an instance must not
			// start another send before its queued one has begun.
			this.header=(IMessageHeader)header.Clone();
			this.fileName=fileName;
			this.netStream=netStream;
			DispatchSendFile(this,true);
			
		}

		public void SendFileForBak(IMessageHeader header,string fileName,ISafeNetworkStream netStream)
		{
			this.header=(IMessageHeader)header.Clone();
			this.fileName=fileName;
			this.netStream=netStream;
			//同样计入正在发送的文件数，SendFile1结束时减去
			lock(queueSendFileObject)
				NowSameSendCount++;
			SendFile1(header,fileName,netStream);
		}

		private static void DispatchSendFile(NetTransferFile netFileObject,bool ifEnqueue)
		{
			lock(queueSendFileObject)
			{
				if(ifEnqueue)
					queueSendFileObject.Enqueue(netFileObject);
				// With 8 sends running and 5 queued, 2 start now and the other 3 wait for sends to
				// finish. When SendFileForBak has pushed the count past 10 this value is negative
				// and nothing starts.
				int thisSendCount=MaxSameSendCount-NowSameSendCount;
				for(int i=0;i<thisSendCount;i++)
				{
					if(queueSendFileObject.Count==0)
					{
						break;
					}
					NowSameSendCount++;
					NetTransferFile transferObject=(NetTransferFile)queueSendFileObject.Dequeue();
					// The delegate itself is passed as the async state so EndSendFile can call
					// EndInvoke and log whatever SendFile1 threw.
					transferObject.onSendFile.BeginInvoke(transferObject.header,transferObject.fileName,transferObject.netStream,new AsyncCallback(EndSendFile),transferObject.onSendFile);
				}
			}
		}

		/// <summary>
		/// 排队发送的文件发送结束，发送失败时记录日志
		/// </summary>
		private static void EndSendFile(IAsyncResult ar)
		{
			try
			{
				((SendFileHandle)ar.AsyncState).EndInvoke(ar);
			}
			catch(Exception e)
			{
				log.Error("文件传输",e);
			}
		}
		#region 内部变量
		private IMessageHeader header;
		private string fileName;
		private ISafeNetworkStream netStream;
		#endregion

        public object Sender
        {
            get{return sender;}
            set{sender=value;}
        }
		public void SendFile1(IMessageHeader header,string fileName,ISafeNetworkStream netStream)
		{
            // Locking the stream stops the headers and chunks of two files sent on the same stream
            // from interleaving.
            lock(netStream)
            {
			
				header.ServiceType=(int)ServiceType.File;

				FileStream file=null;
				try
				{
					if(!File.Exists(fileName))
						throw new Exception("文件传输:"+fileName+"文件不存在");
					file=new FileStream(fileName,FileMode.Open,FileAccess.Read);
					header.MessageBodyLength=(int)file.Length;
					NetTransferFileEventArgs e=new NetTransferFileEventArgs(header.MessageBodyLength,0,null);

					//发送头的信息
					netStream.Write(new NetMessage(header));


					//发送文件的信息

					//每次发送2048byte
					byte[] buff=new byte[2048];

					int len=0;
					while((len=file.Read(buff,0,buff.Length))>0)
					{
						netStream.Write(buff,0,len);

						e.NowLen+=len;
						if(this.OnSendFileEvent!=null)
							this.OnSendFileEvent(this.sender,e);
					}
					Thread.Sleep(20);

				}
				catch(Exception e)
				{
					// For queued sends this reaches EndSendFile's log, and for SendFileForBak it
					// goes to the caller.
					throw new Exception("发送文件失败",e);

				}
				finally
				{
					if(file!=null)
						file.Close();
					lock(queueSendFileObject)
                    {
                        NowSameSendCount--;
                    }
					DispatchSendFile(this,false);
				}
			}
		}
		#region 接受文件时的变量
        public FileStream RecieveFileStream
        {
            get{return recieveFileStream;}
        }

		private FileStream recieveFileStream;
		private NetTransferFileEventArgs e;
		#endregion
		public void RecieveFile(ContextKey key,int offset,int size,string fileName)
		{
			try
			{
				// Only the first chunk of a message has BodyPosition 0 and Flag 0, because the
				// receive loop sets Flag to 1 right after that call.
				if(key.BodyPosition==0&&key.Flag==0)
				{
					recieveFileStream=File.Create(fileName);
					e=new NetTransferFileEventArgs(key.NetMessage.Header.MessageBodyLength,0,key,fileName);
				}
				if(recieveFileStream!=null)//接收失败后不再写入,808只应答一次
					RecieveFile(key,offset,size,recieveFileStream,e);
			}
			catch(Exception err)
			{
				
				if(recieveFileStream!=null)
					recieveFileStream.Close();
				// Set to null so the remaining chunks of this message are ignored and no second
				// 808 reply is sent. Errors while replying are swallowed.
				recieveFileStream=null;
				try
				{
					NetTransferFileError error=new NetTransferFileError();
					MessageHeaderForFile header=new MessageHeaderForFile("808");
					error.NetError=new Exception("接收文件失败!\n文件名称:"+fileName+"\n"+err.Message,err);
					key.NetStream.Write(new NetMessage(header,error));
				}
				catch
				{ 
				
				}

			}
		}

		public void RecieveFile(ContextKey key,int offset,int size,string fileName,object sender)
		{
			this.sender=sender;
			RecieveFile(key,offset,size,fileName);
		}
		
		public void RecieveFile(ContextKey key,int offset,int size,FileStream recieveFileStream,NetTransferFileEventArgs e)
		{
			// After the last chunk the receive loop makes one more call with BodyPosition equal to
			// the body length, and that call closes the file and raises OnReciveFileOver.
			if(key.BodyPosition==key.NetMessage.Header.MessageBodyLength)
			{
				recieveFileStream.Close();
				if(this.OnReciveFileOver!=null)
					this.OnReciveFileOver(this.sender,e);
			}
			else
			{
				recieveFileStream.Write(key.Buffer,offset,size);
				recieveFileStream.Flush();
				// BodyPosition does not yet include this chunk, because the receive loop adds it
				// after this call returns.
				e.NowLen=key.BodyPosition;
				if(this.OnReciveFileEvent!=null)
					this.OnReciveFileEvent(this.sender,e);
			}
		}
	}
	[Serializable]
	public class NetTransferFileEventArgs:EventArgs
	{
		private int length;
		private int nowLen;
		private ContextKey contextKey;
		private string fileName;
		public NetTransferFileEventArgs(int length,int nowLen,ContextKey contextKey)
		{
			this.length=length;
			this.nowLen=nowLen;
			this.contextKey=contextKey;
		}
		public NetTransferFileEventArgs(int length,int nowLen,ContextKey contextKey,string fileName)
		{
			this.length=length;
			this.nowLen=nowLen;
			this.contextKey=contextKey;
			this.fileName=fileName;
		}

		public string FileName
		{
			get{return fileName;}
			set{fileName=value;}
		}

		public ContextKey ContextKey
		{
			get{return contextKey;}
			set{contextKey=value;}
		}

		public int Length
		{
			get{return length;}
			set{length=value;}
		}
		public int NowLen
		{
			get{return nowLen;}
			set{nowLen=value;}
		}

	}
	[Serializable]
	public class NetTransferFileError:BaseSerializeContract
	{
		public Exception NetError;
		public NetTransferFileError()
		{
		}
	}
}
