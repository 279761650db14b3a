/*
 * XML and text file helpers: loading a document with errors rethrown as AppException, node lookups
 * by name, child name and attribute value, creating files with a fixed XML skeleton or given
 * content in UTF-8, big-endian UTF-16 or the system default encoding, and reading files back in
 * those encodings. Lookups return null or an empty string when nothing matches. Most create and
 * read helpers log through Log4net under "Common" and rethrow the error wrapped, so callers see
 * exceptions rather than false values.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections;
using Melroro.Netsaf.Util;
using Melroro.Netsaf.Exceptions;

namespace Melroro.Valsavik.CE
{
	/// <summary>
	/// CEXmlUtil 的摘要说明。
	/// Xml文件的处理类
	/// </summary>
	public class CEXmlUtil
	{
		/// <summary>
		/// 构造方法
		/// </summary>
		public CEXmlUtil()
		{
		}
		/// <summary>
		/// 打开Xml文档
		/// </summary>
		/// <param name="fileName">要打开的文件名</param>
		/// <returns></returns>
		public static XmlDocument OpenXmlDoc(string fileName)
		{
			// Unlike CEFileUtil.CheckAndOpenXmlFile, which returns false, this throws AppException
			// for malformed XML and for any other failure such as a missing file.
			XmlDocument xmlDoc = null;			
			FileStream stream = null;
			try
			{
				xmlDoc = new XmlDocument();
				xmlDoc.XmlResolver = null;
				stream = new FileStream(fileName,FileMode.Open,FileAccess.Read);
				xmlDoc.Load(stream);
			}
			catch (XmlException xmle)
			{
				Log4net.Error("Common","xml文件结构错误" + fileName,xmle);
				throw new AppException("xml文件结构错误" + fileName,xmle);
			}
			catch(Exception e)
			{
				Log4net.Error("Common"," 系统异常" + fileName,e);
				throw new AppException(" 系统异常" + fileName,e);
			}
			finally
			{
				if(stream != null)
					stream.Close();
			}
			return xmlDoc;
		}
		/// <summary>
		/// 根文件判断
		/// </summary>
		/// <param name="node">节点，要判断这个节点是否根</param>
		/// <param name="xmlDoc">xml文档</param>
		/// <returns></returns>
		private static bool IsRootNode(XmlNode node,XmlDocument xmlDoc)
		{
			// Only local names are compared, so any node sharing the root element's local name
			// counts as the root.
			if(node.LocalName == xmlDoc.DocumentElement.LocalName)
				return true;
			else return false;
		}
		/// <summary>
		/// 得到xml节点名称，通过带有固定property属性和固定值属性
		/// </summary>
		/// <param name="startNode">开始的XMl节点，注意：应该是子节点</param>
		/// <param name="nodeName">要查找的Xml节点的名称</param>
		/// <param name="attributeName">Xml节点的属性的名称</param>
		/// <param name="attributeValue">Xml节点的属性的值</param>
		/// <returns></returns>
		public static XmlNode GetXmlNode(XmlNode startNode,string nodeName,string attributeName,string attributeValue)
		{
			// Descends through first child elements until one is named nodeName, then returns the
			// first child of that node's parent, itself included, that has the attribute with the
			// given value, whatever its name; for <A><B x="1"/><C y="2"/></A> started at A with
			// nodeName B and y="2", the result is C.
			XmlNode tnode = null;

			if(startNode!= null)
			{
				// If the descent reaches a node whose children are only text,
				// SelectSingleNode("*") gives null and the recursion returns null.
				if(startNode.LocalName == nodeName)
				{
						XmlNode parentNode = startNode.ParentNode;
						if(parentNode != null)
						{
							//依次查找属性是否包含相应属性和属性值
							XmlNodeList childList = parentNode.ChildNodes;
							foreach(XmlNode child in childList)
							{
								XmlAttributeCollection attributes = child.Attributes;
								//注释、文本等节点没有属性
								if(attributes != null)
								foreach(XmlAttribute attr in attributes)
								{
									if(attr.LocalName == attributeName && attr.Value == attributeValue)
									{
										tnode = child;
										break;
									}
								}
								if(tnode != null)
								{
									break;
								}
							}
						}
						else
							return null;
						// Null when no sibling carries the attribute with that value.
						return tnode;
				}
				else
				{
					//如果节点名称不符，就判断该节点的第一个子元素节点
					if (startNode.HasChildNodes)
						return GetXmlNode(startNode.SelectSingleNode("*"),nodeName,attributeName,attributeValue);
					else
						return null;
				}
			}
			else
				return null;
		}
		/// <summary>
		/// 得到节点属性值
		/// </summary>
		/// <param name="node">Xml节点</param>
		/// <param name="attributeName">要查找的节点的属性名</param>
		/// <returns>属性的值</returns>
		public static string GetNodeSingleAttribute(XmlNode node,string attributeName)
		{
			// The node must have an attribute collection, as elements do; the first attribute with
			// that local name wins, and an empty string is returned when there is none.
			string value = String.Empty;
			if(node != null)
			{
				XmlAttributeCollection attributes = node.Attributes;
				foreach(XmlAttribute attr in attributes)
				{
					if(attr.LocalName == attributeName)
					{
						value = attr.Value;
						break;
					}
				}
			}
			return value;
		}
		/// <summary>
		/// 得到xml中的名称，通过带有固定property属性和固定值属性
		/// </summary>
		/// <param name="xmlDoc">xml文档对象</param>
		/// <param name="nodeName">要查找的xml节点</param>
		/// <param name="attributeName">要查找的xml节点的属性.属性值</param>
		/// <param name="attributeValue">要查找的xml节点的属性值</param>
		/// <returns></returns>
		public static XmlNode GetXmlNode(XmlDocument xmlDoc,string nodeName,string attributeName,string attributeValue)
		{
			// Searches elements with that tag name in document order and returns the first with
			// the matching attribute, or null.
			XmlNode tnode = null;
			//根据节点名称得到节点列表
			XmlNodeList nodeList = xmlDoc.GetElementsByTagName(nodeName);
			foreach(XmlNode node in nodeList)
			{
				//获取该节点的属性列表
				foreach(XmlAttribute attr in node.Attributes)
				{
					if(attr.LocalName == attributeName && attr.Value == attributeValue)
					{
						tnode = node;
						break;
					}
				}
				if(tnode != null)
				{
					break;
				}
			}
			return tnode;
		}
		/// <summary>
		/// 获得某个标签元素的节点，该节点是这个xml文档中惟一的
		/// </summary>
		/// <param name="xmlDoc">要查找的xml文件</param>
		/// <param name="nodeName">标签元素节点名称.</param>
		/// <returns>返回对应节点名的XmlNode对象</returns>
		public static XmlNode GetSingleNode(XmlDocument xmlDoc,string nodeName)
		{
			//根据节点名称得到节点列表
			return xmlDoc.GetElementsByTagName(nodeName).Item(0);
		}
		/// <summary>
		/// 获得某个节点的子节点
		/// </summary>
		/// <param name="node">节点</param>
		/// <param name="childName">要查找的节点的子节点的名称</param>
		/// <returns>对应名称的子节点对象</returns>
		public static XmlNode GetNodeChild(XmlNode node,string childName)
		{
			// Only direct children are searched; the first one with that local name is returned,
			// or null.
			XmlNode child = null;
			if(node.HasChildNodes)
			{
				XmlNodeList list = node.ChildNodes;
				foreach(XmlNode n in list)
				{
					if(n.LocalName == childName)
					{
						child = n;
						break;
					}
				}
			}
			return child;
		}
		/// <summary>
		/// 获得某个节点的子节点数组
		/// </summary>
		/// <param name="node">节点</param>
		/// <param name="childName">要查找的节点的子节点的名称</param>
		/// <returns>对应名称的子节点对象数组</returns>
		public static XmlNode[] GetNodeChildList(XmlNode node,string childName)
		{
			// Returns null when the node has no children, and an empty array when it has children
			// but none with that name.
			XmlNode[] child = null;
			ArrayList aList = null;
			if(node.HasChildNodes)
			{
				XmlNodeList list = node.ChildNodes;
				aList = new ArrayList();
				for(int i = 0;i < list.Count;i++)
				{
					if(list.Item(i).LocalName == childName)
						aList.Add(list.Item(i));
				}
				child = new XmlNode[aList.Count];
				for(int i =0; i<aList.Count;i++)
					child[i] = (XmlNode)aList[i];
			}
			return child;
		}
		/// <summary>
		/// 创建具备标准结构的XML文件
		/// </summary>
		/// <param name="fileName">文件路径名称</param>
		/// <returns>true创建成功,反之亦然.</returns>
		public static bool CreateXMLFile(string fileName)
		{
			// An existing file returns false untouched; errors in creating or writing the file
			// propagate without logging.
			if (File.Exists(fileName))
				return false;
			FileStream fs = File.Create(fileName);
			try
			{
				string filecontent = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n" + 
					"<ManageredExaminee Project=\"Melroro VALSAVIK\" Ver=\"1.0\" Generated=\"2006-02-23T09:25:03\">\n" + 
					"</ManageredExaminee>";
				// GetBytes never emits a byte order mark, so the file starts directly with the XML
				// declaration.
				byte[] content = new System.Text.UTF8Encoding(true).GetBytes(filecontent);
				fs.Write(content,0,content.Length);
				fs.Flush();
				return true;
			}
			finally
			{
				fs.Close();
			}
		}
		/// <summary>
		/// 创建文件
		/// </summary>
		/// <param name="fileName">文件路径名称</param>
		/// <param name="content">要创建的文件的内容</param>
		/// <returns></returns>
		public static bool CreateXMLFile(string fileName,string content)
		{
			// An existing file returns false untouched; the content is written as UTF-8 without a
			// byte order mark.
			if (File.Exists(fileName))
				return false;
			FileStream fs = File.Create(fileName);
			try
			{
				byte[] contentbyte = System.Text.Encoding.UTF8.GetBytes(content);
				fs.Write(contentbyte,0,contentbyte.Length);
				fs.Flush();
				fs.Close();
				return true;
			}
			catch(Exception e)
			{
				Log4net.Error("Common","创建文件出错",e);
				throw new Exception("创建文件出错",e);
			}
			finally
			{
				if(fs != null)
					fs.Close();
			}
		}
		/// <summary>
		/// 创建ASCII文件
		/// </summary>
		/// <param name="fileName">文件名称</param>
		/// <param name="content">内容</param>
		/// <returns></returns>
		public static bool CreateASCIIFile(string fileName,string content)
		{
			// An existing file is deleted and rewritten; the content is encoded as big-endian
			// UTF-16, two bytes per character, which GetContentFromASCII reads back.
			if (File.Exists(fileName))
				File.Delete(fileName);
			FileStream fs = File.Create(fileName);
			try
			{
				byte[] contentbyte = System.Text.Encoding.BigEndianUnicode.GetBytes(content);
				fs.Write(contentbyte,0,contentbyte.Length);
				fs.Flush();
				fs.Close();
				return true;
			}
			catch(Exception e)
			{
				Log4net.Error("Common","创建文件出错",e);
				throw new Exception("创建文件出错",e);
			}
			finally
			{
				if(fs != null)
					fs.Close();
			}
		}
		/// <summary>
		/// 创建默认编码格式的文件
		/// </summary>
		/// <param name="fileName">文件名称</param>
		/// <param name="content">内容</param>
		/// <returns></returns>
		public static bool CreateDefaultEncodeFile(string fileName,string content)
		{
			// Uses the system default encoding, which GetContentDefaultEncod reads back.
			if (File.Exists(fileName))
				File.Delete(fileName);
			FileStream fs = File.Create(fileName);
			try
			{
				byte[] contentbyte = System.Text.Encoding.Default.GetBytes(content);
				fs.Write(contentbyte,0,contentbyte.Length);
				fs.Flush();
				fs.Close();
				return true;
			}
			catch(Exception e)
			{
				Log4net.Error("Common","创建文件出错",e);
				throw new Exception("创建文件出错",e);
			}
			finally
			{
				if(fs != null)
					fs.Close();
			}
		}
		/// <summary>
		/// 得到Xml文件的内容
		/// </summary>
		/// <param name="filePath">文件的为路径</param>
		/// <returns>Xml文件的内容</returns>
		public static string GetContentFromXML(string filePath)
		{
			FileStream fs=null;
			try
			{
				string content = "";
				fs = new FileStream(filePath,FileMode.Open,FileAccess.Read);
				byte[] b = new byte[256];
				System.Text.UTF8Encoding temp = new System.Text.UTF8Encoding(true);
				System.Text.Decoder decoder = temp.GetDecoder();
				// The char buffer is sized by GetMaxCharCount, so the characters of any one chunk
				// always fit.
				char[] chars = new char[temp.GetMaxCharCount(b.Length)];
				int len = 0;
				// One decoder is kept across chunks, so a multi-byte character split at a 256-byte
				// boundary is completed on the next read.
				while((len=fs.Read(b,0,b.Length)) > 0)
				{
					int charCount = decoder.GetChars(b,0,len,chars,0);
					content += new string(chars,0,charCount);
				}
			
						return content;
			}
			catch(Exception e)
			{
				Log4net.Error("Common","得到文件内容失败",e);
				throw new Exception("得到文件内容失败",e);
			}
			finally
			{
				if(fs != null)
					fs.Close();
			}
		}
		/// <summary>
		/// 得到文件的内容
		/// </summary>
		/// <param name="filePath">文件的为路径</param>
		/// <returns>文件的内容</returns>
		public static string GetContentFromFile(string filePath)
		{
			FileStream fs=null;
			try
			{
				string content = "";
				fs = new FileStream(filePath,FileMode.Open,FileAccess.Read);
				// Same decoding as GetContentFromXML, with a 100 KB read buffer.
				byte[] b = new byte[102400];
				System.Text.UTF8Encoding temp = new System.Text.UTF8Encoding(true);
				System.Text.Decoder decoder = temp.GetDecoder();
				char[] chars = new char[temp.GetMaxCharCount(b.Length)];
				int len = 0;
				while((len=fs.Read(b,0,b.Length)) > 0)
				{
					int charCount = decoder.GetChars(b,0,len,chars,0);
					content += new string(chars,0,charCount);
				}
			
				return content;
			}
			catch(Exception e)
			{
				Log4net.Error("Common","得到文件内容失败",e);
				throw new Exception("得到文件内容失败",e);
			}
			finally
			{
				if(fs != null)
					fs.Close();
			}
		}
		/// <summary>
		/// 读取ASCII文件的内容
		/// </summary>
		/// <param name="filePath">文件名称</param>
		/// <returns></returns>
		public static string GetContentFromASCII(string filePath)
		{
			FileStream fs=null;
			try
			{
				string content = "";
				fs = new FileStream(filePath,FileMode.Open,FileAccess.Read);
				byte[] b = new byte[1024];
				int len = 0;
				while((len=fs.Read(b,0,b.Length)) > 0)
					content += System.Text.Encoding.BigEndianUnicode.GetString(b,0,len);
				return content;
			}
			catch(Exception e)
			{
				Log4net.Error("Common","得到文件内容失败",e);
				throw new Exception("得到文件内容失败",e);
			}
			finally
			{
				if(fs != null)
					fs.Close();
			}
		}
		/// <summary>
		/// 按默认编码格式得到文件的内容
		/// </summary>
		/// <param name="filePath">文件名称</param>
		/// <returns></returns>
		public static string GetContentDefaultEncod(string filePath)
		{
			FileStream fs=null;
			try
			{
				string content = "";
				fs = new FileStream(filePath,FileMode.Open,FileAccess.Read);
				byte[] b = new byte[1024];
				// A single decoder for the system default encoding carries partial characters
				// across the 1024-byte chunks.
				System.Text.Decoder decoder = System.Text.Encoding.Default.GetDecoder();
				char[] chars = new char[System.Text.Encoding.Default.GetMaxCharCount(b.Length)];
				int len = 0;
				while((len=fs.Read(b,0,b.Length)) > 0)
				{
					int charCount = decoder.GetChars(b,0,len,chars,0);
					content += new string(chars,0,charCount);
				}
				
				return content;
			}
			catch(Exception e)
			{
				Log4net.Error("Common","得到文件内容失败",e);
				throw new Exception("得到文件内容失败",e);
			}
			finally
			{
				if(fs != null)
					fs.Close();
			}
		}

	}
}
