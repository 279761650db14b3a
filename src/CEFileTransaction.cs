/*
 * Keeps every managed file paired with a backup copy named "BackUp_" plus the file name in the
 * same directory. Submit copies each listed file onto its backup and Rollback copies each backup
 * back, both under the ReaderWriterLock stored as that path's Hashtable value, with up to three
 * copy attempts half a second apart. FilesCheck checks a list of XML files: if any main file fails
 * to load or fails CEFileUtil.CheckXmlFileComplete, all mains are restored from backups; otherwise
 * missing backups are created, and if any backup is damaged, all backups are rewritten from the
 * mains. All copies go through CEFileUtil.CopyFile.
 */
using System;
using System.Collections;
using System.Threading;
using System.IO;
using System.Reflection;
using System.Xml;
using log4net;

namespace Melroro.Valsavik.CE 
{
	/// <summary>
	/// CEFileTransaction 的摘要说明。
	/// 处理文件事务类
	/// </summary>
	public class CEFileTransaction
	{
		/// <summary>
		/// 记录日志的log4net接口
		/// </summary>
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// 构造方法
		/// </summary>
		public CEFileTransaction()
		{
		}
		/// <summary>
		///  提交事务
		/// </summary>
		/// <param name="fileList">需提交的文件列表</param>
		/// <returns></returns>
		public static bool Submit(Hashtable fileList)
		{
			// A null or empty table returns false, so an empty commit counts as a failure.
			if (fileList != null && fileList.Count > 0)
			{
				// Each value is looked up by the key's string form and cast to ReaderWriterLock; a
				// value of another type throws outside the try.
				foreach(Object key in fileList.Keys)
				{
					int  i = 0;
					String fileName = key.ToString();
					ReaderWriterLock rwLock = (ReaderWriterLock)fileList[fileName];
					// An empty name or a missing lock stops the loop and returns false, leaving
					// files already processed copied.
					if ((fileName != null) && (fileName != String.Empty)&& (rwLock!=null))
					{
						try
						{
							//线程加锁
							rwLock.AcquireWriterLock(-1);
							// The backup sits beside the file: a path C:\data\a.xml gives
							// C:\data\BackUp_a.xml.
							string srcFileName = Path.GetFileName(fileName);
							//得到源文件名称，在源文件名前面加"BackUp_"
							srcFileName = "BackUp_" + srcFileName;
							//得到默认目标文件的文件名称
							string destFileName =  Path.GetDirectoryName(fileName) + "\\" + srcFileName;
							//判断文件是否存在,如果文件留存在，则复制到目标文件中
							if (File.Exists(fileName))
							{
								//拷贝3次，如果3次都出错就报错
								while (i < 3)
								{
									// Reached only when the main file exists, so a missing main
									// file is skipped and still counts as success; failures at
									// attempts 0 and 1 sleep 500 ms, and the third failure throws.
									if (!CEFileUtil.CopyFile(fileName, destFileName))
									{
										if (i == 2) 
											throw new Exception("拷贝失败！" + fileName);
										//如果拷贝不成功，睡眠0.5秒钟，再拷贝
										Thread.Sleep(500);
										i++;

									}
									else
									{
										break;
									}
								}
							}

						}
						catch(Exception e)
						{
							// The first failing file logs and returns false; later keys are not
							// processed.
							log.Error("文件提交",e);
							return false;
						}
						finally
						{
							//解锁线程
							rwLock.ReleaseWriterLock();
						}


					}
					else
					{
						return false;
					}

				}//循环结束
				// True only when every key passed the checks and any needed copy succeeded.
				return true;
			}
			return false;
		}
		/// <summary>
		/// 回滚事务
		/// </summary>
		/// <param name="fileList">需回滚文件列表</param>
		/// <returns></returns>
		public static bool Rollback(Hashtable fileList)
		{
			// Same contract as Submit: a null or empty table returns false.
			if (fileList != null && fileList.Count > 0)
			{
				foreach(Object key in fileList.Keys)
				{
					int  i = 0;
					String fileName = key.ToString();
					ReaderWriterLock rwLock = (ReaderWriterLock)fileList[fileName];
					if ((fileName != null) && (fileName != String.Empty)
						&& (rwLock != null))
					{
						try
						{
							//线程加锁
							rwLock.AcquireWriterLock(-1);

							string srcFileName = Path.GetFileName(fileName);
							//得到源文件名称，在源文件名前面加"BackUp_"
							srcFileName = "BackUp_" + srcFileName;
							//得到备份文件的文件名称
							string destFileName =  Path.GetDirectoryName(fileName) + "\\" + srcFileName;
							
							// A missing backup leaves the file unchanged and still counts as
							// success.
							if (File.Exists(destFileName))
							{
								//拷贝3次，如果3次都出错就报错
								while (i < 3)
								{
									// The copy runs from the backup onto the main file, the
									// reverse of Submit.
									if (!CEFileUtil.CopyFile(destFileName, fileName))
									{
										if (i == 2) 
											throw new Exception("拷贝失败！" + fileName);
										//如果拷贝不成功，睡眠0.5秒钟，再拷贝
										Thread.Sleep(500);
										i++;

									}
									else
									{
										break;
									}
								}
							}
						}
						catch(Exception e)
						{
							// The first failure logs and returns false; files already restored
							// stay restored.
							log.Error("文件事务回滚",e);
							return false;
						}
						finally
						{
							//解锁线程
							rwLock.ReleaseWriterLock();
						}


					}
					else
					{
						return false;
					}
				}//循环体
				return true;
			}
			return false;
		}
		/// <summary>
		/// 检查文件是否完整，不完整则在主文件和备份文件之间恢复
		/// </summary>
		/// <param name="fileNames">文件名列表</param>
		/// <returns>文件列表为空返回false，否则检查并恢复后返回true</returns>
		public static bool FilesCheck(ArrayList fileNames)
		{
			// A null or empty list returns false; otherwise the method returns true or throws.
			if (fileNames != null && fileNames.Count > 0)
			{
				//首先检查文件是否存在，如果存在，然后检查文件是否完整
				bool mainComplete = true;
				bool backupComplete = true;
				// The scan stops at the first main file that cannot be loaded or fails the Code
				// check; null or empty entries are skipped.
				for (int i = 0; i < fileNames.Count; i++)
				{
					string fileName = (string)fileNames[i];
					if ((fileName != null) && (fileName != String.Empty))
					{
						XmlDocument doc = new XmlDocument();
						if (CEFileUtil.CheckAndOpenXmlFile(fileName, ref doc))
						{
							//检查主文件是否完整
							if (! CEFileUtil.CheckXmlFileComplete(doc))
							{
								mainComplete = false;
								break;
							}
						}
						else
						{
							//主文件无法打开
							mainComplete = false;
							break;
						}
					}
				}
				//如果主文件不完整，从备份文件向主文件拷贝
				if (!mainComplete)
				{
					// Every file in the list is restored, not only the damaged one; a missing
					// backup makes CopyFile fail three times and the exception leaves FilesCheck,
					// because nothing here catches it.
					for (int i = 0; i < fileNames.Count; i++)
					{
						int j = 0;
						string fileName = (string)fileNames[i];
						string srcFileName = Path.GetFileName(fileName);
						//得到源文件名称，在源文件名前面加"BackUp_"
						srcFileName = "BackUp_" + srcFileName;
						//得到备份文件的文件名称
						string destFileName = Path.GetDirectoryName(fileName) + "\\" + srcFileName;

						//拷贝3次，如果3次都出错就报错,文件从备份到主文件的拷贝
						while (j < 3)
						{
							if (!CEFileUtil.CopyFile(destFileName, fileName))
							{
								if (j == 2) 
								{
									log.Debug("系统启动检查主文件出错,在从备份文件向主文件拷贝时出错.主文件为:" + fileName + "  备份文件为" + destFileName);
									throw new Exception("拷贝失败！主文件为:" + fileName);
								}
								//如果拷贝不成功，睡眠0.5秒钟，再拷贝
								Thread.Sleep(500);
								j++;

							}
							else
							{
								break;
							}
						}
					}
					// After a restore the backups are not checked.
					return true;
				}
				else
				{
					// Backups are checked only when every main file is intact; the scan stops at
					// the first backup that cannot be loaded or fails the check.
					for (int i = 0; i < fileNames.Count; i++)
					{
						string fileName = (string)fileNames[i];
						
						string srcFileName = Path.GetFileName(fileName);
						//得到源文件名称，在源文件名前面加"BackUp_"
						srcFileName = "BackUp_" + srcFileName;
						//得到备份文件的文件名称
						string destFileName =  Path.GetDirectoryName(fileName) + "\\" + srcFileName;
						XmlDocument doc = new XmlDocument();
						if (File.Exists(destFileName))
						{
							if (CEFileUtil.CheckAndOpenXmlFile(destFileName,ref doc))
							{
								//检查备份文件是否完整
								if (! CEFileUtil.CheckXmlFileComplete(doc))
								{
									backupComplete = false;
									break;
								}
							}
							else
							{
								backupComplete = false;
								break;
							}
						}
						else
						{
							// A missing backup is created from its main file in one attempt, and
							// the result is not checked.
							CEFileUtil.CopyFile(fileName,destFileName); 
						}
					}

					if (!backupComplete)
					{
						// All backups are rewritten from the mains, with the same three-attempt
						// rule and a thrown exception on the third failure.
						for (int i = 0; i < fileNames.Count; i++)
						{
							int j = 0;
							string fileName = (string)fileNames[i];
							string srcFileName = Path.GetFileName(fileName);
							//得到源文件名称，在源文件名前面加"BackUp_"
							srcFileName = "BackUp_" + srcFileName;
							//得到备份文件的文件名称
							string destFileName = Path.GetDirectoryName(fileName) + "\\" + srcFileName;

							//拷贝3次，如果3次都出错就报错,文件从主到备份的拷贝
							while (j < 3)
							{
								if (!CEFileUtil.CopyFile(fileName, destFileName))
								{
									if (j == 2) 
									{
										log.Debug("系统启动检查备份文件出错,在从主文件向备份文件拷贝时出错.主文件为:" + fileName + "  备份文件为" + destFileName);
										throw new Exception("拷贝失败！主文件为:" + fileName);
									}
									//如果拷贝不成功，睡眠0.5秒钟，再拷贝
									Thread.Sleep(500);
									j++;

								}
								else
								{
									break;
								}
							}
						}
						return true;
					}
					else
					{
						return true;
					}
				}


			}

			return false;
		}
	}
}
