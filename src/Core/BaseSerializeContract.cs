/*
 * Serializes itself whole with the binary formatter through SerializeHelper, so the length, the
 * byte array and the copy into a caller's buffer all come from serializing the current object;
 * Error travels along with it.
 */
using System;

namespace Melroro.Valsavik.CE.Core
{
	/// <summary>
	/// BaseSerializeContract 的摘要说明。
	/// 以二进制序列化自身作为消息体的对象
	/// </summary>
	[Serializable]
	public class BaseSerializeContract:IContract
	{
		private Exception error;

		public int GetStreamLength()
		{
			return SerializeHelper.GetSerializeLength(this,FormatterType.BinaryF);
		}

		public byte[] ToStream()
		{
			return SerializeHelper.SerializeObject(this,FormatterType.BinaryF);
		}

		public void ToStream(byte[] buff,int offset)
		{
			SerializeHelper.SerializeObject(this,FormatterType.BinaryF,ref buff,offset);
		}

		public Exception Error
		{
			get{return error;}
			set{error=value;}
		}
	}
}
