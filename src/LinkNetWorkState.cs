/*
 * Defines a NetMessage send callback type and the three states a connection attempt reports.
 */
using Melroro.Valsavik.CE.Core;

namespace Melroro.Valsavik.CE
{
	public delegate void AsynTcpClientSendHande(NetMessage netMessage);

	/// <summary>
	/// 网络连接状态
	/// </summary>
	public enum LinkNetWorkState
	{
		Connecting=0,
		Connected=1,
		UnConnect=2
	}
}
