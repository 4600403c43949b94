using System;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using DalvoVex;
using Microsoft.Win32;

namespace Example
{
    /// <summary>
    /// Plays the host's part for the plug-in, and no more: the installer's registry value, a document
    /// on a new drawing, the loader, each command named on the command line, then unloading.
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey("Software\\Draleno\\LubanTrans_Civil3D"))
            {
                key.SetValue("Path", AppDomain.CurrentDomain.BaseDirectory);
            }
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.Open(new Database(true, false));

            DraleNoPlugin loader = new DraleNoPlugin();
            loader.Initialize();
            foreach (string sCommand in args)
            {
                Console.WriteLine("命令: " + sCommand);
                try
                {
                    doc.SendStringToExecute(sCommand + " ", true, false, true);
                }
                catch (Exception e)
                {
                    // What the host shows when a command fails.
                    Console.WriteLine("命令 " + sCommand + " 出错: " + e.GetType().FullName + ": " + e.Message);
                }
            }
            loader.Terminate();
        }
    }
}
