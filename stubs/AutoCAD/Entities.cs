// Stand-in for the CAD host's .NET API (Autodesk.AutoCAD.DatabaseServices entities): each object holds
// the data a drawing gives it and computes from that data; there is no geometry kernel behind it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class MText : Entity
    {
        public string Contents { get; set; }
        public Point3d Location { get; set; }
        public double Rotation { get; set; }
        public ObjectId TextStyleId { get; set; }
        public Vector3d Direction { get { return new Vector3d(Math.Cos(Rotation), Math.Sin(Rotation), 0); } }

        /// <summary>
        /// Contents without its formatting codes: "{\fArial|b0;12+00}" gives "12+00".
        /// </summary>
        public string Text
        {
            get
            {
                string sText = Regex.Replace(Contents ?? "", @"\\[ACcFfHQTWp][^;]*;|\\[LlOoKk]", "");
                return sText.Replace("\\P", "\n").Replace("{", "").Replace("}", "");
            }
        }
    }

    public class Polyline : Entity
    {
        private readonly List<Point2d> m_listPts = new List<Point2d>();
        private readonly List<double> m_listBulges = new List<double>();

        public Polyline() { Normal = Vector3d.ZAxis; }
        public Vector3d Normal { get; set; }
        public int NumberOfVertices { get { return m_listPts.Count; } }

        /// <summary>
        /// Start and end widths are dropped, so a polyline here has no segment widths, unlike the
        /// host, which keeps a start and end width for each vertex.
        /// </summary>
        public void AddVertexAt(int index, Point2d pt, double bulge, double startWidth, double endWidth)
        {
            m_listPts.Insert(index, pt);
            m_listBulges.Insert(index, bulge);
        }
        /// <summary>
        /// Z is always 0 and Normal is never applied, so the point stays in the polyline's own
        /// plane; the host gives this point in world coordinates from the polyline's elevation and
        /// normal.
        /// </summary>
        public Point3d GetPoint3dAt(int index) { return new Point3d(m_listPts[index].X, m_listPts[index].Y, 0); }
        public double GetBulgeAt(int index) { return m_listBulges[index]; }

        /// <summary>
        /// Length along the open polyline; a segment with bulge b is an arc of angle 4 atan(b).
        /// </summary>
        public double Length
        {
            get
            {
                double dLength = 0;
                // This stub has no Closed flag, so the segment from the last vertex back to the
                // first is never counted. A closed host polyline adds that segment to its length.
                for (int i = 1; i < m_listPts.Count; i++)
                {
                    double dChord = (GetPoint3dAt(i) - GetPoint3dAt(i - 1)).Length;
                    double dAngle = 4 * Math.Atan(Math.Abs(m_listBulges[i - 1]));
                    dLength += dAngle < 1e-12 ? dChord : dChord / (2 * Math.Sin(dAngle / 2)) * dAngle;
                }
                return dLength;
            }
        }
    }

    public class BlockReference : Entity
    {
        internal readonly DBObjectCollection m_listContents = new DBObjectCollection();

        internal BlockReference() { }

        /// <summary>
        /// The held objects are passed on as they are. No insertion point, scale or rotation is
        /// applied, where the host transforms a block's entities by the reference when it explodes
        /// them.
        /// </summary>
        public override void Explode(DBObjectCollection entitySet)
        {
            entitySet.AddRange(m_listContents);
        }
    }

    /// <summary>
    /// A table whose row 0 is at the top; it explodes into one MText for each filled cell.
    /// </summary>
    public class Table : BlockReference
    {
        private const double ROW_HEIGHT = 8.0;
        private const double COLUMN_WIDTH = 40.0;
        private string[,] m_cells = new string[0, 0];

        public Table() { }
        public Point3d Position { get; set; }
        public void SetSize(int rows, int columns) { m_cells = new string[rows, columns]; }
        public void SetTextString(int row, int col, string val) { m_cells[row, col] = val; }

        /// <summary>
        /// Every row here is 8 high and every column 40 wide, and only the filled cells' text comes
        /// out. There are no border lines, unlike a host table, which explodes into its grid lines
        /// and text.
        /// </summary>
        public override void Explode(DBObjectCollection entitySet)
        {
            for (int row = 0; row < m_cells.GetLength(0); row++)
            {
                for (int col = 0; col < m_cells.GetLength(1); col++)
                {
                    if (!string.IsNullOrEmpty(m_cells[row, col]))
                    {
                        entitySet.Add(new MText
                        {
                            Contents = m_cells[row, col],
                            Location = new Point3d(Position.X + (col + 0.5) * COLUMN_WIDTH, Position.Y - (row + 0.5) * ROW_HEIGHT, Position.Z)
                        });
                    }
                }
            }
        }
    }

    public struct Solid3dMassProperties
    {
        public double Volume { get; internal set; }
    }

    public class Solid3d : Entity
    {
        /// <summary>
        /// A box centred on the origin, kept as its mesh of six outward faces.
        /// </summary>
        public void CreateBox(double xLen, double yLen, double zLen)
        {
            Point3dCollection pts = new Point3dCollection();
            for (int i = 0; i < 8; i++)
            {
                pts.Add(new Point3d(((i & 1) - 0.5) * xLen, ((i >> 1 & 1) - 0.5) * yLen, ((i >> 2) - 0.5) * zLen));
            }
            Int32Collection faces = new Int32Collection { 4, 0, 2, 3, 1, 4, 4, 5, 7, 6, 4, 0, 1, 5, 4, 4, 2, 6, 7, 3, 4, 0, 4, 6, 2, 4, 1, 3, 7, 5 };
            m_mesh = new MeshDataCollection(pts, faces);
        }
        public bool IsNull { get { return null == m_mesh; } }
        public Solid3dMassProperties MassProperties { get { return new Solid3dMassProperties { Volume = m_mesh.GetVolume() }; } }
    }

    public class Surface : Entity
    {
        public Surface(Point3dCollection vertexArray, Int32Collection faceArray) { m_mesh = new MeshDataCollection(vertexArray, faceArray); }
        public double GetArea() { return m_mesh.GetArea(); }
    }

    public class Body : Entity
    {
        internal readonly Surface m_surface;

        public Body(Surface surface) { m_surface = surface; }
        public bool IsNull { get { return null == m_surface; } }
    }

    public class SubDMesh : Entity
    {
        /// <summary>
        /// smoothLevel is ignored, and the given vertices and faces are stored as they are, with no
        /// smoothing applied.
        /// </summary>
        public void SetSubDMesh(Point3dCollection vertexArray, Int32Collection indexArray, int smoothLevel)
        {
            m_mesh = new MeshDataCollection(vertexArray, indexArray);
        }

        /// <summary>
        /// The mesh of a Solid3d, a Surface or a SubDMesh; any other object throws, as in the host.
        /// </summary>
        public static MeshDataCollection GetObjectMesh(DBObject entity, MeshFaceterData faceterData)
        {
            // faceterData is ignored: the mesh stored by CreateBox, the Surface constructor or
            // SetSubDMesh is returned itself. The host builds a new mesh with the settings in
            // faceterData.
            Entity ent = entity as Entity;
            if (null == ent || null == ent.m_mesh)
            {
                throw new Runtime.Exception("eNotApplicable");
            }
            return ent.m_mesh;
        }
    }

    public class MeshFaceterData
    {
        public short FaceterMeshType { get; set; }
    }

    /// <summary>
    /// A mesh: the vertices, and per face its vertex count followed by that many indices.
    /// </summary>
    public class MeshDataCollection
    {
        internal MeshDataCollection(Point3dCollection vertexArray, Int32Collection faceArray)
        {
            VertexArray = vertexArray;
            FaceArray = faceArray;
        }
        public Point3dCollection VertexArray { get; private set; }
        public Int32Collection FaceArray { get; private set; }

        internal IEnumerable<Point3d[]> GetFaces()
        {
            for (int i = 0; i < FaceArray.Count; i += FaceArray[i] + 1)
            {
                yield return FaceArray.Skip(i + 1).Take(FaceArray[i]).Select(index => VertexArray[index]).ToArray();
            }
        }
        // Each face is cut into a fan of triangles from its first vertex.
        private IEnumerable<Point3d[]> GetTriangles()
        {
            return GetFaces().SelectMany(face => Enumerable.Range(1, Math.Max(face.Length - 2, 0)).Select(k => new[] { face[0], face[k], face[k + 1] }));
        }
        internal double GetArea()
        {
            return GetTriangles().Sum(t => (t[1] - t[0]).CrossProduct(t[2] - t[0]).Length / 2);
        }
        internal double GetVolume()
        {
            return GetTriangles().Sum(t => (t[0] - Point3d.Origin).DotProduct((t[1] - Point3d.Origin).CrossProduct(t[2] - Point3d.Origin)) / 6);
        }
    }

    public enum SubentityType { Null = 0, Face = 1, Edge = 2, Vertex = 3 }

    // The plug-in names whole objects only (SubentityType.Null), so a path keeps just its objects.
    public struct SubentityId
    {
        public SubentityId(SubentityType type, IntPtr index) { }
    }

    public struct FullSubentityPath
    {
        private readonly ObjectId[] m_ids;

        public FullSubentityPath(ObjectId[] objectIds, SubentityId subentityId) { m_ids = objectIds; }
        public ObjectId[] GetObjectIds() { return m_ids; }
    }

    public class Material : DBObject
    {
        public MaterialMap Bump { get; set; }
        public MaterialDiffuseComponent Diffuse { get; set; }
        public MaterialNormalMapComponent NormalMap { get; set; }
        public MaterialRefractionComponent Refraction { get; set; }
    }
}

