/*
 * Static helpers for mapping: a unit factor, an explode that keeps exploding nested block
 * references until only their plain entities remain, and an xls writer that lays out a table keyed
 * first by Y and then by X.
 */
using Autodesk.AutoCAD.DatabaseServices;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace EllaTec
{
    /// <summary>
    /// 映射公用工具
    /// </summary>
    class CommonTools
    {
        /// <summary>
        /// 图形单位(毫米)与导出单位(米)之比
        /// </summary>
        public const double MILLIMETER_PER_METER = 1000.0;

        public static List<DBObject> FullExplode(Autodesk.AutoCAD.DatabaseServices.Entity ent)
        {
            List<DBObject> ents = new List<DBObject>();
            DBObjectCollection dbobjs = new DBObjectCollection();
            ent.Explode(dbobjs);
            foreach (Autodesk.AutoCAD.DatabaseServices.Entity tmp in dbobjs)
            {
                // The exact type test means only a plain BlockReference is exploded again, while a
                // subclass of it is kept as it is; the recursion ends at blocks that hold no
                // further block references.
                if (tmp.GetType() == typeof(BlockReference))
                {
                    ents.AddRange(FullExplode(tmp));
                }
                else
                {
                    ents.Add(tmp);
                }
            }
            return ents;
        }

        /// <summary>
        /// 把表格写成xls：Y最大的一行在最上，每行的单元格按X从左到右
        /// </summary>
        public static void ExportToExcel(SortedDictionary<double, SortedDictionary<double, string>> dicYX, string sFile)
        {
            HSSFWorkbook workbook = new HSSFWorkbook();
            ISheet sheet = workbook.CreateSheet();
            int nRow = 0;
            // Reverse on the ascending Y keys puts the largest Y in row 0, e.g. Y values 10, 20,
            // 30 give rows 30, 20, 10. Cells are packed from column 0, so a row with fewer X keys
            // is left-aligned rather than lined up by X.
            foreach (SortedDictionary<double, string> dicX in dicYX.Values.Reverse())
            {
                IRow row = sheet.CreateRow(nRow++);
                int nCol = 0;
                foreach (string sCell in dicX.Values)
                {
                    row.CreateCell(nCol++).SetCellValue(sCell);
                }
            }
            // FileMode.Create replaces an existing file.
            using (FileStream fs = new FileStream(sFile, FileMode.Create))
            {
                workbook.Write(fs);
            }
        }
    }
}
