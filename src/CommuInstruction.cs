/*
 * Holds the instruction codes that identify each message in the communication between the parties,
 * one public string constant per instruction. Senders put a constant into a message and receivers
 * compare the incoming code against the same constants, so every party must agree on each value.
 * Most values are digit strings grouped in numeric blocks, and most requests sit beside a reply
 * constant ending in _RE, often one number higher, sometimes with a _FAIL or a second reply code.
 * A few constants use their own name as the value. Because these are const fields, C# copies each
 * value into every compiled caller, so a changed value reaches another assembly only after that
 * assembly is rebuilt.
 */
namespace Melroro.Valsavik.CE
{
	public class CommuInstruction
	{
		/// <summary>
		/// The 100 block starts here; a request and its reply usually differ by one, e.g. "100" is
		/// answered by "101".
		/// </summary>
		public const string E_START = "100";
		public const string S_START_RE = "101";

		public const string E_PAPERINFO = "102";
		public const string S_PAPERINFO_RE = "103";
		/// <summary>
		/// The download pair "114"/"115" is declared beside "102"/"103" but numbered after the M_E_
		/// codes below, so declaration order is not numeric order.
		/// </summary>
		public const string E_PAPERINFO_DOWNLOAD = "114";
		public const string S_PAPERINFO_DOWNLOAD_RE = "115";

		public const string E_PASSWORD = "104";
		public const string S_PASSWORD_RE = "105";

		public const string E_LOGIN = "106";
		public const string S_LOGIN_RE = "107";
		/// <summary>
		/// Request "106" has two reply constants, "107" and "108"; a handler that checks only one
		/// of them will not act on the other.
		/// </summary>
		public const string S_LOGIN_EXIST_RE = "108";

		public const string E_EXAMINEE_PHOTO = "109";
		public const string S_EXAMINEE_PHOTO_RE = "110";

		/// <summary>
		/// "111" to "113" are single codes with no request or reply constant beside them.
		/// </summary>
		public const string M_E_LOGIN_RE = "111";

		public const string M_E_EXAM_START_RE = "112";

		public const string M_E_PAPER_GATHER_RE = "113";

		/// <summary>
		/// Answer codes use the 300 block and step by ten per pair: "300"/"301", "310"/"311", up to
		/// "360"/"361".
		/// </summary>
		public const string E_ANSWER_SAVE = "300";
		public const string S_ANSWER_SAVE_RE = "301";

		public const string E_ANSWER_SAVE_RAN = "310";
		public const string S_ANSWER_SAVE_RAN_RE = "311";

		public const string E_ANSWER_SAVE_ALL = "320";
		public const string S_ANSWER_SAVE_ALL_RE = "321";

		public const string E_PAGE_SUBMIT = "330";
		public const string S_PAGE_SUBMIT_RE = "331";

		public const string E_ANSWER_ALL_SAVE = "340";
		public const string S_ANSWER_ALL_SAVE_RE = "341";

		public const string E_EXAM_TIME = "350";
		public const string S_EXAM_TIME_RE = "351";

		public const string E_GET_ANSWER_FILE = "360";
		public const string S_GET_ANSWER_FILE_RE = "361";

		/// <summary>
		/// Numbering returns to the 100 block at "120", picking up after the "114"/"115" download
		/// pair.
		/// </summary>
		public const string E_RANDOMQUESTIONIDS_UPLOAD = "120";
		public const string S_RANDOMQUESTIONIDS_UPLOAD_RE = "121";

		public const string E_DOWN_ANSWER = "122";
		public const string S_DOWN_ANSWER_RE = "123";
		/// <summary>
		/// Third code of the "122" exchange, next to the "123" reply.
		/// </summary>
		public const string S_DOWN_ANSWER_FALL = "124";

		public const string E_TIME_SYNCH = "125";
		public const string S_TIME_SYNCH_RE = "126";

		/// <summary>
		/// "127" has no reply constant.
		/// </summary>
		public const string E_DIFF_SERVERIP = "127";

		public const string E_ANSWER_COMPARE = "128";
		public const string S_ANSWER_COMPARE_RE = "129";

