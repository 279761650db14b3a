/*
 * Tests the wire format of NetMessage with MessageHeaderForFile. ToStream gives a fixed-length
 * header followed by the body, and parsing that header gives back the service name, body length,
 * room, seat and token. Object bodies deserialize only for contract types. The assembly attribute
 * turns off parallel runs across this test assembly, whose classes share Config, ExamApp.config,
 * the log and ports.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using Melroro.Valsavik.CE;
using Melroro.Valsavik.CE.Core;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization=true)]

namespace Melroro.Valsavik.CE.Tests
{
	public class MessageFormatTests
	{
		[Fact]
		public void HeaderAndBodyGoToBytesAndBack()
		{
			byte[] body=Encoding.UTF8.GetBytes("考生 0001");
			NetMessage message=new NetMessage(new MessageHeaderForFile(CommuInstruction.E_LOGIN),body);
			byte[] data=message.ToStream();

			ContractHelper helper=new ContractHelper();
			IMessageHeader header=helper.ParseMessageHeader(data,0);

			Assert.Equal(helper.MessageHeaderLength+body.Length,data.Length);
			Assert.Equal(CommuInstruction.E_LOGIN,header.ServiceName);
			Assert.Equal(body.Length,header.MessageBodyLength);
			Assert.Equal(Config.RoomId,header.RoomId);
			// The header stores the seat as three digits padded with zeros on the left; for
			// example, seat 7 becomes 007.
			Assert.Equal(Config.SeatId.PadLeft(3,'0'),header.SeatId);
			Assert.True(helper.ValidateMessageToken(header));

			// Changing the byte at offset 1 makes the token check fail.
			data[1]=(byte)'#';
			Assert.False(helper.ValidateMessageToken(helper.ParseMessageHeader(data,0)));
		}

		[Fact]
		public void ObjectBodiesReadBackContractsOnly()
		{
			NetTransferFileError error=new NetTransferFileError();
			error.NetError=new IOException("磁盘已满",new UnauthorizedAccessException("只读"));
			NetMessage message=new NetMessage(new MessageHeaderForFile("808"),error);
			// The exception and its inner exception both survive the binary round trip.
			NetTransferFileError back=(NetTransferFileError)SerializeHelper.DeserializeBytes(message);
			Assert.Equal("只读",back.NetError.InnerException.Message);

			//不是契约类的消息体不还原
			message.Body=SerializeHelper.SerializeObject(new ArrayList(new object[]{"a",1}),FormatterType.BinaryF);
			// The header's body length is set to match the new body before deserializing, so only
			// the body's type can cause the failure.
			message.Header.MessageBodyLength=message.Body.Length;
			Assert.Throws<SerializationException>(()=>SerializeHelper.DeserializeBytes(message));
		}
	}
}
