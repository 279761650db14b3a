/*
 * Encodes and decodes a fixed-size 262-byte message header. It holds a text token, the body
 * length, a three-character command name, three length-prefixed IDs in fixed-width slots, a seat
 * code and four integers. ToStream writes the fields in slot order and FillMyself reads them back
 * in the same order. Any change to a field's width or position must therefore be made in ToStream,
 * FillMyself, GetStreamLength and GetHeaderLength together. Text goes through the IStringEncoder
 * and integers through BitConverter in machine byte order.
 */
using System;
using System.Net.Sockets;
using System.Text;


namespace Melroro.Valsavik.CE.Core
{
	/// <summary>
	/// MessageHeaderForFile 的摘要说明。
	/// 指令格式(共计34个自己)
	/// 指令令牌($24bit)		        4bit=toKen_4，	0
	/// 指令体长度			            4bit=int，	4
	/// 指令名称			            3bit=string(Length()==3),	8
	/// 房间ID长度为			            4bit,		    11  
	/// 房间ID=MaxRoomIdLen			MaxRoomIdLen	15
	/// 学生ID长度		            4bit,      	    15+MaxRoomIdLen+4
	/// 学生ID=MaxUserIdLen		        MaxUserIdLen	19+MaxRoomIdLen
	/// 轮次ID长度		            4bit,           23+MaxRoomIdLen+MaxUserIdLen+8
	/// 轮次ID=MaxRoundIdLen	MaxRoundIdLen		27+MaxRoomIdLen+MaxUserIdLen+8
	/// 操作席位SeatId		        3bit		        30+MaxRoomIdLen+MaxUserIdLen+MaxRoundIdLen+12
	/// 考试状态()			        4bit,		    34+MaxRoomIdLen+MaxUserIdLen+MaxRoundIdLen+12
	/// 相关因子ID(上下文ID,删除用)		4bit,4字节None，0-10.............................
	/// 返回值result                   4bit       用于指示双机主备,客户端用来判断前置机跳转原因
	/// roomId考试室 userId学生 roundId次数 nowState考试状态
	/// </summary>
	[Serializable]
	public class MessageHeaderForFile:IMessageHeader,IContract,ICloneable
	{
		/// <summary>
		/// This is shared by all headers; the serviceName constructor draws each new CorrelationID
		/// from it.
		/// </summary>
		private  static Random RandomCreator=new Random();
		private string toKen="@$@$";
		private string serviceName="";
		private string roomId=Config.RoomId;
		private string userId=Config.ExamId;
		private string roundId=Config.ExamRound;
		/// <summary>
		/// This is parsed whenever a header is built, so a non-numeric Config.ExamState makes every
		/// construction throw.
		/// </summary>
		private int nowState=Int32.Parse(Config.ExamState);
		private int result=1;
		/// <summary>
		/// 1为文件传送
		/// </summary>
		private int serviceType=0;

		private int messageBodyLength;
		/// <summary>
		/// 操作复核席位
		/// </summary>
		private string seatId=Config.SeatId.PadLeft(3,'0');
		/// <summary>
		/// 学生ID=MaxUserIdLen
		/// </summary>
		private static int  MaxUserIdLen=200;
		/// <summary>
		/// 房间ID=MaxRoomIdLen
		/// </summary>
		private static int  MaxRoomIdLen=15;
		/// <summary>
		/// 轮次ID=MaxRoundIdLen
		/// </summary>
		private static int MaxRoundIdLen=5;
		/// <summary>
		/// 房间ID长度为4
		/// </summary>
		private int roomIdLen;
		/// <summary>
		/// 学生ID长度为4
		/// </summary>
		private int userIdLen;
		/// <summary>
		/// 轮次ID长度为4
		/// </summary>
		private int roundIdLen;
		/// <summary>
		/// Clone copies this and ToStream writes it, but only the serviceName constructor gives it
		/// a random value in 1..Int32.MaxValue-1; the encoder constructor leaves it at 0 until it
		/// is set.
		/// </summary>
		private int correlationID;
		private string delReady;
		private string delComplete;
		/// <summary>
		/// This is not serialized, so a header rebuilt by a formatter has no encoder until
		/// StringEncoder is set, and ToStream and FillMyself need one.
		/// </summary>
		[NonSerialized]
		private IStringEncoder stringEncoder=new StringEncoder();

		private Exception error;
		public int ServiceType
		{
			get{return serviceType;}
			set{serviceType=value;}
		}

		public string ToKen
		{
			get
			{
				return toKen;
			}
			set
			{
				toKen=value;
			}
		}
		public int Result
		{
			get{return result;}
			set{result=value;}
		}
		public int CorrelationID
		{
			get{return correlationID;}
			set{correlationID=value;}
		}
		public string SeatId
		{
			get{return seatId;}
			set{seatId=value;}
		}
		public int NowState
		{
			get{return nowState;}
			set{nowState=value;}
		}
		public System.String RoundId
		{
			get{return roundId;}
			set{roundId=value;}
		}
		public System.String UserId
		{
			get{return userId;}
			set{userId=value;}
		}
		public System.String RoomId
		{
			get{return roomId;}
			set{roomId=value;}
		}
		public string ServiceName
		{
			get{return serviceName;}
			set{serviceName=value;}
		}
		public int MessageBodyLength
		{
			get{return messageBodyLength;}
			set{messageBodyLength=value;}
		}
		public string DelReady
		{
			get{return delReady;}
			set{delReady=value;}
		}
		public string DelComplete
		{
			get{return delComplete;}
			set{delComplete=value;}
		}