		//试卷包相关
		public const string E_CHECK_PAPERPACKDGE = "130";	//考生端请求检查是否有试卷包
		/// <summary>
		/// Reply to "130"; the two following pairs, "132"/"133" and "134"/"135", run in order after
		/// it.
		/// </summary>
		public const string S_CHECK_PAPERPACKDGE_RE = "131";
		public const string E_DOWNLOAD_ALL_PAPERPACKDGE = "132";
		public const string S_DOWNLOAD_ALL_PAPERPACKDGE_RE = "133";
		public const string E_DOWNLOAD_ALL_PAPER_OK = "134";
		public const string S_DOWNLOAD_ALL_PAPER_OK_RE = "135";

		/// <summary>
		/// "138" has no reply, and "136" and "137" are not assigned anywhere in this class.
		/// </summary>
		public const string E_DATAINFO_CHECK = "138";

		//考生客户端 管理端 通讯指令

		/*************** 代理 开始，注意： 代理指令可用于 考生客户端和管理端之间粗烦遥 服务器端使用这些指令号 **********************/

		public const string A_START = "301";	//考生请求开始

		/// <summary>
		/// A_START above holds "301", the same string as S_ANSWER_SAVE_RE. C# rejects two case
		/// labels with equal constant values in one switch, and a receiver that sees "301" cannot
		/// tell from the code alone which of the two was sent.
		/// </summary>
		public const string G_A_START_RE = "302";	//考生请求开始 回应

		public const string A_UNINSTALL_ASK = "303";	// 考生请求卸载呀用

		/// <summary>
		/// Each A_ code in "303" to "307" is followed by a G_ reply one higher.
		/// </summary>
		public const string G_A_UNINSTALL_ASK_RE = "304";	// 考生请求卸载呀用 回应

		public const string A_SEND_UNINSTALL = "305";	// 考生发送卸载呀用命令

		public const string G_A_SEND_UNINSTALL_RE = "306";	//考生发送卸载呀用命令 回应

		public const string A_SEND_BAKUNINSTALL = "307";	// 考生请求卸载呀用

		public const string G_A_SEND_BAKUNINSTALL_RE = "308";	// 考生请求卸载呀用 回应

		/*************** 代理 结束，以后的考生指令请紧接着此指令使用 **********************/

		//管理端相关
		/*** 注意：管理端使用的答案指令号有 当初定的最大值 4000 改为 7000 包含 **************/
		//管理端发起的指令起点
		public const string M_START = "400";
		/// <summary>
		/// "400" and "401" open the 400 block used by the M_ requests that follow.
		/// </summary>
		public const string S_M_START_RE = "401";
		/* 管理端和考生客户端的通讯(比赛阶段) */
		//管理端登陆
		public const string M_TEACHER_LOGIN = "402";
		public const string S_TEACHER_LOGIN_RE = "403";

		public const string M_EXAM_INIT = "404";
		public const string S_EXAM_INIT_RE = "405";
		public const string E_EXAM_INIT_RE = "406";
		/// <summary>
		/// Exchange of four codes: request "404", S_ reply "405", E_ reply "406", failure "407".
		/// Several later groups use the same shape.
		/// </summary>
		public const string S_EXAM_INIT_FAIL = "407";

		public const string M_INFO_GETEXAMLIST = "408";
		public const string S_INFO_GETEXAMLIST_RE = "409";

		public const string M_INFO_GETEXAMREG = "410";
		public const string S_INFO_GETEXAMREG_RE = "411";

		public const string M_EXAM_START = "412";
		public const string S_EXAM_START_RE = "413";
		/// <summary>
		/// "525" is declared in the exam-start group but lies outside its "412" to "415" run.
		/// </summary>
		public const string S_EXAM_START_RE_RE = "525";//考生端通知管理端开考了
		public const string E_EXAM_START_RE = "414";
		public const string S_EXAM_START_FAIL = "415";

		public const string M_PAPER_GATHER = "416";
		public const string S_PAPER_GATHER_RE = "417";
		public const string E_PAPER_GATHER_RE = "418";
		public const string S_PAPER_GATHER_FAIL = "419";

