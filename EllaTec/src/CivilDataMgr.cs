/*
 * Keeps one shared instance, created on the first GetInstance call, that remembers the drawing
 * being exported; InitDbData must run before GetStartTransaction, since m_db is null until then.
 */
using Autodesk.AutoCAD.DatabaseServices;

namespace EllaTec
{
    /// <summary>
    /// 当前导出的CAD文档，单件模式
    /// </summary>
    class CivilDataMgr
    {
        static CivilDataMgr m_mgrInstance;//类实例
        Database m_db;//正在导出的CAD文档

        public static CivilDataMgr GetInstance()
        {
            if (null == m_mgrInstance)
            {
                m_mgrInstance = new CivilDataMgr();
            }
            return m_mgrInstance;
        }

        public void InitDbData(Database db)
        {
            m_db = db;
        }

        /// <summary>
        /// 在InitDbData给定的文档上开始一个事务
        /// </summary>
        public Transaction GetStartTransaction()
        {
            return m_db.TransactionManager.StartTransaction();
        }
    }
}
