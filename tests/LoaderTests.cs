using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices.Core;
using DalvoVex;
using EllaTec;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Starting the plug-in: the loader finds it through the registry, and its ribbon runs its commands.
    /// </summary>
    public class LoaderTests
    {
        // The key that the installer writes and the loader reads.
        private const string KEY = "Software\\Draleno\\LubanTrans_Civil3D";
        private static readonly string s_sPluginFolder = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);

        [Fact]
        public void GetlbCivil3DPath_WarnsAndFailsWithoutTheRegistryKey()
        {
            Registry.CurrentUser.DeleteSubKeyTree(KEY, false);
            string sPath = null;
            bool bFound;
            using (DialogAnswer answer = new DialogAnswer(null, "OK"))
            {
                bFound = CommonFunction.GetlbCivil3DPath(ref sPath);
                Assert.Equal(1, answer.m_nAnswered);
            }

            Assert.False(bFound);
            Assert.Null(sPath);
        }

        [Fact]
        public void Initialize_LoadsThePluginFromTheRegisteredFolder()
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KEY))
            {
                key.SetValue("Path", s_sPluginFolder);
            }
            DraleNoPlugin loader = new DraleNoPlugin();
            try
            {
                loader.Initialize();
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(KEY, false);
            }

            // A folder without the plug-in leaves nothing loaded.
            Assembly plugin = (Assembly)typeof(DraleNoPlugin).GetField("m_Assembly", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(loader);
            Assert.NotNull(plugin.GetType("LBExternalApplication.LBAppEntry").GetMethod("Terminate"));
        }

        /// <summary>
        /// Ribbons reads Ribbon.xml beside the plug-in: each button's command parameter names one of
        /// the plug-in's commands, and the login button carries the tooltip UpdateRibbon sets.
        /// </summary>
        [Fact]
        public void RibbonXml_EachButtonRunsOneOfThePluginCommands()
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(s_sPluginFolder, "Ribbon.xml"));
            string[] sCommands = typeof(Commands).GetMethods().Select(m => m.GetCustomAttribute<CommandMethodAttribute>()).Where(a => null != a).Select(a => a.GlobalName).ToArray();
            string[] sButtons = doc.SelectNodes("/root/tabs/tab[@key='TAB_WT']//button/@CommandParameter").Cast<XmlNode>().Select(n => n.Value.Trim()).ToArray();
            Assert.Equal(sCommands.OrderBy(s => s), sButtons.OrderBy(s => s));
            Assert.Single(doc.SelectNodes("//button[@Id='ID_Login']/*/*/@Title"));
            foreach (XmlNode image in doc.SelectNodes("/root/image/*"))
            {
                Assert.True(File.Exists(s_sPluginFolder + image.Attributes["uri"].Value.Replace('\\', Path.DirectorySeparatorChar)));
            }

            // The export button's command, sent as RibbonCommandHandler sends it, exports only
            // behind the licence check, which the account client (not on this machine) never passes.
            string sExport = doc.SelectSingleNode("//button[@Id='ID_ExportPds']/@CommandParameter").Value;
            using (DialogAnswer answer = new DialogAnswer(null, "Cancel"))
            {
                System.Exception e = Record.Exception(() => Application.DocumentManager.Open(TestDrawing.CreateFull()).SendStringToExecute(sExport, true, false, true));
                Assert.Equal(0, answer.m_nAnswered);
                Assert.Contains("UserInfo", e.ToString());
            }
        }
    }
}
