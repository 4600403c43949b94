/*
 * Gives the loader its start and stop calls: Initialize runs the ribbon's Init and then InitRibbon
 * and creates the shared UserInfo instance, and Terminate removes the ribbon.
 */
using EllaTec;

namespace LBExternalApplication
{
    /// <summary>
    /// 插件入口，由加载器DraleNoPlugin调用
    /// </summary>
    public class LBAppEntry
    {
        /// <summary>
        /// 加载功能区并启动账户服务
        /// </summary>
        public void Initialize()
        {
            Ribbons.GetInstance().Init();
            Ribbons.GetInstance().InitRibbon();
            UserInfo.GetInstance();
        }

        /// <summary>
        /// 卸载功能区
        /// </summary>
        public void Terminate()
        {
            Ribbons.GetInstance().DeleteRibbon();
        }
    }
}
