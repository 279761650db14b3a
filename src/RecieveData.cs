/*
 * Runs the asynchronous read loop of one connection and keeps its progress in the ContextKey.
 * While NetMessage is null, header bytes fill the buffer until the helper's header length is
 * reached. The header is then parsed and its token checked: ordinary bodies are collected into a
 * byte array, and file bodies are passed to OnRecieveFile chunk by chunk. When BodyPosition
 * reaches the body length, the message goes to the event interface and the key is reset. Finally,
 * the next read is issued, capped so it never runs into the next message.
 */
using System;
using System.Net.Sockets;

using Melroro.Valsavik.CE.Core;
using log4net;
using System.Reflection;
using System.Threading;
namespace Melroro.Valsavik.CE
{
	public class RecieveData
	{
		private static readonly ILog log=LogManager.GetLogger((MethodInfo.GetCurrentMethod().DeclaringType));
		private ICommunicationEvent serverEvent;
		private object sender;
		private IContractHelper contractHelper;
		public RecieveData(ICommunicationEvent serverEvent,object sender,IContractHelper contractHelper)
		{
			this.contractHelper=contractHelper;
			this.sender=sender;
			// Each connection gets its own event object from CreateSelf.
			this.serverEvent=serverEvent.CreateSelf();

			if(serverEvent==null)
				throw new Exception("ICommunicationEvent 接口的 CreateSelf 方法不能返回 NULL");
		}

