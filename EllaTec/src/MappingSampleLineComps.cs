/*
 * Converts a Civil sample line group into line segments and texts. MappingComp checks the object,
 * then ConvertToMySolid opens each sample line through the stored transaction. Each pair of
 * neighbouring vertices becomes a scaled segment. Each available label group is exploded, and its
 * MText pieces become positioned texts. The result is rejected when it has no geometry; otherwise
 * GetCompAttributes labels the element and names it after the group. The transaction is stored
 * before the null checks, so even a failed call replaces the previous one.
 */
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.DatabaseServices;
using CivilDataExport;
using System;
using System.Collections.Generic;

namespace EllaTec
{
	/// <summary>
	/// 取样线，沿路线取样线
	/// </summary>
	class MappingSampleLineComps : IMappingComp
	{
		#region  成员变量
		private Transaction m_trans = null;
		public DBObject m_dbObj = null;
		#endregion
		/// <summary>
		/// initialize
		/// </summary>
		/// <param name="dbobj"></param>
		public void Init(DBObject dbobj)
		{
			m_dbObj = dbobj;
		}
		#region 构件转换
		public bool MappingComp(ref CComponentElement element, Transaction trans, string sTempPath)
		{
			//-----------------------------------
			// check
			m_trans = trans;
			if (null == m_trans || null == m_dbObj)
			{
				return false;
			}
			SampleLineGroup sampleLineGroup = m_dbObj as SampleLineGroup;
			if (null == sampleLineGroup)
			{
				return false;
			}
			CSolid solid = null;
			ConvertToMySolid(m_dbObj, ref solid);
			if (!solid.IsHasGeo())
			{
				return false;
			}
			//---------------------------------
			// solid
			element.SetSolid(solid);
			GetCompAttributes(m_dbObj, ref element);
			return true;
		}
		private void ConvertToMySolid(DBObject item, ref CSolid solid)
		{
			// Creates the solid when the caller passes null, so MappingComp always gets an
			// instance back, even when the object is not a group.
			if (null == solid)
			{
				solid = new CSolid();
			}
			SampleLineGroup group = item as SampleLineGroup;
			if (null == group)
			{
				return;
			}
			ObjectIdCollection objIds = group.GetSampleLineIds();
            foreach (ObjectId id in objIds)
            {
				SampleLine sampleLine = m_trans.GetObject(id, OpenMode.ForRead) as SampleLine;
				// Starting at 1 pairs each vertex with the one before it. A line with 3 vertices
				// gives 2 segments, and a line with fewer than 2 vertices gives none.
				for (int i = 1; i < sampleLine.Vertices.Count; i++)
				{
					Point3d ptStart = sampleLine.Vertices[i-1].Location;
					Point3d ptEnd = sampleLine.Vertices[i].Location;
					// Both ends are divided by CommonTools.MILLIMETER_PER_METER, the same scaling
					// used for the text positions below.
					STSegment seg = new STSegment(new STPoint(ptStart.X / CommonTools.MILLIMETER_PER_METER,
                        ptStart.Y / CommonTools.MILLIMETER_PER_METER, 
                        ptStart.Z / CommonTools.MILLIMETER_PER_METER), 
                        new STPoint(ptEnd.X / CommonTools.MILLIMETER_PER_METER,
                        ptEnd.Y / CommonTools.MILLIMETER_PER_METER, 
                        ptEnd.Z / CommonTools.MILLIMETER_PER_METER));
					// A segment gets its own colour only when the sample line reports one.
					if(null!=sampleLine.Color)
					{
						seg.m_bypeBlue = sampleLine.Color.ColorValue.B;
						seg.m_bypeGreen = sampleLine.Color.ColorValue.G;
						seg.m_bypeRed = sampleLine.Color.ColorValue.R;
					}
					
					solid.AddLine(seg);
				}
			}
			DBObject labelDBObj = m_trans.GetObject(group.DefaultSamplineLabelStyleId, OpenMode.ForRead);
			ObjectIdCollection objIdCollection = group.GetAvailableSampleLineLabelGroupIds();
			foreach (ObjectId id in objIdCollection)
			{
				// Full explosion breaks each label group down to its primitives, so the MText
				// pieces can be picked out of the resulting list.
				List<DBObject> dbObjList = CommonTools.FullExplode(m_trans.GetObject(id, OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.Entity);
				
				for (int i=0;i< dbObjList.Count;i++)
				{
					MText m = dbObjList[i] as MText;
					if (null == m)
					{
						continue;
					}
					string sContext = m.Contents;
					// Everything up to the last ';' is dropped together with the closing braces;
					// for "{\\fArial;12+00}" this keeps "12+00". With no ';' or one at index 0 the
					// contents stay as they are.
					int intIndex = sContext.LastIndexOf(';');
					if (intIndex > 0)
					{
						sContext = sContext.Substring(intIndex + 1).TrimEnd('}');
					}
					STText text = new STText();
					text.m_sText = sContext;
					// The text position is the MText insertion point, scaled in the same way as
					// the segment ends.
					text.m_stPos = new STPoint(m.Location.X / CommonTools.MILLIMETER_PER_METER,
						m.Location.Y / CommonTools.MILLIMETER_PER_METER,
						m.Location.Z / CommonTools.MILLIMETER_PER_METER);
					DBObject textDBObject = m_trans.GetObject(m.TextStyleId, OpenMode.ForRead);
					if(null!=m.Color)
					{
						text.m_bypeBlue = m.Color.ColorValue.B;
						text.m_bypeGreen = m.Color.ColorValue.G;
						text.m_bypeRed = m.Color.ColorValue.R;
					}
					// Labels that are empty or blank after the formatting has been stripped are
					// left out.
					if (! string.IsNullOrWhiteSpace(text.m_sText))
						solid.m_listTexts.Add(text);
				}
			}
		}
		
		/// <summary>
		/// Copies the ids into a list in enumeration order. An empty collection gives an empty
		/// list.
		/// </summary>
		public static List<ObjectId> ConvertObjectIdCollectionToList(ObjectIdCollection objIdCollection)
        {
            List<ObjectId> objIdList = new List<ObjectId>();
			foreach(ObjectId objId in objIdCollection)
            {
				objIdList.Add(objId);
			}
            return objIdList;
        }
		private void GetCompAttributes(DBObject item, ref CComponentElement element)
		{
			element.m_sCompName = "默认";
			element.m_sDaType = "轴网";
			element.m_sXiaoType = "轴网";
			element.m_sCompType = "轴网";
			element.m_dTopLevel = 3000;
			element.m_dBottomLevel = 0;
			// The layer name is set first. For a Civil entity, such as the group, it is then
			// replaced by the object's own Name, so the order of these two blocks decides the
			// final name.
			Autodesk.AutoCAD.DatabaseServices.Entity ent = item as Autodesk.AutoCAD.DatabaseServices.Entity;
			if (null != ent)
			{
				element.m_sCompName = ent.Layer;
				Color color = MappingTools.GetEntityColor(ent, m_trans);
				element.m_bypeRed = color.ColorValue.R;
				element.m_bypeGreen = color.ColorValue.G;
				element.m_bypeBlue = color.ColorValue.B;
			}
			Autodesk.Civil.DatabaseServices.Entity civilEntity = item as Autodesk.Civil.DatabaseServices.Entity;
			if (null != civilEntity)
			{
				element.m_sCompName = civilEntity.Name;
			}
		}
		#endregion
	}
}
