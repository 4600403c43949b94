/*
 * Builds the application's ribbon tabs from Ribbon.xml beside the plugin assembly and keeps them
 * attached to the AutoCAD ribbon. Init hooks command-ended events and loads the XML; InitImage
 * then stores bitmaps and InitControl builds tabs, both into the shared static
 * m_resourceDictionary by their key attributes. Images must load first because buttons look them
 * up by key. InitRibbon adds the tabs named in g_tabs to the ribbon control and runs again
 * whenever a RIBBON command ends, UpdateRibbon rewrites the login button from a user name, and
 * DeleteRibbon removes the tabs.
 */
using System;
using System.Xml;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Reflection;
using System.Windows.Media.Imaging;

namespace EllaTec
{

    public class Ribbons
    {
        /// <summary>
        /// The static field is populated by its initialiser, so this normally returns that object
        /// and the null branch is a fallback.
        /// </summary>
        public static Ribbons GetInstance()
        {
            if (m_ribbons == null)
            {
                m_ribbons = new Ribbons();
            }

            return m_ribbons;
        }


        /// <summary>
        /// An exception from hooking events, loading the XML or building images skips the remaining
        /// steps and is shown in a message box; InitControl catches its own errors.
        /// </summary>
        public void Init()
        {
            try
            {
                AddReactor();

                string stemp = Assembly.GetExecutingAssembly().Location;
                // Drops the assembly file name and keeps its folder, so Ribbon.xml is read from
                // the plugin's install directory.
                stemp = stemp.Remove(stemp.LastIndexOf("\\"));
                stemp += "\\Ribbon.xml";

                // With no resolver, loading does not fetch external DTDs or entities that the file
                // refers to.
                m_doc.XmlResolver = null;
                m_doc.Load(stemp);
                // Images must be registered before InitControl, which looks up button images by
                // key.
                InitImage();
                InitControl();
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("错误" + ex.Message);
            }

          }

        private void InitImage()
        {
            // Expects a /root/image node; if it is absent, imageRoot is null, the ChildNodes
            // access throws, and Init reports the error.
            XmlNode imageRoot = m_doc.SelectSingleNode("/root/image");
            XmlNodeList listImage = imageRoot.ChildNodes;
            for (int i = 0; i < listImage.Count; i++)
            {
                XmlNode childNode = listImage.Item(i);

                BitmapImage rbt = new BitmapImage();
                rbt.BeginInit();
                string sImagePath = Assembly.GetExecutingAssembly().Location;
                sImagePath = sImagePath.Remove(sImagePath.LastIndexOf("\\"));
                // The uri attribute is appended directly to the folder path, so it has to start
                // with a backslash; for example C:\Plugin plus \Images\a.png gives
                // C:\Plugin\Images\a.png.
                sImagePath += childNode.Attributes["uri"].Value;
                Uri uri = new Uri(sImagePath, UriKind.Absolute);
                // A missing file only raises a message; the image is still created and registered
                // under its key.
                if(!File.Exists(sImagePath))
                {
                    MessageBox.Show("图片路径不存在");
                }
                rbt.UriSource = uri;
                rbt.EndInit();
                m_resourceDictionary.Add(childNode.Attributes["key"].Value, rbt); 
            }
        }

