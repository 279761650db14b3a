/*
 * Reads and writes appSettings entries in an app.config file whose folder comes from a value
 * stored under the application's key in HKEY_LOCAL_MACHINE\Software. It also builds Data\Place and
 * Image paths beneath that folder. Each instance caches its own parsed document, which is loaded
 * on first use and kept until ReloadXmlDoc clears it. The file's write time is never rechecked, so
 * edits made elsewhere are not seen until then. Read and Update both take the instance's writer
 * lock, because a read of a missing key appends an empty entry and saves the file. The properties
 * and Get methods wrap one key each, some with numeric parsing and defaults.
 */
using System;
using System.IO;
using System.Threading;
using System.Xml;
using Microsoft.Win32 ;

namespace Melroro.Valsavik.CE
{
	/// <summary>
	/// Instance-based, unlike the static Config class; two instances pointing at the same folder
	/// each keep separate caches and separate locks.
	/// </summary>
	public class ConfigForInstall
	{
		//
		//EXAM_START 为考试开始标志
		//SEAT_TYPE为判断是否固定座位
		//ROOM_ID、SEAT_ID为房间号、座位号
		//SERVER_IP为服务器IP
		//SERVER_PORT为服务器端口号
		//EXAM_ID为本场考试号
		//EXAM_ROUND为本场考试轮次
		//CLIENT_PORT为本机端口号
		//EXAM_STATE为考试状态
		//MONITOR_STATE为监控状态
		//MONITOR_IP为监视工具所在机器的IP
		//MONITOR_PORT为监视工具端口号
		//DATA_ROOT为本机数据文件在本机存放位置
		//IMAGE_ROOT为本机图片文件在本机存放位置
		//CERT_ROOT为照片文件在本机存放位置
		//START_TIME为考试开始时间
		//TIME_USED为已经过的时间，单位为秒
		//TIME_REMAIN为剩余的时间，单位为秒
		//BAK_SERVER_IP_LIST是备份机的IP地址列表,如果是备份机则是应该是本机IP地址
		//
        #region 变量
        private XmlDocument xmlDoc;
        /// <summary>
        /// Folder holding app.config; empty when the registry value is absent, in which case
        /// app.config is looked up relative to the current directory.
        /// </summary>
        public string ConfigPath;
        #endregion
        /// <summary>
        /// Per-instance lock, so it only orders calls made through this object.
        /// </summary>
        private ReaderWriterLock rwLock = new ReaderWriterLock();
        /// <summary>
        /// The registry is read once here; a later change to the registry value does not move an
        /// existing instance to another folder.
        /// </summary>
        public ConfigForInstall(string key, string path)
        {
            ConfigPath =GetPath(key, path);
        }
        /// <summary>
        /// 根据当前项目数据根目录路径获取此路径下的Data\Place目录
        /// </summary>
        /// <returns>返回计算后的数据根目录</returns>
        public string GetDataRoot()
        {
            // Appends with backslashes and a trailing separator; an empty ConfigPath gives
            // \Data\Place\, which resolves against the current drive's root.
            return ConfigPath+"\\Data\\Place\\";
        }
        /// <summary>
        /// 根据当前项目数据根目录路径获取此路径下的Image目录
        /// </summary>
        /// <returns>返回计算后的数据根目录</returns>
        public string GetImagePath()
        {
            return ConfigPath + "\\Image\\";
        }

