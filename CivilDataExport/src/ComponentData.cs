/*
 * Holds the data handed to the PDS export: project details with numbered extra entries, floors,
 * and component elements that carry a name, types, levels, colour, GUIDs, attributes and an
 * optional solid. The caller fills a CComponentElement through its setters and AddAttribute, and
 * DataExport.AddComp then reads its fields; Dispose releases the solid and empties the attributes.
 */
using System;
using System.Collections.Generic;

namespace CivilDataExport
{
    /// <summary>
    /// 工程信息
    /// </summary>
    public class stProjectInfo
    {
        public string m_sPdsPath;//PDS文件路径
        public string m_sProjPath;//图纸路径
        public string m_sCivilVersion;//Civil版本
        public string m_sProjGuid;//图纸GUID
        public string m_sModelName;//模型名称

        /// <summary>
        /// 按EProjInfo编号保存的工程信息，同一编号后加的覆盖先加的
        /// </summary>
        internal SortedList<int, string> m_mapProjInfo = new SortedList<int, string>();

        public void AddProjInfo(int nKey, string sValue)
        {
            // The indexer adds or replaces, so a repeated nKey does not throw as SortedList.Add
            // would; keys stay in ascending order, which is the order DataExport.Init writes them
            // in.
            m_mapProjInfo[nKey] = sValue;
        }
    }

    /// <summary>
    /// 楼层
    /// </summary>
    public class CFloor
    {
        public double m_dBottomElevation;//底标高
        public string m_sGuid;
        public string m_sFloorName;
        public double m_dHeight;//层高
        public int m_iOrder;//顺序
    }

    /// <summary>
    /// 构件元素：名称、类型、标高、颜色、GUID、属性以及几何数据
    /// </summary>
    public class CComponentElement : IDisposable
    {
        public string m_sCompName;//构件名称
        public string m_sDaType;//大类
        public string m_sXiaoType;//小类
        public string m_sCompType;//构件类型
        public double m_dTopLevel;//顶标高
        public double m_dBottomLevel;//底标高
        public byte m_bypeRed;
        public byte m_bypeGreen;
        public byte m_bypeBlue;

        internal string m_sTCompGuid;//构件类型GUID
        internal string m_sCompGuid;//构件GUID
        internal CSolid m_solid;
        /// <summary>
        /// 属性集合，每项依次为名称、值、分组、单位、是否只读
        /// </summary>
        internal IList<string[]> m_listAttributes = new List<string[]>();

        public void SetTCompGuid(string sGuid)
        {
            m_sTCompGuid = sGuid;
        }

        public void SetCompGuid(string sGuid)
        {
            m_sCompGuid = sGuid;
        }

        public void SetSolid(CSolid solid)
        {
            m_solid = solid;
        }

        public void AddAttribute(string sName, string sValue, string sGroup, string sUnit, bool bReadOnly)
        {
            // The flag becomes "True" or "False" through bool.ToString, and DataExport.AddComp
            // reads the five strings back by index 0 to 4, so their order must not change.
            m_listAttributes.Add(new string[] { sName, sValue, sGroup, sUnit, bReadOnly.ToString() });
        }

        /// <summary>
        /// 释放资源：几何数据随之清空
        /// </summary>
        public void Dispose()
        {
            if (null != m_solid)
            {
                m_solid.Dispose();
                // Clearing the field makes a second Dispose skip the solid, and an AddComp after
                // Dispose writes neither geometry nor attributes.
                m_solid = null;
            }
            m_listAttributes.Clear();
        }
    }
}