		public void OnRecieveData(IAsyncResult ar)
		{
			ContextKey key=(ContextKey)ar.AsyncState;

			int nBytes=0;
			int len=0;
			try
			{
				#region 前导条件的验证
				//在系统重新启动1-2次之后，服务器监听为死虫.
				//重新启动后建立的客户端服务连接,其里面的流不能进行读操作.
				//流不可读时直接返回.
				if(!key.NetStream.NetworkStream.CanRead)
					return;

				//从网络中读取流
				try
				{
					nBytes=key.NetStream.NetworkStream.EndRead(ar);
				}
				catch
				{
					
					this.serverEvent.OnNnConnection(key,this.sender);
					key.NetStream.Close();
					return;				
				}

				if(nBytes<=0)
				{
					if(Config.IfShowMonitorForNet=="1")
						MonitorNet.MonitorForm.InvokeRemoveContextKey("服收",key);
					this.serverEvent.OnNnConnection(key,this.sender);
					key.NetStream.Close();
					return;
				}
				#endregion
				//注：虽然网络流数据的分块与IP包的数据分块类似，而且有时候分块的大小也与IP包的分块大小相同，但是网络流数据流的分块并不创建在TCP包的分块上，而是应用程序对于下层的TCP输出流所做的逻辑分块
				//TCP包的分块大小小于等于1500，具体取决于下层的设备
				#region 处理接收到的数据
				if(key.NetMessage==null)//如果读缓冲区为空，则解析新的消息头
				{
					//消息头可能分几次到达：收齐之前BodyPosition记已收到的头字节数
					key.BodyPosition+=nBytes;
					// With a 262-byte header, a 200-byte read leaves BodyPosition at 200 and
					// returns. Finally then asks for the remaining 62 bytes at offset 200.
					if(key.BodyPosition<contractHelper.MessageHeaderLength)
						return;
					nBytes=key.BodyPosition;
					key.BodyPosition=0;
					key.NetMessage=new NetMessage();
					key.NetMessage.Header=contractHelper.ParseMessageHeader(key.Buffer,0);
					
					if(this.contractHelper.ValidateMessageToken(key.NetMessage.Header))
					{
						if(key.NetMessage.Header.ServiceType==(int)ServiceType.Common)
						{
							key.NetMessage.Body=new byte[key.NetMessage.Header.MessageBodyLength];
							// Copies whatever followed the parsed header in the buffer. Since
							// header reads stop at the helper's header length, this copy is empty
							// when that length equals GetStreamLength.
							Array.Copy(key.Buffer,key.NetMessage.Header.GetStreamLength(),key.NetMessage.Body,0,nBytes-key.NetMessage.Header.GetStreamLength());
						}
						else
						{
                            this.serverEvent.OnRecieveFile(key,key.NetMessage.Header.GetStreamLength(),nBytes-key.NetMessage.Header.GetStreamLength(),this.sender);
							key.Flag=1;
						}
						
						// From here on, BodyPosition counts body bytes received, not header bytes.
						key.BodyPosition=nBytes-key.NetMessage.Header.GetStreamLength();
					}
					else
					{
						// A bad token closes the stream, so finally issues no further read.
						key.NetStream.NetworkStream.Close();
						return;
					}
				}
				else//如果读缓冲区不为空，则继续读取
				{
					len=key.NetMessage.Header.MessageBodyLength-key.BodyPosition;
					if(key.NetMessage.Header.ServiceType==(int)ServiceType.Common)
					{
						if(len<nBytes)
							Array.Copy(key.Buffer,0,key.NetMessage.Body,key.BodyPosition,len);
						else
							Array.Copy(key.Buffer,0,key.NetMessage.Body,key.BodyPosition,nBytes);
					}
					else
                        this.serverEvent.OnRecieveFile(key,0,nBytes,this.sender);
					key.BodyPosition+=nBytes;
				}
				#endregion
				#region 预备下一个接收，计算连接是否中断、接收上下文密钥等信息
				// A zero-length body completes right after its header. For files, this second
				// OnRecieveFile call is the completion signal.
				if(key.BodyPosition==key.NetMessage.Header.MessageBodyLength)
				{
					//未接收到文件
					if(key.NetMessage.Header.ServiceType==(int)ServiceType.Common)
					{
						//接收完毕
						key.ReciveOverTime=DateTime.Now;
						this.serverEvent.OnRecieveData(key,this.sender);
					}
					//接受文件
					if(key.NetMessage.Header.ServiceType==(int)ServiceType.File)
					{
						//接收完毕
						key.ReciveOverTime=DateTime.Now;
						this.serverEvent.OnRecieveFile(key,0,nBytes,this.sender);
					}

					if(Config.IfShowMonitorForNet=="1")
						MonitorNet.MonitorForm.InvokeContextKey("服收",key);
					
					// Resetting these three fields puts the key back into the header phase.
					key.BodyPosition=0;
					key.Flag=0;
					key.NetMessage=null;

				}
			
				if(key.NetMessage!=null&&key.BodyPosition>key.NetMessage.Header.MessageBodyLength)
				{
					Console.WriteLine(key.BodyPosition+">"+ key.NetMessage.Header.MessageBodyLength);
				}

				#endregion
			}
			catch(Exception e)
			{
				// After this close CanRead becomes false, so finally aborts the thread instead of
				// reading again.
				key.BodyPosition=0;
				key.Flag=0;
				key.NetMessage=null;
				log.Error("接受网络",e);
				key.NetStream.NetworkStream.Flush();
				key.NetStream.NetworkStream.Close();
			}
			finally
			{
				if(key.NetStream.NetworkStream.CanRead)
				{
					try
					{
						//只读到本条消息的结尾，下一条消息从消息头读起
						int size=key.NetMessage==null?contractHelper.MessageHeaderLength-key.BodyPosition:Math.Min(key.Buffer.Length,key.NetMessage.Header.MessageBodyLength-key.BodyPosition);
						// With a 1024-byte buffer, a 3000-byte body and 2500 bytes received, the
						// next read asks for 500 bytes at offset 0. A header read resumes at
						// BodyPosition instead.
						key.NetStream.NetworkStream.BeginRead(key.Buffer,key.NetMessage==null?key.BodyPosition:0,size,new AsyncCallback(OnRecieveData),key);
					}
					catch(Exception e)
					{
						key.BodyPosition=0;
						key.NetMessage=null;
						log.Error("循环接受",e);
					}
				}
				else
					System.Threading.Thread.CurrentThread.Abort();

			}
		}

	}
}
