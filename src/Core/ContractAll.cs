using System;
using System.IO;
using Melroro.Valsavik.CE;
using System.Net.Sockets;

namespace Melroro.Valsavik.CE.Core
{
	#region 格式类别
	/// <summary>
	/// Values are explicit so the numeric codes stay fixed if members are reordered; an unset value
	/// reads as BinaryF.
	/// </summary>
	public enum FormatterType
	{
		/// <summary>
		/// 二进制格式化
		/// </summary>
		BinaryF=0,

		/// <summary>
		/// soap二进制格式化
		/// </summary>
		SoapF=1
	}
	#endregion 

	#region 服务类别

	/// <summary>
	/// Zero is Common, so an unset value reads as Common.
	/// </summary>
	public enum ServiceType
	{
		/// <summary>
		/// 普通类别
		/// </summary>
		Common=0,

		/// <summary>
		/// 文件类别
		/// </summary>
		File=1
	}
	#endregion
	public interface IContract
	{	
		int GetStreamLength();

		byte[] ToStream();

		/// <summary>
		/// Fills a caller-supplied buffer from offset instead of allocating one; GetStreamLength()
		/// gives the byte count this takes.
		/// </summary>
		void ToStream(byte[] buff,int offset);	

		Exception Error{set;get;}
	}
	/// <summary>
	/// 消息头标接口
	/// </summary>
	public interface IMessageHeader:IContract,ICloneable
	{
	/// <summary>
	/// 业务模块名称
	/// </summary>
		string ServiceName { set;get;}
		int MessageBodyLength{set;get;}
		/// <summary>
		/// Declared as int rather than the ServiceType enum, so it can carry codes other than
		/// Common (0) and File (1).
		/// </summary>
		int ServiceType {set;get;}
		string UserId{set;get;}
		string RoomId { set;get;}
		string RoundId{set;get;}
		string SeatId{set;get;}
		int NowState {set;get;}
		int CorrelationID{set;get;}
		int Result {set;get;}
		string DelReady{set;get;}
		string DelComplete{set;get;}
	}
	/// <summary>
	/// 完全帮助类接口
	/// </summary>
	public interface IContractHelper:IStringEncoder
	{
	/// <summary>
	/// 消息头标长度
	/// </summary>
		int MessageHeaderLength{get;}
       /// <summary>
       /// Reads a header from data starting at offset; MessageHeaderLength is the number of bytes a
       /// header takes.
       /// </summary>
       IMessageHeader  ParseMessageHeader(byte[] data,int offset);
	/// <summary>
	/// 创建消息头标
	/// </summary>
		IMessageHeader  CreateMessageHeader(string userID,int serviceKey,int bodyLen,string destUserID);
	/// <summary>
	/// 服务器类型
	/// </summary>
		int ServerType{get;}
	/// <summary>
	/// 校验消息是否合法
	/// </summary>
		bool ValidateMessageToken(IMessageHeader header);
	/// <summary>
	/// 判断是否为P2P消息
	/// </summary>
	/// <param name="serviceKey"></param>
	/// <returns></returns>
		bool IsP2PMessage(int serviceKey);
//		受理方将被调方使用
		bool VerifyFirstMessage(NetMessage msg);
		bool VerifyOtherMessage(NetMessage msg);
	}

 
	/// <summary>
	/// 网络数据流接口
	/// </summary>
	public interface ISafeNetworkStream
	{
		void Flush();
		void Close();
		/// <summary>
		/// Returns nothing, so a caller cannot wait for or observe the completion of this write.
		/// </summary>
		void BeginWrite(byte[] buffer,int offset,int size);
		void Write(byte[] buffer,int offset,int size);
		void Write(NetMessage netMessage);
		int Read(byte[] buffer ,int offset,int size);
		int GetStreamHashCode{get;}
		Socket Socket{set;get;}

		bool DataAvailable { get;}
		System.Net.Sockets.NetworkStream NetworkStream { get;}
		bool IsClose{get;}
	}
	#region string/byte[]互相转换的实现
	/// <summary>
	/// 字符串转换类
	/// </summary>
	public interface IStringEncoder 
	{
		/// <summary>
		/// 从缓冲区中取字符串
		/// </summary>
		/// <param name="stream"></param>
		/// <param name="offset"></param>
		/// <param name="len"></param>
		/// <returns></returns>
		string GetStrFromStream(byte[] stream, int offset, int len);
		/// <summary>
		/// 从字符串取字节数组
		/// </summary>
		/// <param name="ss"></param>
		/// <returns></returns>
		byte[] GetBytesFromStr(string ss);
	}

	#endregion
	public delegate void NetTransferFileHandle(object sender,NetTransferFileEventArgs netTransferFileEventArgs);
	/// <summary>
	/// 通讯接口事件
	/// </summary>
	public interface ICommunicationEvent
	{
		/// <summary>
		///  当有socket请求建立连接
		/// </summary>
		/// <param name="sock"></param>
		void OnConnection(Socket sock,object sender);

		
		/// <summary>
		/// 当接收方不存在时返回的网络包
		/// </summary>
		/// <param name="key"></param>
		void OnNnConnection(ContextKey key,object sender);

		/// <summary>
		/// 当有数据包
		/// </summary>
		/// <param name="key"></param>
		void OnRecieveData(ContextKey key,object sender);

		/// <summary>
		/// 当有文件发送时
		/// </summary>
		/// <param name="key"></param>
		/// <param name="offset"></param>
		/// <param name="size"></param>
		void OnRecieveFile(ContextKey key,int offset,int size,object sender);

		ICommunicationEvent CreateSelf();
	}
	public delegate void SendFileHandle(IMessageHeader header,string fileName,ISafeNetworkStream netStream);
}
