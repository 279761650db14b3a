using System;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Xunit;

namespace Melroro.Valsavik.CE.Tests
{
	public class ConfigForInstallTests:IDisposable
	{
		private const string registryPath="Software\\MELRORO\\VALSAVIK";
		private string dir=Path.Combine(Path.GetTempPath(),"ce-install-"+Guid.NewGuid().ToString("N"));

		[DllImport("libc")]
		private static extern int symlink(string target,string link);

		public ConfigForInstallTests()
		{
			Directory.CreateDirectory(dir);
			using(RegistryKey key=Registry.LocalMachine.CreateSubKey(registryPath))
				key.SetValue("ClientPath",dir);
		}

		public void Dispose()
		{
			Registry.LocalMachine.DeleteSubKeyTree(registryPath);
			Directory.Delete(dir,true);
		}

		[Fact]
		public void ReadsAndUpdatesTheAppConfigThatTheRegistryNames()
		{
			string configPath=dir+"/Client";
			string appConfig=configPath+"/app.config";
			//Linux上XmlDocument.Load把\当作路径分隔符，读Client/app.config；Save写名为Client\app.config的文件：让后者指向前者
			Directory.CreateDirectory(configPath);
			Assert.Equal(0,symlink(appConfig,configPath+"\\app.config"));
			File.WriteAllText(appConfig,"<configuration><appSettings>"
				+"<add key=\"SERVER_PORT\" value=\"4100\" /><add key=\"EXAM_STATE\" value=\"\" />"
				+"<add key=\"EXAM_ID\" value=\"E1\" /><add key=\"EXAM_ID_OLD\" value=\"E0\" />"
				+"</appSettings></configuration>");

			ConfigForInstall config=new ConfigForInstall("ClientPath","/Client");
			Assert.Equal(configPath,config.ConfigPath);
			Assert.Equal(configPath+"\\Data\\Place\\",config.GetDataRoot());
			Assert.Equal(configPath+"\\Image\\",config.GetImagePath());

			Assert.Equal("4100",config.Read("server_port"));
			Assert.Equal(4100,config.GetServerPort());
			Assert.Equal("-1",config.ExamState);
			Assert.Equal(0,config.GetMonitorPort());
			Assert.Equal(1000,config.GetServerMaxLinkCount());
			Assert.Contains("key=\"MONITOR_PORT\" value=\"\"",File.ReadAllText(appConfig));

			config.Update("EXAM_ID","E2");
			config.ExamState="1";
			ConfigForInstall again=new ConfigForInstall("ClientPath","/Client");
			Assert.Equal("E2",again.ExamId);
			Assert.Equal("E2",again.Read("EXAM_ID_OLD"));
			Assert.True(again.IsPermitted("2"));
			Assert.False(again.IsPermitted("1"));

			Assert.True(ConfigForInstall.SetRegisterKeyValue("Version","3.1"));
			Assert.Equal("3.1",ConfigForInstall.GetRegisterKeyValue("Version"));
			Assert.Equal("",ConfigForInstall.GetRegisterKeyValue("Missing"));
		}
	}
}
