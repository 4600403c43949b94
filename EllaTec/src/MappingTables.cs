/*
 * Exports a drawing table to a spreadsheet file instead of producing a component. MappingComp
 * explodes the table and undoes its rotation. It keys each MText cell by row Y and then by column
 * X, and disposes the exploded pieces. It names the file after the text of the top row and writes
 * the grid through CommonTools.ExportToExcel into a Schedule folder under sTempPath. Every return
 * is false, so the element is never filled.
 */
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.DatabaseServices;
using CivilDataExport;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace EllaTec
{
    /// <summary>
    /// 表格
    /// </summary>
    class MappingTables : IMappingComp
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
			Autodesk.AutoCAD.DatabaseServices.Entity item = m_dbObj as Autodesk.AutoCAD.DatabaseServices.Entity;
			if (null == item)
			{
				return false;
			}
			
			Vector3d vecZ = Vector3d.ZAxis;
			// The value -1 marks that no rotation has been taken yet. The first MText supplies the
			// angle and axis used for every later cell.
			double dbZAngle = -1;

			SortedDictionary<double, SortedDictionary<double, String>> dicYX = 
				new SortedDictionary<double, SortedDictionary<double, String>>();

			List<DBObject> subs = CommonTools.FullExplode(item);
			for (int i = 0; i < subs.Count;i++)
			{
				MText mt = subs[i] as MText;
				if (null == mt)
				{
					continue;
				}
				if (dbZAngle < -double.Epsilon)
				{
					dbZAngle = mt.Rotation;
					vecZ = mt.Direction;
				}
				// Rotating back by the table's angle about the origin lines rows up on equal Y and
				// columns on equal X.
				Point3d p = mt.Location.RotateBy(-dbZAngle, vecZ, Point3d.Origin);

				SortedDictionary<double, string> dicX = null;
				// Cells are matched by exact coordinates, so a second MText at the same Y and X is
				// ignored.
				if (dicYX.TryGetValue(p.Y, out dicX))
				{
					if (!dicX.ContainsKey(p.X))
					{
						dicX.Add(p.X, mt.Contents);
					}
				}
				else
				{
					dicX = new SortedDictionary<double, string>();
					dicX.Add(p.X, mt.Contents);
					dicYX.Add(p.Y, dicX);
				}
			}
			// The pieces are disposed only after their contents have been read into the
			// dictionary.
			foreach (DBObject piece in subs)
			{
				piece.Dispose();
			}
			//----------------------------------
			// name
			string sFile = null;
			// The highest Y is the last key, so the loop starts at the top row and joins its cells
			// from left to right. For example, "Pipe" at X 0 and "List" at X 5 give "PipeList".
			for (int i = dicYX.Count - 1; i >= 0; i--)
			{
				KeyValuePair<double, SortedDictionary<double, string>> pair = dicYX.ElementAt(i);
				if (null == sFile && null != pair.Value)
				{
					StringBuilder sb = new StringBuilder();
					{
						foreach (KeyValuePair<double, string> cell in pair.Value)
						{
							sb.Append(cell.Value);
						}
					}
					sFile = sb.ToString();
					break;
				}
			}
			if (string.IsNullOrEmpty(sFile))
			{
				return false;
			}

			// Characters that file names do not allow become spaces, and a name that is blank
			// after this stops the export.
			foreach (char invalidChar in System.IO.Path.GetInvalidFileNameChars())
			{
				sFile = sFile.Replace(invalidChar, ' ');
			}
			sFile = sFile.Trim();
			if (string.IsNullOrEmpty(sFile))
			{
				return false;
			}

			// The folder name is joined by plain concatenation, so sTempPath needs a trailing
			// separator.
			sTempPath = sTempPath+ "Schedule\\";
			if (!Directory.Exists(sTempPath))
			{
				Directory.CreateDirectory(sTempPath);
			}
			string sFullFile = sTempPath + sFile + ".xls";
			int nIndex = 1;
			// An existing file is never overwritten: "Name.xls" is followed by "Name1.xls", then
			// "Name2.xls", and so on.
			while (File.Exists(sFullFile))
			{
				sFullFile = sTempPath + sFile + nIndex.ToString() + ".xls";
				nIndex++;
			}
			CommonTools.ExportToExcel(dicYX, sFullFile);
			return false;
        }

        #endregion
	}
}