		public const string M_IN_WAR = "422";
		public const string S_IN_WAR_RE = "423";
		/// <summary>
		/// The OK and FAIL codes of "422", "486" and "485", sit far from "423", and FAIL is the
		/// lower number.
		/// </summary>
		public const string S_IN_WAR_OK = "486";
		public const string S_IN_WAR_FAIL = "485";

		/// <summary>
		/// "420" is declared after "422", although it is lower.
		/// </summary>
		public const string M_OUT_WAR = "420";
		public const string S_OUT_WAR_RE = "421";
		public const string S_OUT_WAR_FALL = "484";

		public const string M_VIOLATE = "430";
		public const string S_VIOLATE_RE = "431";
		/// <summary>
		/// Failure codes "484" to "488" are spread across several groups instead of following each
		/// request.
		/// </summary>
		public const string S_VIOLATE_FAIL = "487";
		public const string E_VIOLATE_RE = "432";

		public const string M_TIME_ADJUST = "437";
		public const string S_TIME_ADJUST_RE = "438";
		public const string S_TIME_ADJUST_FAIL = "488";
		public const string E_TIME_ADJUST_RE = "439";

		public const string M_GET_ALL_ANSWER = "480";
		public const string S_GET_ALL_ANSWER_RE = "481";
		public const string S_GET_ALL_ANSWER_FAIL = "482";
		/// <summary>
		/// "480" to "483" keep the four-code shape in numeric order.
		/// </summary>
		public const string E_GET_ALL_ANSWER_RE = "483";

		public const string M_ANSWER_PACK = "424";
		public const string S_ANSWER_PACK_RE = "425";

		//重考修改
		public const string M_RESTART_EXAM = "489";
		public const string S_RESTART_EXAM_RE = "490";
		public const string S_RESTART_EXAM_FAIL = "491";
		/// <summary>
		/// "489" to "492" follow the request, reply, failure, E_ reply order.
		/// </summary>
		public const string E_RESTART_EXAM_RE = "492";

		//删除考生信息
		public const string M_EXAMINEE_DELETE = "456"; //管理端删除考生请求
		public const string S_EXAMINEE_DELETE_RE = "457";//服务器回应管理端删除考生请求
		/// <summary>
		/// Failure "496" lies outside the "456" to "458" run of its group.
		/// </summary>
		public const string S_EXAMINEE_DELETE_FAIL = "496";
		public const string E_EXAMINEE_DELETE_RE = "458";//考生应答服务器

		public const string M_EXAMMACHINE_DELETE = "493";	//删除考试机
		public const string S_EXAMMACHINE_DELETE_RE = "494";//服务器回应
		public const string E_EXAMMACHINE_DELETE_RE = "495";//考生机应答服务器
		/// <summary>
		/// Failure "506" is outside the "493" to "495" run.
		/// </summary>
		public const string S_EXAMMACHINE_DELETE_FAIL = "506";

		//获取监控端考生机状态
		public const string M_GET_STATE = "507";//管理端请求获取所有考生机状态
		/// <summary>
		/// Pair "507"/"508" has no E_ reply or failure code.
		/// </summary>
		public const string S_GET_STATE_RE = "508";//服务器回应


		/// <summary>
		/// "426" to "429" sit back among the lower 400s, below groups declared earlier.
		/// </summary>
		public const string M_PAGE_CHANGE = "426";
		public const string S_PAGE_CHANGE_RE = "427";
		public const string E_PAGE_CHANGE_RE = "428";
		public const string S_PAGE_CHANGE_FAIL = "429";

		public const string M_DELETE_GENERAL_VIOLATE = "433"; //管理端删除作为批量违纪的请求
		public const string S_DELETE_GENERAL_VIOLATE_RE = "434"; //服务器向管理端回应删除作为批量违纪的请求

		public const string M_DELETE_LEAVE_VIOLATE = "435"; //管理端删除作为批量离座的违纪的请求
		public const string S_DELETE_LEAVE_VIOLATE_RE = "436"; //服务器向管理端回应删除作为批量离座的违纪的请求

