/*
 * Maps a Civil 3D alignment to an export component. Init stores the object, and MappingComp
 * rejects anything that is not an alignment or has no transaction. For an alignment, it builds a
 * CSolid holding the alignment's path as a polyline and the MText found in its label groups, with
 * coordinates divided by MILLIMETER_PER_METER. Only when that solid has geometry is it set on the
 * element. The element then receives layer-based names, colour and a start and end station range.
 */
#region namespace
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.DatabaseServices.Styles;
using Autodesk.Civil.ApplicationServices;
using CivilDataExport;
#endregion

namespace EllaTec
{
    class MappingAlignmentComps : IMappingComp
    {
        /// <summary>
        /// The caller's transaction, kept so the helpers can open objects. It is not committed or
        /// disposed here.
        /// </summary>
        Transaction m_trans;//AutoCAD事务实例
        public DBObject m_dbObj;//要导出的对象

        public void Init(DBObject dbobj)
        {
            m_dbObj = dbobj;
        }
        public Boolean MappingComp(ref CComponentElement element, Transaction trans, string sTempPath)
        {//转换构件开始

            m_trans = trans;//事务实例

            // Returns false without touching the element when MappingComp is called before Init or
            // without a transaction.
            if (null == m_trans || null == m_dbObj)
            {
                return false;
            }

            Alignment alignment = m_dbObj as Alignment;
            if (null == alignment)
            {
                return false;
            }
            CSolid solid = null;

            ConvertToMySolid(m_dbObj, ref solid);//将对象转换为三维数据

            // An empty solid makes the caller discard the element.
            if (!solid.IsHasGeo())
            {
                return false;//没有几何数据返回空
            }
            element.SetSolid(solid);
            GetCompAttributes(m_dbObj, ref element);
            return true;
        }


        /// <summary>
        /// 将cad转换为导出需要的数据
        /// </summary>
        /// <param name="item"></param>
        /// <param name="solid"></param>
        private void ConvertToMySolid(DBObject item, ref CivilDataExport.CSolid solid)
        {
            if (null == solid)
            {
                solid = new CivilDataExport.CSolid();
            }
            Alignment alignment = m_dbObj as Alignment;
            if (null == alignment)
            {
                return;
            }

            //路线
            CLine line = new CLine();
            // Coordinates are divided by MILLIMETER_PER_METER before export; bulges are ratios and
            // the normal is a unit vector, so both are kept unchanged. GetPolyline adds a new
            // polyline to the drawing, so it is erased once it has been read.
            ObjectId objId = alignment.GetPolyline();
            // Opened for write because it is erased after reading. Within ExportComps, the later
            // abort rolls back both its creation and its erasure.
            Polyline polyline = m_trans.GetObject(objId, OpenMode.ForWrite) as Polyline;
            for (int index = 0; index < polyline.NumberOfVertices; index++)
            {
                Point3d point = polyline.GetPoint3dAt(index);
                double bulge = polyline.GetBulgeAt(index);
                // Bulges and points are added in step, one pair per vertex.
                line.m_listBulges.Add(bulge);
                line.m_listPts.Add(new STPoint(point.X / CommonTools.MILLIMETER_PER_METER, point.Y / CommonTools.MILLIMETER_PER_METER, point.Z / CommonTools.MILLIMETER_PER_METER));
            }

            line.m_Normal = new STPoint(polyline.Normal.X, polyline.Normal.Y, polyline.Normal.Z);
            polyline.Erase();

            line.m_bClosedFlag = false;

            Autodesk.AutoCAD.DatabaseServices.Entity ent = item as Autodesk.AutoCAD.DatabaseServices.Entity;
            if (null != ent.Color)
            {
                line.m_bypeBlue = ent.Color.ColorValue.B;
                line.m_bypeGreen = ent.Color.ColorValue.G;
                line.m_bypeRed = ent.Color.ColorValue.R;
            }
            // Both lists grow together, so this only drops a polyline with no vertices.
            if (line.m_listBulges.Count > 0 && line.m_listPts.Count > 0)
            {
                solid.AddLine(line);
            }

            ObjectIdCollection collection = alignment.GetAlignmentLabelGroupIds();
            foreach (ObjectId id in collection)
            {
                DBObject obj = m_trans.GetObject(id, OpenMode.ForRead);
                // Each label group is exploded into pieces, and only MText pieces are kept. All
                // pieces are disposed afterwards, including the non-text ones.
                List<DBObject> entitys = CommonTools.FullExplode(obj as Autodesk.AutoCAD.DatabaseServices.Entity);
                for (var k = 0; k < entitys.Count; k++)
                {
                    MText text = entitys[k] as MText;
                    if (null == text)
                        continue;

                    CivilDataExport.STText txt = new CivilDataExport.STText();
                    txt.m_sText = text.Text;
                    txt.m_stPos = new STPoint(
                        text.Location.X / CommonTools.MILLIMETER_PER_METER, 
                        text.Location.Y / CommonTools.MILLIMETER_PER_METER, 
                        text.Location.Z / CommonTools.MILLIMETER_PER_METER);

                    if (null != text.Color)
                    {
                        txt.m_bypeBlue = text.Color.ColorValue.B;
                        txt.m_bypeGreen = text.Color.ColorValue.G;
                        txt.m_bypeRed = text.Color.ColorValue.R;
                    }

                    // Empty or whitespace-only label text is not exported.
                    if (!string.IsNullOrWhiteSpace(txt.m_sText))
                    {
                        solid.m_listTexts.Add(txt);
                    }

                }
                foreach (DBObject piece in entitys)
                {
                    piece.Dispose();
                }
            }
        }