        /// <summary>
        /// Joins by plain concatenation, so path must carry its own leading separator. A registry
        /// value of D:\Exam with path \Client gives D:\Exam\Client. An empty registry value returns
        /// an empty string rather than path alone.
        /// </summary>
        public string GetPath(string key,string path)
        {
            string strPath = GetRegisterKeyValue(key);
            if (strPath == "")
                return "";
            else
                return strPath + path;
        }
        /// <summary>
        /// Opens the key read-only and returns the value's ToString text. A missing key or a
        /// missing value both give an empty string; the using block disposes the key on every
        /// return.
        /// </summary>
        public static string GetRegisterKeyValue(string key)
        {
            using (RegistryKey rk = Registry.LocalMachine.OpenSubKey("Software\\MELRORO\\VALSAVIK", false))
                if (rk != null)
                    if (rk.GetValue(key) == null)
                        return "";
                    else
                        return rk.GetValue(key).ToString();
                else
                    return "";
            
        }
        /// <summary>
        /// Returns false when the key does not exist, since it opens the key and never creates it.
        /// If write access to HKEY_LOCAL_MACHINE is refused, OpenSubKey throws rather than
        /// returning null.
        /// </summary>
        public static bool SetRegisterKeyValue(string key, string keyValue)
        {
            using (RegistryKey rk =Registry. LocalMachine.OpenSubKey("Software\\MELRORO\\VALSAVIK", true))
            {
                if (rk != null)
                    rk.SetValue(key, keyValue);
                return rk != null;
            }
        }
        #region IConfigOpter 成员
        /// <summary>
        /// Clears the cache; the next Read or Update loads app.config again from ConfigPath.
        /// </summary>
        public void ReloadXmlDoc()
        {
            xmlDoc = null;
        }

        /// <summary>
        /// Sets every appSettings element whose key matches strKey, ignoring case, or appends a new
        /// one, then saves the whole document.
        /// </summary>
        public void Update(string strKey, string strValue)
        {
            rwLock.AcquireWriterLock(-1);

            try
            {
                string configFullName = Path.Combine(ConfigPath, "app.config");
                if (xmlDoc == null)
                {
                    //文件读入成功后才缓存
                    XmlDocument doc = new XmlDocument();
                    // With no cached document and no file, the method returns without creating
                    // anything, so the value is dropped without an error.
                    if (!File.Exists(configFullName))
                    {
                        return;
                    }
                    doc.Load(configFullName);
                    xmlDoc = doc;
                }

                bool found = false;
                XmlNodeList nodes = xmlDoc.SelectSingleNode("/configuration/appSettings").ChildNodes;
                // There is no break, so every duplicate key differing only in case gets the new
                // value.
                foreach (XmlNode node in nodes)
                {
                    XmlElement xe = node as XmlElement;
					if (xe != null && xe.GetAttribute("key").ToLower() == strKey.ToLower())
                    {
                        found = true;
                        xe.SetAttribute("value", strValue);
                    }
                }

                if (!found)
                {
                    XmlNode appSettings = xmlDoc.SelectSingleNode("/configuration/appSettings");
                    XmlElement key = xmlDoc.CreateElement("add");
                    key.SetAttribute("key", strKey);
                    key.SetAttribute("value", strValue);
                    appSettings.AppendChild(key);
                }
                // Save rewrites the entire file from the cached document, including entries that
                // Read appended.
                xmlDoc.Save(configFullName);
                rwLock.ReleaseLock();
            }
			catch(NullReferenceException e)
			{
				throw e;
			}
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                rwLock.ReleaseLock();
            }
        }

        //考试用
        public int GetServerPort()
        {
            try 
            {
                return Int32.Parse(this.Read("SERVER_PORT"));
            }
            catch
            {
                // Any parse or read failure gives 4000; a missing SERVER_PORT first gets an empty
                // entry added by Read, then Parse of the empty string fails.
                return 4000;
            }
        }

        public string ExamStart
        {
            get
            {
                return this.Read("EXAM_START");
            }
            set
            {
                this.Update("EXAM_START", value);
            }

        }

        public string SeatType
        {
            get
            {
                return this.Read("SEAT_TYPE");
            }
            set
            {
                this.Update("SEAT_TYPE", value);
            }
        }



        public string RoomId
        {
            get
            {
                return this.Read("ROOM_ID");
            }
            set
            {
                this.Update("ROOM_ID", value);
            }
        }

