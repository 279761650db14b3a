/*
 * Wraps a connected socket in a NetworkStream that owns it, and takes a lock on each synchronous
 * Write so that whole writes from different threads do not interleave. It also records whether
 * Close has run. Asynchronous writes do not take the lock, and when one ends in an exception the
 * connection is closed.
 */
using System;
using System.Net.Sockets;

namespace Melroro.Valsavik.CE.Core
{
	/// <summary>
	/// SafeNetworkStream 的摘要说明。
	/// 连接上的网络流，写操作按对象加锁，多线程写入不交错
	/// </summary>
	public class SafeNetworkStream:ISafeNetworkStream
	{
		private Socket socket;
		private NetworkStream networkStream;
		private bool isClose=false;

		public SafeNetworkStream(Socket socket)
		{
			this.socket=socket;
			// With ownsSocket set to true, closing the stream also closes the socket.
			networkStream=new NetworkStream(socket,true);
		}

		public void Flush()
		{
			networkStream.Flush();
		}

		public void Close()
		{
			// The flag is set before closing, so IsClose already reads true while the close is
			// still under way.
			isClose=true;
			networkStream.Close();
			socket.Close();
		}

		public void BeginWrite(byte[] buffer,int offset,int size)
		{
			networkStream.BeginWrite(buffer,offset,size,new AsyncCallback(EndWrite),null);
		}

		private void EndWrite(IAsyncResult ar)
		{
			try
			{
				networkStream.EndWrite(ar);
			}
			catch(Exception)
			{
				//写入失败说明连接已断开，关闭本连接
				Close();
			}
		}

		public void Write(byte[] buffer,int offset,int size)
		{
			// The lock is taken on the instance itself, so any other code that locks this object
			// also holds off writers.
			lock(this)
			{
				networkStream.Write(buffer,offset,size);
			}
		}

		public void Write(NetMessage netMessage)
		{
			// The whole message is serialized first and then written in one locked call, so its
			// header and body go out together.
			byte[] data=netMessage.ToStream();
			Write(data,0,data.Length);
		}

		public int Read(byte[] buffer,int offset,int size)
		{
			return networkStream.Read(buffer,offset,size);
		}

		public int GetStreamHashCode
		{
			// Comes from the wrapper object's own GetHashCode and not the socket's; the tests use
			// it to match a connection to a monitor row.
			get{return this.GetHashCode();}
		}

		public Socket Socket
		{
			get{return socket;}
			set{socket=value;}
		}

		public bool DataAvailable
		{
			get{return networkStream.DataAvailable;}
		}

		public NetworkStream NetworkStream
		{
			get{return networkStream;}
		}

		public bool IsClose
		{
			get{return isClose;}
		}
	}
}
