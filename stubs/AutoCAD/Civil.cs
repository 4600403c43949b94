// Stand-in for the CAD host's Civil .NET API (Autodesk.Civil.*): the civil objects a drawing gives,
// held in memory. Labels, sample lines and label groups name their owner, as in the host.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.Runtime;

namespace Autodesk.Civil.DatabaseServices
{
    public class Entity : Autodesk.AutoCAD.DatabaseServices.Entity
    {
        public string Name { get; set; }
    }

    public class TinSurfaceVertex
    {
        public Point3d Location { get; internal set; }
    }
    public class TinSurfaceVertexCollection : List<TinSurfaceVertex> { }

    public class TinSurfaceTriangle
    {
        public TinSurfaceVertex Vertex1 { get; internal set; }
        public TinSurfaceVertex Vertex2 { get; internal set; }
        public TinSurfaceVertex Vertex3 { get; internal set; }
    }
    public class TinSurfaceTriangleCollection : List<TinSurfaceTriangle> { }

    public class TinSurface : Entity
    {
        /// <summary>
        /// The surface of the given points, with one triangle for each three vertex indices.
        /// </summary>
        public TinSurface(IList<Point3d> points, IList<int> triangleIndices)
        {
            Vertices = new TinSurfaceVertexCollection();
            Vertices.AddRange(points.Select(pt => new TinSurfaceVertex { Location = pt }));
            Triangles = new TinSurfaceTriangleCollection();
            for (int i = 0; i + 2 < triangleIndices.Count; i += 3)
            {
                Triangles.Add(new TinSurfaceTriangle { Vertex1 = Vertices[triangleIndices[i]], Vertex2 = Vertices[triangleIndices[i + 1]], Vertex3 = Vertices[triangleIndices[i + 2]] });
            }
        }
        public TinSurfaceVertexCollection Vertices { get; private set; }
        public TinSurfaceTriangleCollection Triangles { get; private set; }
    }

    /// <summary>
    /// The labels of an alignment or a sample-line group; it explodes into its texts.
    /// </summary>
    public class LabelGroup : Entity
    {
        internal readonly ObjectId m_featureId;
        private readonly MText[] m_texts;

        public LabelGroup(ObjectId featureId, params MText[] texts)
        {
            m_featureId = featureId;
            m_texts = texts;
        }

        public override void Explode(DBObjectCollection entitySet)
        {
            foreach (MText text in m_texts)
            {
                text.TextStyleId = Database.Textstyle;
                entitySet.Add(text);
            }
        }
    }

    public class Alignment : Entity
    {
        private readonly Polyline m_polyline;

        public Alignment(Polyline polyline, double startingStation)
        {
            m_polyline = polyline;
            StartingStation = startingStation;
        }
        public double StartingStation { get; private set; }
        public double EndingStation { get { return StartingStation + m_polyline.Length; } }

        /// <summary>
        /// A new polyline along the alignment's path, added to its drawing on every call, as the host does.
        /// </summary>
        public ObjectId GetPolyline()
        {
            Polyline polyline = new Polyline { Normal = m_polyline.Normal };
            for (int i = 0; i < m_polyline.NumberOfVertices; i++)
            {
                Point3d pt = m_polyline.GetPoint3dAt(i);
                polyline.AddVertexAt(i, new Point2d(pt.X, pt.Y), m_polyline.GetBulgeAt(i), 0, 0);
            }
            return Database.AddDBObject(polyline);
        }
        public ObjectIdCollection GetAlignmentLabelGroupIds() { return OwnedObjects.GetIds<LabelGroup>(this, label => label.m_featureId); }
    }

    public class SampleLineVertex
    {
        public Point3d Location { get; internal set; }
    }

    public class SampleLine : Entity
    {
        internal readonly ObjectId m_groupId;

        public SampleLine(ObjectId groupId, params Point3d[] vertices)
        {
            m_groupId = groupId;
            Vertices = vertices.Select(pt => new SampleLineVertex { Location = pt }).ToList();
        }
        public IList<SampleLineVertex> Vertices { get; private set; }
    }

    public class SampleLineGroup : Entity
    {
        public ObjectId DefaultSamplineLabelStyleId { get; set; }

        public ObjectIdCollection GetSampleLineIds() { return OwnedObjects.GetIds<SampleLine>(this, line => line.m_groupId); }
        public ObjectIdCollection GetAvailableSampleLineLabelGroupIds() { return OwnedObjects.GetIds<LabelGroup>(this, label => label.m_featureId); }
    }

    /// <summary>
    /// A civil table: it explodes into a block that holds its cell texts.
    /// </summary>
    public class Table : Entity
    {
        private readonly Autodesk.AutoCAD.DatabaseServices.Table m_cells;

        public Table(Autodesk.AutoCAD.DatabaseServices.Table cells) { m_cells = cells; }

        public override void Explode(DBObjectCollection entitySet)
        {
            BlockReference block = new BlockReference();
            m_cells.Explode(block.m_listContents);
            entitySet.Add(block);
        }
    }
}

namespace Autodesk.Civil.DatabaseServices.Styles
{
    public class LabelStyle : DBObject { }
}

namespace Autodesk.Civil.ApplicationServices
{
    public class CivilDocument
    {
        private Database m_db;

        public static CivilDocument GetCivilDocument(Database db) { return new CivilDocument { m_db = db }; }

        public ObjectIdCollection GetAlignmentIds() { return m_db.GetIds(obj => obj is Alignment); }
        public ObjectIdCollection GetSurfaceIds() { return m_db.GetIds(obj => obj is TinSurface); }
        // The stand-in holds no corridors, assemblies, pipe networks or point groups.
        public ObjectIdCollection GetPipeNetworkIds() { return new ObjectIdCollection(); }
        public ObjectIdCollection CorridorCollection { get { return new ObjectIdCollection(); } }
        public ObjectIdCollection AssemblyCollection { get { return new ObjectIdCollection(); } }
        public ObjectIdCollection SubassemblyCollection { get { return new ObjectIdCollection(); } }
        public ObjectIdCollection PointGroups { get { return new ObjectIdCollection(); } }
    }
}

namespace Autodesk.Civil.Runtime
{
    /// <summary>
    /// The objects of a drawing that name the owner: sample lines their group, labels their feature.
    /// </summary>
    internal static class OwnedObjects
    {
        internal static ObjectIdCollection GetIds<T>(DBObject owner, Func<T, ObjectId> ownerOf) where T : DBObject
        {
            return owner.Database.GetIds(obj => obj is T && ownerOf((T)obj).m_obj == owner);
        }
    }
}