		public const string M_PROCESS = "440"; // 管理端请求考试过程
		public const string S_PROCESS_RE = "441"; // 服务器回应管理端请求考试过程

		public const string M_EXAM_END = "442"; //管理端请求强制交卷
		public const string S_EXAM_END_RE = "443";//服务器回应
		public const string E_EXAM_END_RE = "444";//考生机回应
		public const string S_EXAM_END_FAIL = "445";

		public const string M_ASKFOR_EXAMNETSTATE_REPORT = "446"; // 管理端请求考试网络状态报告
		/// <summary>
		/// The reply to "446" is "447" and carries no _RE suffix.
		/// </summary>
		public const string S_EXAMNETSTATE_REPORT = "447"; // 服务器向管理端发送考试网络状态报告

		public const string M_ANSWER_GET = "448";//管理端请求考生答案
		public const string S_ANSWER_GET_RE = "449";//服务器回应
		public const string E_ANSWER_GET = "450";//考生机回应
		/// <summary>
		/// Four codes "448" to "451", with the E_ code having no _RE suffix.
		/// </summary>
		public const string S_ANSWER_GET_FAIL = "451";

		public const string M_CONFIG_INFO_INIT = "452";//管理端重新初始化
		public const string S_CONFIG_INFO_INIT_RE = "453";//服务器回应
		public const string E_CONFIG_INFO_INIT_RE = "454";//考生机回应
		public const string S_CONFIG_INFO_INIT_FAIL = "455";

		//查询单个考生是否已考和已交卷
		public const string M_SINGLEEXAMINEE_EXAMSTATE = "459";//管理端请求
		/// <summary>
		/// Three codes, "459" to "461", with no failure code.
		/// </summary>
		public const string S_SINGLEEXAMINEE_EXAMSTATE_RE = "460";//服务器回应
		public const string E_SINGLEEXAMINEE_EXAMSTATE_RE = "461";//考生机回应


		public const string M_REFRESH = "462";//管理端请求刷新单个考生机考生状态
		public const string S_REFRESH_RE = "463";//服务器回应

		//检测考生机网络状态

		public const string M_CHECK_NETSTATE = "464";//管理端请求刷新
		public const string S_CHECK_NETSTATE_RE = "465";//服务器回应
		/// <summary>
		/// Request "464", S_ reply "465" and E_ reply "466", with no failure code.
		/// </summary>
		public const string E_CHECK_NETSTATE_RE = "466";//考生机回应

		public const string M_CHANGE_SERVERIP = "467";	//管理端请求进行 考试服务器 和备份服务器 的转换
		public const string S_CHANGE_SERVERIP_FAIL = "468";  //如果发出后 服务器没有反应就认为转换失败了
		public const string S_CHANGE_SERVERIP_RE = "469";	//当  考试服务器 和备份服务器 转换成功时
		public const string E_CHANGE_SERVERIP_RE = "470";   //考生机接收转换成功命令后应答

		public const string M_GET_BAKSERVER_IP = "471";	//管理端查询备份服务器 IP地址
		public const string S_GET_BAKSERVER_IP_RE = "472";	//服务器将数据库中的备份服务器IP地址发送给管理端

		public const string M_SEND_ANSWER = "473";	// 管理端发送 生成答案包命令
		public const string S_SEND_ANSWER_RE = "474"; // 服务器向管理端发送 生成答案包命令 成功应答

		//指定考场和和座位

		public const string M_ASSIGN_SEAT = "475";
		public const string E_ASSIGN_SEAT_RE = "476";
		public const string S_ASSIGN_SEAT_FAIL = "477";
		/// <summary>
		/// Reply "497" is numbered after failure "477" and far from "475"/"476".
		/// </summary>
		public const string S_ASSIGN_SEAT_RE = "497";

		//管理端性能测试 记录日志
		public const string M_WRITE_LOG = "478";
		/// <summary>
		/// Pair "478"/"479".
		/// </summary>
		public const string S_WRITE_LOG_RE = "479";


