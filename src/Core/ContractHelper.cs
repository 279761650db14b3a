/*
 * Adapts the file-message header format to IContractHelper. Header length and parsing come from
 * MessageHeaderForFile, strings go through a UTF-8 StringEncoder, and token validation accepts
 * only MessageHeaderForFile headers carrying the fixed token; the remaining members return fixed
 * values.
 */
using System;

namespace Melroro.Valsavik.CE.Core
{
	/// <summary>
	/// ContractHelper 的摘要说明。
	/// 解析和校验MessageHeaderForFile消息头
	/// </summary>
	public class ContractHelper:IContractHelper
	{
		private IStringEncoder stringEncoder=new StringEncoder();

		public int MessageHeaderLength
		{
			get{return MessageHeaderForFile.GetHeaderLength();}
		}

		public IMessageHeader ParseMessageHeader(byte[] data,int offset)
		{
			MessageHeaderForFile header=new MessageHeaderForFile(this);
			header.FillMyself(data,offset);
			return header;
		}

		public IMessageHeader CreateMessageHeader(string userID,int serviceKey,int bodyLen,string destUserID){return null;}

		public int ServerType{get{return 0;}}

		public bool ValidateMessageToken(IMessageHeader header)
		{
			MessageHeaderForFile fileHeader=header as MessageHeaderForFile;
			// A header of any other type gives false here rather than throwing, because the
			// as-cast yields null and && stops before ToKen is read.
			return fileHeader!=null&&fileHeader.ToKen=="@$@$";
		}

		public bool IsP2PMessage(int serviceKey){return false;}

		public bool VerifyFirstMessage(NetMessage msg){return true;}

		public bool VerifyOtherMessage(NetMessage msg){return true;}

		public string GetStrFromStream(byte[] stream,int offset,int len)
		{
			return stringEncoder.GetStrFromStream(stream,offset,len);
		}

		public byte[] GetBytesFromStr(string ss)
		{
			return stringEncoder.GetBytesFromStr(ss);
		}
	}
}
