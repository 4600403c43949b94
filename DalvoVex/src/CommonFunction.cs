/*
 * Reads an install folder path from a per-user registry key; when the key is absent it shows a
 * warning dialog and returns false.
 */
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Microsoft.Win32;
using System.Windows.Forms;
using System.IO;
namespace DalvoVex
{
    class CommonFunction
    {
        public static bool GetlbCivil3DPath(ref string sPath)
        {
            RegistryKey key = Registry.CurrentUser.OpenSubKey("Software\\Draleno\\LubanTrans_Civil3D", true);
            if (key == null)
            {
                MessageBox.Show("请重新安装鲁班万通(Civil3D版)软件.", "鲁班万通(Civil3D版)", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                return false;
            }
            // The as-cast yields null when Path is missing or not a string, yet true is still
            // returned.
            sPath = key.GetValue("Path") as string;
            key.Close();
            return true;
        }
    }
}
