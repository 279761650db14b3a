/*
 * Tests ConfigForInstall against a temporary directory. The constructor stores that directory in
 * HKLM as the value ClientPath under a fixed key, and Dispose deletes the key tree and the
 * directory, so the test needs write access to HKLM. The test checks that app.config is found
 * under the registry path plus the suffix, and it checks the derived paths, case-insensitive reads
 * and defaults for empty or absent keys. It also checks that updates persist across instances.
 */
using System;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace Melroro.Valsavik.CE.Tests
{
	public class ConfigForInstallTests:IDisposable
	{
		private const string registryPath="Software\\MELRORO\\VALSAVIK";
		private string dir=Path.Combine(Path.GetTempPath(),"ce-install-"+Guid.NewGuid().ToString("N"));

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
			//app.config还不存在：Update不写，Read出错；文件建好之后照常读写
			ConfigForInstall config=new ConfigForInstall("ClientPath","/Client");
			config.Update("EXAM_ID","E9");
			Assert.ThrowsAny<IOException>(()=>config.Read("SERVER_PORT"));
			Directory.CreateDirectory(configPath);
			File.WriteAllText(appConfig,"<configuration><appSettings><!-- 服务器 -->"
				+"<add key=\"SERVER_PORT\" value=\"4100\" /><add key=\"EXAM_STATE\" value=\"\" />"
				+"<add key=\"EXAM_ID\" value=\"E1\" /><add key=\"EXAM_ID_OLD\" value=\"E0\" />"
				+"</appSettings></configuration>");

			Assert.Equal(configPath,config.ConfigPath);
			// The derived paths append backslash-separated parts to ConfigPath; for example,
			// dir/Client gives dir/Client\Data\Place\.
			Assert.Equal(configPath+"\\Data\\Place\\",config.GetDataRoot());
			Assert.Equal(configPath+"\\Image\\",config.GetImagePath());

			Assert.Equal("4100",config.Read("server_port"));
			Assert.Equal(4100,config.GetServerPort());
			// EXAM_STATE is present but empty, and the property reports -1 for it.
			Assert.Equal("-1",config.ExamState);
			Assert.Equal(0,config.GetMonitorPort());
			Assert.Equal(1000,config.GetServerMaxLinkCount());
			// Reading the absent MONITOR_PORT gives 0 and also leaves a MONITOR_PORT entry with an
			// empty value in the file.
			Assert.Contains("key=\"MONITOR_PORT\" value=\"\"",File.ReadAllText(appConfig));

			config.ExamState="1";
			// One instance writes EXAM_ID and a third instance reads it back, so the value travels
			// through the file and not through instance state.
			new ConfigForInstall("ClientPath","/Client").Update("EXAM_ID","E2");
			Assert.Contains("key=\"EXAM_ID\" value=\"E2\"",File.ReadAllText(appConfig));
			ConfigForInstall again=new ConfigForInstall("ClientPath","/Client");
			Assert.Equal("E2",again.ExamId);
			Assert.Equal("E0",again.Read("EXAM_ID_OLD"));
			// After ExamState was set to 1, state 2 is permitted and state 1 is not.
			Assert.True(again.IsPermitted("2"));
			Assert.False(again.IsPermitted("1"));

			Assert.True(ConfigForInstall.SetRegisterKeyValue("Version","3.1"));
			Assert.Equal("3.1",ConfigForInstall.GetRegisterKeyValue("Version"));
			// A registry value that does not exist reads as an empty string, not null.
			Assert.Equal("",ConfigForInstall.GetRegisterKeyValue("Missing"));
		}
	}
}
