/*
 * Static socket helpers that list the local host's addresses, read an exact number of bytes from a
 * NetworkStream, and send a file as one header message followed by its raw bytes.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace Melroro.Valsavik.CE.Core
{
	/// <summary>
	/// NetHelper 的摘要说明。
	/// </summary>
	public class NetHelper
	{
		public NetHelper()
		{
		}
		/// <summary>
		/// 获取本机IP地址
		/// </summary>
		/// <returns></returns>
		public static IPAddress[] GetLocalIp()
		{
			string hostName= Dns.GetHostName();
			IPHostEntry entry=Dns.Resolve(hostName);
			return entry.AddressList;
		}
		/// <summary>
		/// 读取Ns中的流
		/// </summary>
		/// <param name="stream"></param>
		/// <param name="size"></param>
		/// <returns></returns>
		public static byte[]  RecieveData(NetworkStream stream,int size)
		{
			byte[] buff=new byte[size];
			RecieveData(stream,buff,0,size);
			return buff;
		}
		

		/// <summary>
		/// 读取Ns中的对应的流入offset开始的流中
		/// </summary>
		/// <param name="stream"></param>
		/// <param name="buff"></param>
		/// <param name="offset"></param>
		/// <param name="size"></param>
		public static void  RecieveData(NetworkStream stream,byte[] buff,int offset,int size)
		{
			int revSize=0;
			int totalSize=0;
			int currentOffset=offset;
			int cSize;
			while(totalSize<size)
			{
				// Asks only for what is still missing, so a size of 262 can be met by reads of 100
				// and then 162.
				cSize=size-totalSize;
                revSize=stream.Read(buff,currentOffset,cSize);
				// A read of 0 means the peer closed the connection before the full size arrived.
				if(revSize<=0)
					throw new Exception("连接已断开，数据未接收完整");
				currentOffset+=revSize;
				totalSize+=revSize;
			}
		}
		public static void SendFile(IMessageHeader header,string fileName,ISafeNetworkStream netStream)
		{
			header.ServiceType=(int)ServiceType.File;

			FileStream file=null;
			try
			{
				if(!File.Exists(fileName))
					throw new Exception(fileName+"文件不存在");

                file=new FileStream(fileName,FileMode.Open,FileAccess.Read);
				// The body length is the file size cast to int, so the receiver knows how many raw
				// bytes follow the header. The NetMessage sent next has no body and writes only
				// the header.
				header.MessageBodyLength=(int)file.Length;

				//发送头的信息
				netStream.Write(new NetMessage(header));

				//发送文件的信息

				//每次发送1024byte
				byte[] buff=new byte[1024];

				int len=0;
				while((len=file.Read(buff,0,buff.Length))>0)
				{
					netStream.Write(buff,0,len);
				}

			}
			catch(Exception e)
			{
				// Every failure, including a missing file, comes out as this wrapper with the
				// cause as its inner exception.
				throw new Exception("发送文件失败",e);

			}
			finally
			{
				if(file!=null)
					file.Close();
			
			}


		}

	}
}
