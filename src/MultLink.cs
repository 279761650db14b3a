/*
 * Pairs an AsynTcpClient with a NetMessage; Send passes the message to that client.
 */
using Melroro.Valsavik.CE.Core;

namespace Melroro.Valsavik.CE
{
	/// <summary>
	/// MultLink 的摘要说明。
	/// </summary>
	public class MultLink
	{
		public AsynTcpClient Client;
		public NetMessage Message;
		public MultLink()
		{
		}
		public void Send()
		{
			Client.Send (Message);
		}
	}
}
