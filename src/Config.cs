/*
 * Reads and writes key/value settings held as add elements under /configuration/appSettings in
 * ExamApp.config, which sits beside the executing assembly, and also returns the Name list under
 * CheckFileList. Read, Update and GetDataFiles each first wait on a named mutex, so only one of
 * them runs at a time across threads and processes. Inside it they take a process-wide
 * reader/writer lock. All three share one cached XmlDocument, which is reloaded when null or when
 * the file's last-write stamp has changed. Writes go through UpdateMethod and are then handed to
 * CEFileTransaction.Submit, with Rollback on any failure. The many static properties are thin
 * wrappers that map one setting key each onto Read and Update.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml;
using Melroro.Netsaf.Util;
using Melroro.Netsaf.Exceptions;

namespace Melroro.Valsavik.CE
{
    /// <summary>
    /// Static-only settings accessor. Every property get or set is a full locked round trip through
    /// Read or Update, so reading two properties takes the mutex twice and may reload the file
    /// twice; callers needing several values pay that cost per value.
    /// </summary>
    public class Config
    {
        /// <summary>
        /// Guards the cached xmlDoc and the file within this process. It is taken as a reader in
        /// Read and GetDataFiles and as a writer in UpdateMethod. It is also passed, paired with
        /// the file path, to CEFileTransaction in Update.
        /// </summary>
        private static ReaderWriterLock rwLock = new ReaderWriterLock();
        /// <summary>
        /// Parsed copy of the config file, shared by every reader and writer. Null means the next
        /// access must load from disk, which ReloadXmlDoc forces by clearing it.
        /// </summary>
        private static XmlDocument xmlDoc;
        /// <summary>
        /// Named, not initially owned, so any process opening a mutex with the same name contends
        /// for it as well. Because Mutex is owned per thread, it also serialises threads of this
        /// process before they reach rwLock.
        /// </summary>
        private static Mutex thisfileMutex = new Mutex(false, "examapp");
        /// <summary>
        /// Last-write stamp remembered by CheckFileIsNew. It starts empty, so the first comparison
        /// always reports a change.
        /// </summary>
        private static string fileLastUpdateTime = "";
        /// <summary>
        /// Full path of ExamApp.config, fixed once by the static constructor.
        /// </summary>
        private static string configFullName = "";

        /// <summary>
        /// Builds the config path from the directory of the executing assembly. For a Location of
        /// \App\exam.exe, the substring up to and including the last backslash is \App\, giving
        /// \App\ExamApp.config. With no backslash, LastIndexOf gives -1, Substring(0, 0) is empty,
        /// and the bare file name is used relative to the current directory.
        /// </summary>
        static Config()
        {
            Assembly exeAssembly = Assembly.GetExecutingAssembly();
            configFullName = exeAssembly.Location.Substring(0, exeAssembly.Location.LastIndexOf("\\") + 1) + "ExamApp.config";
        }

        /// <summary>
        /// Only drops the cache; no lock is taken, and nothing is read until the next Read, Update
        /// or GetDataFiles, which then loads the file.
        /// </summary>
        public static void ReloadXmlDoc()
        {
            xmlDoc = null;
        }

        /// <summary>
        /// Sets one appSettings value under the mutex. UpdateMethod changes and writes the file,
        /// then the path and lock are passed to CEFileTransaction.Submit. Failure in either step,
        /// including a false Submit, is logged, rolled back and rethrown as a general AppException.
        /// The caller therefore never sees the inner message.
        /// </summary>
        public static void Update(string strKey, string strValue)
        {
            bool locked = false;
            try
            {
                // Waits at most 30000 ms (30 seconds). On timeout, locked stays false, the else
                // branch throws, and the finally block skips ReleaseMutex because this thread does
                // not own the mutex.
                locked = thisfileMutex.WaitOne(30000, false);
                if (locked)
                {
                    // Hashtable keyed by file path with the lock object as value. This is the
                    // shape Submit and Rollback receive for this single config file.
                    Hashtable files = new Hashtable();
                    files.Add(configFullName, rwLock);
                    try
                    {
                        UpdateMethod(strKey, strValue, configFullName);
                        // A false result is thrown inside the try, so it lands in the catch below
                        // and follows the same log-and-rollback path as a write error.
                        if (!CEFileTransaction.Submit(files))
                            throw new AppException("备份配置文件ExamApp.config出错!");
                    }
                    catch (Exception e)
                    {
                        // Any exception, including the AppException thrown for a failed Submit, is
                        // logged with the key, then Rollback is called with the same table before
                        // a new AppException replaces the original.
                        Log4net.Error("config", "为配置文件节点:" + strKey + "赋值", e);
                        CEFileTransaction.Rollback(files);
                        throw new AppException("操作配置文件ExamApp.config出错!");
                    }
                }
                else
                {
                    throw new AppException("操作配置文件ExamApp.config线程占用!");
                }
            }
            finally
            {
                // Releases only when WaitOne succeeded; releasing an unowned mutex would throw and
                // hide the original exception.
                if (locked)
                {
                    thisfileMutex.ReleaseMutex();
                }
            }
        }

        /// <summary>
        /// Returns the value of the first appSettings element whose key matches strKey, ignoring
        /// case, or an empty string when none matches. Missing file and timeout throw, and
        /// XmlException is logged and rethrown wrapped. The mutex is taken before the reader lock
        /// and released after it.
        /// </summary>
        public static string Read(string strKey)
        {
            bool locked = false;
            try
            {
                locked = thisfileMutex.WaitOne(30000, false);
                if (!locked)
                {
                    throw new AppException("操作配置文件ExamApp.config线程占用!");
                }
                // Timeout of -1 waits without limit; the mutex already held means this wait only
                // competes with code that takes rwLock without the mutex.
                rwLock.AcquireReaderLock(-1);
                try
                {
                    // Checked before any load so a missing file gives a plain Exception rather
                    // than a FileNotFoundException from XmlDocument.Load.
                    if (!File.Exists(configFullName))
                    {
                        throw new Exception("配置文件不存在,请检查系统！");
                    }
                    // Short-circuit matters here. When xmlDoc is null, CheckFileIsNew is not
                    // called, so the stamp is not refreshed on that load, and the next call may
                    // load the file once more. Otherwise CheckFileIsNew returns false when the
                    // write time differs from the remembered stamp. It records the new stamp, and
                    // the document is reloaded, which is how external edits and edits by other
                    // processes are picked up.
                    if (xmlDoc == null || !CheckFileIsNew())
                    {
                        xmlDoc = new XmlDocument();
                        xmlDoc.Load(configFullName);
                    }
                    // If the file has no /configuration/appSettings element, SelectSingleNode
                    // returns null and the ChildNodes access raises NullReferenceException, which
                    // the XmlException handler below does not catch.
                    XmlNodeList nodes = xmlDoc.SelectSingleNode("/configuration/appSettings").ChildNodes;
                    string value = "";
                    foreach (XmlNode node in nodes)
                    {
                        XmlElement xe = node as XmlElement;
                        // Both sides are lower-cased, so FIXED_NUM and fixed_num match.
                        // Non-element children such as comments give a null xe and are skipped;
                        // the break keeps the first match when duplicates exist.
                        if (xe != null && xe.GetAttribute("key").ToLower() == strKey.ToLower())
                        {
                            value = xe.GetAttribute("value");
                            break;
                        }
                    }
                    // Stays empty when no element matches or the match has no value attribute,
                    // since GetAttribute returns an empty string for a missing attribute.
                    return value;
                }
                catch (XmlException e)
                {
                    // Only XmlException, raised by Load on malformed XML, is logged and wrapped
                    // with the key; other exceptions pass through after the finally blocks release
                    // the locks.
                    Log4net.Error("config", "读取配置文件节点:" + strKey, e);
                    throw new Exception("读取配置文件节点:" + strKey, e);
                }
                finally
                {
                    if (rwLock != null)
                    {
                        rwLock.ReleaseReaderLock();
                    }
                }
            }
            finally
            {
                if (locked)
                {
                    thisfileMutex.ReleaseMutex();
                }
            }
        }

        /// <summary>
        /// Writes strValue into the file at strFullPath under the writer lock. It creates a
        /// skeleton file if none exists, refreshes the cache, changes or appends the add element,
        /// then writes the whole document back with indentation. It is only called from Update,
        /// which already holds the mutex.
        /// </summary>
        private static void UpdateMethod(string strKey, string strValue, string strFullPath)
        {
            rwLock.AcquireWriterLock(-1);
            try
            {
                // The skeleton gives an empty appSettings element, so the load and
                // SelectSingleNode below find the node instead of failing on a new install.
                if (!File.Exists(strFullPath))
                {
                    StringBuilder content = new StringBuilder();
                    content.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
                    content.Append("\n");
                    content.Append("<configuration>\n");
                    content.Append("\t\t<appSettings/>\n");
                    content.Append("</configuration>\n");
                    CEXmlUtil.CreateXMLFile(strFullPath, content.ToString());
                }
                // Same reload rule as Read; a file just created by CreateXMLFile has a new write
                // time, so a cached document from an earlier file is replaced.
                if (xmlDoc == null || !CheckFileIsNew())
                {
                    xmlDoc = new XmlDocument();
                    xmlDoc.Load(strFullPath);
                }

                bool found = false;
                XmlNodeList nodes = xmlDoc.SelectSingleNode("/configuration/appSettings").ChildNodes;
                // First case-insensitive match wins and only its value changes; other duplicates
                // keep their old values.
                foreach (XmlNode node in nodes)
                {
                    XmlElement xe = node as XmlElement;
                    if (xe != null && xe.GetAttribute("key").ToLower() == strKey.ToLower())
                    {
                        found = true;
                        xe.SetAttribute("value", strValue);
                        break;
                    }
                }

                // On no match, a new add element is appended keeping strKey's original casing, so
                // later reads still match it through the lower-case comparison.
                if (!found)
                {
                    XmlNode appSettings = xmlDoc.SelectSingleNode("/configuration/appSettings");
                    XmlElement key = xmlDoc.CreateElement("add");
                    key.SetAttribute("key", strKey);
                    key.SetAttribute("value", strValue);
                    appSettings.AppendChild(key);
                }

                XmlTextWriter writer = null;
                try
                {
                    try
                    {
                        // Passing null for the encoding makes XmlTextWriter write UTF-8. The
                        // constructor opens the file for writing, replacing its contents, so a
                        // failure after this point can leave the file partly written.
                        writer = new XmlTextWriter(strFullPath, null);
                        writer.Formatting = Formatting.Indented;
                        xmlDoc.WriteTo(writer);
                    }
                    catch (Exception e)
                    {
                        // Wraps the failure with the file path; Update's catch then rolls the file
                        // back.
                        throw new AppException("向文件" + strFullPath + "写入内容时出错", e);
                    }
                }
                finally
                {
                    // Order matters: Flush pushes the writer's buffered text into the FileStream.
                    // Its handle is then passed to FilesForCE.FlushFileBuffers while still open,
                    // and only then Close runs. If the constructor threw, writer is null and all
                    // three are skipped.
                    if (writer != null)
                    {
                        writer.Flush();
                        FilesForCE.FlushFileBuffers(((FileStream)writer.BaseStream).Handle);
                        writer.Close();
                    }
                }
            }
            finally
            {
                if (rwLock != null)
                {
                    rwLock.ReleaseWriterLock();
                }
            }
        }

        /// <summary>
        /// Reports whether the file's last-write stamp equals the one seen last time, and records
        /// the new stamp when it does not. For 10:05:03.042 the stamp is the second-resolution
        /// ToString text followed by 42. The next call returns true only if the file has not been
        /// written since. Because it updates shared state, calling it is not read-only, and every
        /// caller's check moves the baseline for the others.
        /// </summary>
        private static bool CheckFileIsNew()
        {
            FileInfo fileInfo = new FileInfo(configFullName);
            DateTime lastWriteTime = fileInfo.LastWriteTime;
            string stamp = lastWriteTime.ToString() + lastWriteTime.Millisecond;
            if (fileLastUpdateTime.Equals(stamp))
            {
                return true;
            }
            // Recording here means that, after UpdateMethod writes the file, the next Read sees a
            // newer write time, returns false here and reloads from disk.
            fileLastUpdateTime = stamp;
            return false;
        }

        /// <summary>
        /// Returns the Name attribute of each element child of /configuration/CheckFileList, in
        /// document order and including duplicates. A missing section yields an empty list;
        /// malformed XML yields null. Locking follows Read: mutex first, then the reader lock.
        /// </summary>
        public static ArrayList GetDataFiles()
        {
            bool locked = false;
            try
            {
                locked = thisfileMutex.WaitOne(30000, false);
                if (!locked)
                {
                    throw new AppException("操作配置文件ExamApp.config线程占用!");
                }
                ArrayList files = new ArrayList();
                rwLock.AcquireReaderLock(-1);
                try
                {
                    // Unlike Read there is no File.Exists check; a missing file makes Load throw
                    // FileNotFoundException, which is not caught here and propagates after the
                    // locks are released.
                    if (xmlDoc == null || !CheckFileIsNew())
                    {
                        xmlDoc = new XmlDocument();
                        xmlDoc.Load(configFullName);
                    }
                    XmlNodeList nodes = null;
                    try
                    {
                        // A missing CheckFileList section makes SelectSingleNode return null, and
                        // the ChildNodes access throws; the catch logs it and leaves nodes null,
                        // so an empty list is returned.
                        nodes = xmlDoc.SelectSingleNode("/configuration/CheckFileList").ChildNodes;
                    }
                    catch (Exception e)
                    {
                        Log4net.Error("config", "获取配置文件中的文件列表出错!", e);
                    }
                    if (nodes != null)
                    {
                        foreach (XmlNode node in nodes)
                        {
                            XmlElement xe = node as XmlElement;
                            // Non-element nodes and elements without a Name attribute both give an
                            // empty name and are left out of the list.
                            string name = xe == null ? string.Empty : xe.GetAttribute("Name");
                            if (name != string.Empty)
                            {
                                files.Add(name);
                            }
                        }
                    }
                    return files;
                }
                catch (XmlException e)
                {
                    Log4net.Error("config", "读取配置文件节点:" + e);
                    // Callers must handle null here, as distinct from the empty list returned when
                    // the section is missing.
                    return null;
                }
                finally
                {
                    if (rwLock != null)
                    {
                        rwLock.ReleaseReaderLock();
                    }
                }
            }
            finally
            {
                if (locked)
                {
                    thisfileMutex.ReleaseMutex();
                }
            }
        }

        //考试用
        public static string FixedNum
        {
            // Each property like this one maps to a single appSettings key. The key text must
            // match the file only up to letter case, because Read and UpdateMethod compare
            // lower-cased keys.
            get
            {
                return Config.Read("FIXED_NUM");
            }
            set
            {
                // ToString on a string returns the same string; a null value throws
                // NullReferenceException here before Update is reached.
                Config.Update("FIXED_NUM", value.ToString());
            }

        }
        //考试用
        public static string BlockSize
        {
            get
            {

                return Config.Read("BLOCK_SIZE");
            }
            set
            {
                Config.Update("BLOCK_SIZE", value.ToString());
            }
        }
        public static string GateLogon
        {
            get
            {
                return Config.Read("GATE_LOGON");
            }
            set
            {
                Config.Update("GATE_LOGON", value.ToString());
            }
        }
        public static string UserName
        {
            get
            {
                return Config.Read("USER_NAME");
            }
            set
            {
                Config.Update("USER_NAME", value.ToString());
            }
        }

        public static string UserPassWord
        {
            get
            {
                return Config.Read("USER_PASSWORD");
            }
            set
            {
                Config.Update("USER_PASSWORD", value.ToString());
            }
        }

        public static string GateMac
        {
            get
            {
                return Config.Read("GATE_MAC");
            }
            set
            {
                Config.Update("GATE_MAC", value.ToString());
            }
        }
        /// <summary>
        /// An empty or missing PROJECTID reads as 0. Any other text goes to Int64.Parse, so a value
        /// such as abc throws FormatException to the caller.
        /// </summary>
        public static long ProjectId
        {
            get
            {
                string ret = Config.Read("PROJECTID");
                if (ret == "")
                {
                    return 0;
                }
                return Int64.Parse(ret);
            }
            set
            {
                Config.Update("PROJECTID", value.ToString());
            }
        }
        public static string TestPWD
        {
            get
            {
                return Config.Read("TestPWD");
            }
            set
            {
                Config.Update("TestPWD", value);
            }
        }
        /// <summary>
        /// 获得服务器端的端口号
        /// </summary>
        /// <returns></returns>
        public static int ServerPort
        {
            // No fallback: a missing key reads as an empty string and Int32.Parse throws
            // FormatException; ClientPort, MonitorPort and BakServerPort behave the same way.
            get { return System.Int32.Parse(Config.Read("SERVER_PORT")); }
            set { Config.Update("SERVER_PORT", value.ToString()); }
        }
        public static string timeRemain
        {
            get { return Config.Read("TIME_REMAIN"); }
            set { Config.Update("TIME_REMAIN", value); }
        }
        public static string CenterServerAddr
        {
            get { return Config.Read("CENTER_ADDR"); }
            set { Config.Update("CENTER_ADDR", value); }
        }
        public static string ShowChooseQuestionControl
        {
            get { return Config.Read("ShowChooseQuestionControl"); }
            set { Config.Update("ShowChooseQuestionControl", value.ToString()); }
        }
        public static string ServerType
        {
            get { return Config.Read("ServerType"); }
            set { Config.Update("ServerType", value.ToString()); }
        }
        public static string IfShowQTypeTip
        {
            get { return Config.Read("IfShowQTypeTip"); }
            set { Config.Update("IfShowQTypeTip", value.ToString()); }
        }
        public static string IsShowTongyiPWDControl
        {
            get { return Config.Read("IsShowTongyiPWDControl"); }
            set { Config.Update("IsShowTongyiPWDControl", value.ToString()); }
        }
        public static string IfShowMonitorForNet
        {
            get { return Config.Read("IfShowMonitorForNet"); }
            set { Config.Update("IfShowMonitorForNet", value.ToString()); }
        }
        public static string WriteFileByNoCache
        {
            get { return Config.Read("WRITEFILEBYNOCACHE"); }
            set { Config.Update("WRITEFILEBYNOCACHE", value.ToString()); }
        }
        public static string IfRandomSelectPaper
        {
            get { return Config.Read("IfRandomSelectPaper"); }
            set { Config.Update("IfRandomSelectPaper", value.ToString()); }
        }
        public static string IsShowPassWord
        {
            get { return Config.Read("IsShowPassWord"); }
            set { Config.Update("IsShowPassWord", value.ToString()); }
        }
        public static string PaperInfoOn_or_Off
        {
            get { return Config.Read("PAPERINFOONOFF"); }
            set { Config.Update("PAPERINFOONOFF", value.ToString()); }
        }
        public static string PasswordIsNeedTranslate
        {
            get { return Config.Read("PASSWORDISNEEDTRANSALTE"); }
            set { Config.Update("PASSWORDISNEEDTRANSALTE", value.ToString()); }
        }
        public static string PaperIsSecurity
        {
            get { return Config.Read("PaperIsSecurity"); }
            set { Config.Update("PaperIsSecurity", value.ToString()); }
        }
        public static string AnswerIsSecurity
        {
            get { return Config.Read("AnswerIsSecurity"); }
            set { Config.Update("AnswerIsSecurity", value.ToString()); }
        }
        public static string TestRoundPaperKey
        {
            // Read-only; no setter is defined, so the value can only be changed in the file itself
            // or through Update with the key text.
            get { return Config.Read("TESTROUNDPAPERKEY"); }
        }
        public static string SendAnswerForAMoment
        {
            get { return Config.Read("SendAnswerForAMoment"); }
            set { Config.Update("SendAnswerForAMoment", value); }
        }
        public static string ExamStart
        {
            get { return Config.Read("EXAM_START"); }
            set { Config.Update("EXAM_START", value); }
        }
        public static string IfSavePaperId
        {
            get { return Config.Read("IfSavePaperId"); }
            set { Config.Update("IfSavePaperId", value); }
        }
        public static string IfLimitSubjectNum
        {
            get { return Config.Read("IfLimitSubjectNum"); }
            set { Config.Update("IfLimitSubjectNum", value); }
        }
        public static string ExamineeInfoDateTime
        {
            get { return Config.Read("EXAMINEEINFO_DATETIME"); }
            set { Config.Update("EXAMINEEINFO_DATETIME", value); }
        }
        public static string AllBigQuestionNums
        {
            get { return Config.Read("ALL_BIGQUESTION_NUMS"); }
            set { Config.Update("ALL_BIGQUESTION_NUMS", value); }
        }
        public static string ImportExamFileFlag
        {
            get { return Config.Read("ImportExamFileFlag"); }
            set { Config.Update("ImportExamFileFlag", value); }
        }
        public static string ExamPaperDateTime
        {
            get { return Config.Read("EXAMPAPER_DATETIME"); }
            set { Config.Update("EXAMPAPER_DATETIME", value); }
        }
        public static string DownAllPaperOK
        {
            get { return Config.Read("DOWN_ALL_PAPER_OK"); }
            set { Config.Update("DOWN_ALL_PAPER_OK", value); }
        }
        public static string IfPorceCert
        {
            get { return Config.Read("IfPorceCert"); }
            set { Config.Update("IfPorceCert", value); }
        }
        public static string ExamFileName
        {
            get { return Config.Read("ExamFileName"); }
            set { Config.Update("ExamFileName", value); }
        }
        public static string ExamTotalTime
        {
            get { return Config.Read("ExamTotalTime"); }
            set { Config.Update("ExamTotalTime", value); }
        }
        public static string PaperFileName
        {
            get { return Config.Read("PaperFileName"); }
            set { Config.Update("PaperFileName", value); }
        }
        public static string ModifyButtonVisible
        {
            get
            {
                // Empty and 0 both give 0; any other stored text is returned as is. Each Read call
                // here is a separate locked file access, up to three per get.
                if (Config.Read("ModifyButtonVisible") == "" || Config.Read("ModifyButtonVisible") == "0")
                {
                    return "0";
                }
                return Config.Read("ModifyButtonVisible");
            }
            set { Config.Update("ModifyButtonVisible", value); }
        }
        public static string MonitorPWD
        {
            get { return Config.Read("MonitorPWD"); }
            set { Config.Update("MonitorPWD", value); }
        }
        public static bool ControlIsReadOnly
        {
            get
            {
                // True when the key is missing or empty, or holds exactly True. The setter stores
                // bool.ToString(), which is True or False, so a stored False reads back as false.
                // The comparison is case-sensitive, so true written by hand reads as false.
                if (Config.Read("ControlIsReadOnly") == "" || Config.Read("ControlIsReadOnly") == "True")
                {
                    return true;
                }
                return false;
            }
            // Stores the bool through ToString, giving True or False, the forms the getter
            // compares against.
            set { Config.Update("ControlIsReadOnly", value.ToString()); }
        }
        public static string IsRandom
        {
            get { return Config.Read("IsRandom"); }
            set { Config.Update("IsRandom", value); }
        }
        public static string AutoDisPlaceTime
        {
            get { return Config.Read("AUTO_DIS_TIME"); }
            set { Config.Update("AUTO_DIS_TIME", value); }
        }
        public static string AutoDisPlaceImageTime
        {
            get { return Config.Read("AUTO_DIS_IMAGE_TIME"); }
            set { Config.Update("AUTO_DIS_IMAGE_TIME", value); }
        }
        public static string IsAnswerRandomndom
        {
            get { return Config.Read("IsAnswerRandomndom"); }
            set { Config.Update("IsAnswerRandomndom", value); }
        }
        public static string IfBakServer
        {
            get { return Config.Read("IfBakServer"); }
            set { Config.Update("IfBakServer", value); }
        }
        public static string MonitorToolPort
        {
            get { return Config.Read("MONITOR_TOOL_PORT"); }
            set { Config.Update("MONITOR_TOOL_PORT", value); }
        }
        public static string SeatType
        {
            get { return Config.Read("SEAT_TYPE"); }
            set { Config.Update("SEAT_TYPE", value); }
        }
        public static string PrintStyle
        {
            get { return Config.Read("PRINTSTYLE"); }
            set { Config.Update("PRINTSTYLE", value); }
        }
        public static string IsPackage
        {
            get { return Config.Read("ISPACKAGE"); }
            set { Config.Update("ISPACKAGE", value); }
        }
        public static string IsCloseKey
        {
            get { return Config.Read("IsCloseKey"); }
            set { Config.Update("IsCloseKey", value); }
        }
        public static string superPWD
        {
            get { return Config.Read("SUPERPWD"); }
            set { Config.Update("SUPERPWD", value); }
        }
        public static string RoomId
        {
            get
            {
                string ret = Config.Read("ROOM_ID");
                // An empty or all-whitespace ROOM_ID falls back to the SERVER_IP setting. The
                // fallback is a second locked read of a different key, and the returned ROOM_ID is
                // not trimmed.
                if (ret.Trim() == "")
                {
                    return Config.Read("SERVER_IP");
                }
                return ret;
            }
            set { Config.Update("ROOM_ID", value); }
        }
        public static string SeatId
        {
            get { return Config.Read("SEAT_ID"); }
            set { Config.Update("SEAT_ID", value); }
        }
        public static string ExamId
        {
            get { return Config.Read("EXAM_ID"); }
            set { Config.Update("EXAM_ID", value); }
        }
        public static string ExamRound
        {
            get { return Config.Read("EXAM_ROUND"); }
            set { Config.Update("EXAM_ROUND", value); }
        }
        public static string IsExamAuto
        {
            get { return Config.Read("ISEXAMAUTO"); }
            set { Config.Update("ISEXAMAUTO", value); }
        }

        /// <summary>
        /// 获得客户端的端口号
        /// </summary>
        /// <returns></returns>
        public static int ClientPort
        {
            get { return System.Int32.Parse(Config.Read("CLIENT_PORT")); }
            set { Config.Update("CLIENT_PORT", value.ToString()); }
        }
        public static int MonitorPort
        {
            get { return System.Int32.Parse(Config.Read("MONITOR_PORT")); }
            set { Config.Update("MONITOR_PORT", value.ToString()); }
        }
        public static int BakServerPort
        {
            get { return System.Int32.Parse(Config.Read("BakServerPort")); }
            set { Config.Update("BakServerPort", value.ToString()); }
        }
        /// <summary>
        /// 获得服务器端最大的连接数
        /// </summary>
        /// <returns></returns>
        public static int GetServerMaxLinkCount()
        {
            try
            {
                return System.Int32.Parse(Config.Read("SERVER_MAX_LINK"));
            }
            catch
            {
                // Any failure, including an empty or non-numeric SERVER_MAX_LINK or an exception
                // from Read itself, gives 1000.
                return 1000;
            }
        }
        /// <summary>
        /// 是否启用备份服务器
        /// </summary>
        /// <returns></returns>
        public static string IsBakServerOn
        {
            get { return Config.Read("IsBakServerOn"); }
            set { Config.Update("IsBakServerOn", value); }
        }
        public static string ExamStartTime
        {
            get { return Config.Read("EXAM_START_TIME"); }
            set { Config.Update("EXAM_START_TIME", value); }
        }
        public static string ExamStartDay
        {
            get { return Config.Read("EXAM_START_DAY"); }
            set { Config.Update("EXAM_START_DAY", value); }
        }
        public static string ExamEndDay
        {
            get { return Config.Read("EXAM_END_DAY"); }
            set { Config.Update("EXAM_END_DAY", value); }
        }
        /// <summary>
        /// 判断此服务是否允许启动
        /// </summary>
        /// <param name="stateId">监视器/考试软件的状态</param>
        /// <returns></returns>
        public static bool IsPermitted(string stateId)
        {
            // Compares the caller's state with ExamState as integers. With EXAM_STATE unset,
            // ExamState is -1, so stateId 0 gives 0 > -1, which is true. Equal values return
            // false, and non-numeric text in either throws FormatException.
            if (int.Parse(stateId) > int.Parse(ExamState))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 设置和获得考试状态
        /// </summary>
        /// <returns></returns>
        public static string ExamState
        {
            get
            {
                String examState = Config.Read("EXAM_STATE");
                // An unset state becomes -1, so IsPermitted can parse it and any non-negative
                // state compares as greater.
                if (examState == null || examState == "")
                    examState = "-1";
                return examState;
            }
            set
            {
                Config.Update("EXAM_STATE", value);
            }
        }
        public static string MonitorState
        {
            get
            {
                String monitorState = Config.Read("MONITOR_STATE");
                // Same -1 default as ExamState for an unset MONITOR_STATE.
                if (monitorState == null || monitorState == "")
                    monitorState = "-1";
                return monitorState;
            }
            set { Config.Update("MONITOR_STATE", value); }
        }
        public static string ServerIp
        {
            get { return Config.Read("SERVER_IP"); }
            set { Config.Update("SERVER_IP", value); }
        }
        public static string GateServerIp
        {
            get { return Config.Read("GATE_SERVER_IP"); }
            set { Config.Update("GATE_SERVER_IP", value); }
        }
        public static string GateServerInIp
        {
            get { return Config.Read("GATE_SERVER_IN_IP"); }
            set { Config.Update("GATE_SERVER_IN_IP", value); }
        }
        public static string GateServerPort
        {
            get { return Config.Read("GATE_SERVER_PORT"); }
            set { Config.Update("GATE_SERVER_PORT", value); }
        }
        public static string AgentServerPort
        {
            get { return Config.Read("AEGENT_SERVER_PORT"); }
            set { Config.Update("AEGENT_SERVER_PORT", value); }
        }
        /// <summary>
        /// 获得监视器的IP
        /// </summary>
        /// <returns></returns>
        public static string GetMonitorIp()
        {
            try
            {
                // Any exception from Read, such as a missing file or a lock timeout, is swallowed
                // here and reported as an empty string.
                return Config.Read("MONITOR_IP");
            }
            catch
            {
                return "";
            }
        }
        public static string DataRoot
        {
            get { return Config.Read("DATA_ROOT"); }
            set { Config.Update("DATA_ROOT", value); }
        }
        public static string TestExamPaperPath
        {
            get { return Config.Read("TestExamPaperPath"); }
            set { Config.Update("TestExamPaperPath", value); }
        }
        public static string ImageRoot
        {
            get { return Config.Read("IMAGE_ROOT"); }
            set { Config.Update("IMAGE_ROOT", value); }
        }
        public static string CertRoot
        {
            get { return Config.Read("CERT_ROOT"); }
            set { Config.Update("CERT_ROOT", value); }
        }
        public static string StartTime
        {
            // Uses the same EXAM_START_TIME key as ExamStartTime, so writing either property
            // changes what both return.
            get { return Config.Read("EXAM_START_TIME"); }
            set { Config.Update("EXAM_START_TIME", value); }
        }
        public static String timeUsed
        {
            get { return Config.Read("TIME_USED"); }
            set { Config.Update("TIME_USED", value); }
        }
        public static string IsUnionTeacherPWD
        {
            get { return Config.Read("IsUnionTeacherPWD"); }
            set { Config.Update("IsUnionTeacherPWD", value); }
        }
        public static string BakServerIpList
        {
            get { return Config.Read("BAK_SERVER_IP_LIST"); }
            set { Config.Update("BAK_SERVER_IP_LIST", value); }
        }
        /// <summary>
        /// 模拟数据文件的ID
        /// </summary>
        public static string TestPaperID
        {
            // Constant value; it is not read from or written to the config file.
            get { return "001"; }
        }
        public static string IfMakeBakServer
        {
            get { return Config.Read("IF_MAKE_BAKSERVER"); }
            set { Config.Update("IF_MAKE_BAKSERVER", value); }
        }
        public static string IsBakServer
        {
            get { return Config.Read("IsBakServer"); }
            set { Config.Update("IsBakServer", value); }
        }
        public static string MainServerIp
        {
            get { return Config.Read("MainServerIp"); }
            set { Config.Update("MainServerIp", value); }
        }
        public static string CanIntoExam
        {
            get { return Config.Read("CANINTOEXAM"); }
            set { Config.Update("CANINTOEXAM", value); }
        }
        public static string BakServerRunDataDirectory
        {
            get { return Config.Read("BakServerRunDataDirectory"); }
            set { Config.Update("BakServerRunDataDirectory", value); }
        }
        public static string IfForceExamLogin
        {
            get { return Config.Read("IfForceExamLogin"); }
            set { Config.Update("IfForceExamLogin", value); }
        }
        public static string IfTestExamRound
        {
            get { return Config.Read("IfTestExamRound"); }
            set { Config.Update("IfTestExamRound", value); }
        }
        public static string TestExamRoundId
        {
            get { return Config.Read("TestExamRoundId"); }
            set { Config.Update("TestExamRoundId", value); }
        }
        public static string QuestionRandom
        {
            get { return Config.Read("QuestionRandom"); }
            set { Config.Update("QuestionRandom", value); }
        }
        public static string AnswerRandom
        {
            get { return Config.Read("AnswerRandom"); }
            set { Config.Update("AnswerRandom", value); }
        }
        public static string BackUpPath
        {
            get { return Config.Read("BackUpPath"); }
            set { Config.Update("BackUpPath", value); }
        }
        public static string ExportAnswerPath
        {
            get { return Config.Read("ExportAnswerPath"); }
            set { Config.Update("ExportAnswerPath", value); }
        }
        public static string IfCheckPaper
        {
            get { return Config.Read("IfCheckPaper"); }
            set { Config.Update("IfCheckPaper", value); }
        }
        public static string CheckedPaperPath
        {
            get { return Config.Read("CheckedPaperPath"); }
            set { Config.Update("CheckedPaperPath", value); }
        }
        public static string Edition
        {
            get { return Config.Read("EDITION"); }
            set { Config.Update("EDITION", value); }
        }
        public static string IsNeedCheckExamineeID
        {
            get { return Config.Read("ISNEEDCHECKEXAMINEEID"); }
            set { Config.Update("ISNEEDCHECKEXAMINEEID", value); }
        }
        public static string PlaceID
        {
            get { return Config.Read("PLACEID"); }
            set { Config.Update("PLACEID", value); }
        }
        public static string AgentExamFileName
        {
            get { return Config.Read("AgentExamFileName"); }
            set { Config.Update("AgentExamFileName", value); }
        }
        public static string AgentExamineeInfoDateTime
        {
            get { return Config.Read("AGENT_EXAMINEEINFO_DATETIME"); }
            set { Config.Update("AGENT_EXAMINEEINFO_DATETIME", value); }
        }
        public static string AgentPaperFileName
        {
            get { return Config.Read("AgentPaperFileName"); }
            set { Config.Update("AgentPaperFileName", value); }
        }
        public static string AgentExamPaperDateTime
        {
            get { return Config.Read("AGENT_EXAMPAPER_DATETIME"); }
            set { Config.Update("AGENT_EXAMPAPER_DATETIME", value); }
        }
        public static string ExamSoftWare
        {
            get { return Config.Read("ExamSoftWare"); }
            set { Config.Update("ExamSoftWare", value); }
        }
        public static string MonitorSoftWare
        {
            get { return Config.Read("MonitorSoftWare"); }
            set { Config.Update("MonitorSoftWare", value); }
        }
        public static string ServerSoftWare
        {
            get { return Config.Read("ServerSoftWare"); }
            set { Config.Update("ServerSoftWare", value); }
        }
        public static string ExamFileNameCBT
        {
            get { return Config.Read("ExamFileNameCBT"); }
            set { Config.Update("ExamFileNameCBT", value); }
        }
        public static string ExamineeInfoDateTimeCBT
        {
            get { return Config.Read("EXAMINEEINFO_DATETIMECBT"); }
            set { Config.Update("EXAMINEEINFO_DATETIMECBT", value); }
        }
        public static string ExamfileMD5
        {
            get { return Config.Read("ExamfileMD5"); }
            set { Config.Update("ExamfileMD5", value); }
        }
        public static string PaperfileMD5
        {
            get { return Config.Read("PaperfileMD5"); }
            set { Config.Update("PaperfileMD5", value); }
        }
        public static string IfStartAgent
        {
            get { return Config.Read("IfStartAgent"); }
            set { Config.Update("IfStartAgent", value); }
        }
        public static string IsCancelGather
        {
            get { return Config.Read("IsCancelGather"); }
            set { Config.Update("IsCancelGather", value); }
        }
        public static string IsDelInfo
        {
            get { return Config.Read("IsDelInfo"); }
            // Last of the one-key wrappers; like the others it returns an empty string when
            // IsDelInfo is absent.
            set { Config.Update("IsDelInfo", value); }
        }
    }
}
