/*
 * Tests CEFileTransaction. Submit copies each file named in a Hashtable to its backup, and
 * Rollback copies the backup back over the file. FilesCheck takes a list of files that WriteCoded
 * gave a content-derived Code attribute, and it restores the main file or refreshes the backup,
 * whichever is bad. Dispose deletes the fixed main and backup names after each test.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading;
using System.Xml;
using Xunit;

namespace Melroro.Valsavik.CE.Tests
{
	/// <summary>
	/// 备份文件名为 目录+"\\BackUp_"+文件名：文件放在当前目录下，备份即为"\BackUp_"开头的文件
	/// </summary>
	public class FileTransactionTests:IDisposable
	{
		private const string main="tx_paper.xml";
		private const string backup="\\BackUp_tx_paper.xml";

		public void Dispose()
		{
			File.Delete(main);
			File.Delete(backup);
		}

		/// <summary>写入带正确校验码Code的XML文件</summary>
		internal static string WriteCoded(string path,string inner)
		{
			XmlDocument doc=new XmlDocument();
			doc.LoadXml("<Exam Code=\"\">"+inner+"</Exam>");
			// The hash is taken while Code is still empty and only then stored into Code, so
			// reproducing it means blanking Code first.
			string code=doc.InnerXml.GetHashCode().ToString();
			doc.DocumentElement.SetAttribute("Code",code);
			File.WriteAllText(path,doc.InnerXml);
			return code;
		}

		[Fact]
		public void SubmitBacksUpAndRollbackRestores()
		{
			Hashtable files=new Hashtable();
			// Keys are file paths, and each path maps to its own ReaderWriterLock.
			files.Add(main,new ReaderWriterLock());
			File.WriteAllText(main,"第一版");
			Assert.True(CEFileTransaction.Submit(files));
			Assert.Equal("第一版",File.ReadAllText(backup));

			File.WriteAllText(main,"第二版");
			// Rollback overwrites the changed main file with the copy that Submit took.
			Assert.True(CEFileTransaction.Rollback(files));
			Assert.Equal("第一版",File.ReadAllText(main));
		}

		[Fact]
		public void SubmitAndRollbackReportAFileTheyCannotCopy()
		{
			//备份文件名超出文件名长度的限制，写不出备份
			string longName=new string('x',250)+".xml";
			Hashtable files=new Hashtable();
			files.Add(longName,new ReaderWriterLock());
			File.WriteAllText(longName,"第一版");
			try
			{
				Assert.False(CEFileTransaction.Submit(files));
			}
			finally
			{
				File.Delete(longName);
			}

			//主文件所在的目录不存在，恢复不了主文件
			files=new Hashtable();
			// For the key missing/tx_paper.xml, the backup is missing + \BackUp_tx_paper.xml, and
			// the next line creates it. The directory missing does not exist, so copying back to
			// the main path fails.
			files.Add("missing/"+main,new ReaderWriterLock());
			File.WriteAllText("missing"+backup,"第一版");
			try
			{
				Assert.False(CEFileTransaction.Rollback(files));
			}
			finally
			{
				File.Delete("missing"+backup);
			}
		}

		[Fact]
		public void FilesCheckWritesRestoresAndRefreshesBackups()
		{
			ArrayList files=new ArrayList();
			files.Add(main);
			WriteCoded(main,"<Answer No=\"1\">A</Answer>");
			string good=File.ReadAllText(main);

			//没有备份：写出备份
			Assert.True(CEFileTransaction.FilesCheck(files));
			Assert.Equal(good,File.ReadAllText(backup));

			//主文件被改动，校验码不符：从备份恢复
			File.WriteAllText(main,good.Replace(">A<",">B<"));
			Assert.True(CEFileTransaction.FilesCheck(files));
			Assert.Equal(good,File.ReadAllText(main));

			//备份损坏：从主文件刷新
			File.WriteAllText(backup,"<Exam");
			Assert.True(CEFileTransaction.FilesCheck(files));
			Assert.Equal(good,File.ReadAllText(backup));

			// An empty list gives false rather than an empty success.
			Assert.False(CEFileTransaction.FilesCheck(new ArrayList()));
		}
	}
}
