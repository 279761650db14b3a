/*
 * Tests the static Config class against ExamApp.config in the working directory. The fixture saves
 * the file's bytes when it is created and writes them back in Dispose. It calls ReloadXmlDoc after
 * every rewrite so that Config sees the new content. Write replaces the whole file with the given
 * appSettings plus a fixed CheckFileList.
 */
using System;
using System.IO;
using Melroro.Netsaf.Exceptions;
using Xunit;

namespace Melroro.Valsavik.CE.Tests
{
	/// <summary>
	/// 改写输出目录下的ExamApp.config，结束后放回原样
	/// </summary>
	public class ConfigTests:IDisposable
	{
		private const string file="ExamApp.config";
		/// <summary>
		/// This runs at construction, and xUnit builds a new instance for each test, so every test
		/// restores the file exactly as it found it.
		/// </summary>
		private byte[] original=File.ReadAllBytes(file);

		public void Dispose()
		{
			File.WriteAllBytes(file,original);
			Config.ReloadXmlDoc();
		}

		private static void Write(string settings)
		{
			File.WriteAllText(file,"<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<configuration>\n<appSettings>\n"+settings+"</appSettings>\n"
				+"<CheckFileList><!-- 考试数据文件 --><File Name=\"Paper.xml\" /><File Name=\"Answer.xml\" /></CheckFileList>\n</configuration>\n");
			Config.ReloadXmlDoc();
		}

		[Fact]
		public void ReadUpdateTypedPropertiesAndDataFiles()
		{
			Write("<!-- 服务器 -->\n<add key=\"SERVER_IP\" value=\"127.0.0.1\" />\n<add key=\"SERVER_PORT\" value=\"4000\" />\n<add key=\"EXAM_STATE\" value=\"2\" />\n");
			Assert.Equal("127.0.0.1",Config.Read("server_ip"));
			Assert.Equal(4000,Config.ServerPort);

			Config.ServerPort=4100;
			Config.Update("EXAM_ID","E-7");
			Assert.Equal(4100,Config.ServerPort);
			Assert.Equal("E-7",Config.ExamId);
			// Update also leaves a backup copy named with the \BackUp_ prefix, and that copy holds
			// the new value.
			Assert.Contains("key=\"EXAM_ID\" value=\"E-7\"",File.ReadAllText("\\BackUp_"+file));

			Config.ControlIsReadOnly=false;
			Assert.False(Config.ControlIsReadOnly);
			Assert.Equal("2",Config.ExamState);
			// With EXAM_STATE 2, state 3 is permitted and state 2 is not.
			Assert.True(Config.IsPermitted("3"));
			Assert.False(Config.IsPermitted("2"));
			// Data files come from the File elements of CheckFileList in document order; the
			// comment node among them is not listed.
			Assert.Equal(new object[]{"Paper.xml","Answer.xml"},Config.GetDataFiles().ToArray());
		}

		[Fact]
		public void MissingValuesFallBackToTheirDefaults()
		{
			Write("<add key=\"SERVER_IP\" value=\"127.0.0.1\" />\n<add key=\"ROOM_ID\" value=\" \" />\n<add key=\"SERVER_MAX_LINK\" value=\"many\" />\n");
			// An unknown key reads as empty. ROOM_ID holding only a space makes RoomId fall back
			// to SERVER_IP, and a missing EXAM_STATE gives -1. A non-numeric SERVER_MAX_LINK gives
			// 1000.
			Assert.Equal("",Config.Read("NO_SUCH_KEY"));
			Assert.Equal("127.0.0.1",Config.RoomId);
			Assert.Equal("-1",Config.ExamState);
			Assert.True(Config.ControlIsReadOnly);
			Assert.Equal("0",Config.ModifyButtonVisible);
			Assert.Equal(1000,Config.GetServerMaxLinkCount());
		}

		[Fact]
		public void UpdateFailsWhenTheBackupCannotBeWritten()
		{
			string backup="\\BackUp_"+file;
			//备份名是一个目录，Mono把文件复制进目录，而目录里已有同名目录：备份写不出
			File.Delete(backup);
			Directory.CreateDirectory(backup+"/"+file);
			try
			{
				// The expected result is an AppException from Update, since the backup could not
				// be written.
				Assert.Throws<AppException>(()=>Config.Update("EXAM_ID","E-8"));
			}
			finally
			{
				Directory.Delete(backup,true);
			}
		}

		[Fact]
		public void MissingFileIsAnErrorToReadAndUpdateCreatesIt()
		{
			File.Delete(file);
			Config.ReloadXmlDoc();
			// With the file gone, Read must throw exactly Exception, because Assert.Throws does
			// not accept a subtype.
			Assert.Throws<Exception>(()=>Config.Read("SERVER_IP"));

			// Update recreates the file; SeatId, which was never written, then reads as empty.
			Config.Update("SERVER_IP","127.0.0.1");
			Assert.Equal("127.0.0.1",Config.ServerIp);
			Assert.Equal("",Config.SeatId);
		}
	}
}