		/// <summary>
		/// Copies the ids into a list in the collection's enumeration order.
		/// </summary>
		public static List<ObjectId> ConvertObjectIdCollectionToList(ObjectIdCollection objIdCollection)
        {
            List<ObjectId> objectIdList = new List<ObjectId>();

            foreach (ObjectId objId in objIdCollection)
            {
                objectIdList.Add(objId);
            }

			return objectIdList;
        }
        /// <summary>
        /// 获得构件的相关属性
        /// </summary>
        /// <param name="item"></param>
        /// <param name="element"></param>
        private void GetCompAttributes(DBObject item, ref CComponentElement element)
        {

            // These defaults remain only when the item is not an entity.
            element.m_sCompName = "默认";
            element.m_sDaType = "路线";
            element.m_sXiaoType = "路线";
            element.m_sCompType = "路线";//构件类型

            // Fixed height of 3 metres in millimetres, the same as the floor height of 3000.
            element.m_dTopLevel = CommonTools.MILLIMETER_PER_METER * 3;
            element.m_dBottomLevel = 0;

            Autodesk.AutoCAD.DatabaseServices.Entity entity = item as Autodesk.AutoCAD.DatabaseServices.Entity;
            if (null != entity)
            {
                // The layer name replaces the default small type and name. The colour comes from
                // MappingTools and not directly from entity.Color.
                element.m_sXiaoType = entity.Layer;
                element.m_sCompName = entity.Layer;
                Autodesk.AutoCAD.Colors.Color color = MappingTools.GetEntityColor(entity, m_trans);
                element.m_bypeRed = color.ColorValue.R;
                element.m_bypeGreen = color.ColorValue.G;
                element.m_bypeBlue = color.ColorValue.B;
            }
            Alignment alignment = m_dbObj as Alignment;

            if (null != alignment)
            {
                double startPos = alignment.StartingStation;
                double endPos = alignment.EndingStation;
                bool starFuHao = false;
                bool endFuHao = false;
                // The sign is removed so the formatting below works on the magnitude, and a "-" is
                // prefixed afterwards.
                if (startPos < 0)
                {
                    starFuHao = true;
                    startPos *= -1;
                }
                if (endPos < 0)
                {
                    endFuHao = true;
                    endPos *= -1;
                }
                // Station format is kilometres "+" metres padded to 3 digits with 3 decimals, e.g.
                // 12345.678 gives "12+345.678" and -50.5 gives "-0+050.500"; rounding comes first,
                // so 999.9999 gives "1+000.000".
                startPos = Math.Round(startPos, 3);
                endPos = Math.Round(endPos, 3);
                string sStartPos = ((int)(startPos / 1000.0)).ToString("f0") + "+" + (startPos % 1000).ToString("000.000");
                string sEndPos = ((int)(endPos / 1000.0)).ToString("f0") + "+" + ((endPos % 1000)).ToString("000.000");
                if (starFuHao)
                {
                    sStartPos = "-" + sStartPos;
                }
                if (endFuHao)
                {
                    sEndPos = "-" + sEndPos;
                }

                element.AddAttribute("起始桩号", sStartPos, "桩号范围", "米", false);//构件桩号范围
                element.AddAttribute("终止桩号", sEndPos, "桩号范围", "米", false);//构件桩号范围
            }

            // A Civil entity's own name replaces the layer name. The final component name is
            // therefore the Civil name, else the layer, else the default.
            Autodesk.Civil.DatabaseServices.Entity civilEntity = item as Autodesk.Civil.DatabaseServices.Entity;
            if (null != civilEntity)
            {
                element.m_sCompName = civilEntity.Name;
            }


        }

    }





}