        /// <summary>
        /// Converts XML nodes into ribbon items in document order, recursing for rowpanel and
        /// splitbutton children. A missing attribute makes the attribute indexer return null and
        /// .Value throw, and that exception propagates up to InitControl.
        /// </summary>
        private void AddRibbonItem(XmlNodeList itemList, Autodesk.Windows.RibbonItemCollection items)
        {
            for (int cc = 0; cc < itemList.Count; cc++)
            {
                XmlNode childItem = itemList.Item(cc);
                
                Autodesk.Windows.RibbonItem item = null ;
                
                switch (childItem.Name)
                {
                    // The children of a rowpanel become the items of one row, built by the same
                    // method.
                    case "rowpanel":
                        Autodesk.Windows.RibbonRowPanel rowitem = new Autodesk.Windows.RibbonRowPanel();
                        item = rowitem;
                        XmlNodeList list = childItem.ChildNodes;
                        AddRibbonItem(list, rowitem.Items);
                        break;
                    case "separator":
                        item = new Autodesk.Windows.RibbonSeparator();
                        break;
                        
                    case "rowbreak":
                        item = new Autodesk.Windows.RibbonRowBreak();
                        break;
                        
                    case "splitbutton":
                        Autodesk.Windows.RibbonSplitButton splitButton = new Autodesk.Windows.RibbonSplitButton();
                        item = splitButton;
                        splitButton.Text = childItem.Attributes["Text"].Value;
                        // A flag is true only for the exact lowercase text true; any other value,
                        // including True, gives false.
                        splitButton.IsSplit = childItem.Attributes["IsSplit"].Value == "true";
                        splitButton.ShowText = childItem.Attributes["ShowText"].Value == "true";
                        splitButton.ShowImage = childItem.Attributes["ShowImage"].Value == "true";
                        // Any value other than Vertical gives Horizontal, and any value other than
                        // Large gives Standard.
                        if (childItem.Attributes["Orientation"].Value == "Vertical")
                        {
                            splitButton.Orientation = Orientation.Vertical;
                        }
                        else
                        {
                            splitButton.Orientation = Orientation.Horizontal;
                        }
                        if (childItem.Attributes["Size"].Value == "Large")
                        {
                            splitButton.Size = Autodesk.Windows.RibbonItemSize.Large;
                        }
                        else
                        {
                            splitButton.Size = Autodesk.Windows.RibbonItemSize.Standard;
                        }
                        list = childItem.ChildNodes;
                        AddRibbonItem(list, splitButton.Items);
                        break;
                        
                    case "button":
                        Autodesk.Windows.RibbonButton button = new Autodesk.Windows.RibbonButton();
                        item = button;
                        button.Id = childItem.Attributes["Id"].Value;
                        button.Name =  childItem.Attributes["Name"].Value;
                        button.Text =  childItem.Attributes["Text"].Value;
                        button.ShowText = childItem.Attributes["ShowText"].Value == "true";
                        button.ShowImage = childItem.Attributes["ShowImage"].Value == "true";
                        if(childItem.Attributes["Orientation"].Value == "Vertical")
                        {
                            button.Orientation = Orientation.Vertical;
                        }
                        else
                        {
                            button.Orientation = Orientation.Horizontal;   
                        }
                        if (childItem.Attributes["Size"].Value == "Large")
                        {
                            button.Size = Autodesk.Windows.RibbonItemSize.Large;
                        }
                        else
                        {
                            button.Size = Autodesk.Windows.RibbonItemSize.Standard;
                        }
                        // Image keys must match keys registered by InitImage; a key that is not
                        // found yields null, which leaves the button without that image.
                        button.LargeImage = m_resourceDictionary[childItem.Attributes["LargeImage"].Value]  as BitmapImage;
                        button.Image = m_resourceDictionary[childItem.Attributes["Image"].Value] as BitmapImage;
                        button.CommandParameter = childItem.Attributes["CommandParameter"].Value;
                        button.CommandHandler = new RibbonCommandHandler();
                        // A tooltip is built only when the button has exactly one child node whose
                        // single child carries Command, Title and ExpandedImage; UpdateRibbon
                        // depends on this tooltip existing for the login button.
                        if(childItem.ChildNodes.Count == 1)
                        {
                            XmlNode toolNode = childItem.ChildNodes.Item(0);
                            if (toolNode.ChildNodes.Count == 1)
                            {
                                XmlNode element = toolNode.ChildNodes.Item(0);
                                Autodesk.Windows.RibbonToolTip tooltip = new Autodesk.Windows.RibbonToolTip();
                                tooltip.Command = element.Attributes["Command"].Value;
                                tooltip.Title = element.Attributes["Title"].Value;
                                tooltip.ExpandedImage = m_resourceDictionary[element.Attributes["ExpandedImage"].Value] as BitmapImage;
                                button.ToolTip = tooltip;
                            }
                        }
                        break;
                    // Any other node name lands here, including #comment, which is the name of an
                    // XML comment placed among the items.
                    default :
                            item = null;
                        break;

                }
                // An unrecognised node only raises a message and adds nothing to the collection.
                if (item == null)
                {
                    MessageBox.Show("未识别的节点" + childItem.Name); 
                }
                else
                {
                    items.Add(item);
                }

            }
        }

