/*
 * Builds the in-memory drawings the tests map. CreateEmpty gives the layers and file name that
 * both drawings share. CreateFull adds one object of each mapped kind on top of it through the Add
 * and Create helpers, which the rule tests also call on their own. Objects refer to each other by
 * the ObjectId that AddDBObject returns, so every object is added before anything that points at
 * it by id.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.DatabaseServices.Styles;

namespace Tests
{
    /// <summary>
    /// Drawings opened as the host's active document.
    /// </summary>
    static class TestDrawing
    {
        public const string ROAD = "道路";
        public const string STRUCTURE = "结构";

        /// <summary>
        /// A drawing with the layers 0, 道路 (red) and 结构 (blue), and nothing on them.
        /// </summary>
        public static Database CreateEmpty()
        {
            Database db = new Database(true, true);
            // Only the name is set here; nothing is saved under it.
            db.OriginalFileName = "D:\\图纸\\道路工程.dwg";
            db.AddDBObject(new LayerTableRecord { Name = ROAD, Color = Color.FromRgb(200, 0, 0) });
            // This 0,0,200 is the colour the Solid3d test expects for a box on this layer.
            db.AddDBObject(new LayerTableRecord { Name = STRUCTURE, Color = Color.FromRgb(0, 0, 200) });
            Application.DocumentManager.Open(db);
            return db;
        }

        /// <summary>
        /// One object of each kind the export maps, and a polyline, which does not mesh.
        /// </summary>
        public static Database CreateFull()
        {
            Database db = CreateEmpty();
            // The four corners of a 10000 square sit at heights 0, 0, 1000 and 500. They are split
            // into the triangles 0,1,2 and 1,3,2, which share the edge from point 1 to point 2.
            db.AddDBObject(new TinSurface(new[] { new Point3d(0, 0, 0), new Point3d(10000, 0, 0), new Point3d(0, 10000, 1000), new Point3d(10000, 10000, 500) },
                new[] { 0, 1, 2, 1, 3, 2 }) { Name = "地面", Layer = ROAD });
            AddAlignment(db, 0, "{\\fArial|b0;0+000}");
            AddSampleLineGroup(db, "{\\fArial|b0;0+020}");

            Solid3d solid = new Solid3d { Layer = STRUCTURE };
            solid.CreateBox(2000, 1000, 500);
            db.AddDBObject(solid);

            // The indices are count-prefixed: 4 followed by 0,1,2,3 is one quad face over the 3000
            // by 2000 rectangle.
            db.AddDBObject(new Body(new Surface(Points(new Point3d(0, 0, 0), new Point3d(3000, 0, 0), new Point3d(3000, 2000, 0), new Point3d(0, 2000, 0)),
                Indices(4, 0, 1, 2, 3))) { Layer = STRUCTURE });

            SubDMesh mesh = new SubDMesh { Layer = STRUCTURE };
            // Four points, the origin and one 1000 along each axis, are joined by four
            // count-prefixed triangles into a closed tetrahedron. The final 0 is the smoothing
            // level.
            mesh.SetSubDMesh(Points(new Point3d(0, 0, 0), new Point3d(1000, 0, 0), new Point3d(0, 1000, 0), new Point3d(0, 0, 1000)),
                Indices(3, 0, 2, 1, 3, 0, 1, 3, 3, 1, 2, 3, 3, 2, 0, 3), 0);
            db.AddDBObject(mesh);

            // The plain table is wrapped in the Civil Table type and put on 结构.
            db.AddDBObject(new Autodesk.Civil.DatabaseServices.Table(CreateTable("工程量表")) { Layer = STRUCTURE });

            // Two vertices from 0,0 to 500,500 make a line with no area to mesh.
            Polyline polyline = new Polyline { Layer = STRUCTURE };
            polyline.AddVertexAt(0, new Point2d(0, 0), 0, 0, 0);
            polyline.AddVertexAt(1, new Point2d(500, 500), 0, 0, 0);
            db.AddDBObject(polyline);
            return db;
        }

        /// <summary>
        /// A straight alignment 1000 long on 道路, with one label.
        /// </summary>
        public static Alignment AddAlignment(Database db, double dStartingStation, string sLabel)
        {
            // The path runs straight from 0,0 to 1000,0, so stations run from dStartingStation to
            // dStartingStation + 1000.
            Polyline path = new Polyline();
            path.AddVertexAt(0, new Point2d(0, 0), 0, 0, 0);
            path.AddVertexAt(1, new Point2d(1000, 0), 0, 0, 0);
            Alignment alignment = new Alignment(path, dStartingStation) { Name = "路线1", Layer = ROAD };
            // The alignment is added inside the call, and the id it returns ties the label to it.
            // The label sits 100 above the start of the path.
            db.AddDBObject(new LabelGroup(db.AddDBObject(alignment), new MText { Contents = sLabel, Location = new Point3d(0, 100, 0) }) { Layer = ROAD });
            return alignment;
        }

        /// <summary>
        /// A group of two sample lines across the alignment on 道路, with one label.
        /// </summary>
        public static SampleLineGroup AddSampleLineGroup(Database db, string sLabel)
        {
            SampleLineGroup group = new SampleLineGroup { Name = "取样线组", Layer = ROAD };
            // The style is added first so the group holds an id that already exists in the
            // drawing.
            group.DefaultSamplineLabelStyleId = db.AddDBObject(new LabelStyle());
            ObjectId groupId = db.AddDBObject(group);
            // The lines cross the path's axis at y 0, at x 0 and x 20. The second line has a
            // middle vertex on that axis, giving it three points instead of two.
            db.AddDBObject(new SampleLine(groupId, new Point3d(0, -500, 0), new Point3d(0, 500, 0)));
            db.AddDBObject(new SampleLine(groupId, new Point3d(20, -500, 0), new Point3d(20, 0, 0), new Point3d(20, 500, 0)));
            db.AddDBObject(new LabelGroup(groupId, new MText { Contents = sLabel, Location = new Point3d(20, 600, 0) }) { Layer = ROAD });
            return group;
        }

        /// <summary>
        /// A table titled sTitle over a header row and one row of quantities.
        /// </summary>
        public static Autodesk.AutoCAD.DatabaseServices.Table CreateTable(string sTitle)
        {
            Autodesk.AutoCAD.DatabaseServices.Table table = new Autodesk.AutoCAD.DatabaseServices.Table { Position = new Point3d(5000, 5000, 0) };
            // Three rows by two columns: the title alone in cell 0,0, then a header row, then one
            // row of data.
            table.SetSize(3, 2);
            table.SetTextString(0, 0, sTitle);
            table.SetTextString(1, 0, "名称");
            table.SetTextString(1, 1, "数量");
            table.SetTextString(2, 0, "土方");
            table.SetTextString(2, 1, "120");
            return table;
        }

        static Point3dCollection Points(params Point3d[] pts)
        {
            // Wraps the points in the collection type the surface and mesh constructors take.
            Point3dCollection collection = new Point3dCollection();
            collection.AddRange(pts);
            return collection;
        }

        static Int32Collection Indices(params int[] indices)
        {
            // Each face is written as its vertex count followed by that many vertex indices.
            Int32Collection collection = new Int32Collection();
            collection.AddRange(indices);
            return collection;
        }
    }
}
