/*
 * Tests the XML and file helpers against files in a temporary directory: node lookup by name and
 * attribute, reference collection, write-code checks, creating and reading files in several
 * encodings, copying, and malformed XML. xUnit builds a new instance for each test, so each test
 * gets its own directory, created in the constructor and deleted recursively in Dispose.
 */
using System;
using System.IO;
using System.Xml;
using Melroro.Netsaf.Exceptions;
using Xunit;

namespace Melroro.Valsavik.CE.Tests
{
	public class XmlUtilTests:IDisposable
	{
		/// <summary>
		/// The "N" format gives 32 hex digits without hyphens, so each test instance gets its own
		/// folder name.
		/// </summary>
		private string dir=Path.Combine(Path.GetTempPath(),"ce-xml-"+Guid.NewGuid().ToString("N"));

		public XmlUtilTests()
		{
			Directory.CreateDirectory(dir);
		}

		public void Dispose()
		{
			// The recursive flag is needed because the tests leave files in the folder.
			Directory.Delete(dir,true);
		}

		[Fact]
		public void FindsNodesAndChecksTheCode()
		{
			string path=Path.Combine(dir,"paper.xml");
			// The returned code is checked later by CheckWriteCorrect. The second Paper has no
			// Question children.
			string code=FileTransactionTests.WriteCoded(path,"<!-- 试卷 --><Paper Id=\"P1\"><Question No=\"1\" /><Question No=\"2\" /><Ref Src=\"a.jpg\" /></Paper>"
				+"<!-- 第二套 --><Paper Id=\"P2\"><Ref Src=\"b.jpg\" /></Paper>");
			XmlDocument doc=CEXmlUtil.OpenXmlDoc(path);

			Assert.Equal("P2",CEXmlUtil.GetNodeSingleAttribute(CEXmlUtil.GetXmlNode(doc,"Paper","Id","P2"),"Id"));
			// The same lookup is expected to work from the document or from its root element.
			Assert.Equal("P2",CEXmlUtil.GetNodeSingleAttribute(CEXmlUtil.GetXmlNode(doc.DocumentElement,"Paper","Id","P2"),"Id"));
			Assert.Null(CEXmlUtil.GetXmlNode(doc,"Paper","Id","P3"));
			// The first Paper is P1, so the Question results below come only from P1.
			XmlNode first=CEXmlUtil.GetSingleNode(doc,"Paper");
			Assert.Equal("1",CEXmlUtil.GetNodeSingleAttribute(CEXmlUtil.GetNodeChild(first,"Question"),"No"));
			Assert.Equal(2,CEXmlUtil.GetNodeChildList(first,"Question").Length);
			// References from both papers are collected in document order.
			Assert.Equal(new object[]{"a.jpg","b.jpg"},CEFileUtil.GetRefList(doc).ToArray());

			Assert.True(CEFileUtil.CheckAndOpenXmlFile(path,ref doc));
			Assert.True(CEFileUtil.CheckWriteCorrect(doc,code));
			// Adding "1" in front makes the code differ, so the check must fail.
			Assert.False(CEFileUtil.CheckWriteCorrect(doc,"1"+code));
		}

		[Fact]
		public void CreatesFilesInEachEncodingAndCopiesThem()
		{
			string content="<?xml version=\"1.0\" encoding=\"UTF-8\"?><考生 姓名=\"张三\" />";
			string utf8=Path.Combine(dir,"utf8.xml");
			Assert.True(CEXmlUtil.CreateXMLFile(utf8,content));
			// Creating a file at a path that already exists returns false.
			Assert.False(CEXmlUtil.CreateXMLFile(utf8,content));
			Assert.Equal(content,CEXmlUtil.GetContentFromXML(utf8));
			Assert.Equal(content,CEXmlUtil.GetContentFromFile(utf8));

			string unicode=Path.Combine(dir,"unicode.txt");
			CEXmlUtil.CreateASCIIFile(unicode,"第一行\n第二行");
			Assert.Equal("第一行\n第二行",CEXmlUtil.GetContentFromASCII(unicode));

			string plain=Path.Combine(dir,"default.txt");
			CEXmlUtil.CreateDefaultEncodeFile(plain,"Room 101");
			Assert.Equal("Room 101",CEXmlUtil.GetContentDefaultEncod(plain));

			string standard=Path.Combine(dir,"standard.xml");
			Assert.True(CEXmlUtil.CreateXMLFile(standard));
			Assert.Equal("ManageredExaminee",CEXmlUtil.OpenXmlDoc(standard).DocumentElement.Name);

			string copy=Path.Combine(dir,"copy.xml");
			Assert.True(CEFileUtil.CopyFile(utf8,copy));
			Assert.True(CEFileUtil.FileExist(copy));
			Assert.Equal(content,CEXmlUtil.GetContentFromXML(copy));
			Assert.False(CEFileUtil.CopyFile(Path.Combine(dir,"missing.xml"),copy));
			Assert.False(CEFileUtil.FileExist(""));
		}

		[Fact]
		public void BrokenXmlIsAnAppExceptionAndFailsTheCheck()
		{
			string path=Path.Combine(dir,"broken.xml");
			File.WriteAllText(path,"<Exam><Paper></Exam>");
			Assert.Throws<AppException>(()=>CEXmlUtil.OpenXmlDoc(path));
			XmlDocument doc=null;
			// The document starts as null, and the check reports false instead of throwing.
			Assert.False(CEFileUtil.CheckAndOpenXmlFile(path,ref doc));
		}
	}
}