namespace Autodesk.AutoCAD.GraphicsInterface
{
    public class MaterialTexture { }
    public class ImageFileTexture : MaterialTexture
    {
        public string SourceFileName { get; set; }
    }
    public class MaterialMap
    {
        public MaterialTexture Texture { get; set; }
    }
    public class MaterialColor
    {
        public Autodesk.AutoCAD.Colors.EntityColor Color { get; set; }
    }
    public class MaterialDiffuseComponent
    {
        public MaterialColor Color { get; set; }
        public MaterialMap Map { get; set; }
    }
    public class MaterialNormalMapComponent
    {
        public MaterialMap Map { get; set; }
    }
    public class MaterialRefractionComponent
    {
        public MaterialMap Map { get; set; }
    }
}

namespace Autodesk.AutoCAD.BoundaryRepresentation
{
    using Autodesk.AutoCAD.DatabaseServices;

    public class Vertex
    {
        public Point3d Point { get; internal set; }
    }
    public class BoundaryLoop
    {
        public IList<Vertex> Vertices { get; internal set; }
    }
    public class Face
    {
        public IList<BoundaryLoop> Loops { get; internal set; }
    }

    /// <summary>
    /// The boundary of the object a path names, read from its mesh: one face with one loop for
    /// each mesh face. Surf is the surface a Body holds.
    /// </summary>
    public class Brep : IDisposable
    {
        private readonly Entity m_entity;

        public Brep(FullSubentityPath subentityPath) { m_entity = subentityPath.GetObjectIds()[0].m_obj as Entity; }

        public Surface Surf { get { Body body = m_entity as Body; return null == body ? null : body.m_surface; } }

        public IEnumerable<Face> Faces
        {
            get
            {
                MeshDataCollection mesh = null != Surf ? Surf.m_mesh : m_entity.m_mesh;
                return mesh.GetFaces().Select(pts => new Face
                {
                    Loops = new List<BoundaryLoop> { new BoundaryLoop { Vertices = pts.Select(pt => new Vertex { Point = pt }).ToList() } }
                });
            }
        }

        public void Dispose() { }
    }
}