        /// <summary>
        /// Each child of /root/tabs is a tab with Id, Title and key attributes; each child of a tab
        /// is a panel with an IsVisible attribute and a panelsource child whose Title and child
        /// nodes define the panel content.
        /// </summary>
        private void InitControl()
        {
            try
            {
                Autodesk.Windows.RibbonControl ribbonCtrl = Autodesk.Windows.ComponentManager.Ribbon;
                XmlNode tabRoot = m_doc.SelectSingleNode("/root/tabs");
                XmlNodeList listTab = tabRoot.ChildNodes;
                for (int i = 0; i < listTab.Count; i++)
                {
                    XmlNode childNode = listTab.Item(i);
                    Autodesk.Windows.RibbonTab tab = new Autodesk.Windows.RibbonTab();
                    tab.Id = childNode.Attributes["Id"].Value;
                    tab.Title = childNode.Attributes["Title"].Value;
                    XmlNodeList panelChildes = childNode.ChildNodes;
                    for (int k = 0; k < panelChildes.Count; k++)
                    {
                        XmlNode panelChild = panelChildes.Item(k);
                        Autodesk.Windows.RibbonPanel panel = new Autodesk.Windows.RibbonPanel();
                        panel.IsVisible = panelChild.Attributes["IsVisible"].Value == "true";
                        XmlNode sourceNode = panelChild.SelectSingleNode("panelsource");
                        panel.Source = new Autodesk.Windows.RibbonPanelSource();
                        panel.Source.Title = sourceNode.Attributes["Title"].Value;
                        XmlNodeList items = sourceNode.ChildNodes;
                        AddRibbonItem(items, panel.Source.Items);
                        tab.Panels.Add(panel);
                    }
                   
                    // The tab is only stored by key here, not added to the ribbon; InitRibbon adds
                    // just the keys listed in g_tabs, so this key must match such an entry, for
                    // example TAB_WT.
                    m_resourceDictionary.Add(childNode.Attributes["key"].Value, tab); 
                }

            }
            catch (System.Exception)
            {
                // An error stops the remaining tabs from being built, but tabs stored before the
                // failure stay in the dictionary.
                MessageBox.Show("主界面配置文件出现问题，请重新安装");
            }
        }

        /// <summary>
        /// Hooks the active document now and, through DocumentActivated, every document that
        /// becomes active later, so command-ended handling follows the user between drawings.
        /// </summary>
        public void AddReactor()
        {
            //添加command处理
            Autodesk.AutoCAD.ApplicationServices.Document doc =
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            // MdiActiveDocument can be null when no drawing is open; AddCommandReactor then does
            // nothing.
            AddCommandReactor(doc);

            //当active的文档发生变换时 我们要对另外此文档进行函数处理
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.
                DocumentActivated +=  ((object sender, Autodesk.AutoCAD.ApplicationServices.DocumentCollectionEventArgs e) =>
                {
                    Autodesk.AutoCAD.ApplicationServices.Document curDoc =
                               Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                    // Runs on each activation; AddCommandReactor keeps one handler per document.
                    AddCommandReactor(curDoc);
                });
        }
       
        public void AddCommandReactor(Autodesk.AutoCAD.ApplicationServices.Document cadDoc)
        {
            if (null == cadDoc)
            {
                return;
            }

            // Removing a handler that is not attached has no effect, so removing before adding
            // leaves exactly one subscription however often this runs for the same document.
            cadDoc.CommandEnded -= OnCommandEnded;
            cadDoc.CommandEnded += OnCommandEnded;
        }

        private void OnCommandEnded(object sender, Autodesk.AutoCAD.ApplicationServices.CommandEventArgs e)
        {
            // Both the plain and the underscore-prefixed global command name trigger the refresh.
            if (e.GlobalCommandName == "RIBBON" || e.GlobalCommandName == "_RIBBON")
            {
                // Re-adds any registered tab that is missing from the ribbon after the RIBBON
                // command has run.
                InitRibbon();
            }
        }


