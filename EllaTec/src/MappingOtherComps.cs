/*
 * Fallback converter for objects that the other converters do not handle. MappingComp asks AutoCAD
 * to mesh the object directly, scales the vertices by CommonTools.MILLIMETER_PER_METER and copies
 * the face indices. It then stores the single face as the element's solid. GetCompAttributes fills
 * the labels, name and colour through the transaction that MappingComp saved. Any exception in
 * that path becomes a false result, so an object that cannot be meshed is skipped rather than
 * stopping the export.
 */
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using CivilDataExport;

namespace EllaTec
{
	/// <summary>
	/// 未知图元
	/// </summary>
	class MappingOtherComps :IMappingComp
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
			if (null == m_dbObj || null == trans)
			{
				return false;
			}
			m_trans = trans;
            try
            {
				
				//-----------------------------------
				// convert to element
				CFace face = new CFace();
				MeshFaceterData fd = new MeshFaceterData();
				fd.FaceterMeshType = 0;
				// Meshing the object itself, rather than a surface taken from it, lets any object
				// that AutoCAD can facet go through this path.
				MeshDataCollection md = SubDMesh.GetObjectMesh(m_dbObj, fd);
				foreach (Point3d pt in md.VertexArray)
				{
					STPoint stPoint = new STPoint(pt.X / CommonTools.MILLIMETER_PER_METER,
						 pt.Y / CommonTools.MILLIMETER_PER_METER,
						 pt.Z / CommonTools.MILLIMETER_PER_METER);
					face.AddPt(stPoint);
				}
				foreach (int index in md.FaceArray)
				{
					face.AddFaceIndex(index);
				}

				//---------------------------------
				// add face to element 
				if (face.GetFaceIndex().Count == 0 || face.GetPts().Count == 0)
				{
					return false;
				}
				CSolid csolid = new CSolid();
				csolid.AddFace(face);
				//---------------------------------
				// opt
				STPoint min = new STPoint();
				STPoint max = new STPoint();
				if (!csolid.GetBoundingBox(max, min))
				{
					min = null;
					max = null;
				}

				//---------------------------------
				// element
				element.SetSolid(csolid);
				GetCompAttributes(m_dbObj, max, min, ref element);
				return true;
			}
            catch
            {
				return false;
            }
		}
		private void GetCompAttributes(DBObject item, STPoint ptMin, STPoint ptMax, ref CComponentElement element)
		{
			element.m_sCompName = "默认";
			element.m_sDaType = "其他";
			element.m_sXiaoType = "其他";
			element.m_sCompType = "其他";
			element.m_dTopLevel = 3000;
			element.m_dBottomLevel = 0;

			// Only entities carry a layer and a colour, so other database objects keep just the
			// fixed labels.
			Entity ent = item as Entity;
			if (null != ent)
			{
				element.m_sXiaoType = ent.Layer;
				element.m_sCompName = ent.Layer;

				Color color = MappingTools.GetEntityColor(ent, m_trans);
				element.m_bypeRed = color.ColorValue.R;
				element.m_bypeGreen = color.ColorValue.G;
				element.m_bypeBlue = color.ColorValue.B;
			}
		}
		#endregion
	}
}