		public const string M_CONFIG_BACK = "509";//管理端请求退回某个考场的某个座位考生
		public const string S_CONFIG_BACK_RE = "510";//服务器回应
		public const string E_CONFIG_BACK_RE = "511";//考生回应
		/// <summary>
		/// "509" to "512" and the next two groups run in sequence, each with four codes.
		/// </summary>
		public const string S_CONFIG_BACK_FAIL = "512";

		public const string M_SERVER_BACK = "513";//管理端请求服务器回撤
		public const string S_SERVER_BACK_RE = "514";//服务器回应
		public const string E_SERVER_BACK_RE = "515";//考生回应
		public const string S_SERVER_BACK_FAIL = "516";

		public const string M_SET_ABSENT = "517";	//管理端设置考生缺考
		public const string S_SET_ABSENT_RE = "518";	//服务器回应
		public const string E_SET_ABSENT_RE = "519";	//考生回应
		public const string S_SET_ABSENT_FAIL = "520";

		public const string S_FRESH_MONITOR = "526";
		/// <summary>
		/// Here the S_ constant holds the lower number, "526", and the M_ constant carries _RE with
		/// "527".
		/// </summary>
		public const string M_FRESH_MONITOR_RE = "527";

		public const string M_UPDATESERVERIP = "528";//管理端请求修改服务端的ip地址

		/// <summary>
		/// "528" to "531" are split by the comment on the failure code, but the values stay in
		/// sequence.
		/// </summary>
		public const string S_UPDATESERVERIP_RE = "529";	//服务器回应
		///管理端保存服务器IP超时回应
		public const string S_UPDATESERVERIP_FAIL = "530";

		public const string E_UPDATESERVERIP_RE = "531";//考生机回应

		public const string M_ROUND_TIME_ADJUST = "532";	//管理端发起校时
		public const string S_ROUND_TIME_ADJUST_RE = "533";	//服务器对 管理端的 发起校时 回应
		//管理端考试校时超时提示
		public const string S_ROUND_TIME_ADJUST_FAIL = "534";

		/// <summary>
		/// E_ reply "535" completes the "532" to "535" run.
		/// </summary>
		public const string E_ROUND_TIME_ADJUST_RE = "535";	//考试机 对 服务器回对 管理端的 发起校时 的 回应

		///新增指令用于上下课
		public const string S_EXAMINEEINFO_UPDATE = "S_EXAMINEEINFO_UPDATE";
		/// <summary>
		/// Both the value and the name are the same text, so a receiver compares against that
		/// literal string, and renaming the constant leaves the value as it is.
		/// </summary>
		public const string M_EXAMINEEINFO_UPDATE_RE = "M_EXAMINEEINFO_UPDATE_RE";

		///考生端 查询服务器状态 判定服务器是否切换成功

		public const string S_NETSTATE_QUERY_E = "S_NETSTATE_QUERY_E";
		/// <summary>
		/// Another pair whose values are their own names.
		/// </summary>
		public const string E_NETSTATE_QUERY_E_RE = "E_NETSTATE_QUERY_E_RE";
		///管理端临时切换备用服务器响应码

		public const string S_SET_BAK_SERVER = "S_SET_BAK_SERVER";
		/// <summary>
		/// Same name-as-value form.
		/// </summary>
		public const string S_SET_BAK_SERVER_RE = "S_SET_BAK_SERVER_RE";

		/// 开始考试
		public const string M_START_EXAM = "710";	//管理端发起开始考试

		public const string S_START_EXAM_RE = "711";	//服务端 对 管理端开始考试 的应答
		public const string S_START_EXAM_FAIL = "712";

		/// <summary>
		/// "710" to "713" follow the four-code shape.
		/// </summary>
		public const string E_START_EXAM_RE = "713";	//考试机 对 服务器回应 管理端开始考试 的应答

		///管理端手动交卷响应码
		public const string M_SEND_CLOSE_EXAM = "714";
		public const string S_SEND_CLOSE_EXAM_RE = "715";
		public const string S_SEND_CLOSE_EXAM_FAIL = "716";

