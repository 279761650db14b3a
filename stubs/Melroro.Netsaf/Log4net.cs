// 代替品：代替厂商的 Melroro.Netsaf 库中的 Melroro.Netsaf.Util.Log4net（无法获得），转交给 log4net 记录日志。
using System;
using log4net;

namespace Melroro.Netsaf.Util
{
	public class Log4net
	{
		public static void Error(string module,string message)
		{
			LogManager.GetLogger(module).Error(message);
		}

		public static void Error(string module,string message,Exception exception)
		{
			LogManager.GetLogger(module).Error(message,exception);
		}
	}
}
