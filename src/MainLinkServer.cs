/*
 * Opens a fresh AsynTcpClient for each call and sends one message.
 */
using Melroro.Valsavik.CE.Core;

namespace Melroro.Valsavik.CE
{
	/// <summary>
	/// MainLinkServer 的摘要说明。
	/// </summary>
	public class MainLinkServer
	{
		public MainLinkServer()
		{
		}
		/// <summary>
		/// The returned state tells callers whether the message went out; nothing is sent unless
		/// Start returned Connected.
		/// </summary>
		public static LinkNetWorkState SendMessage(string serverIp,int port, ICommunicationEvent clientEvent, object sender, NetMessage message)
		{
			AsynTcpClient client = new AsynTcpClient (serverIp, port, clientEvent, sender);
			LinkNetWorkState state =client.Start ();
			if (state == LinkNetWorkState.Connected) {
				client.Send (message);
			}
			return state;
		}
		public static LinkNetWorkState SendMessage(string serverIp,int port, ICommunicationEvent clientEvent,NetMessage message)
		{
			return SendMessage (serverIp, port, clientEvent, null, message);
		}
	}
}
