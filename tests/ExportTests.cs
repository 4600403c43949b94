using System;
using System.IO;
using System.Linq;
using System.Xml;
using Autodesk.AutoCAD.DatabaseServices;
using EllaTec;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The export job, through CExportToPds as the export command runs it once the licence check
    /// has passed.
    /// </summary>
    public class ExportTests : IDisposable
    {
        private readonly string m_sFolder = Path.Combine(Path.GetTempPath(), "pds-" + Guid.NewGuid().ToString("N"));

        public ExportTests()
        {
            Directory.CreateDirectory(m_sFolder);
        }

        public void Dispose()
        {
            Directory.Delete(m_sFolder, true);
        }

        /// <summary>
        /// Exports the drawing, answering the save dialog with sButton and closing the closing message.
        /// </summary>
        private string Export(Database db, string sButton)
        {
            string sPdsPath = Path.Combine(m_sFolder, "道路工程.pds");
            CExportToPds.GetInstance().InitData(db);
            using (new DialogAnswer(sPdsPath, sButton, "OK"))
            {
                CExportToPds.GetInstance().ExportPds();
            }
            return sPdsPath;
        }

        [Fact]
        public void ExportPds_WritesOneComponentForEachMeshedObjectAndTheTableSchedule()
        {
            string sPdsPath = Export(TestDrawing.CreateFull(), "Save");

            XmlDocument doc = new XmlDocument();
            doc.Load(sPdsPath);
            Assert.Equal("道路工程.dwg", doc.SelectSingleNode("/pds/project/info[@key='0']/@value").Value);
            Assert.Single(doc.SelectNodes("/pds/floors/floor"));
            // Layer order: 道路 holds the surface, the alignment and the sample lines; 结构 the solid,
            // the body and the mesh. Neither the table nor the polyline becomes a component.
            string[] sTypes = doc.SelectNodes("/pds/components/component/@daType").Cast<XmlNode>().Select(n => n.Value).ToArray();
            Assert.Equal(new[] { "曲面", "路线", "轴网", "三维实体", "实体", "其他" }, sTypes);
            Assert.Equal("地面", doc.SelectSingleNode("//component[@daType='曲面']/@name").Value);
            Assert.Equal(6, doc.SelectNodes("//component[@daType='曲面']/face/pt").Count);
            Assert.Equal(2, doc.SelectNodes("//component[@daType='路线']/line/pt").Count);
            Assert.Equal("0+000", doc.SelectSingleNode("//component[@daType='路线']/text/@text").Value);
            Assert.Equal(3, doc.SelectNodes("//component[@daType='轴网']/segment").Count);
            Assert.Equal(8, doc.SelectNodes("//component[@daType='三维实体']/face/pt").Count);
            Assert.Equal(4, doc.SelectNodes("//component[@daType='实体']/face/pt").Count);
            Assert.Equal(4, doc.SelectNodes("//component[@daType='其他']/face/pt").Count);
            Assert.True(File.Exists(Path.ChangeExtension(sPdsPath, ".log")));

            // The schedule: the top row first, cells from left to right.
            using (FileStream fs = File.OpenRead(Path.Combine(m_sFolder, "Schedule", "工程量表.xls")))
            {
                ISheet sheet = new HSSFWorkbook(fs).GetSheetAt(0);
                Assert.Equal("工程量表", sheet.GetRow(0).GetCell(0).StringCellValue);
                Assert.Equal("数量", sheet.GetRow(1).GetCell(1).StringCellValue);
                Assert.Equal("120", sheet.GetRow(2).GetCell(1).StringCellValue);
            }
        }

        [Fact]
        public void ExportPds_CancelledSaveDialogWritesNothing()
        {
            string sPdsPath = Export(TestDrawing.CreateFull(), "Cancel");

            Assert.Empty(Directory.GetFileSystemEntries(m_sFolder));
            Assert.False(File.Exists(sPdsPath));
        }
    }
}
