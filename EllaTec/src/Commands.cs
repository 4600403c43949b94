/*
 * Defines the plug-in's commands; each one forwards to the shared UserInfo or CExportToPds
 * instance, except PDSLOGOUT, which calls a static UserInfo method.
 */
using Autodesk.AutoCAD.Runtime;

namespace EllaTec
{
    /// <summary>
    /// 功能区按钮调用的命令
    /// </summary>
    public class Commands
    {
        /// <summary>
        /// 导出PDS，仅在授权检查通过时
        /// </summary>
        [CommandMethod("PDSEXPORT")]
        public void ExportPds()
        {
            // When CanExport returns false, the command returns without doing anything itself.
            // Otherwise the database of the document active at that moment goes to the exporter
            // through InitData, and that must happen before ExportPds runs.
            if (!UserInfo.GetInstance().CanExport())
            {
                return;
            }
            CExportToPds.GetInstance().InitData(Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database);
            CExportToPds.GetInstance().ExportPds();
        }

        [CommandMethod("PDSLOGIN")]
        public void Login()
        {
            UserInfo.GetInstance().Login();
        }

        [CommandMethod("PDSCHANGEUSER")]
        public void ChangeLoginUser()
        {
            UserInfo.GetInstance().ChangeLoginUser();
        }

        [CommandMethod("PDSLOGOUT")]
        public void LogOut()
        {
            UserInfo.LogOut();
        }

        [CommandMethod("PDSCHECKUPDATE")]
        public void CheckAppUpdate()
        {
            UserInfo.GetInstance().CheckAppUpdate();
        }

        [CommandMethod("PDSWEBSITE")]
        public void OpenWebSite()
        {
            UserInfo.GetInstance().OpenMyLubanLink();
        }

        [CommandMethod("PDSHELP")]
        public void OpenHelp()
        {
            UserInfo.GetInstance().OpenHelp();
        }

        [CommandMethod("PDSUPDATENOTE")]
        public void UpdateNote()
        {
            UserInfo.GetInstance().UpdateNote();
        }
    }
}
