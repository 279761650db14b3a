/*
 * Resolves this machine's host name through DNS and returns its addresses as strings, either only
 * the first entry or all entries in list order.
 */
using System;
using System.Net;
using System.Collections;

namespace Melroro.Valsavik.CE
{
	/// <summary> 
	/// GetLocalIp 的摘要说明。 
	/// </summary> 

	public class GetLocal
	{
		public GetLocal()
		{}

		public static string  IP()
		{
			IPAddress[] ipa=null;
			string mystrHostName = "";
			
			try{
				mystrHostName= System.Net.Dns.GetHostName();
				IPHostEntry myIPHostEntry=System.Net.Dns.GetHostByName(mystrHostName);
				ipa=myIPHostEntry.AddressList;

			}
			catch(Exception ex){
				throw ex;
			}
			// An empty or missing address list becomes an exception here, so ipa[0] is only read
			// when at least one address exists.
			if(ipa==null||ipa.Length<1)
				throw new Exception("Unable to get local address");
			return (ipa[0].ToString());
		}

		public static ArrayList AllLocalIP()
		{
			IPAddress[] ipa=null;
			string mystrHostName = "";
			IPHostEntry myIPHostEntry;
			try{
				
				mystrHostName= System.Net.Dns.GetHostName();
				myIPHostEntry=System.Net.Dns.GetHostByName(mystrHostName);
				ipa=myIPHostEntry.AddressList;

			}
			catch(Exception ex){
				throw ex;
			}
			ArrayList al=new ArrayList();
			// There is no empty check here, so an empty address list yields an empty ArrayList.
			foreach(IPAddress tipa in ipa)
				al.Add(tipa.ToString());
			return al;
		}
	} 
} 
