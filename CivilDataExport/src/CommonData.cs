/*
 * Holds a simple geometry model: points, faces built from point and index lists, polylines with
 * bulge values, two-point segments, positioned text, and a coordinate system. CSolid is the
 * container; faces and lines are added one at a time or merged from another solid, and it can
 * report whether any face index is negative, whether it holds anything, and the axis-aligned box
 * around its face points. Except in STCoordSys, which copies coordinates, points and lists are
 * stored and returned by reference, so getters hand out the live data. CFace, CLine and CSolid
 * empty their lists on Dispose and set them to null, so members that use those lists must not be
 * called afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CivilDataExport
{
    /// <summary>
    /// A mutable 3D point or vector; the public fields are read and written directly by the other
    /// types here.
    /// </summary>
    public class STPoint
    {
        public double m_dbX;
        public double m_dbY;
        public double m_dbZ;

        public STPoint(double X, double Y, double Z)
        {
            m_dbX = X;
            m_dbY = Y;
            m_dbZ = Z;
        }
        public STPoint()
        {
            m_dbX = 0.0;
            m_dbY = 0.0;
            m_dbZ = 0.0;
        }
        /// <summary>
        /// Copies the three coordinates from pt into this instance and returns this, so calls can
        /// be chained; pt itself is not kept.
        /// </summary>
        public STPoint Assign(STPoint pt)
        {
            m_dbX = pt.m_dbX;
            m_dbY = pt.m_dbY;
            m_dbZ = pt.m_dbZ;

            return this;
        }
        /// <summary>
        /// Euclidean length of the point taken as a vector from the origin, e.g. (3, 4, 0) gives
        /// sqrt(9 + 16 + 0) = 5.
        /// </summary>
        public double VectorLength()
        {
            return Math.Sqrt(m_dbX * m_dbX + m_dbY * m_dbY + m_dbZ * m_dbZ);
        }
    }



    /// <summary>
    /// A face made of a point list and an integer index list; CSolid.IsExistCut treats any negative
    /// value in the index list as a cut.
    /// </summary>
    public class CFace : IDisposable
    {
        private IList<STPoint> m_listPts;
        private IList<int> m_listFaceIndex;

        /// <summary>
        /// Starts as a zero point rather than null, unlike CLine's normal; SetNormal replaces the
        /// reference without copying.
        /// </summary>
        private STPoint m_Normal;
        /// <summary>
        /// Colour channels as bytes, so each is 0 to 255 and defaults to 0 when never set.
        /// </summary>
        public byte m_bypeRed;
        public byte m_bypeGreen;
        public byte m_bypeBlue;

        public CFace()
        {
            m_listPts = new List<STPoint>();
            m_listFaceIndex = new List<int>();
            m_Normal = new STPoint();
        }

        /// <summary>
        /// The finalizer calls the public Dispose directly, so finalization runs the same
        /// ReleaseAll path as an explicit Dispose.
        /// </summary>
        ~CFace()
        {
            Dispose();
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        private void ReleaseAll()
        {
            // Each block checks for null first, so a second Dispose finds everything already null
            // and does nothing.
            if (null != this.m_listFaceIndex)
            {
                // Clear only drops references to the stored items; it does not dispose them.
                this.m_listFaceIndex.Clear();
                // The list is disposed only when its runtime type implements IDisposable;
                // otherwise the cast gives null and only Clear and the null assignment take
                // effect.
                IDisposable idisposable = this.m_listFaceIndex as IDisposable;
                if (null != idisposable)
                {
                    idisposable.Dispose();
                }
                this.m_listFaceIndex = null;
            }
            if (null != this.m_listPts)
            {
                this.m_listPts.Clear();
                IDisposable idisposable = this.m_listPts as IDisposable;
                if (null != idisposable)
                {
                    idisposable.Dispose();
                }

                this.m_listPts = null;
            }

            if (null != this.m_Normal)
            {
                IDisposable idisposable = m_Normal as IDisposable;
                if (null != idisposable)
                {
                    idisposable.Dispose();
                }
                this.m_Normal = null;
            }
        }

        public void AddPt(STPoint pt)
        {
            m_listPts.Add(pt);
        }

        public void AddFaceIndex(int iIndex)
        {
            m_listFaceIndex.Add(iIndex);
        }

        /// <summary>
        /// Returns the live list, so a caller that adds or removes points changes this face,
        /// including what GetBoundingBox later measures.
        /// </summary>
        public IList<STPoint> GetPts()
        {
            return m_listPts;
        }

        public IList<int> GetFaceIndex()
        {
            return m_listFaceIndex;
        }

        public STPoint GetNormal()
        {
            return m_Normal;
        }

        public void SetNormal(STPoint normal)
        {
            m_Normal = normal;
        }

        /// <summary>
        /// With true the lists are released; with false ReleaseOnFinalize calls the public Dispose,
        /// which comes back here with true, so both branches end in ReleaseAll.
        /// </summary>
        protected virtual void Dispose(bool bReleaseAll)
        {
            if (bReleaseAll)
            {
                this.ReleaseAll();
            }

            else
            {
                this.ReleaseOnFinalize();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            // Stops the finalizer from running again for an object that has already been released.
            GC.SuppressFinalize(this);
        }

        private void ReleaseOnFinalize()
        {
            this.Dispose();
        }
    }




    /// <summary>
    /// Text with a position and colour; the text and position stay null until the caller assigns
    /// them.
    /// </summary>
    public class STText
    {
        public string m_sText;

        public STPoint m_stPos;

        public byte m_bypeRed;
        public byte m_bypeGreen;
        public byte m_bypeBlue;

        public STText()
        {
            m_sText = null;
            m_stPos = null;
        }
    }



    /// <summary>
    /// A polyline given by points and a parallel list of bulge values, with a flag telling whether
    /// it is closed.
    /// </summary>
    public class CLine : IDisposable
    {

        public IList<STPoint> m_listPts;

        public IList<double> m_listBulges;

        public bool m_bClosedFlag;

        /// <summary>
        /// Null by default, unlike CFace, so code reading the normal has to handle the unset case.
        /// </summary>
        public STPoint m_Normal;
        public byte m_bypeRed;
        public byte m_bypeGreen;
        public byte m_bypeBlue;

        public CLine()
        {
            m_bClosedFlag = false;
            m_Normal = null;
            m_listPts = new List<STPoint>();
            m_listBulges = new List<double>();
        }

        /// <summary>
        /// Like CFace, the finalizer and Dispose(false) both end up in ReleaseAll through the
        /// public Dispose.
        /// </summary>
        ~CLine()
        {
            Dispose();
        }

        private void ReleaseOnFinalize()
        {
            this.Dispose();
        }

        private void ReleaseAll()
        {
            if (null != this.m_listPts)
            {
                this.m_listPts.Clear();
                IDisposable iDisposablePt = this.m_listPts as IDisposable;

                if (null != iDisposablePt)
                {
                    iDisposablePt.Dispose();
                }
                m_listPts = null;
            }
            // The bulge list is released on its own, so a line whose point list is already null
            // still gets its bulges cleared.
            if (m_listBulges != null)
            {
                this.m_listBulges.Clear();
                IDisposable iDisposableBulge = this.m_listBulges as IDisposable;
                if (null != iDisposableBulge)
                {
                    iDisposableBulge.Dispose();
                }
                this.m_listBulges = null;
            }
        }
        protected virtual void Dispose(bool bReleaseAll)
        {
            if (bReleaseAll)
            {
                this.ReleaseAll();
            }
            else
            {
                this.ReleaseOnFinalize();
            }
        }
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
    /// <summary>
    /// Keeps references to the two points it is given, so later changes to those points also move
    /// the segment.
    /// </summary>
    public class STSegment
    {
        public STPoint m_stPt1;
        public STPoint m_stPt2;

        public byte m_bypeRed;
        public byte m_bypeGreen;
        public byte m_bypeBlue;

        public STSegment(STPoint pt1, STPoint pt2)
        {
            m_stPt1 = pt1;
            m_stPt2 = pt2;
        }
    }


    /// <summary>
    /// The container for one exported object; faces and polylines are private and reached through
    /// the Add and Get methods, while segments and texts are public lists.
    /// </summary>
    public class CSolid : IDisposable
    {
        /// <summary>
        /// 线段集合
        /// </summary>
        public IList<STSegment> m_listSegments;
        /// <summary>
        /// 文字集合
        /// </summary>
        public IList<STText> m_listTexts;

        IList<CFace> m_listFace;// 面集合
        IList<CLine> m_listLines;// 线集合

        public CSolid()
        {
            this.m_listFace = new List<CFace>();
            this.m_listLines = new List<CLine>();
            this.m_listSegments = new List<STSegment>();
            this.m_listTexts = new List<STText>();
        }

        ~CSolid()
        {
            this.Dispose();
        }

        private void ReleaseOnFinalize()
        {
            this.Dispose();
        }

        private void ReleaseAll()
        {
            if (null != this.m_listFace)
            {
                this.m_listFace.Clear();
                IDisposable idisposable = this.m_listFace as IDisposable;
                if (null != idisposable)
                {
                    idisposable.Dispose();
                }

                this.m_listFace = null;
            }
            if (null != this.m_listLines)
            {
                this.m_listLines.Clear();
                IDisposable idisposable = this.m_listLines as IDisposable;
                if (null != idisposable)
                {
                    idisposable.Dispose();
                }
                this.m_listLines = null;
            }
            if (null != this.m_listSegments)
            {
                this.m_listSegments.Clear();
                IDisposable idisposable = this.m_listSegments as IDisposable;
                if (null != idisposable)
                {
                    idisposable.Dispose();
                }
                this.m_listSegments = null;
            }
            if (null != this.m_listTexts)
            {
                this.m_listTexts.Clear();
                IDisposable idisposable = this.m_listTexts as IDisposable;
                if (null != idisposable)
                {
                    idisposable.Dispose();
                }
                this.m_listTexts = null;
            }
        }

        /// <summary>
        /// Adds the source solid's face objects themselves, so both solids then share the same
        /// CFace instances; disposing either solid clears only its own list, not the faces.
        /// </summary>
        public void AddFace(CSolid solid)
        {
            foreach (CFace face in solid.m_listFace)
                this.AddFace(face);
        }

        public void AddFace(CFace face)
        {
            this.m_listFace.Add(face);
        }

        /// <summary>
        /// Despite its name, this overload stores an STSegment in the segment list, not in the
        /// polyline list.
        /// </summary>
        public void AddLine(STSegment segment)
        {
            this.m_listSegments.Add(segment);
        }

        public void AddLine(CSolid solid)
        {
            foreach (CLine line in solid.m_listLines)
                this.AddLine(line);
        }

        public void AddLine(CLine line)
        {
            this.m_listLines.Add(line);
        }

        public IList<CFace> GetFaces()
        {
            return this.m_listFace;
        }

        public IList<CLine> GetLines()
        {
            return this.m_listLines;
        }

        /// <summary>
        /// Merges faces and polylines only; the other solid's segments and texts are not copied.
        /// </summary>
        public void Add(CSolid solid)
        {
            this.AddFace(solid);
            this.AddLine(solid);
        }

        /// <summary>
        /// 是否存在裁剪
        /// </summary>
        public bool IsExistCut()
        {
            // Stops at the first negative index found; a solid with no faces, or faces with no
            // indices, returns false.
            foreach (CFace face in this.m_listFace)
            {
                foreach (int num in face.GetFaceIndex())
                {
                    if (num < 0)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 是否有数据
        /// </summary>
        public bool IsHasGeo()
        {
            // Counts all four collections, so a solid holding only text still reports geometry; it
            // fails after Dispose because the lists are null.
            return this.m_listFace.Count != 0 || this.m_listLines.Count != 0 || this.m_listSegments.Count != 0 || this.m_listTexts.Count != 0;
        }

        /// <summary>
        /// 获取该实体对象的Box，即包围盒
        /// </summary>
        /// <param name="ptMin">该对象Box最小值</param>
        /// <param name="ptMax">该对象Box最大值</param>
        public bool GetBoundingBox(STPoint ptMin, STPoint ptMax)
        {
            IList<STPoint> pts;
            bool bSetValue = false;
            // With no faces it returns false and leaves ptMin and ptMax as they were.
            if (m_listFace.Count == 0)
            {
                return false;
            }
            // Seeding min with double.MaxValue and max with double.MinValue makes the first point
            // set both corners, e.g. points (1, 5, 2) and (3, 0, 2) give min (1, 0, 2) and max (3,
            // 5, 2).
            ptMin.m_dbX = double.MaxValue;
            ptMin.m_dbY = double.MaxValue;
            ptMin.m_dbZ = double.MaxValue;
            ptMax.m_dbX = double.MinValue;
            ptMax.m_dbY = double.MinValue;
            ptMax.m_dbZ = double.MinValue;
            foreach (CFace face in this.m_listFace)
            {
                pts = face.GetPts();

                // Faces without points are skipped; if every face is empty the method returns
                // false but ptMin and ptMax keep the seed values.
                if (pts.Count == 0)
                    continue;
                foreach (STPoint point in pts)
                {
                    bSetValue = true;

                    ptMin.m_dbX = Math.Min(ptMin.m_dbX, point.m_dbX);
                    ptMin.m_dbY = Math.Min(ptMin.m_dbY, point.m_dbY);
                    ptMin.m_dbZ = Math.Min(ptMin.m_dbZ, point.m_dbZ);

                    ptMax.m_dbX = Math.Max(ptMax.m_dbX, point.m_dbX);
                    ptMax.m_dbY = Math.Max(ptMax.m_dbY, point.m_dbY);
                    ptMax.m_dbZ = Math.Max(ptMax.m_dbZ, point.m_dbZ);
                }
            }

            return bSetValue;
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        protected virtual void Dispose(bool bReleaseAll)
        {
            if (bReleaseAll)
            {
                this.ReleaseAll();
            }
            else
            {
                this.ReleaseOnFinalize();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// An origin and three axes held in readonly fields, so the point objects cannot be replaced
    /// after construction but their coordinates can be changed through the setters.
    /// </summary>
    public class STCoordSys
    {
        public readonly STPoint m_Origin = new STPoint();
        public readonly STPoint m_AxisX = new STPoint();
        public readonly STPoint m_AxisY = new STPoint();
        public readonly STPoint m_AxisZ = new STPoint();

        /// <summary>
        /// True only after the four-point constructor; the default and three-point constructors
        /// leave it false.
        /// </summary>
        public bool m_bIsExist;

        public STCoordSys()
        {
            m_bIsExist = false;
        }

        /// <summary>
        /// Assign copies coordinates, so later changes to the argument points do not reach this
        /// coordinate system. Readonly fields may be reassigned here because this is a constructor.
        /// </summary>
        public STCoordSys(STPoint Origin, STPoint AxisX, STPoint AxisY, STPoint AxisZ)
        {
            m_Origin = new STPoint();
            m_AxisX = new STPoint();
            m_AxisY = new STPoint();
            m_AxisZ = new STPoint();
            m_Origin.Assign(Origin);
            m_AxisX.Assign(AxisX);
            m_AxisY.Assign(AxisY);
            m_AxisZ.Assign(AxisZ);
            m_bIsExist = true;
        }

        /// <summary>
        /// Copies only the origin and the X and Y axes; the Z axis stays the zero point and
        /// m_bIsExist stays false.
        /// </summary>
        public STCoordSys(STPoint Origin, STPoint AxisX, STPoint AxisY)
        {
            m_Origin = new STPoint();
            m_AxisX = new STPoint();
            m_AxisY = new STPoint();
            m_AxisZ = new STPoint();
            m_Origin.Assign(Origin);
            m_AxisX.Assign(AxisX);
            m_AxisY.Assign(AxisY);

            m_bIsExist = false;
        }
        //设置点
        public  void SetOrigin(double dbX, double dbY, double dbZ)
        {
            m_Origin.m_dbX = dbX;
            m_Origin.m_dbY = dbY;
            m_Origin.m_dbZ = dbZ;
        }
        //设置X轴
        public void SetAxisX(double dbX, double dbY, double dbZ)
        {
            m_AxisX.m_dbX = dbX;
            m_AxisX.m_dbY = dbY;
            m_AxisX.m_dbZ = dbZ;
        }
        //设置Y轴
        public void SetAxisY(double dbX, double dbY, double dbZ)
        {
            m_AxisY.m_dbX = dbX;
            m_AxisY.m_dbY = dbY;
            m_AxisY.m_dbZ = dbZ;
        }
        //设置Z轴
        public void SetAxisZ(double dbX, double dbY, double dbZ)
        {
            m_AxisZ.m_dbX = dbX;
            m_AxisZ.m_dbY = dbY;
            m_AxisZ.m_dbZ = dbZ;
        }
    }
}
