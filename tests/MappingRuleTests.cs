/*
 * Checks the rules each mapper applies to one object: every test builds an object in a fresh empty
 * drawing, runs it through Map and reads back the element the mapper filled in. Map gets the
 * mapper from the factory and calls it with the shared transaction and the test's own folder,
 * which the constructor creates before any test body runs.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.DatabaseServices;
using CivilDataExport;
using EllaTec;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The rules the mappers apply to one object, each through the mapper the factory hands out.
    /// </summary>
    public class MappingRuleTests : IDisposable
    {
        /// <summary>
        /// Unique per test instance. The trailing separator matters because the table test builds
        /// the schedule path by plain concatenation, m_sFolder + "Schedule".
        /// </summary>
        private readonly string m_sFolder = Path.Combine(Path.GetTempPath(), "pds-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
        private readonly Database m_db = TestDrawing.CreateEmpty();
        private readonly Transaction m_trans;

        public MappingRuleTests()
        {
            Directory.CreateDirectory(m_sFolder);
            m_trans = m_db.TransactionManager.StartTransaction();
        }

        public void Dispose()
        {
            // The transaction is disposed without a commit, and only then is the folder deleted
            // with whatever the mappers wrote into it.
            m_trans.Dispose();
            Directory.Delete(m_sFolder, true);
        }

        private CComponentElement Map(DBObject obj, bool bMapped)
        {
            CComponentElement element = new CComponentElement();
            // bMapped is the value MappingComp must return. Tables return false yet still write
            // their file, so the table test ignores the element.
            Assert.Equal(bMapped, MappingCompFactory.GetInstance().GetMappingCompMethod(obj).MappingComp(ref element, m_trans, m_sFolder));
            return element;
        }

        private static string Attribute(CComponentElement element, string sName)
        {
            // Attributes are name and value pairs. Single fails the test if the name is missing or
            // appears twice.
            return element.m_listAttributes.Single(a => a[0] == sName)[1];
        }

        [Fact]
        public void Alignment_NegativeStartingStationKeepsItsSign()
        {
            CComponentElement element = Map(TestDrawing.AddAlignment(m_db, -250.5, "0+000"), true);

            // A start of -250.5 over the 1000-long path gives an end of 749.5. The start keeps its
            // minus sign ahead of the 0+ part, and both stations show three decimals.
            Assert.Equal("-0+250.500", Attribute(element, "起始桩号"));
            Assert.Equal("0+749.500", Attribute(element, "终止桩号"));
            Assert.Equal("路线1", element.m_sCompName);
            // The polyline the host adds for the alignment's path doesn't stay in the drawing.
            Assert.Empty(CExportToPds.GetInstance().GetObjectIdsAtLayer("0"));
        }

        [Fact]
        public void SampleLineLabel_IsCutAtItsLastSemicolon()
        {
            CComponentElement element = Map(TestDrawing.AddSampleLineGroup(m_db, "{\\fArial|b0;\\H2.5;12+00}"), true);

            // The expected text is what follows the last semicolon, without the closing brace, so
            // the font and height codes before it are dropped.
            Assert.Equal("12+00", element.m_solid.m_listTexts.Single().m_sText);
        }

        [Fact]
        public void Table_FileNameReplacesInvalidCharactersAndNeverOverwrites()
        {
            Autodesk.AutoCAD.DatabaseServices.Table table = TestDrawing.CreateTable("K0/100 工程量");
            m_db.AddDBObject(table);

            // The same title is mapped twice. The slash becomes a space, and the second file gets
            // 1 appended instead of replacing the first. Ordering by length puts the plain name
            // first.
            Map(table, false);
            Map(table, false);

            Assert.Equal(new[] { "K0 100 工程量.xls", "K0 100 工程量1.xls" },
                Directory.GetFiles(m_sFolder + "Schedule").Select(Path.GetFileName).OrderBy(s => s.Length).ToArray());
        }

        [Fact]
        public void Solid3d_ByLayerColourAndSizeAttributes()
        {
            Solid3d solid = new Solid3d { Layer = TestDrawing.STRUCTURE };
            solid.CreateBox(1500, 800, 300);
            m_db.AddDBObject(solid);

            CComponentElement element = Map(solid, true);

            // The box is on 结构, so its colour is that layer's 0,0,200.
            Assert.Equal(new byte[] { 0, 0, 200 }, new[] { element.m_bypeRed, element.m_bypeGreen, element.m_bypeBlue });
            // The sides 1500, 800 and 300 come out divided by 1000 with three decimals. The volume
            // 1.5 × 0.8 × 0.3 = 0.36 comes out with two.
            Assert.Equal("1.500", Attribute(element, "宽度"));
            Assert.Equal("0.800", Attribute(element, "深度"));
            Assert.Equal("0.300", Attribute(element, "高度"));
            Assert.Equal("0.36", Attribute(element, "体积"));
        }

        [Fact]
        public void TinSurface_EachTriangleIsCountThenItsOwnThreePoints()
        {
            TinSurface tin = new TinSurface(new[] { new Autodesk.AutoCAD.Geometry.Point3d(0, 0, 0), new Autodesk.AutoCAD.Geometry.Point3d(1000, 0, 0),
                new Autodesk.AutoCAD.Geometry.Point3d(0, 1000, 0), new Autodesk.AutoCAD.Geometry.Point3d(1000, 1000, 0) }, new[] { 0, 1, 2, 1, 3, 2 });
            m_db.AddDBObject(tin);

            CFace face = Map(tin, true).m_solid.GetFaces().Single();

            // Two triangles over four shared vertices come out as 3,0,1,2 and 3,3,4,5. Each
            // triangle gets its own three points, so there are 6 points, not 4.
            Assert.Equal(new[] { 3, 0, 1, 2, 3, 3, 4, 5 }, face.GetFaceIndex());
            Assert.Equal(6, face.GetPts().Count);
        }
    }
}
