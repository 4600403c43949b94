// Stand-in for the CAD host's ribbon API (Autodesk.Windows): plain holders of what the plug-in sets.
// The host's classes are WPF controls; nothing here draws or runs under Mono.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Autodesk.Windows
{
    public enum RibbonItemSize { Standard = 0, Large = 1 }

    public class RibbonItem
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Text { get; set; }
        public bool ShowText { get; set; }
        public bool ShowImage { get; set; }
        public RibbonItemSize Size { get; set; }
        public ImageSource LargeImage { get; set; }
        public ImageSource Image { get; set; }
        public object ToolTip { get; set; }
    }
    public class RibbonItemCollection : Collection<RibbonItem> { }

    public class RibbonButton : RibbonItem
    {
        public Orientation Orientation { get; set; }
        public object CommandParameter { get; set; }
        public ICommand CommandHandler { get; set; }
    }
    public class RibbonSplitButton : RibbonButton
    {
        public RibbonSplitButton() { Items = new RibbonItemCollection(); }
        public bool IsSplit { get; set; }
        public RibbonItemCollection Items { get; private set; }
    }
    public class RibbonRowPanel : RibbonItem
    {
        public RibbonRowPanel() { Items = new RibbonItemCollection(); }
        public RibbonItemCollection Items { get; private set; }
    }
    public class RibbonSeparator : RibbonItem { }
    public class RibbonRowBreak : RibbonItem { }

    public class RibbonToolTip
    {
        public string Command { get; set; }
        public string Title { get; set; }
        public ImageSource ExpandedImage { get; set; }
    }

    public class RibbonPanelSource
    {
        public RibbonPanelSource() { Items = new RibbonItemCollection(); }
        public string Title { get; set; }
        public RibbonItemCollection Items { get; private set; }
    }

    public class RibbonPanel
    {
        public bool IsVisible { get; set; }
        public RibbonPanelSource Source { get; set; }

        /// <summary>
        /// The item of the panel with that id, searched in rows and split buttons too when asked.
        /// </summary>
        public RibbonItem FindItem(string id, bool searchInSubItems)
        {
            return Find(Source.Items, id, searchInSubItems);
        }
        private static RibbonItem Find(IEnumerable<RibbonItem> items, string id, bool searchInSubItems)
        {
            foreach (RibbonItem item in items.Where(i => null != i))
            {
                IEnumerable<RibbonItem> subItems = item is RibbonRowPanel ? ((RibbonRowPanel)item).Items : item is RibbonSplitButton ? ((RibbonSplitButton)item).Items : null;
                RibbonItem found = item.Id == id ? item : searchInSubItems && null != subItems ? Find(subItems, id, true) : null;
                if (null != found)
                {
                    return found;
                }
            }
            return null;
        }
    }

    public class RibbonTab
    {
        public RibbonTab() { Panels = new Collection<RibbonPanel>(); }
        public string Id { get; set; }
        public string Title { get; set; }
        public Collection<RibbonPanel> Panels { get; private set; }
    }

    public class RibbonControl
    {
        public RibbonControl() { Tabs = new Collection<RibbonTab>(); }
        public Collection<RibbonTab> Tabs { get; private set; }
    }

    public class QuickAccessToolBarSource
    {
        public bool IsBelowRibbonCommandVisible { get; set; }
        public bool IsMenuBarVisible { get; set; }
    }

    public static class ComponentManager
    {
        /// <summary>
        /// The ribbon exists from the start here, while in the host ComponentManager.Ribbon stays
        /// null until the ribbon has been created.
        /// </summary>
        private static readonly RibbonControl m_ribbon = new RibbonControl();
        private static readonly QuickAccessToolBarSource m_quickAccessToolBar = new QuickAccessToolBarSource();

        public static RibbonControl Ribbon { get { return m_ribbon; } }
        public static QuickAccessToolBarSource QuickAccessToolBar { get { return m_quickAccessToolBar; } }
        public static ToolBars.QuickAccessToolBarLocation QuickAccessToolBarLocation { get; set; }
    }
}

namespace Autodesk.Windows.ToolBars
{
    public enum QuickAccessToolBarLocation { Above = 0, Below = 1 }
}
