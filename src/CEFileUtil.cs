/*
 * Static helpers that the file transaction code relies on: loading an XML file with a success
 * flag, checking that a document's "Code" attribute matches a hash of its own content, listing Ref
 * Src values, and copying files with overwrite. Load and copy failures are reported as false and
 * written to the console or the log instead of being thrown.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections;
using System.Reflection;
using log4net;

namespace Melroro.Valsavik.CE 
{
	/// <summary>
	/// CEFileUtil 的摘要说明。
	/// CE文件的工具类
	/// </summary>
	public class CEFileUtil
	{
		/// <summary>
		/// 记录日志的log4net接口
		/// </summary>
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

	
		/// <summary>
		/// 构造方法
		/// </summary>
		public CEFileUtil()
		{
		
		}
		/// <summary>
		/// 打开文件
		/// </summary>
		/// <param name="filePath">文件的路径</param>
		/// <param name="xmlDoc">Xml文档对象</param>
		/// <returns></returns>
		public static bool CheckAndOpenXmlFile(string filePath,ref XmlDocument xmlDoc)
		{
			FileStream stream = null;
			try
			{
				// The caller's document is replaced even when loading fails, so on false it holds
				// an empty or partly loaded document.
				xmlDoc = new XmlDocument();
				// With no resolver, DTDs and external entities referenced by the file are not
				// fetched.
				xmlDoc.XmlResolver = null;
				stream = new FileStream(filePath,FileMode.Open,FileAccess.Read);
				xmlDoc.Load(stream);
			}
			catch (XmlException xmle)
			{
				System.Console.Write(xmle.ToString()+" "+filePath);
				return false;
			}
			catch(Exception e)
			{
				System.Console.Write(e.ToString()+" "+filePath);
				return false;
			}
			finally
			{
				// The stream is closed on every path, including both failure returns.
				if(stream != null)
					stream.Close();
			}
			return true;
		}
		/// <summary>
		/// 打开加密Xml文档
		/// </summary>
		/// <param name="filePath">要打开的文件路径</param>
		/// <param name="xmlDoc">Xml文档对象</param>
		/// <returns></returns>
		public static bool CheckAndOpenEncryXmlFile(string filePath,ref XmlDocument xmlDoc)
		{
			return true;
		}
		/// <summary>
		/// 获得Ref标签中Src属性的文件名列表
		/// </summary>
		/// <param name="doc">Xml的文档对象</param>
		/// <returns>Ref标签中Src属性的文件名列表</returns>
		public static ArrayList GetRefList(XmlDocument doc)
		{
			// Returns an empty list for a null document; every Ref element at any depth adds one
			// entry, and a Ref without Src adds an empty string.
			ArrayList list = new ArrayList();
			if(doc != null)
			{
				XmlNodeList nodeList = doc.SelectNodes("//Ref");
				if(nodeList != null)
				{
					String fileName;
					foreach(XmlNode node in nodeList)
					{
						//获取ref的Src属性
						fileName = CEXmlUtil.GetNodeSingleAttribute(node,"Src");
						list.Add(fileName);
					}
				}
			}
			return list;
		}
		/// <summary>
		/// 检查文件是否存在	
		/// </summary>
		/// <param name="filePath">文件的路径</param>
		/// <returns>true表示文件存在,反之亦然.</returns>
		public static bool FileExist(string filePath)
		{
			// Only the empty string is rejected here; null goes on to File.Exists, which returns
			// false for it.
			if(filePath == String.Empty)
			{
				return false;
			}
			else
			{
				try
				{
					if(File.Exists(filePath))
						return true;
					else
						return false;
				}
				catch(Exception e)
				{
					log.Error("检查文件是否存在时出错" + filePath,e);
					return false;
				}
			}
		}
		/// <summary>
		/// 检查Xml文件是否完整
		/// </summary>
		/// <param name="xmlDoc">要检查的xml文档</param>
		/// <returns>true表示检查完整，false表示检查出错</returns>
		public static bool CheckXmlFileComplete(XmlDocument xmlDoc)
		{
			// The stored Code is compared with the hash of InnerXml taken while Code is blank, so
			// a document passes when Code holds the decimal text of that hash; without a Code
			// attribute oldCode is empty and the check fails.
			XmlNode element = xmlDoc.DocumentElement;
			if(element != null)
			{
				String oldCode = CEXmlUtil.GetNodeSingleAttribute(element,"Code");
				XmlAttributeCollection attributes = element.Attributes;
				foreach(XmlAttribute attr in attributes)
				{
					if(attr.LocalName == "Code")
					{
						attr.Value = String.Empty;
						break;
					}
				}
				String newCode = xmlDoc.InnerXml.GetHashCode().ToString();
				// The original Code is put back only on a match; after a mismatch the in-memory
				// document keeps an empty Code.
				if(oldCode == newCode)
				{
					foreach(XmlAttribute attr in attributes)
					{
						if(attr.LocalName == "Code")
						{
							attr.Value =oldCode;
							break;
						}
					}
					return true;
				}
				else return false;
			}
			return false;
		}
		/// <summary>
		/// 校验检查码是否正确,
		/// </summary>
		/// <param name="xmlDoc">要检查的xml文档</param>
		/// <param name="code">检查码</param>
		/// <returns>true检查码正确,false检查码错误</returns>
		public static bool CheckWriteCorrect(XmlDocument xmlDoc,string code)
		{
			XmlNode element = xmlDoc.DocumentElement;
			if(element != null)
			{
				// A null or empty code passes without any content check; otherwise the document
				// must pass CheckXmlFileComplete and its Code must equal the given code.
				if(code == null || String.Empty == code)
					return true;
				else if(CheckXmlFileComplete(xmlDoc))
				{
					String xmlCode = CEXmlUtil.GetNodeSingleAttribute(element,"Code");
					if(xmlCode == code)
						return true;
					else return false;
				}
				else return false;
			}
			return false;
		}
		/// <summary>
		/// 拷贝文件
		/// </summary>
		/// <param name="sourceFile">源文件</param>
		/// <param name="targtFile">目标文件</param>
		/// <returns>拷贝文件是否成功</returns>
		public static bool CopyFile(string sourceFile,string targtFile)
		{
			// A missing source returns false; both branches below copy with overwrite, and any
			// exception is printed and returns false.
			if (!File.Exists(sourceFile))
				return false;
			if(File.Exists(targtFile))
			{
				//如果目标文件存在，直接覆盖
				try
				{
					File.Copy(sourceFile,targtFile,true);
				}
				catch(Exception ex)
				{
					Console.WriteLine(ex.ToString());
					return false;
				}
			}
			else
			{
				try
				{
					File.Copy(sourceFile,targtFile,true);
				}
				catch(Exception ex)
				{
					Console.WriteLine(ex.ToString());
					return false;
				}
			}
			return true;


			
		}

  }
}