		/// <summary>
		/// "714" to "717" follow the same shape.
		/// </summary>
		public const string E_SEND_CLOSE_EXAM_RE = "717";


		///配置修改与考试机roomid修改指令
		public const string S_CHAGE_ROOMID = "S_CHAGE_ROOMID";
		/// <summary>
		/// Name-as-value pair again.
		/// </summary>
		public const string S_CHAGE_ROOMID_RE = "S_CHAGE_ROOMID_RE";

		///管理端修改应用配置指令
		public const string S_UPDATE_CONFIG = "700";//管理端发出的指令
		/// <summary>
		/// "700"/"701" are numbered below the "710" group declared earlier.
		/// </summary>
		public const string E_UPDATE_CONFIG_RE = "701";//考试端应答服务器应用配置修改完成
		public const string S_CLOSE_OS = "S_CLOSE_OS";//关闭操作系统
		/// <summary>
		/// "S_CLOSE_OS" and "E_CLOSE_OS" use their names as values, and neither carries _RE.
		/// </summary>
		public const string E_CLOSE_OS = "E_CLOSE_OS";
		public const string S_GETANSWERFILE = "718";//服务器请求考试机上传答案文件
		/// <summary>
		/// "718"/"719" continue the run after "717".
		/// </summary>
		public const string E_GETANSWERFILE_RE = "719";//考试机通知服务器上传答案文件或操作失败

		///管理端通知考试机与服务器断开连接并卸载指令
		public const string S_REMOVE_SYSTEM = "720";//管理端发出的指令
		/// <summary>
		/// Pair "720"/"721".
		/// </summary>
		public const string E_REMOVE_SYSTEM_RE = "721";//考试端应答服务器 解除链接，卸载系统

		///管理端通知考试机0.修改备份服务器的参数
		public const string S_BACKSERVER_CONFIG = "722"; //管理端发出指令
		/// <summary>
		/// Pairs from "722" up to "737" each step by two: a request and its reply one higher.
		/// </summary>
		public const string S_BACKSERVER_CONFIG_RE = "723";//考试端应答服务器 备份服务器参数修改成功

		///管理端通知考试机1.启动备份服务
		public const string S_BAKSERVER_START = "724";  //管理端发出指令
		public const string S_BAKSERVER_START_RE = "725";  //考试端应答服务器

		///管理端通知考试机2.关闭备份服务
		public const string S_BAKSERVER_STOP = "726";
		public const string S_BAKSERVER_STOP_RE = "727";

		///管理端通知考试机3.备份服务器与考生机之间复制文件
		public const string S_BAKCOPY_FILE = "728";
		public const string S_BAKCOPY_FILE_RE = "729";
		///管理端通知考试机4.备份服务器与考生机之间删除文件
		public const string S_BAK_DELETE_FILE = "730";
		public const string S_BAK_DELETE_FILE_RE = "731";
		///管理端通知考试机5.备份服务器与考生机之间移动文件
		public const string S_BAK_MOVE_FILE = "732";
		public const string S_BAK_MOVE_FILE_RE = "733";
		///管理端通知考试机6.备份服务器与考生机之间新建目录
		public const string S_BAK_CREATE_DIR = "734";
		public const string S_BAK_CREATE_DIR_RE = "735";
		///管理端通知考试机7.备份服务器与考生机之间删除目录
		public const string S_BAK_DELETE_DIR = "736";
		/// <summary>
		/// "736"/"737" close that run.
		/// </summary>
		public const string S_BAK_DELETE_DIR_RE = "737";

