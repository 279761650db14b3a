/*
 * Pairs a message header with an optional body and flattens both into one byte array, header
 * first. The body is given either as serialized bytes or as an IContract that is serialized at
 * once. Setting a body through a constructor or BodyObject also updates the header's
 * MessageBodyLength.
 */
using System;

namespace Melroro.Valsavik.CE.Core
{
	/// <summary>
	/// NetMessage 的摘要说明。
	/// </summary>
	public class NetMessage : ICloneable
	{
		private IMessageHeader header;
		private IContract bodyObject;

		private byte[] body;

		public IMessageHeader Header
		{
			get{return header;}
			set{header=value;}
		}

		public IContract BodyObject
		{
			get{return bodyObject;}
			set
			{
				bodyObject=value;
				// Header must be set first, since the new length is written into it.
				body=bodyObject.ToStream();
				header.MessageBodyLength=body.Length;
			}
		}

		public byte[] Body
		{
			get{return body;}
			set{body=value;}
		}
		public NetMessage(IMessageHeader header,IContract bodyObject)
		{
			this.header=header;
			if(bodyObject==null)
				this.header.MessageBodyLength=0;
			else
			{
				this.bodyObject=bodyObject;
				body=bodyObject.ToStream();
				header.MessageBodyLength=body.Length;
			}
		}
		public NetMessage()
		{

		}

		public NetMessage(IMessageHeader header,byte[] body)
		{
			this.header=header;
			if(body==null)
				this.header.MessageBodyLength=0;
			else
			{
				this.body=body;
				header.MessageBodyLength=body.Length;
			}
		}

		public NetMessage(IMessageHeader header)
		{
			this.header=header;
		}

		public NetMessage(string serviceName)
		{
			header=new MessageHeaderForFile(serviceName);
		}

		public NetMessage(string serviceName,IContract bodyObject)
		{
			header=new MessageHeaderForFile(serviceName);
			if(bodyObject==null)
				header.MessageBodyLength=0;
			else
			{
				this.bodyObject=bodyObject;
				body=bodyObject.ToStream();
				header.MessageBodyLength=body.Length;
			}
		
		}

		public byte[] ToStream()
		{
			if(this.bodyObject==null&&this.body==null)
				return header.ToStream();
			else
			{
				int headerLen=header.GetStreamLength();
				// The header bytes are produced before the length is reassigned below. A body set
				// through Body therefore needs a header whose MessageBodyLength already matches
				// it.
				byte[] buff=new byte[headerLen+body.Length];
				header.ToStream(buff,0);
				header.MessageBodyLength=body.Length;
				for(int i=0;i<header.MessageBodyLength;i++)
					buff[headerLen+i]=body[i];
				return buff;
			}

		}

		#region ICloneable 成员

		public object Clone()
		{
			NetMessage msg=new NetMessage();
			// The header is cloned and the body bytes are copied, while BodyObject is left null in
			// the copy.
			msg.header=(IMessageHeader)header.Clone();
			if(body!=null)
			{
				msg.Body=new byte[body.Length];
				Array.Copy(this.body,0,msg.Body,0,this.body.Length);
			}
			return msg;
		}

		#endregion
	}
}
