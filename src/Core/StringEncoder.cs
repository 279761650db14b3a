/*
 * Converts strings to bytes and back with UTF-8, so the byte count can exceed the character count;
 * for example, 考 takes three bytes.
 */
using System;
using System.Text;

namespace Melroro.Valsavik.CE.Core
{
	/// <summary>
	/// StringEncoder 的摘要说明。
	/// 字符串与字节数组按UTF-8互相转换
	/// </summary>
	public class StringEncoder:IStringEncoder
	{
		public string GetStrFromStream(byte[] stream,int offset,int len)
		{
			return Encoding.UTF8.GetString(stream,offset,len);
		}

		public byte[] GetBytesFromStr(string ss)
		{
			return Encoding.UTF8.GetBytes(ss);
		}
	}
}