		//管理端导入时间，调整校时指令
		public const string S_BAK_IMPORTTIME_ADJUST = "738";
		/// <summary>
		/// Pair "738"/"739". The single codes "740" to "744" follow.
		/// </summary>
		public const string S_BAK_IMPORTTIME_ADJUST_RE = "739";
		//管理端获取所有考试安装包
		public const string S_DELETE_RUNDATE = "740";
		//管理端发送卸载考试包
		public const string S_SEND_UNINSTALL_EXAM = "741";
		//考生端告知管理端你卸载成功
		public const string E_S_SEND_UNINSTALL_EXAM_RE = "742";
		//管理端发送卸载监控包
		public const string S_SEND_UNINSTALL_MONITOR = "743";
		//考生端告知管理端你监控包卸载成功
		public const string M_S_SEND_UNINSTALL_MONITOR_RE = "744";
		//管理端请考生端导出考生导出信息
		public const string S_EXPORT_EXAMINEEINFO = "745";
		public const string E_S_EXPORT_EXAMINEEINFO = "746";
		/// <summary>
		/// "745" has two response codes, "746" and "747".
		/// </summary>
		public const string S_E_EXPORT_EXAMINEEINFO_RE = "747";
		/// <summary>
		/// "741" is also the value of S_SEND_UNINSTALL_EXAM above, so a receiver of "741" cannot
		/// tell these two apart by code.
		/// </summary>
		public const string S_TELLAGENT_UPDATEROOMID = "741";
		//考试状态查询
		public const string GET_EXAM_STATE = "GET_EXAM_STATE";//获取考试状态
		/// <summary>
		/// Name-as-value pair.
		/// </summary>
		public const string GET_EXAM_STATE_RE = "GET_EXAM_STATE_RE";

		//考试端和服务器考试信息文件同步指令
		public const string GET_LASTEST_EXAMINFO_FILE = "800";
		/// <summary>
		/// "801" is also the value of GET_PHOTO below; likewise "802" is GET_LASTEST_PAPER_FILE and
		/// GET_PHOTO_RE.
		/// </summary>
		public const string GET_LASTEST_EXAMINFO_FILE_RE = "801";
		//考试端和服务器考试试卷文件同步指令
		public const string GET_LASTEST_PAPER_FILE = "802";
		/// <summary>
		/// "803" is also the value of E_EXAMINFO_ASK below.
		/// </summary>
		public const string GET_LASTEST_PAPER_FILE_RE = "803";

		//考生端请求服务器考试信息指令
		public const string E_EXAMINFO = "804";
		/// <summary>
		/// "805" is also the value of GET_NETISPASS below, and E_EXAMINFO "804" equals
		/// S_EXAMINFO_ASK_RE.
		/// </summary>
		public const string S_EXAMINFO_RE = "805";

		/// <summary>
		/// Name-as-value code with no reply.
		/// </summary>
		public const string DELETE_INSTALL = "DELETE_INSTALL";

		//考生端向服务器请求照片指令
		public const string GET_PHOTO = "801";
		//回应
		public const string GET_PHOTO_RE = "802";
		//代理端通过通讯指令的执行情况来判断服务器是否改变了IP地址
		//下载成功以后，代理端要求考生信息界面显示出该考生的考场和座位信息
		public const string E_EXAMINFO_ASK = "803";
		/// <summary>
		/// "804" matches E_EXAMINFO above; "803" matches GET_LASTEST_PAPER_FILE_RE.
		/// </summary>
		public const string S_EXAMINFO_ASK_RE = "804";

		//询问网络是否畅通
		public const string GET_NETISPASS = "805";
		/// <summary>
		/// "806" is the first value after the run of shared codes.
		/// </summary>
		public const string GET_NETISPASS_RE = "806";
		//下载文件过程中，服务器关闭了网络流
		public const string CLOSE_NETSTREAM = "807";
		//由服务器终止发送

		//网络原因导致下载不成功
		public const string NET_SEND_FILE_ERROR = "808";

		//考生端考试端版本不兼容
		public const string EDITION_WRONG = "809";
		//考试时各种异常
		public const string EXAM_EXCEPTION = "810";

		//考生端请求时间同步
		public const string TIME_SYNCHRONIZATION = "811";
		//时间同步 服务器回应
		public const string TIME_SYNCHRONIZATION_RE = "812";

		//考生端开考 没有连接上应用服务器后，要求连接备用服务器
		public const string LINK_BAKSERVER = "813";

		#region 上传与代理指令

		//考生端向应用服务器上传XML文件
		public const string UPLOAD_XML_FILES = "814";
		//服务器应答意味着考生端已经在按照要求重传
		public const string UPLOAD_XML_FILES_RE = "815";

