/*
 * Converts an AutoCAD 3D solid into a mesh face with size and volume attributes. ConvertToMySolid
 * meshes the solid, scales the vertices by CommonTools.MILLIMETER_PER_METER, and adds one face
 * when the mesh is not empty. MappingComp then takes the bounding box of the result and passes
 * both corners to GetCompAttributes. Besides the fixed labels, layer name and colour,
 * GetCompAttributes turns the box into width, depth and height attributes. It also adds the volume
 * from the solid's mass properties.
 */
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using CivilDataExport;
using System;

namespace EllaTec
{
	/// <summary>
	/// 三维实体
	/// </summary>
    class MappingSolid3dComps : IMappingComp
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
			CSolid csolid = null;
			ConvertToMySolid(m_dbObj, ref csolid);
			if (!csolid.IsHasGeo())
			{
				return false;
			}
			//---------------------------------
			// opt
			STPoint min = new STPoint();
			STPoint max = new STPoint();
			// When no box is available both corners become null, and GetCompAttributes then skips
			// the three size attributes.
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
			element.m_sCompName = "默认";
			element.m_sDaType = "三维实体";
			element.m_sXiaoType = "三维实体";
			element.m_sCompType = "三维实体";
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
			// Math.Abs makes each extent independent of which argument holds which corner.
			if (ptMin != null && ptMax != null)
			{
				// The box is already in metres, so a span of 1.5 gives "1.500".
				element.AddAttribute("宽度", Math.Abs(ptMax.m_dbX - ptMin.m_dbX).ToString("f3"), "尺寸", "米", false);
				element.AddAttribute("深度", Math.Abs(ptMax.m_dbY - ptMin.m_dbY).ToString("f3"), "尺寸", "米", false);
				element.AddAttribute("高度", Math.Abs(ptMax.m_dbZ - ptMin.m_dbZ).ToString("f3"), "尺寸", "米", false);
			}
            // Reading the mass properties can throw, and the try confines that loss to the volume
            // attribute.
            try
            {
				Solid3d solid = item as Solid3d;
				if (null != solid && !solid.IsNull)
				{
					// The volume is in drawing units cubed. Dividing by the cube of
					// CommonTools.MILLIMETER_PER_METER brings it into line with the metre-based
					// sizes above.
					element.AddAttribute("体积", (solid.MassProperties.Volume / Math.Pow(CommonTools.MILLIMETER_PER_METER, 3)).ToString("f2"), "尺寸", "立方米", false);
				}
			}
            catch (Exception)
            {
            }
		}

		private void ConvertToMySolid(DBObject item, ref CSolid solid)
		{
			if (null == solid)
			{
				solid = new CSolid();
			}
			Solid3d solid3d = item as Solid3d;
			// A missing or null solid leaves the new CSolid without a face, and MappingComp then
			// tests that with IsHasGeo.
			if (null == solid3d || solid3d.IsNull)
			{
				return;
			}

			MeshFaceterData fd = new MeshFaceterData();
			fd.FaceterMeshType = 0;
			MeshDataCollection md = SubDMesh.GetObjectMesh(solid3d, fd);

			CFace face = new CFace();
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
			// The face is added only when the mesh has both indices and vertices.
			if (face.GetFaceIndex().Count > 0 && face.GetPts().Count > 0)
			{
				solid.AddFace(face);
			}
		}
		#endregion
	}
}
