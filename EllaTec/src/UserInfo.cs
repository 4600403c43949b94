/*
 * Keeps the signed-in account's details in step with a native account library reached through
 * P/Invoke. The singleton's constructor starts the library's network and message services, checks
 * for updates, creates a hidden native window and subclasses its window procedure with
 * HideWndProc. When that window receives the user-changed message, the text payload is parsed into
 * m_UserInfo and the ribbon login button is refreshed through Ribbons. Several public actions
 * first pass CheckCertFile with the version string before calling into the library.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using Autodesk.AutoCAD.ApplicationServices;

namespace EllaTec
{
    public enum LB_USER_TYPE
    {
        UNKNOW_USER,// 未知类型
        PERSON_USER,// 个人账户
        CORP_USER // 企业账户
    }

    public class UserInfo
    {
        private static UserInfo m_AppUI = null;
        /// <summary>
        /// Created on the first call, so that caller pays for starting the services and creating
        /// the window.
        /// </summary>
        public static UserInfo GetInstance()
        {

            if (m_AppUI == null)
            {
                m_AppUI = new UserInfo();
            }

            return m_AppUI;

        }

        private UserInfo()
        {
            // A failed start is only reported, and construction continues with the remaining
            // steps.
            if (!StartNetService(m_strVersion))
            {
                MessageBox.Show("NetService Start failed.", "ERROR");
            }

           StartMsgService();
            CheckUpdate4App(false);
            // 创建一个隐藏的窗体响应消息更改账户客户端的参数配置
            // 可使应用程序动态响应客户端的参数改变（如：语言改变、用户登陆ID改变等）
            IntPtr hHostWnd = CreateHideWndForRevit();
            // The delegate is kept in a field so the garbage collector cannot reclaim it while the
            // native window still calls it through the pointer handed to SetWindowLongPtr.
            m_pNewProc = new WNDPROC(HideWndProc);
            // The previous procedure must be read before it is replaced, because HideWndProc
            // forwards every message to it.
            m_funOldProc = GetWindowLongPtr(hHostWnd, GWL_WNDPROC);
            SetWindowLongPtr(hHostWnd, GWL_WNDPROC, m_pNewProc);
            // Starts with empty names, an unknown type, zero services and no online service until
            // a user-changed message arrives.
            m_UserInfo = new Lb_UserInfo();
            m_UserInfo.strNickName = "";
            m_UserInfo.strUserName = "";
            m_UserInfo.nUserType = LB_USER_TYPE.UNKNOW_USER;
            m_UserInfo.nServiceCount = 0;
            m_UserInfo.bOnlineService = false;
            m_UserInfo.strVipServiceDetail = "";
            m_UserInfo.strCorpServiceDetail = "";
        }
        /// <summary>
        /// Returns the native certificate check result directly.
        /// </summary>
        public bool CanExport()
        {
            return CheckCertFile(m_strVersion);
        }
        public void Login()
        {
            // Unlike CanExport, the result of the check is ignored.
            CheckCertFile(m_strVersion);
        }
        public void ChangeLoginUser()
        {
            ShowChangeAccountDlg();
        }
        public void CheckAppUpdate()
        {
            // The manual update check (argument true) runs only after the certificate check
            // passes; the constructor runs the automatic check with false.
            if (CheckCertFile(m_strVersion))
            {
                CheckUpdate4App(true);
            }

        }

        // 功能：打开官网
        public bool OpenMyLubanLink()
        {
            // Returns false without opening anything when the certificate check fails, and false
            // with a message when the library cannot open link type 1.
            if (!CheckCertFile(m_strVersion))
            {
                return false;
            }
            // 打开官网主页
            if (!OpenHyperLink(1))
            {
                MessageBox.Show("NetService Start failed.", "ERROR");
                return false;
            }
            return true;
        }

        // 功能：打开帮助页
        public bool OpenHelp()
        {

            //打开安装目录下的指引文件
            string path = Assembly.GetExecutingAssembly().Location;
            // When the location contains no backslash, the full location is kept as the folder.
            int iPos = path.LastIndexOf("\\");
            if (iPos != -1)
            {
                path = path.Remove(iPos, path.Length - iPos);
            }
            string help = "鲁班万通(Civil3D版)帮助.chm";
            // Returns false when the help file is not in the assembly folder.
            if (!File.Exists(path + "\\" + help))
            {
                return false;
            }
            ProcessStartInfo startinfo = new ProcessStartInfo();
            // The file name is relative and is resolved against the working directory, which is
            // set to the assembly folder.
            startinfo.FileName = help;
            startinfo.WorkingDirectory = path;
            Process.Start(startinfo);
            return true;
        }

        // 功能：打开版本更新提示
        public bool UpdateNote()
        {
            // Always reports success; a failure to start the page surfaces as an exception from
            // Process.Start.
            Process.Start("http://downloads.example/LubanTrans_Civil3D_Readme.htm");
            return true;

        }

        /// <summary>
        /// The original procedure handles every message first and its result is returned unchanged;
        /// the two custom messages only add work afterwards.
        /// </summary>
        public IntPtr HideWndProc(IntPtr hWnd, int msg, IntPtr wparam, IntPtr lparam)
        {
            IntPtr ret = CallWindowProc(m_funOldProc, hWnd, msg, wparam, lparam);

            switch (msg)
            {
                case UM_LBUSERINFO_CHANGED:
                    OnUserInfoChanged(wparam, lparam);
                    // The ribbon is refreshed after parsing, so an update that leaves the user
                    // name empty shows as not logged in.
                    Ribbons.GetInstance().UpdateRibbon(m_UserInfo.strUserName);
                    break;
                case UM_CUSTOM_MESSAGE:
                    OnAccBarCustomMsg(wparam, lparam);
                    break;
            }

            return ret;
        }
        protected void OnUserInfoChanged(IntPtr wparam, IntPtr lparam)
        {
            // wparam points to the message text and lparam gives its length in characters; a zero
            // in either leaves the current user information untouched.
            if (wparam.ToInt64() == 0 || lparam.ToInt64() == 0)
            {
                return;
            }
            // A length that turns negative when narrowed to int is rejected as well.
            int strSize = (int)lparam.ToInt64();
            if (strSize <= 0)
            {
                return;
            }
           
            // All fields are reset before parsing, so any field absent from the new message ends
            // up at its default.
            m_UserInfo.strNickName = "";
            m_UserInfo.strUserName = "";
            m_UserInfo.nUserType = LB_USER_TYPE.UNKNOW_USER;
            m_UserInfo.nServiceCount = 0;
            m_UserInfo.bOnlineService = false;
            m_UserInfo.strVipServiceDetail = "";
            m_UserInfo.strCorpServiceDetail = "";

            char[] chars = new char[strSize];
            // Copies strSize UTF-16 characters, twice that many bytes, from the sender's buffer.
            Marshal.Copy(wparam, chars, 0, strSize);
            string strMsg = new string(chars);
            StrToLbUserInfo(strMsg);
        }
        /// <summary>
        /// Parses key=value pairs separated by &amp;&amp;; for example
        /// NickName=a&amp;&amp;ServiceCount=2 sets the nickname to a and the count to 2 and leaves
        /// the other fields at their defaults.
        /// </summary>
        protected void StrToLbUserInfo(string strMsg)
        {
            if (strMsg == null)
            {
                return;
            }
            Hashtable hashFieldValue = new Hashtable();

            string[] sTemp = strMsg.Split(FIELD_SPE_CODE, System.StringSplitOptions.None);
            for (int i = 0; i < sTemp.Length; ++i)
            {
                string[] arr_field = sTemp[i].Split(KEY_VALUE_CODE, System.StringSplitOptions.None);
                // A pair that does not split into exactly two parts, such as one with no = or a
                // value containing =, is skipped.
                if (arr_field.Length == 2)
                {
                    // A key repeated within one message makes Hashtable.Add throw.
                    hashFieldValue.Add(arr_field[0], arr_field[1]);
                }
            }

            // With no valid pairs, the fields stay at the defaults set by OnUserInfoChanged.
            if (hashFieldValue.Count <= 0)
            {
                return;
            }

            string strValue = string.Empty;
            // -------------------------------------------------------------
            // 功能：分解出各个字段的信息
            // -------------------------------------------------------------

            // 昵称
            strValue = (string)hashFieldValue[NICK_NAME_KEY];
            if (strValue != null)
            {
                m_UserInfo.strNickName = strValue;
            }

            // 用户名
            strValue = (string)hashFieldValue[USER_NAME_KEY];
            if (strValue != null)
            {
                m_UserInfo.strUserName = strValue;
            }

            // 获取登陆账户的类型
            strValue = (string)hashFieldValue[USER_TYPE_KEY];
            if (strValue != null)
            {
                // Matching is exact; UnKnowUser and any other text map to UNKNOW_USER.
                if (strValue.CompareTo(PERSON_USER_STR) == 0)
                {
                    m_UserInfo.nUserType = LB_USER_TYPE.PERSON_USER;
                }
                else if (strValue.CompareTo(CORP_USER_STR) == 0)
                {
                    m_UserInfo.nUserType = LB_USER_TYPE.CORP_USER;
                }
                else
                {
                    m_UserInfo.nUserType = LB_USER_TYPE.UNKNOW_USER;
                }
            }

            // 获取账户有效服务个数
            strValue = (string)hashFieldValue[SERVER_COUNT_KEY];
            if (strValue != null)
            {
                // uint.Parse throws for negative, non-numeric or too-large text.
                m_UserInfo.nServiceCount = uint.Parse(strValue);
            }

            // 获取账户是否有在线服务
            strValue = (string)hashFieldValue[ONLINE_SERVICE_KEY];
            if (strValue != null)
            {
                // The comparison ignores case, so True or TRUE count as online and anything else
                // as not.
                m_UserInfo.bOnlineService = string.Compare(strValue, TRUE_STR, true) == 0;
            }

            // 获取账户上个人服务相关信息
            strValue = (string)hashFieldValue[VIP_SD_KEY];
            if (strValue != null)
            {
                m_UserInfo.strVipServiceDetail = strValue;
            }

            // 获取账户上企业服务相关信息
            strValue = (string)hashFieldValue[CORP_SD_KEY];
            // The sender must use the key text exactly as CORP_SD_KEY spells it.
            if (strValue != null)
            {
                m_UserInfo.strCorpServiceDetail = strValue;
            }
        }
      
      
        public static void ShowHelp()
        {

        }


        /// <summary>
        /// Starts the network service for the version before calling the native logout; m_UserInfo
        /// is not changed here.
        /// </summary>
        public static void LogOut()
        {
            StartNetService(m_strVersion);
            Logout();
        }
        // 全局变量
        const int GWL_WNDPROC = -4;
        /// <summary>
        /// The custom messages sit in the application range above WM_USER: 0x400 + 0x182C = 0x1C2C
        /// (7212) for user changes and 0x1C2D (7213) for custom messages.
        /// </summary>
        const int WM_USER = 0x400;
        const int UM_LBUSERINFO_CHANGED = WM_USER + 0x182C;	// 用户信息发生改变
        const int UM_CUSTOM_MESSAGE = WM_USER + 0x182D;	// 消息传递

        /// <summary>
        /// Separators that StrToLbUserInfo uses to split the text into fields and then each field
        /// into key and value.
        /// </summary>
        readonly string[] FIELD_SPE_CODE = { "&&" };
        readonly string[] KEY_VALUE_CODE = { "=" };

        const string NICK_NAME_KEY = "NickName";
        const string USER_NAME_KEY = "UserName";
        const string USER_TYPE_KEY = "UserType";
        const string UNKNOW_USER_STR = "UnKnowUser";
        const string PERSON_USER_STR = "PersonUser";
        const string CORP_USER_STR = "CorpUser";
        const string SERVER_COUNT_KEY = "ServiceCount";
        const string ONLINE_SERVICE_KEY = "OnlineService";
        const string VIP_SD_KEY = "VipServiceDetail";
        const string CORP_SD_KEY = "CorpServiceDetai";
        const string TRUE_STR = "true";
        const string FALSE_STR = "false";

        /// <summary>
        /// Version string passed to every native call that takes szVersion.
        /// </summary>
        private static string m_strVersion = "1.1.0";

        // 回调方法
        public delegate IntPtr WNDPROC(IntPtr hWnd, Int32 msg, IntPtr wparam, IntPtr lparam);
        public delegate bool WNDENUMPROC(IntPtr hwnd, uint lParam);

        //api方法
        [DllImport("user32.dll", EntryPoint = "CallWindowProc")]
        private static extern IntPtr CallWindowProc(IntPtr lpPrevWndFunc, IntPtr hWnd, int msg, IntPtr wparam, IntPtr lparam);

        [DllImport("user32.dll", EntryPoint = "SetWindowLongPtr", CharSet = CharSet.Auto)]
        private static extern IntPtr SetWindowLongPtr(IntPtr hWnd, int nIndex, WNDPROC dwNewLong);

        [DllImport("user32.dll", EntryPoint = "GetWindowLongPtr", CharSet = CharSet.Auto)]
        private static extern IntPtr GetWindowLongPtr(IntPtr hWnd, int nIndex);


        //检查应用程序更新
        [DllImport("NetProxy4LibTool.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern void CheckUpdate4App(bool bCheckByManual);

        [DllImport("NetProxy4LibTool.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern bool ShowChangeAccountDlg();

        [DllImport("NetProxy4LibTool.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern bool OpenHyperLink(int nLinkType); // 官网链接标识 nLinkType = 1；

        [DllImport("NetProxy4LibTool.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int OnAccBarCustomMsg(IntPtr wparam, IntPtr lparam);

        [DllImport("NetProxy4LibTool.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern IntPtr CreateHideWndForRevit();

        [DllImport("NetProxy4LibTool.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern bool CheckCertFile(string szVersion);

        [DllImport("NetProxy4LibTool.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern bool StartNetService(string szVersion);

        [DllImport("NetProxy4LibTool.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern void StartMsgService();

        [DllImport("NetProxy4LibTool.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern bool CloseNetService();

        //登出账户
        [DllImport("NetProxy4LibTool.dll")]
        private static extern void Logout();


        WNDPROC m_pNewProc = null;
        /// <summary>
        /// Previous window procedure, read in the constructor and called first by HideWndProc.
        /// </summary>
        IntPtr m_funOldProc;

        [DllImport("NetProxy4LibTool.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern bool SetLubanNetProcessMainWnd(IntPtr hWnd);

        /// <summary>
        /// Current account details, reset and refilled on each user-changed message.
        /// </summary>
        private Lb_UserInfo m_UserInfo;

    }
  
}
