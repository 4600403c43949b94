/*
 * Converts an AutoCAD Body into a single mesh face for export. MappingComp builds a boundary
 * representation of the whole body and meshes its surface. It scales each vertex by
 * CommonTools.MILLIMETER_PER_METER, copies the face indices, and wraps the face in a CSolid that
 * it gives to the element. GetCompAttributes runs last and fills the labels, name and colour using
 * the transaction that MappingComp stored. Init must be called first to set the object.
 */
using Autodesk.AutoCAD.BoundaryRepresentation;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using CivilDataExport;
using System;

namespace EllaTec
{
    class MappingBodyComps : IMappingComp
    {
		#region  成员变量
		/// <summary>
		/// Set by MappingComp and read by GetCompAttributes, so the colour lookup uses the same
		/// transaction as the conversion.
		/// </summary>
		private Transaction m_trans = null;
        public DBObject m_dbObj=null;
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
			Body body = m_dbObj as Body;
			if (body == null || body.IsNull) return false;

			// A null subentity id makes the path refer to the whole body rather than to one face
			// or edge.
			FullSubentityPath path = new FullSubentityPath(
							new ObjectId[] { body.ObjectId },
							new SubentityId(SubentityType.Null, System.IntPtr.Zero));
			Brep brep = new Brep(path);// BREP三维实体的边界线数据，BREPcad无边界线数据。
			if (brep == null) return false;
			Autodesk.AutoCAD.DatabaseServices.Surface surface = brep.Surf;
			// A body with no surface, or with a surface of practically zero area, yields no
			// element.
			if (surface == null || surface.GetArea() < Double.Epsilon)
				return false;

			//-----------------------------------
			// convert to element
			CFace face = new CFace();
			MeshFaceterData fd = new MeshFaceterData();
			fd.FaceterMeshType = 0;
			MeshDataCollection md = SubDMesh.GetObjectMesh(surface, fd);
			// Indices in the face list refer to positions in this vertex list, so both lists are
			// copied unchanged and in mesh order.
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
		private void GetCompAttributes(DBObject item, STPoint ptMin, STPoint ptMax, ref CComponentElement element)
		{
			// Fixed labels come first. When the object is an Entity, its layer replaces the
			// sub-type and the name, so a body on layer "Walls" is named "Walls".
			element.m_sCompName = "默认";
			element.m_sDaType = "实体";
			element.m_sXiaoType = "实体";
			element.m_sCompType = "实体";
			element.m_dTopLevel = 3000;
			element.m_dBottomLevel = 0;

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
