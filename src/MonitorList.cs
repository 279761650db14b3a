/*
 * A WinForms window that lists network contexts, one row per stream, newest first. Other threads
 * add or remove rows through InvokeContextKey and InvokeRemoveContextKey, which marshal onto the
 * list view's thread. Rows are matched by the stream hash code stored in each item's Tag.
 * InvokeShow opens the window modally on its own background thread, and ifShow tracks whether it
 * is open.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Melroro.Valsavik.CE.Core;

namespace Melroro.Valsavik.CE
{
	public delegate System.Windows.Forms.DialogResult ExceuteMethod();
	public delegate void InsertContextKeyHandle(string direction,ContextKey key);
	/// <summary>
	/// MonitorList 的摘要说明。
	/// </summary>
	public class MonitorList : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ListView listView1;
		private System.Windows.Forms.ColumnHeader columnHeaderDirection;
		private System.Windows.Forms.ColumnHeader columnHeaderName;
		private System.Windows.Forms.ColumnHeader columnHeaderSize;
		private System.Windows.Forms.ColumnHeader columnHeaderTime;
		private System.Windows.Forms.ColumnHeader columnHeaderIp;
		private System.Windows.Forms.ColumnHeader columnHeaderType;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem2;
		/// <summary>
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.Container components = null;
		public InsertContextKeyHandle InsertContextKeyEvent;
		public InsertContextKeyHandle RemoveContextKeyEvent;
		private System.Windows.Forms.ColumnHeader columnHeaderCode;
		private ExceuteMethod ExceuteMethodShow;
		public MonitorList()
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();
			// The delegates are created once so that Invoke can run the add and remove methods on
			// the list view's thread.
			InsertContextKeyEvent=new InsertContextKeyHandle(AddContextKey);
			RemoveContextKeyEvent=new InsertContextKeyHandle(RemoveContextKey);
			// ShowDialog is bound through a delegate so the background thread can run it as a
			// modal message loop.
			ExceuteMethodShow=new ExceuteMethod(base.ShowDialog);
		}
		public void InvokeContextKey(string direction,ContextKey key)
		{
			// Control.Invoke blocks the calling thread until the row has been added on the UI
			// thread.
			this.listView1.Invoke(this.InsertContextKeyEvent,new object[] { direction,key});
		}
		public void InvokeRemoveContextKey(string direction,ContextKey key)
		{
			this.listView1.Invoke(this.RemoveContextKeyEvent,new object[] { direction,key});

		}

		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		public void AddContextKey(string direction,ContextKey key)
		{
			lock(this.listView1)
			{
				// The cell order matches the column order: code, direction, type, name, size, IP,
				// time.
				string[] sitem=new string[]{key.NetStream.GetStreamHashCode.ToString(),
											   direction,
											   key.NetMessage.Header.ServiceType.ToString(),
											   key.NetMessage.Header.ServiceName,
											   key.NetMessage.Header.MessageBodyLength.ToString(),key.IP,
											   key.ReciveOverTime.ToString()
										   };
				ListViewItem lviItem=new ListViewItem(sitem);
				// The hash code in Tag is the only key RemoveContextKey uses to find this row
				// again.
				lviItem.Tag=key.NetStream.GetStreamHashCode.ToString();
				this.listView1.Items.Insert(0,lviItem);
			}
		}
		public void RemoveContextKey(string direction,ContextKey key)
		{
			lock(this.listView1)
			{
				foreach(ListViewItem lvo in this.listView1.Items)
				{
					// Only the first matching row is removed, and the break also stops the
					// enumeration right after the collection changes.
					if(lvo.Tag.ToString()==key.NetStream.GetStreamHashCode.ToString())
					{
						this.listView1.Items.Remove(lvo);
						break;
					}
				}
			}

		}
		/// <summary>
		/// Set true on Load and false on Closing; MonitorNet reads it to decide whether to show the
		/// window.
		/// </summary>
		public bool ifShow=false;
		public void InvokeShow()
		{
			//窗口在自己的线程上打开，不占线程池：收消息的回调都在线程池上
			System.Threading.Thread showThread=new System.Threading.Thread(new System.Threading.ThreadStart(this.ExceuteShow));
			// A background thread does not keep the process alive once the foreground threads end.
			showThread.IsBackground=true;
			showThread.Start();
		}
		private void ExceuteShow()
		{
			this.ExceuteMethodShow();
		}

		#region Windows 窗体设计器生成的代码
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			this.listView1 = new System.Windows.Forms.ListView();
			this.columnHeaderDirection = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderType = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderName = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderSize = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderIp = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderTime = new System.Windows.Forms.ColumnHeader();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.columnHeaderCode = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
			// 
			// listView1
			// 
			this.listView1.BackColor = System.Drawing.SystemColors.InactiveCaptionText;
			this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						this.columnHeaderCode,
																						this.columnHeaderDirection,
																						this.columnHeaderType,
																						this.columnHeaderName,
																						this.columnHeaderSize,
																						this.columnHeaderIp,
																						this.columnHeaderTime});
			this.listView1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listView1.Location = new System.Drawing.Point(0, 0);
			this.listView1.Name = "listView1";
			this.listView1.Size = new System.Drawing.Size(592, 406);
			this.listView1.TabIndex = 0;
			this.listView1.View = System.Windows.Forms.View.Details;
			this.listView1.SelectedIndexChanged += new System.EventHandler(this.listView1_SelectedIndexChanged);
			// 
			// columnHeaderDirection
			// 
			this.columnHeaderDirection.Text = "方向";
			this.columnHeaderDirection.Width = 47;
			// 
			// columnHeaderType
			// 
			this.columnHeaderType.Text = "类型";
			// 
			// columnHeaderName
			// 
			this.columnHeaderName.Text = "名称";
			this.columnHeaderName.Width = 68;
			// 
			// columnHeaderSize
			// 
			this.columnHeaderSize.Text = "大小";
			this.columnHeaderSize.Width = 86;
			// 
			// columnHeaderIp
			// 
			this.columnHeaderIp.Text = "Ip地址";
			this.columnHeaderIp.Width = 137;
			// 
			// columnHeaderTime
			// 
			this.columnHeaderTime.Text = "时间";
			this.columnHeaderTime.Width = 138;
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuItem1});
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 0;
			this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuItem2});
			this.menuItem1.Text = "操作";
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 0;
			this.menuItem2.Text = "清空";
			this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
			// 
			// columnHeaderCode
			// 
			this.columnHeaderCode.Text = "编号";
			// 
			// MonitorList
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(592, 406);
			this.Controls.Add(this.listView1);
			this.Menu = this.mainMenu1;
			this.Name = "MonitorList";
			this.Text = "指令传递监视列表";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.MonitorList_Closing);
			this.Load += new System.EventHandler(this.MonitorList_Load);
			this.ResumeLayout(false);

		}
		#endregion

		private void listView1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
		
		}

		private void MonitorList_Load(object sender, System.EventArgs e)
		{
			ifShow=true;
		}

		private void MonitorList_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			ifShow=false;
		}

		private void menuItem2_Click(object sender, System.EventArgs e)
		{
			this.listView1.Items.Clear();
		}
	}
}
