/*
 * Runs the example program under mono as a separate process, passing a student ID and a 3333-byte
 * temporary file. It checks the exit code and the printed lines for connection, login reply,
 * received file and server stop. Config.ServerPort is switched to a free port before the start and
 * restored in finally, along with deleting the file.
 */
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Melroro.Valsavik.CE.Tests
{
	public class ExampleTests
	{
		[Fact]
		public void ExampleLogsInSendsAFileAndStopsTheServerInItsOwnProcess()
		{
			int port=Config.ServerPort;
			string file=Path.GetTempFileName();
			File.WriteAllBytes(file,new byte[3333]);
			Config.ServerPort=TestEvent.FreePort();
			try
			{
				ProcessStartInfo start=new ProcessStartInfo("mono","Melroro.Valsavik.CE.Example.exe student-0001 "+file);
				start.UseShellExecute=false;
				start.RedirectStandardOutput=true;
				start.RedirectStandardError=true;
				using(Process example=Process.Start(start))
				{
					string output=example.StandardOutput.ReadToEnd();
					string error=example.StandardError.ReadToEnd();
					Assert.True(example.WaitForExit(60000));
					//Stop()之后进程照常结束
					Assert.True(example.ExitCode==0,output+error);
					Assert.Contains("client Connected",output);
					Assert.Contains("reply 107: 欢迎 student-0001",output);
					Assert.Contains(Path.GetFullPath("received.bin")+", 3333 bytes",output);
					Assert.Contains("server stopped",output);
				}
			}
			finally
			{
				Config.ServerPort=port;
				File.Delete(file);
			}
		}
	}
}
