// 代替品：代替厂商的 Melroro.Netsaf 库中的 Melroro.Netsaf.Exceptions.AppException（无法获得）。
using System;

namespace Melroro.Netsaf.Exceptions
{
	public class AppException:Exception
	{
		public AppException(string message):base(message)
		{
		}

		public AppException(string message,Exception inner):base(message,inner)
		{
		}
	}
}
