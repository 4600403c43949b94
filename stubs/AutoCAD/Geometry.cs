// Stand-in for the CAD host's .NET API (Autodesk.AutoCAD.Geometry): points and vectors with real arithmetic.
using System;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.Geometry
{
    public struct Point2d
    {
        public Point2d(double x, double y) : this() { X = x; Y = y; }
        public double X { get; private set; }
        public double Y { get; private set; }
    }

    public struct Point3d
    {
        public Point3d(double x, double y, double z) : this() { X = x; Y = y; Z = z; }
        public double X { get; private set; }
        public double Y { get; private set; }
        public double Z { get; private set; }
        public static Point3d Origin { get { return new Point3d(0, 0, 0); } }

        /// <summary>
        /// Rotates the point by angle (radians, counter-clockwise) about the axis through centre.
        /// </summary>
        public Point3d RotateBy(double angle, Vector3d vector, Point3d centerPoint)
        {
            Vector3d k = vector.GetNormal();
            Vector3d v = this - centerPoint;
            Vector3d r = v * Math.Cos(angle) + k.CrossProduct(v) * Math.Sin(angle) + k * (k.DotProduct(v) * (1 - Math.Cos(angle)));
            return new Point3d(centerPoint.X + r.X, centerPoint.Y + r.Y, centerPoint.Z + r.Z);
        }

        public static Vector3d operator -(Point3d a, Point3d b) { return new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z); }
    }

    public struct Vector3d
    {
        public Vector3d(double x, double y, double z) : this() { X = x; Y = y; Z = z; }
        public double X { get; private set; }
        public double Y { get; private set; }
        public double Z { get; private set; }
        public static Vector3d ZAxis { get { return new Vector3d(0, 0, 1); } }
        public double Length { get { return Math.Sqrt(DotProduct(this)); } }
        public double DotProduct(Vector3d v) { return X * v.X + Y * v.Y + Z * v.Z; }
        public Vector3d CrossProduct(Vector3d v) { return new Vector3d(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X); }
        public Vector3d GetNormal() { return this * (1 / Length); }
        public static Vector3d operator *(Vector3d v, double d) { return new Vector3d(v.X * d, v.Y * d, v.Z * d); }
        public static Vector3d operator +(Vector3d a, Vector3d b) { return new Vector3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z); }
    }

    public class Point3dCollection : List<Point3d> { }
    public class Int32Collection : List<int> { }
}