		//向备用服务器请求建立上传考生信息压缩包文件和试卷压缩文件的通道
		public const string UPLOAD_PACKAGE_FILES_LINK = "816";
		//备用服务器是否有空间可供考生端存储该文件包，如果有则建立基于FTP上传文件的通道
		public const string UPLOAD_PACKAGE_FILES_LINK_RE = "817";

		//考生端通过FTP传压缩文件
		public const string UPLOAD_PACKAGE_FILES = "818";
		//已经成功接收文件
		public const string UPLOAD_PACKAGE_FILES_RE = "819";

		//安全代理端向考生端发起的考生信息加载指令
		public const string A_LOADEXAMINEEINFO_ASK = "820";
		//考生端的响应指令
		public const string G_LOADEXAMINEEINFO_ASK_RE = "821";

		//安全代理端要求考生端发此条指令要求考生端去读取考生信息文件
		public const string A_LOADEXAMINEEINFO = "822";
		//需要用到代理端的SOAP方式反回值
		public const string G_LOADEXAMINEEINFO_RE = "823";

		//代理端查看试卷加载情况
		public const string A_LOADPAPERINFO_ASK = "824";
		/// <summary>
		/// "824" to "827" form two request/reply pairs.
		/// </summary>
		public const string G_LOADPAPERINFO_ASK_RE = "825";
		public const string A_LOADPAPERINFO = "826";
		public const string G_LOADPAPERINFO_RE = "827";

		//安全代理端考试状态查询
		public const string A_QUERY_EXAM_STATE = "828";
		/// <summary>
		/// Pair "828"/"829".
		/// </summary>
		public const string G_QUERY_EXAM_STATE_RE = "829";

		//安全代理端系统时间查询
		public const string A_QUERY_SYY_TIEM = "830";
		/// <summary>
		/// Pair "830"/"831".
		/// </summary>
		public const string G_QUERY_SYS_TIME_RE = "831";

		//安全代理端考试系统客户端版本查询
		public const string A_QUERY_SYY_VERSION = "832";
		/// <summary>
		/// Pair "832"/"833"; "834" and "835" are assigned further down.
		/// </summary>
		public const string G_QUERY_SYS_VERSION_RE = "833";

		//考生端考试状态信息消息传送指令
		public const string A_EXAM_STATE = "836";
		/// <summary>
		/// Pair "836"/"837".
		/// </summary>
		public const string S_EXAM_STATE_RE = "837";

		//代理端要求考试端回应考生信息加载成功消息
		public const string A_LOADEXAMINEEINFO_SUCCEED_RE = "838";

		//代理端要求考试端回应试卷加载成功消息
		public const string A_LOADPAPER_SUCCEED_RE = "839";

		//管理端发送考试机开机密码给考试机
		public const string A_SEND_SYS_PWD = "840";
		/// <summary>
		/// Pair "840"/"841".
		/// </summary>
		public const string S_SEND_SYS_PWD_RE = "841";

		//查询考试机的开机密码，有管理端发起给考试机
		public const string A_FIND_SYS_PWD = "842";
		/// <summary>
		/// Pair "842"/"843".
		/// </summary>
		public const string G_FIND_SYS_PWD_RE = "843";

		//管理端给考试机发送考试开始的测试密码
		public const string A_TESTPWD_RECEIVED = "844";
		/// <summary>
		/// Pair "844"/"845".
		/// </summary>
		public const string G_TESTPWD_RECEIVED_RE = "845";

		//考生文件下载完成指令
		public const string A_FINISH_EXAMFILE_DOWNLOAD = "834";
		/// <summary>
		/// "834" is answered by "846", not by the next number.
		/// </summary>
		public const string A_F_EXAMFILE_DOWNLOAD_RE = "846";
		public const string A_FINISH_PAPERFILE_DOWNLOAD = "835";
		/// <summary>
		/// "835" is answered by "847"; together with "834" it fills the gap between "833" and
		/// "836".
		/// </summary>
		public const string A_F_PAPERFILE_DOWNLOAD_RE = "847";



		#endregion
	}
}