        public string SeatId
        {
            get
            {
                return this.Read("SEAT_ID");
            }
            set
            {
                this.Update("SEAT_ID", value);
            }
        }

        public string ExamId
        {
            get
            {
                return this.Read("EXAM_ID");
            }
            set
            {
                this.Update("EXAM_ID", value);
            }
        }

        public string ExamRound
        {
            get
            {
                return this.Read("EXAM_ROUND");
            }
            set
            {
                this.Update("EXAM_ROUND", value);
            }
        }
        /// <summary>
        /// 获得客户端的端口号
        /// </summary>
        /// <returns></returns>
        public int GetClientPort()
        {
            try
            {
                return Int32.Parse(this.Read("CLIENT_PORT"));
            }
            catch
            {
                // 0 marks an unreadable or non-numeric CLIENT_PORT; GetMonitorPort uses the same 0
                // default for MONITOR_PORT.
                return 0;
            }
        }
        /// <summary>
        /// 获得监视器端的端口号
        /// </summary>
        /// <returns></returns>
        public int GetMonitorPort()
        {
            try 
            {
                return Int32.Parse(this.Read("MONITOR_PORT"));
            }
            catch
            {
                return 0;
            }
        }
        /// <summary>
        /// 获得服务器端最大的连接数
        /// </summary>
        /// <returns></returns>
        public int GetServerMaxLinkCount()
        {
            try
            {
                return Int32.Parse(this.Read("SERVER_MAX_LINK"));
            }
            catch
            {
                return 1000;
            }
        }
        /// <summary>
        /// 判断此服务是否允许启动
        /// </summary>
        /// <param name="stateId">监视器/考试软件的状态</param>
        /// <returns></returns>
        public bool IsPermitted(string stateId)
        {
            // Integer comparison against ExamState, which defaults to -1. A stateId of 2 with no
            // EXAM_STATE stored gives 2 > -1, which is true; non-numeric input throws
            // FormatException.
            if (Int32.Parse(stateId) > Int32.Parse(this.ExamState))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 设置和获得考试状态
        /// </summary>
        /// <returns></returns>
        public string ExamState
        {
            get
            {
                String examState = this.Read("EXAM_STATE");
                // Read returns an empty string for a missing key, which becomes -1 here so
                // IsPermitted can parse it.
                if (examState == null || examState == "")
                    examState = "-1";
                return examState;
            }
            set
            {
                this.Update("EXAM_STATE", value);
            }
        }
        public string MonitorState
        {
            get
            {
                String monitorState = this.Read("MONITOR_STATE");
                if (monitorState == null || monitorState == "")
                    monitorState = "-1";
                return monitorState;
            }
            set
            {
                this.Update("MONITOR_STATE", value);
            }
        }
        /// <summary>
        /// 获得服务器端的IP
        /// </summary>
        /// <returns></returns>
        public string GetServerIp()
        {
            try
            {
                return this.Read("SERVER_IP");
            }
            catch
            {
                return "";
            }
        }
        /// <summary>
        /// 获得监视器的IP
        /// </summary>
        /// <returns></returns>
        public string GetMonitorIp()
        {
            try
            {
                return this.Read("MONITOR_IP");
            }
            catch 
            {
                return "";
            }
            
        }
        public string DataRoot
        {
            get
            {
                return this.Read("DATA_ROOT");
            }
            set
            {
                this.Update("DATA_ROOT", value);
            }
        }
        public string ImageRoot
        {
            get
            {
                return this.Read("IMAGE_ROOT");
            }
            set
            {
                this.Update("IMAGE_ROOT", value);
            }
        }
        public string CertRoot
        {
            get
            {
                return this.Read("CERT_ROOT");
            }
            set
            {
                this.Update("CERT_ROOT", value);
            }
        }
        public string StartTime
        {
            get
            {
                // This class uses the key START_TIME, while Config.StartTime uses EXAM_START_TIME,
                // so the two properties do not share a stored value.
                return this.Read("START_TIME");
            }
            set
            {
                this.Update("START_TIME", value);
            }
        }
        public string timeUsed
        {
            get
            {
                return this.Read("TIME_USED");
            }
            set
            {
                this.Update("TIME_USED", value);
            }
        }
        public string timeRemain
        {
            get
            {
                return this.Read("TIME_REMAIN");
            }
            set
            {
                this.Update("TIME_REMAIN", value);
            }
        }
        public string BakServerIpList
        {
            get
            {
                return this.Read("BAK_SERVER_IP_LIST");
            }
            set
            {
                this.Update("BAK_SERVER_IP_LIST", value);
            }
        }
		public string passWord
		{
			get
			{
				return this.Read("KEYPASSWORD");
			}
			set
			{
				this.Update("KEYPASSWORD", value);
			}
		}
        public string isUsbKey
        {
            get
            {
                return this.Read("ISUSBKEY");
            }
            set
            {
                this.Update("ISUSBKEY", value);
            }
        }
        public string IfMakeBakServer
        {
            get
            {
                return this.Read("IF_MAKE_BAKSERVER");
            }
            set
            {
                this.Update("IF_MAKE_BAKSERVER", value);
            }
        }
        public string BakServerRunDataDirectory
        {
            get
            {
                return this.Read("BakServerRunDataDirectory");
            }
            set
            {
                this.Update("BakServerRunDataDirectory", value);
            }
        }
        public string IfForceExamLogin
        {
            get
            {
                return this.Read("IfForceExamLogin");
            }
            set
            {
                this.Update("IfForceExamLogin", value);
            }
        }
        /// <summary>
        /// Returns the value of the last appSettings element whose key matches strKey, ignoring
        /// case. A missing key is added with an empty value and saved, and an empty string is
        /// returned.
        /// </summary>
        public string Read(string strKey)
        {
            //读时可能补写缺少的键，与Update同用写锁
            rwLock.AcquireWriterLock(-1);
            try
            {
                string configFullName = Path.Combine(ConfigPath, "app.config");
                if (xmlDoc == null)
                {
                    //文件读入成功后才缓存
                    XmlDocument doc = new XmlDocument();
                    // There is no existence check here: a missing app.config makes Load throw
                    // FileNotFoundException, which is not caught below and reaches the caller.
                    doc.Load(configFullName);
                    xmlDoc = doc;
                }
                    XmlNodeList nodes = xmlDoc.SelectSingleNode("/configuration/appSettings").ChildNodes;
                    bool found = false;
                    string value = "";
                    // No break, so with duplicate keys the last matching element's value is
                    // returned, whereas Update writes all of them.
                    foreach (XmlNode node in nodes)
                    {
                        XmlElement xe = node as XmlElement;
                        if (xe != null && xe.GetAttribute("key").ToLower() == strKey.ToLower())
                        {
                            found = true;
                            value = xe.GetAttribute("value");
                        }
                    }

                // Only for a missing key is the file saved, so a first read of a new key makes an
                // entry with an empty value appear in app.config.
                if (!found)
                {
                    XmlNode appSettings = xmlDoc.SelectSingleNode("/configuration/appSettings");
                    XmlElement key = xmlDoc.CreateElement("add");
                    key.SetAttribute("key", strKey);
                    key.SetAttribute("value", "");
                    appSettings.AppendChild(key);
                    xmlDoc.Save(configFullName);
                }
                else
                {
                    return value;
                }
                return "";
            }
            catch (XmlException e)
            {
                // Malformed XML is printed to the console and reported as an empty string, the
                // same result as a key with no value.
                System.Console.WriteLine(e.ToString());
                return "";
            }
            finally
            {
                rwLock.ReleaseLock();
            }
        }
        #endregion
    }
}
