/*
 * Turns a Civil 3D TIN surface into a component element: Init stores the object, then MappingComp
 * converts its triangles into one face of a CSolid and fills in name, type, levels and colour.
 * MappingComp must follow Init, and the transaction it receives is kept in m_trans so the colour
 * lookup can open the entity's layer. An object that is not a TIN surface, or that has fewer than
 * three vertices, yields a solid without geometry, and the element is then left unchanged.
 */
using System.Windows.Forms;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using CivilDataExport;

namespace EllaTec
{
    class MappingTinSurfaceComps : IMappingComp
    {
        /// <summary>
        /// Set by each MappingComp call and read by GetCompAttributes for the layer colour lookup.
        /// </summary>
        private Transaction m_trans = null;
        public DBObject m_dbObj = null;

        public void Init(DBObject dbobj)
        {
            m_dbObj = dbobj;
        }

        /// <summary>
        /// Returns false without touching element when Init stored no object, when the transaction
        /// is null, or when no triangles were converted.
        /// </summary>
        public bool MappingComp(ref CComponentElement element, Transaction trans, string sTempPath)
        {
            if (null == m_dbObj || null == trans)
            {
                return false;
            }

            m_trans = trans;
            CSolid solid = null;
            ConvertToMySolid(m_dbObj, ref solid);
            if (!solid.IsHasGeo())
            {
                return false;
            }
            element.SetSolid(solid);
            GetCompAttributes(m_dbObj, ref element);
            return true;
        }

        /// <summary>
        /// Appends at most one face; each triangle contributes three new points, so vertices shared
        /// between triangles are stored repeatedly.
        /// </summary>
        private void ConvertToMySolid(DBObject item, ref CSolid solid)
        {
            if (null == solid)
            {
                solid = new CSolid();
            }

            Autodesk.Civil.DatabaseServices.TinSurface tinSurface = item as Autodesk.Civil.DatabaseServices.TinSurface;
            if (null != tinSurface && tinSurface.Vertices.Count >= 3)
            {

                CFace face = new CFace();
                int nIndex = 0;
                Autodesk.Civil.DatabaseServices.TinSurfaceTriangleCollection tinTriangles  = tinSurface.Triangles;
                foreach (Autodesk.Civil.DatabaseServices.TinSurfaceTriangle triangle in tinTriangles)
                {
                    if(null != triangle)
                    {
                        // Every coordinate is divided by CommonTools.MILLIMETER_PER_METER before
                        // it is stored.
                        face.AddPt(new STPoint(triangle.Vertex1.Location.X / CommonTools.MILLIMETER_PER_METER, triangle.Vertex1.Location.Y / CommonTools.MILLIMETER_PER_METER, triangle.Vertex1.Location.Z / CommonTools.MILLIMETER_PER_METER));
                        face.AddPt(new STPoint(triangle.Vertex2.Location.X / CommonTools.MILLIMETER_PER_METER, triangle.Vertex2.Location.Y / CommonTools.MILLIMETER_PER_METER, triangle.Vertex2.Location.Z / CommonTools.MILLIMETER_PER_METER));
                        face.AddPt(new STPoint(triangle.Vertex3.Location.X / CommonTools.MILLIMETER_PER_METER, triangle.Vertex3.Location.Y / CommonTools.MILLIMETER_PER_METER, triangle.Vertex3.Location.Z / CommonTools.MILLIMETER_PER_METER));
                        {
                            // Each triangle writes a count of 3 followed by its three point
                            // indices; the second triangle, for example, writes 3, 3, 4, 5 because
                            // points 0 to 2 belong to the first.
                            face.AddFaceIndex(3);
                            face.AddFaceIndex(nIndex++);
                            face.AddFaceIndex(nIndex++);
                            face.AddFaceIndex(nIndex++);
                        }
                    }
                }

                // An empty triangle collection leaves the face empty, so it is not added and the
                // solid reports no geometry.
                if (face.GetFaceIndex().Count > 0 && face.GetPts().Count > 0)
                {
                    solid.AddFace(face);
                }
            }
        }

        private void GetCompAttributes(DBObject item, ref CComponentElement element)
        {
            Autodesk.Civil.DatabaseServices.Entity civilEntity = item as Autodesk.Civil.DatabaseServices.Entity;
            if (null != civilEntity)
            {
                element.m_sCompName = civilEntity.Name;
            }
            else//非civil曲面
            {
                element.m_sCompName = "曲面";
            }
            element.m_sDaType = "曲面";
            element.m_sXiaoType = "曲面";
            element.m_sCompType = "曲面";


            // Levels are fixed at 3000 and 0 for every surface rather than taken from its
            // geometry.
            element.m_dTopLevel = 3000;
            element.m_dBottomLevel = 0;

            Entity entity = item as Entity;
            if (null != entity)
            {
               Autodesk.AutoCAD.Colors.Color color =  MappingTools.GetEntityColor(entity, m_trans);
                element.m_bypeRed = color.ColorValue.R;
                element.m_bypeGreen = color.ColorValue.G;
                element.m_bypeBlue = color.ColorValue.B;
            }
        }
    }
}