        /// <summary>
        /// Adds each registered tab once. Contains prevents duplicates on repeated calls, and
        /// nothing is added while the ribbon control or the tab does not exist yet.
        /// </summary>
        public void InitRibbon()
        {
            // These quick access toolbar settings are applied again on every call, before any tab
            // is added.
            Autodesk.Windows.ComponentManager.QuickAccessToolBarLocation =
               Autodesk.Windows.ToolBars.QuickAccessToolBarLocation.Above;
            Autodesk.Windows.ComponentManager.QuickAccessToolBar.IsBelowRibbonCommandVisible = false;
            Autodesk.Windows.ComponentManager.QuickAccessToolBar.IsMenuBarVisible = false;  
            
            foreach (string sTab in g_tabs)
            {
                Autodesk.Windows.RibbonTab tab = m_resourceDictionary[sTab] as Autodesk.Windows.RibbonTab;
                // A tab whose key was never registered is null and is not added.
                if (tab != null && Autodesk.Windows.ComponentManager.Ribbon != null)
                {
                    Autodesk.Windows.RibbonControl ribbonControl = Autodesk.Windows.ComponentManager.Ribbon;
                    bool bRightTab = ribbonControl.Tabs.Contains(tab);
                    if (!bRightTab)
                    {
                        ribbonControl.Tabs.Add(tab);
                    }
                }
                
            }

        }
        public void DeleteRibbon()
        {
            // Removes each g_tabs tab from the ribbon; the tab objects remain in
            // m_resourceDictionary, so a later InitRibbon can add them back.
            Autodesk.Windows.RibbonControl ribbonControl = Autodesk.Windows.ComponentManager.Ribbon;
            foreach (string sTab in g_tabs)
            {
                Autodesk.Windows.RibbonTab tab = m_resourceDictionary[sTab] as Autodesk.Windows.RibbonTab;
                ribbonControl.Tabs.Remove(tab);
            }
        }

        /// <summary>
        /// Rewrites the text and tooltip title of the ID_Login button in every panel of each
        /// registered tab; UserInfo calls it after parsing a user-changed message.
        /// </summary>
        public void UpdateRibbon(string sUserName)
        {
            foreach (string sTab in g_tabs)
            {
                
                Autodesk.Windows.RibbonTab tab = m_resourceDictionary[sTab] as Autodesk.Windows.RibbonTab;

                if (tab != null)
                {
                    foreach (Autodesk.Windows.RibbonPanel panel in tab.Panels)
                    {
                        Autodesk.Windows.RibbonButton btn = panel.FindItem("ID_Login", true) as Autodesk.Windows.RibbonButton;
                        if (btn != null)
                        {
                            string szMenuLabel = null;

                            string szTooltip = null;
                            // A null or empty name shows 未登录 in both places; a name such as user1
                            // gives the label 已登录 and a tooltip of 已登录, a line break, then user1.
                            if (string.IsNullOrEmpty(sUserName))
                            {
                                szMenuLabel = "未登录";
                                szTooltip = "未登录";
                            }
                            else
                            {
                                szMenuLabel = "已登录";

                                szTooltip = ("已登录" + "\r\n" + sUserName);
                            }

                            btn.Text = szMenuLabel;
                            // The cast relies on the tooltip that AddRibbonItem builds from the
                            // button's nested XML node.
                            Autodesk.Windows.RibbonToolTip ribbontip = btn.ToolTip as Autodesk.Windows.RibbonToolTip;
                            ribbontip.Title = szTooltip;

                        }
                    }

                }
            }
        }
       
        /// <summary>
        /// Holds the parsed Ribbon.xml; it is filled by Init and read by InitImage and InitControl.
        /// </summary>
        private XmlDocument m_doc = new XmlDocument();

        private static Ribbons m_ribbons = new Ribbons();

        /// <summary>
        /// Images and tabs share one key space here, so an image key and a tab key must differ.
        /// </summary>
        public static System.Windows.ResourceDictionary m_resourceDictionary = new System.Windows.ResourceDictionary();

        /// <summary>
        /// Keys of the tabs that InitRibbon, DeleteRibbon and UpdateRibbon work on; each must match
        /// a key attribute in the tabs section of Ribbon.xml.
        /// </summary>
        public static string[] g_tabs = new string[] { "TAB_WT" };
    }
}
