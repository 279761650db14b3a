/*
 * Tests the network monitor window. With IfShowMonitorForNet set to 1, two clients each send a
 * server one login, and MonitorNet.MonitorForm's ListView shows a row for each. The row of a
 * closed connection is then removed, and the first item of the first menu clears the list. The
 * setting is restored in finally.
 */
using System;
using System.Windows.Forms;
using Xunit;

namespace Melroro.Valsavik.CE.Tests
{
	public class MonitorTests
	{
		/// <summary>行在收到消息的事件之后才加入：等到行数为expected，至多10秒</summary>
		private static int Rows(ListView list,int expected)
		{
			int rows=0;
			// Items are read through Invoke because the ListView belongs to the form's UI thread;
			// the loop polls up to 100 times at 100 ms.
			for(int i=0;i<100&&(rows=(int)list.Invoke(new Func<int>(()=>list.Items.Count)))!=expected;i++)
				System.Threading.Thread.Sleep(100);
			return rows;
		}

		[Fact]
		public void MonitorWindowListsReceivedMessagesDropsEndedConnectionsAndClears()
		{
			string setting=Config.IfShowMonitorForNet;
			Config.IfShowMonitorForNet="1";
			int port=TestEvent.FreePort();
			TestEvent serverEvent=new TestEvent();
			AsynTcp server=new AsynTcp(port,serverEvent);
			server.GateServerStart("127.0.0.1");
			try
			{
				AsynTcpClient first=new AsynTcpClient("127.0.0.1",port,new TestEvent(),null);
				AsynTcpClient second=new AsynTcpClient("127.0.0.1",port,new TestEvent(),null);
				first.Start();
				second.Start();
				first.Send(TestEvent.Login("a"));
				// Waiting until the server has handled the first login before sending the second
				// keeps the two logins in order.
				serverEvent.Next();
				second.Send(TestEvent.Login("b"));
				serverEvent.Next();

				MonitorList form=MonitorNet.MonitorForm;
				Assert.True(form.ifShow);
				ListView list=(ListView)form.Controls[0];
				Assert.Equal(2,Rows(list,2));
				Assert.Equal("服收",list.Invoke(new Func<string>(()=>list.Items[0].SubItems[1].Text)));

				//连接结束，它的那一行随之移除
				first.SafeNetworkStream.Close();
				// The closed stream's hash code as text is compared with the remaining row's Tag,
				// so a row left over from that connection would fail the check.
				string ended=serverEvent.Left.Take().NetStream.GetStreamHashCode.ToString();
				Assert.Equal(1,Rows(list,1));
				Assert.NotEqual(ended,list.Invoke(new Func<object>(()=>list.Items[0].Tag)));

				list.Invoke(new MethodInvoker(()=>form.Menu.MenuItems[0].MenuItems[0].PerformClick()));
				Assert.Equal(0,Rows(list,0));
			}
			finally
			{
				server.Stop();
				Config.IfShowMonitorForNet=setting;
			}
		}
	}
}
