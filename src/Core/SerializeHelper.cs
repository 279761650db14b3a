/*
 * Turns objects into bytes and back with BinaryFormatter, or with SoapFormatter for any
 * FormatterType other than BinaryF. Deserialization installs ContractBinder, which resolves only
 * types assignable to IContract or Exception and throws SerializationException for any other.
 * Serialization uses no binder.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Soap;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
namespace Melroro.Valsavik.CE.Core
{
	public sealed class SerializeHelper
	{
		public static object DeserializeBytes(byte[] buff,int index,int count,FormatterType formatter_type)
		{
			IFormatter formatter;
			if (formatter_type==FormatterType.BinaryF) 
				formatter=  new BinaryFormatter ();
			else
				formatter=  new SoapFormatter  ();
			//只还原消息体的契约类和其中的异常
			formatter.Binder=new ContractBinder();

			MemoryStream stream=new MemoryStream(buff,index,count);
			object obj=formatter.Deserialize(stream);
			stream.Close();
			return obj;
		}


		public static object DeserializeBytes(NetMessage netMessage)
		{
			
			// The header's body length is used as the count, so Body must hold at least that many
			// bytes; this overload always uses the binary formatter.
			return DeserializeBytes(netMessage.Body,0,netMessage.Header.MessageBodyLength,FormatterType.BinaryF);
		}

		public static int GetSerializeLength(object obj, FormatterType formatter_type)
		{
			IFormatter formatter;
			if (formatter_type==FormatterType.BinaryF) 
				formatter=  new BinaryFormatter ();
			else
				formatter=  new SoapFormatter  ();

			MemoryStream stream=new MemoryStream();
			// The length is found by serializing the whole object once.
			formatter.Serialize(stream,obj);
			int len=(int)stream.Length;
			stream.Close();
			return len;
		}
		
		/// <summary>
		///序列化一个实体类为byte []
		/// </summary>
		/// <param name="obj">要被序列化的实体</param>
		/// <param name="formatter_type">类型为 Soap 或者 Binary</param>
		/// <returns>序列化完成后的字节集</returns>
		public static byte[] SerializeObject(object obj, FormatterType formatter_type)
		{
			IFormatter formatter;
			if (formatter_type==FormatterType.BinaryF) 
				formatter=  new BinaryFormatter ();
			else
				formatter=  new SoapFormatter  ();

			MemoryStream stream=new MemoryStream();
			formatter.Serialize(stream,obj);
			byte[] body=stream.ToArray();
			stream.Close();
			return body;
		}
		public static void SerializeObject(object obj,FormatterType formatter_type,ref byte[] buff,int offset)
		{
			// The ref parameter is never reassigned, so the caller's buffer must already have room
			// from offset.
			byte[] tempBuff=SerializeObject(obj,formatter_type);
			for(int i=0;i<tempBuff.Length;i++)
				buff[offset+i]=tempBuff[i];
		
		}

		/// <summary>
		/// 反序列化时只允许IContract契约类和异常类，其余类型一律拒绝
		/// </summary>
		private sealed class ContractBinder:SerializationBinder
		{
			public override Type BindToType(string assemblyName,string typeName)
			{
				// A type that cannot be loaded yields null and is rejected in the same way as a
				// disallowed one.
				Type type=Type.GetType(typeName+", "+assemblyName);
				if(type==null||!(typeof(IContract).IsAssignableFrom(type)||typeof(Exception).IsAssignableFrom(type)))
					throw new SerializationException("消息体中不允许的类型:"+typeName);
				return type;
			}
		}
	}
}