		public IStringEncoder StringEncoder
		{
			set{stringEncoder=value;}
		}
		/// <summary>
		/// 使用指定的编码器创建头
		/// </summary>
		/// <param name="encoder"></param>
		public MessageHeaderForFile(IStringEncoder encoder)
		{
			// The field initializer has already created a default encoder, and this replaces it.
			// This constructor leaves the command name empty and CorrelationID at 0.
			stringEncoder=encoder;
		}

		public MessageHeaderForFile(string serviceName)
		{
			// The name must be exactly three characters because its slot is three bytes wide; a
			// null name throws NullReferenceException here.
			if(serviceName.Length!=3)
				throw new Exception("指令名称的长度必须为3");
			this.serviceName=serviceName;
			correlationID=RandomCreator.Next(1,Int32.MaxValue);
		}
		public Exception Error
		{
			get{return error;}
			set{error=value;}
		}
		/// <summary>
		/// 从流中填充自己的各属性
		/// </summary>
		/// <param name="data"></param>
		/// <param name="offset"></param>
		public void FillMyself(byte[] data,int offset)
		{

			int start=offset;
			// Offsets match ToStream, counted from offset: token 0, body length 4, name 8, room ID
			// prefix 11 and slot 15, user ID prefix 30 and slot 34, round ID prefix 234 and slot
			// 238, seat 243, state 246, correlation 250, result 254, service type 258.
			ToKen=stringEncoder.GetStrFromStream(data,start,4);
			start+=4;
			MessageBodyLength=BitConverter.ToInt32(data,start);
			start+=4;
			ServiceName=stringEncoder.GetStrFromStream(data,start,3);
			start+=3;

			roomIdLen=BitConverter.ToInt32(data,start);
			start+=4;
			// The prefix says how many bytes of the slot to decode, but the cursor always moves by
			// the full slot width, here 15.
			RoomId=stringEncoder.GetStrFromStream(data,start,roomIdLen);
			start+=MaxRoomIdLen;

			userIdLen=BitConverter.ToInt32(data,start);
			start+=4;
			UserId=stringEncoder.GetStrFromStream(data,start,userIdLen);
			start+=MaxUserIdLen;

			roundIdLen=BitConverter.ToInt32(data,start);
			start+=4;
			RoundId=stringEncoder.GetStrFromStream(data,start,roundIdLen);
			start+=MaxRoundIdLen;

			// Assigned straight to the field; the seat is always read as three bytes.
			seatId=stringEncoder.GetStrFromStream(data,start,3);
			start+=3;
			NowState=BitConverter.ToInt32(data,start);
			start+=4;
			CorrelationID=BitConverter.ToInt32(data,start);
			start+=4;
			Result=BitConverter.ToInt32(data,start);
			start+=4;
			ServiceType=BitConverter.ToInt32(data,start);
			start+=4;
		}
		/// <summary>
		/// 获取头数据的流的长度
		/// </summary>
		/// <returns></returns>
		public int GetStreamLength()
		{
			// The sum is 4+4+3 + (15+4) + (200+4) + (5+4) + 4+4+4+4+3 = 262 bytes, where the
			// trailing terms cover state, correlation, result, service type and seat.
			int bufferLen=0;
			bufferLen+=4;
			bufferLen+=4;
			bufferLen+=3;
			bufferLen+=MaxRoomIdLen+4;
			bufferLen+=MaxUserIdLen+4;
			bufferLen+=MaxRoundIdLen+4;
			bufferLen+=4;
			bufferLen+=4;
			bufferLen+=4;
			bufferLen+=4;
			bufferLen+=3;
			return bufferLen;
		}		
		/// <summary>
		/// 获取流对应的头的数据长度
		/// </summary>
		/// <returns></returns>
		public static int GetHeaderLength()
		{
			// Gives the same 262 as GetStreamLength, without needing an instance.
			int bufferLen=0;
			bufferLen+=4;
			bufferLen+=4;
			bufferLen+=3;
			bufferLen+=MaxRoomIdLen+4;
			bufferLen+=MaxUserIdLen+4;
			bufferLen+=MaxRoundIdLen+4;
			bufferLen+=4;
			bufferLen+=4;
			bufferLen+=4;
			bufferLen+=4;
			bufferLen+=3;
			return bufferLen;
		}
		/// <summary>
		/// 将头数据填充到流中
		/// </summary>
		/// <returns></returns>
		public byte[] ToStream()
		{
			//获取流的大小
			int bufferLen=GetStreamLength();
			// The array is newly created, so unused slot bytes after each ID stay zero.
			byte[] buffer=new byte[bufferLen];


			int offset=0;
			//往流中添加Token
			byte[] tokenByte=stringEncoder.GetBytesFromStr(toKen);
			for(int i=0;i<tokenByte.Length;i++)
				buffer[offset+i]=tokenByte[i];
			offset+=4;

			byte[] bodyLengthByte=BitConverter.GetBytes(MessageBodyLength);
			for(int i=0;i<bodyLengthByte.Length;i++)
				buffer[offset+i]=bodyLengthByte[i];
			offset+=4;
			//往流中添加指令名称
			byte[] serviceNameByte=stringEncoder.GetBytesFromStr(serviceName);
			for(int i=0;i<serviceNameByte.Length;i++)
				buffer[offset+i]=serviceNameByte[i];
			offset+=3;

			//往流中添加当房间ID长度
			byte[] roomIdLenByte=BitConverter.GetBytes(RoomId.Length);
			for(int i=0;i<roomIdLenByte.Length;i++)
				buffer[offset+i]=roomIdLenByte[i];
			offset+=4;

			//往流中添加房间ID
			byte[] roomIdByte=stringEncoder.GetBytesFromStr(RoomId);
			// Each ID must encode to no more than its slot width (15, 200 and 5 bytes), after
			// which the offset skips to the slot's end.
			for(int i=0;i<roomIdByte.Length;i++)
				buffer[offset+i]=roomIdByte[i];
			offset+=MaxRoomIdLen;
            
			//往流中添加学生ID长度
			byte[] userIdLenByte=BitConverter.GetBytes(UserId.Length);
			for(int i=0;i<userIdLenByte.Length;i++)
				buffer[offset+i]=userIdLenByte[i];
			offset+=4;

			//往流中添加学生ID
			byte[] userIdByte=stringEncoder.GetBytesFromStr(UserId);
			for(int i=0;i<userIdByte.Length;i++)
				buffer[offset+i]=userIdByte[i];
			offset+=MaxUserIdLen;

			//往流中添加轮次ID长度
			byte[] roundIdLenByte=BitConverter.GetBytes(RoundId.Length);
			for(int i=0;i<roundIdLenByte.Length;i++)
				buffer[offset+i]=roundIdLenByte[i];
			offset+=4;

			//往流中添加轮次ID
			byte[] roundIdByte=stringEncoder.GetBytesFromStr(RoundId);
			for(int i=0;i<roundIdByte.Length;i++)
				buffer[offset+i]=roundIdByte[i];
			offset+=MaxRoundIdLen;

			//往流中添加操作席位
			byte[] seatIdByte=stringEncoder.GetBytesFromStr(seatId);
			for(int i=0;i<seatIdByte.Length;i++)
				buffer[offset+i]=seatIdByte[i];
			offset+=3;

			//往流中添加状态类型
			byte[] stateByte=BitConverter.GetBytes(NowState);
			for(int i=0;i<stateByte.Length;i++)
				buffer[offset+i]=stateByte[i];	
			offset+=4;

			//往流中添加相关因子ID
			byte[] correlationByte=BitConverter.GetBytes(CorrelationID);
			for(int i=0;i<correlationByte.Length;i++)
				buffer[offset+i]=correlationByte[i];	
			offset+=4;

			//往流中返回值
			byte[] resultByte=BitConverter.GetBytes(Result);
			for(int i=0;i<resultByte.Length;i++)
				buffer[offset+i]=resultByte[i];	
			offset+=4;

			//往流中添加业务类型
			byte[] serviceTypeByte=BitConverter.GetBytes(ServiceType);
			for(int i=0;i<serviceTypeByte.Length;i++)
				buffer[offset+i]=serviceTypeByte[i];	
			offset+=4;

			return buffer;
		}
		public void ToStream(byte[] buff,int offset)
		{
			// The target buffer needs 262 free bytes from offset; NetMessage uses this to place
			// the header in front of the body.
			byte[] tempBuff=ToStream();
			for(int i=0;i<tempBuff.Length;i++)
				buff[offset+i]=tempBuff[i];
		}

		#region ICloneable 成员

		public object Clone()
		{
			// Built with the encoder constructor so no new CorrelationID is drawn, and the
			// original one is copied below. Error and the parsed length prefixes are not copied.
			MessageHeaderForFile header=new MessageHeaderForFile(this.stringEncoder);
			header.ToKen=this.ToKen;
			header.MessageBodyLength=this.MessageBodyLength;
			header.ServiceName=this.ServiceName;
			header.UserId=this.UserId;
			header.RoundId=this.RoundId;
			header.RoomId=this.RoomId;
			header.Result=this.Result;
			header.NowState=this.NowState;
			header.SeatId=this.SeatId;
			header.CorrelationID=this.CorrelationID;
			header.ServiceType=this.ServiceType;
			header.DelReady=this.DelReady;
			header.DelComplete=this.DelComplete;

			return header;
		}

		#endregion
	}
}
