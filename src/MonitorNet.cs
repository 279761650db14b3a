/*
 * Holds one shared MonitorList and shows it on first access, waiting one second so the window can
 * load and set ifShow.
 */
using System.Windows.Forms;

namespace Melroro.Valsavik.CE
{
	/// <summary>
	/// MonitorNet 的摘要说明。
	/// </summary>
	public class MonitorNet
	{
		static MonitorList ml=new MonitorList();
		public MonitorNet()
		{
		}
		public static MonitorList MonitorForm
		{
			get
			{
				//多个连接同时收到第一条消息时只打开一次窗口
				lock(ml)
				{
					if(ml.ifShow==false)
					{
						ml.InvokeShow();
						System.Threading.Thread.Sleep(1000);
					}
				}
				return ml;
			}
		}
	}
}
