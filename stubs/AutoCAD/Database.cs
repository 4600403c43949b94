// Stand-in for the CAD host's .NET API (Autodesk.AutoCAD.DatabaseServices): a drawing held in memory.
// It reads and writes no DWG file; a test or the example fills it through AddDBObject.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Colors;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum OpenMode { ForRead = 0, ForWrite = 1 }
    public enum DxfCode { LayerName = 8 }

    /// <summary>
    /// Names one object of a database.
    /// </summary>
    public struct ObjectId
    {
        internal DBObject m_obj;
        internal ObjectId(DBObject obj) { m_obj = obj; }
    }
    public class ObjectIdCollection : List<ObjectId> { }
    public class DBObjectCollection : List<DBObject> { }

    public struct TypedValue
    {
        public TypedValue(int typeCode, object value) : this() { TypeCode = (short)typeCode; Value = value; }
        public short TypeCode { get; private set; }
        public object Value { get; private set; }
    }

    public class DBObject : IDisposable
    {
        public ObjectId ObjectId { get; internal set; }
        public Database Database { get; internal set; }
        // Closing a wrapper leaves the object in its drawing.
        public void Dispose() { }
        /// <summary>
        /// This stub removes the object from its drawing at once, with no check that it is open for
        /// write. The host marks the object erased and keeps it, so it can still be opened with
        /// openErased or unerased.
        /// </summary>
        public void Erase() { Database.m_listObjects.Remove(this); }
    }

    public class Database
    {
        internal readonly List<DBObject> m_listObjects = new List<DBObject>();

        public Database(bool buildDefaultDrawing, bool noDocument)
        {
            OriginalFileName = "";
            FingerprintGuid = Guid.NewGuid().ToString("B").ToUpper();
            TransactionManager = new TransactionManager();
            LayerTableId = AddDBObject(new LayerTable());
            Textstyle = AddDBObject(new TextStyleTableRecord());
            if (buildDefaultDrawing)
            {
                AddDBObject(new LayerTableRecord { Name = "0" });
            }
        }

        /// <summary>
        /// The host sets it from the file a drawing was read from; here the host's part sets it.
        /// </summary>
        public string OriginalFileName { get; set; }
        public string FingerprintGuid { get; set; }
        public ObjectId LayerTableId { get; private set; }
        public ObjectId Textstyle { get; private set; }
        public TransactionManager TransactionManager { get; private set; }

        public ObjectId AddDBObject(DBObject obj)
        {
            obj.Database = this;
            obj.ObjectId = new ObjectId(obj);
            m_listObjects.Add(obj);
            return obj.ObjectId;
        }

        internal ObjectIdCollection GetIds(Func<DBObject, bool> match)
        {
            ObjectIdCollection ids = new ObjectIdCollection();
            ids.AddRange(m_listObjects.Where(match).Select(obj => obj.ObjectId));
            return ids;
        }
    }

    public static class HostApplicationServices
    {
        public static Database WorkingDatabase
        {
            get
            {
                ApplicationServices.Document doc = ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                return null == doc ? null : doc.Database;
            }
        }
    }

    public class TransactionManager
    {
        public Transaction StartTransaction() { return new Transaction(); }
    }

    public class Transaction : IDisposable
    {
        private bool m_bEnded;

        /// <summary>
        /// The mode is ignored and the live object itself is returned, so changes go through even
        /// ForRead, while the host raises eNotOpenForWrite on writes to an object opened for read.
        /// </summary>
        public DBObject GetObject(ObjectId id, OpenMode mode)
        {
            if (m_bEnded)
            {
                throw new Runtime.Exception("eNoActiveTransactions");
            }
            if (null == id.m_obj)
            {
                throw new Runtime.Exception("eNullObjectId");
            }
            return id.m_obj;
        }
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased) { return GetObject(id, mode); }
        public void Commit() { m_bEnded = true; }
        /// <summary>
        /// Abort only ends the transaction and keeps every change, while the host rolls back the
        /// changes made through the transaction.
        /// </summary>
        public void Abort() { m_bEnded = true; }
        public void Dispose() { m_bEnded = true; }
    }

    public class LayerTable : DBObject, IEnumerable
    {
        public IEnumerator GetEnumerator() { return Database.GetIds(obj => obj is LayerTableRecord).GetEnumerator(); }
    }

    public class LayerTableRecord : DBObject
    {
        public LayerTableRecord() { Color = Color.FromRgb(255, 255, 255); }
        public string Name { get; set; }
        public Color Color { get; set; }
    }

    public class TextStyleTableRecord : DBObject { }

    public class Entity : DBObject
    {
        internal MeshDataCollection m_mesh;// set on the objects that mesh

        public Entity() { Layer = "0"; Color = Color.ByLayer; }
        public string Layer { get; set; }
        public Color Color { get; set; }
        public EntityColor EntityColor { get { return Color.EntityColor; } }
        public ObjectId MaterialId { get; set; }

        public ObjectId LayerId
        {
            get
            {
                return Database.GetIds(obj => obj is LayerTableRecord && ((LayerTableRecord)obj).Name == Layer).FirstOrDefault();
            }
        }

        public virtual void Explode(DBObjectCollection entitySet)
        {
            throw new Runtime.Exception("eNotApplicable");
        }
    }
}

namespace Autodesk.AutoCAD.Colors
{
    public enum ColorMethod { ByLayer = 192, ByColor = 194 }

    public struct EntityColor
    {
        internal EntityColor(ColorMethod method, byte red, byte green, byte blue) : this()
        {
            ColorMethod = method; Red = red; Green = green; Blue = blue;
        }
        public ColorMethod ColorMethod { get; private set; }
        public byte Red { get; private set; }
        public byte Green { get; private set; }
        public byte Blue { get; private set; }
        public bool IsByLayer { get { return ColorMethod == ColorMethod.ByLayer; } }
    }

    public class Color
    {
        private EntityColor m_color;

        public static Color FromRgb(byte red, byte green, byte blue)
        {
            return new Color { m_color = new EntityColor(ColorMethod.ByColor, red, green, blue) };
        }
        internal static Color ByLayer { get { return new Color { m_color = new EntityColor(ColorMethod.ByLayer, 0, 0, 0) }; } }

        public EntityColor EntityColor { get { return m_color; } }
        public bool IsByLayer { get { return m_color.IsByLayer; } }
        public System.Drawing.Color ColorValue { get { return System.Drawing.Color.FromArgb(m_color.Red, m_color.Green, m_color.Blue); } }
    }
}
