/*
 * Holds one connection's receive state: the stream it reads from, and a read buffer sized once at
 * construction. It also keeps the message being assembled, how far its body has been filled, the
 * peer IP and when reception finished. Flag marks that a file is being received.
 */
using System;

namespace Melroro.Valsavik.CE.Core
{
	/// <summary>
	/// ContextKey 的摘要说明。
	/// 一个连接的接收上下文：网络流、读缓冲区和正在接收的消息
	/// </summary>
	public class ContextKey
	{
		private ISafeNetworkStream netStream;
		private byte[] buffer;
		private NetMessage netMessage;
		private string ip;
		private DateTime reciveOverTime;
		/// <summary>
		/// Position reached inside the current message body; it is set from outside, and this class
		/// never changes it itself.
		/// </summary>
		private int bodyPosition;
		private int flag;

		public ContextKey(ISafeNetworkStream netStream,int bufferSize)
		{
			this.netStream=netStream;
			// The buffer length is fixed here, so a single read into it takes at most bufferSize
			// bytes.
			buffer=new byte[bufferSize];
		}

		public ISafeNetworkStream NetStream
		{
			get{return netStream;}
		}
		public byte[] Buffer
		{
			get{return buffer;}
		}
		public NetMessage NetMessage
		{
			get{return netMessage;}
			set{netMessage=value;}
		}
		public string IP
		{
			get{return ip;}
			set{ip=value;}
		}
		public DateTime ReciveOverTime
		{
			get{return reciveOverTime;}
			set{reciveOverTime=value;}
		}
		public int BodyPosition
		{
			get{return bodyPosition;}
			set{bodyPosition=value;}
		}
		/// <summary>
		/// 1为正在接收文件
		/// </summary>
		public int Flag
		{
			get{return flag;}
			set{flag=value;}
		}
	}
}
