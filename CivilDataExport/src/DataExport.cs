/*
 * Builds one XML document in memory and writes it to the PDS path on Save. Init creates the pds
 * root with a project node holding the numbered info entries and an empty components node, and
 * restarts the log file beside the PDS path. ExportFloorInfo adds a floors node, and each
 * component goes through CompBegin, AddComp and CompEnd, the last of which appends the finished
 * node to the components node. Init must come first, because every other method uses the document
 * or the project info it sets.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;

namespace CivilDataExport
{
    /// <summary>
    /// 导出PDS文件：工程信息、楼层与构件写成一个XML文档，Save时写到选定的路径
    /// </summary>
    public class DataExport
    {
        stProjectInfo m_stProj;//工程信息
        XmlDocument m_xmlDoc;//PDS文档
        XmlElement m_xmlComps;//构件集合
        XmlElement m_xmlComp;//当前构件，CompEnd时加入构件集合

        /// <summary>
        /// 开始一个新文档，并重写日志
        /// </summary>
        public void Init(stProjectInfo stProj)
        {
            m_stProj = stProj;
            // A new document on each Init drops anything built earlier but not saved.
            m_xmlDoc = new XmlDocument();
            XmlElement root = AddNode(m_xmlDoc, "pds");
            XmlElement proj = AddNode(root, "project", "path", stProj.m_sProjPath, "model", stProj.m_sModelName,
                "version", stProj.m_sCivilVersion, "guid", stProj.m_sProjGuid);
            foreach (KeyValuePair<int, string> pair in stProj.m_mapProjInfo)
            {
                AddNode(proj, "info", "key", pair.Key.ToString(), "value", pair.Value);
            }
            m_xmlComps = AddNode(root, "components");
            m_xmlComp = null;
            // With bNewFile true, the project path replaces the log of any earlier export to the
            // same PDS path.
            LogOut(stProj.m_sProjPath, true);
        }

        public string CreateGuid()
        {
            // Format "B" gives 32 hex digits with hyphens inside braces, and ToUpper turns the
            // letters to capitals.
            return Guid.NewGuid().ToString("B").ToUpper();
        }

        public void ExportFloorInfo(SortedList<double, CFloor> mapFloor)
        {
            // Each call adds another floors node, so two calls give two lists; m_xmlDoc is null
            // until Init has run.
            XmlElement floors = AddNode(m_xmlDoc.DocumentElement, "floors");
            // Floors are written in ascending key order of the SortedList, whatever their m_iOrder
            // values are.
            foreach (CFloor fl in mapFloor.Values)
            {
                AddNode(floors, "floor", "name", fl.m_sFloorName, "guid", fl.m_sGuid, "bottom", Num(fl.m_dBottomElevation),
                    "height", Num(fl.m_dHeight), "order", fl.m_iOrder.ToString());
            }
        }

        /// <summary>
        /// PDS文件所在的文件夹，以路径分隔符结尾
        /// </summary>
        public string GetExportTempPath()
        {
            // GetFullPath first resolves a relative PDS path against the current directory, e.g.
            // out\a.pds run from C:\w gives C:\w\out\.
            return Path.GetDirectoryName(Path.GetFullPath(m_stProj.m_sPdsPath)) + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// 在PDS文件旁的日志文件中写一行，bNewFile为true时重写日志
        /// </summary>
        public void LogOut(string sLog, bool bNewFile)
        {
            // The log sits beside the PDS file with its extension swapped, e.g. a.pds gives a.log.
            string sLogPath = Path.ChangeExtension(m_stProj.m_sPdsPath, ".log");
            if (bNewFile)
            {
                File.WriteAllText(sLogPath, sLog + Environment.NewLine);
            }
            else
            {
                File.AppendAllText(sLogPath, sLog + Environment.NewLine);
            }
        }

        /// <summary>
        /// 开始一个构件；上一个没有CompEnd的构件被丢弃
        /// </summary>
        public void CompBegin()
        {
            // Dropping the reference is enough to discard the component, because AddComp creates
            // it without a parent and only CompEnd attaches it.
            m_xmlComp = null;
        }

        /// <summary>
        /// 立即写下构件的全部数据，调用者随后即可释放构件
        /// </summary>
        public void AddComp(CComponentElement element)
        {
            // A null parent keeps the node detached until CompEnd, so if AddComp is called twice
            // before CompEnd, only the second component is kept.
            m_xmlComp = AddNode(null, "component", "name", element.m_sCompName, "daType", element.m_sDaType,
                "xiaoType", element.m_sXiaoType, "type", element.m_sCompType, "top", Num(element.m_dTopLevel),
                "bottom", Num(element.m_dBottomLevel), "typeGuid", element.m_sTCompGuid, "guid", element.m_sCompGuid);
            SetColor(m_xmlComp, element.m_bypeRed, element.m_bypeGreen, element.m_bypeBlue);
            foreach (string[] attribute in element.m_listAttributes)
            {
                AddNode(m_xmlComp, "attribute", "name", attribute[0], "value", attribute[1], "group", attribute[2],
                    "unit", attribute[3], "readOnly", attribute[4]);
            }
            // Without a solid, the component keeps its attributes but gets no geometry nodes.
            CSolid solid = element.m_solid;
            if (null == solid)
            {
                return;
            }
            foreach (CFace face in solid.GetFaces())
            {
                XmlElement xmlFace = SetColor(AddNode(m_xmlComp, "face"), face.m_bypeRed, face.m_bypeGreen, face.m_bypeBlue);
                AddPts(xmlFace, face.GetPts());
                // The vertex indices go into one space-separated text node, e.g. indices 0, 1, 2
                // become "0 1 2".
                AddNode(xmlFace, "index").InnerText = string.Join(" ", face.GetFaceIndex());
            }
            foreach (CLine line in solid.GetLines())
            {
                XmlElement xmlLine = SetColor(AddNode(m_xmlComp, "line", "closed", line.m_bClosedFlag.ToString()), line.m_bypeRed, line.m_bypeGreen, line.m_bypeBlue);
                AddPts(xmlLine, line.m_listPts);
                // Bulges are joined the same way, each one through Num, so they keep full
                // precision.
                AddNode(xmlLine, "bulge").InnerText = string.Join(" ", line.m_listBulges.Select(Num));
                // Only a line whose m_Normal is set gets a normal node, and that node holds a
                // single pt.
                if (null != line.m_Normal)
                {
                    AddPts(AddNode(xmlLine, "normal"), new STPoint[] { line.m_Normal });
                }
            }
            foreach (STSegment segment in solid.m_listSegments)
            {
                XmlElement xmlSegment = SetColor(AddNode(m_xmlComp, "segment"), segment.m_bypeRed, segment.m_bypeGreen, segment.m_bypeBlue);
                AddPts(xmlSegment, new STPoint[] { segment.m_stPt1, segment.m_stPt2 });
            }
            foreach (STText text in solid.m_listTexts)
            {
                XmlElement xmlText = SetColor(AddNode(m_xmlComp, "text", "text", text.m_sText), text.m_bypeRed, text.m_bypeGreen, text.m_bypeBlue);
                AddPts(xmlText, new STPoint[] { text.m_stPos });
            }
        }

        /// <summary>
        /// 结束构件，把它加入构件集合
        /// </summary>
        public void CompEnd()
        {
            if (null != m_xmlComp)
            {
                // When m_xmlComp is null, as after CompBegin with no AddComp or after a second
                // CompEnd, nothing is appended.
                m_xmlComps.AppendChild(m_xmlComp);
                m_xmlComp = null;
            }
        }

        public void Save()
        {
            // Save replaces any file at the PDS path, and a component not yet closed by CompEnd is
            // not written.
            m_xmlDoc.Save(m_stProj.m_sPdsPath);
        }

        /// <summary>
        /// 新建节点并依次设置属性名与属性值；parent为null时不挂到文档树上
        /// </summary>
        XmlElement AddNode(XmlNode parent, string sName, params string[] attributes)
        {
            XmlElement node = m_xmlDoc.CreateElement(sName);
            // Names and values are read in pairs, so a trailing name with no value is skipped:
            // ("a", "1", "b") sets only a.
            for (int i = 0; i + 1 < attributes.Length; i += 2)
            {
                node.SetAttribute(attributes[i], attributes[i + 1]);
            }
            if (null != parent)
            {
                parent.AppendChild(node);
            }
            return node;
        }

        XmlElement SetColor(XmlElement node, byte bypeRed, byte bypeGreen, byte bypeBlue)
        {
            node.SetAttribute("red", bypeRed.ToString());
            node.SetAttribute("green", bypeGreen.ToString());
            node.SetAttribute("blue", bypeBlue.ToString());
            return node;
        }

        void AddPts(XmlElement parent, IEnumerable<STPoint> pts)
        {
            foreach (STPoint pt in pts)
            {
                AddNode(parent, "pt", "x", Num(pt.m_dbX), "y", Num(pt.m_dbY), "z", Num(pt.m_dbZ));
            }
        }

        static string Num(double dbValue)
        {
            // "R" keeps enough digits to parse back to the same double, and the invariant culture
            // always writes a dot as the decimal separator, e.g. 0.1 and never 0,1.
            return dbValue.ToString("R", CultureInfo.InvariantCulture);
        }
    }
}
