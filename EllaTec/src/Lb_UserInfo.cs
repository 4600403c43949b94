/*
 * Groups a user's account details into one value: names, user type, a service count, an
 * online-service flag and service detail strings.
 */
using Autodesk.AutoCAD.DatabaseServices;
using System.Linq.Expressions;
using System.Security;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Windows.Forms;

namespace EllaTec
{
    /// <summary>
    /// As a struct it is copied on assignment, so changing a copy's field leaves the original
    /// unchanged.
    /// </summary>
    public struct Lb_UserInfo
    {
        public string strNickName;
        public string strUserName;
        public LB_USER_TYPE nUserType;
        public uint nServiceCount;
        public bool bOnlineService;
        public string strVipServiceDetail;
        public string strCorpServiceDetail;
    }
}
