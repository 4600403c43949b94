/*
 * Exports the drawing held in InitData to a PDS file through one shared DataExport object.
 * ExportPds takes the drawing's file name without folder or extension and offers it in a save
 * dialog. If the user confirms, it sends data in a fixed order: project info (Export.Init receives
 * the chosen path), one floor, the components, then Save. ExportComps goes through each layer
 * name, selects the entities on that layer and passes each one to a mapping object from
 * MappingCompFactory. Only elements that map successfully are added. The class is a lazily created
 * singleton, and ExportPds does nothing until InitData has supplied a database.
 */
#region USING
using System;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.BoundaryRepresentation;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;

using CivilDataExport;
#endregion
namespace EllaTec
{
    class CExportToPds
    {
        #region 私有成员变量
        /// <summary>
        /// Null until GetInstance first runs, after which every caller shares this object, together
        /// with its database, path and DataExport, across exports.
        /// </summary>
        static CExportToPds m_pdsInstance;//导出对象的类实例
        DataExport m_DataExport;//创建的导出DDL接口

        /// <summary>
        /// Set at the start of ExportComps and aborted and disposed at its end. GetCompAttributes
        /// opens materials through this field, so it must hold a live transaction when that method
        /// runs.
        /// </summary>
        Transaction m_trans;//资源管理器

        /// <summary>
        /// Holds the full file path returned by the save dialog, file name included. It is passed
        /// to the export as the PDS path.
        /// </summary>
        string m_sFolderPath;//PDS文件路径
        /// <summary>
        /// Set by InitData; while it is null, ExportPds returns without showing anything.
        /// </summary>
        Database m_db;//正在打开的CAD文档
        #endregion

        #region 实例管理
        /// <summary>
        /// 获得此类的实例，单件模式
        /// </summary>
        /// <returns></returns>
        public static CExportToPds GetInstance()
        {
            // Created on first call; later calls return the same instance.
            if (null == m_pdsInstance)
            {
                m_pdsInstance = new CExportToPds();
            }

            return m_pdsInstance;
        }

        #endregion

        /// <summary>
        /// 导出系统初始化
        /// 
        /// </summary>
        /// <param name="db">打开的CAD文档句柄</param>
        public void InitData(Database db)
        {
            m_db = db;
            // CivilDataMgr is primed with the same database; ExportComps later takes its
            // transaction from there.
            CivilDataMgr.GetInstance().InitDbData(db);
        }
        /// <summary>
        /// 导出PDS主程序
        /// </summary>
        public void ExportPds()
        {
            if (null == m_db)
            {
                return;
            }
            string sFileName = m_db.OriginalFileName;
            // Strips the folder and then the extension, e.g. "C:\work\road.dwg" becomes "road.dwg"
            // and then "road". A name with no backslash or dot passes through those steps
            // unchanged.
            int nTempPos = sFileName.LastIndexOf('\\');
            if (nTempPos >= 0)
            {
                sFileName = sFileName.Substring(nTempPos + 1, sFileName.Length - nTempPos - 1);
            }
            nTempPos = sFileName.LastIndexOf('.');
            if (nTempPos >= 0)
            {
                sFileName = sFileName.Substring(0, nTempPos);
            }
            // A cancelled dialog ends the export before anything is sent to DataExport.
            if(! this.ShowPdsSaveFolder(sFileName))
            {
                return;
            }
            DateTime sTime = System.DateTime.Now;
            ExportProjectInfo();
            ExportFloorInfo();
            ExportComps();
            SaveData();
            DateTime eTime = System.DateTime.Now;
            TimeSpan deltaTime = eTime - sTime;
            // The "c" format gives hh:mm:ss followed by a fraction, and the first 8 characters
            // keep hh:mm:ss. For example, 00:01:23.4567890 shows as 00:01:23 for runs under a day.
            MessageBox.Show("导出完成,运行时间"+deltaTime.ToString("c").Substring(0,8),
                "鲁班万通(Civil3D)");
        }
        /// <summary>
        /// 导出公共数据
        /// </summary>
        void ExportProjectInfo()
        {
            stProjectInfo stProj = new stProjectInfo();
            stProj.m_sPdsPath = m_sFolderPath;
            stProj.m_sProjPath = m_db.OriginalFileName;
            stProj.m_sCivilVersion = "Civil2016";
            stProj.m_sProjGuid = m_db.FingerprintGuid;
            // The model name keeps the extension, unlike the name offered in the save dialog. A
            // path with no backslash falls back to a generic project name.
            int nTempPos = stProj.m_sProjPath.LastIndexOf('\\');
            if (nTempPos >= 0)
            {
                stProj.m_sModelName = stProj.m_sProjPath.Substring(nTempPos + 1, stProj.m_sProjPath.Length - nTempPos - 1);
            }
            else
            {
                stProj.m_sModelName = "Civil Project";
            }
            // Project info is keyed by EProjInfo: the model name and the drawing fingerprint GUID.
            stProj.AddProjInfo((int)EProjInfo.ENUM_PROJ_NAME, stProj.m_sModelName);
            stProj.AddProjInfo((int)EProjInfo.ENUM_GUID, stProj.m_sProjGuid);
            Export.Init(stProj);
        }
        /// <summary>
        /// 导出楼层信息
        /// </summary>
        void ExportFloorInfo()
        {
            // Floors are keyed and sorted by bottom elevation. Only one floor is sent: elevation
            // 0, height 3000, order 0.
            SortedList<double, CFloor> mapFloor = new SortedList<double, CFloor>();
            CFloor fl = new CFloor();

            fl.m_dBottomElevation =0;
            fl.m_sGuid = Export.CreateGuid();
            fl.m_sFloorName = "0";
            fl.m_dHeight = 3000.0;
            fl.m_iOrder = 0;

            mapFloor.Add(fl.m_dBottomElevation,  fl);


            Export.ExportFloorInfo(mapFloor);
        }
        /// <summary>
        /// 导出构件
        /// </summary>
        void ExportComps()
        {
            CivilDocument civilDoc = CivilDocument.GetCivilDocument(m_db);
            // Abort at the end discards every change made through this transaction. This includes
            // the temporary polylines that alignment mapping creates and erases.
            m_trans = CivilDataMgr.GetInstance().GetStartTransaction();


            string sImageTempPath = Export.GetExportTempPath();
            ArrayList arrLayerNames = GetLayerName();

            // GetLayerName lists every layer, empty ones included; for those, GetObjectIdsAtLayer
            // returns an empty collection and nothing is done.
            foreach (string sLayerName in arrLayerNames)
            {
                ObjectIdCollection objIdCol = GetObjectIdsAtLayer(sLayerName);
                foreach (ObjectId objId in objIdCol)
                {
                    DBObject item = m_trans.GetObject(objId, OpenMode.ForRead);
                    // The runtime type of each object is logged before mapping, whether or not a
                    // mapping exists for it.
                    Export.LogOut(item.GetType().ToString(), false);
                    Export.CompBegin();
                    // A null result means the factory has no mapping for this object, and the
                    // object is skipped.
                    IMappingComp mappingComp = MappingCompFactory.GetInstance().GetMappingCompMethod(item);
                    if (null != mappingComp)
                    {
                        CComponentElement element = new CComponentElement();

                        // False means the mapping produced nothing usable, e.g. an alignment with
                        // no geometry. The element is freed and nothing is added.
                        if (!mappingComp.MappingComp(ref element, m_trans, sImageTempPath))
                        {
                            element.Dispose();
                        }
                        else
                        {
                            // Each added component gets two fresh GUIDs.
                            element.SetTCompGuid(Export.CreateGuid());
                            element.SetCompGuid(Export.CreateGuid());
                            Export.AddComp(element);
                            element.Dispose();

                            
                            Export.CompEnd();
                        }
                    }
                }
            }

            m_trans.Abort();
            m_trans.Dispose();

        }



        /// <summary>
        /// 保存导出的数据
        /// </summary>
        void SaveData()
        {
            Export.Save();
        }

        /// <summary>
        /// Uses Editor.SelectAll on the active document with a filter on the layer name. Any status
        /// other than OK, such as a layer with nothing on it, yields an empty collection instead of
        /// an error.
        /// </summary>
        public ObjectIdCollection GetObjectIdsAtLayer(string name)
        {
            ObjectIdCollection objIdsInLayer = new ObjectIdCollection();
            PromptSelectionResult psr = null;

            // define a filter here
            TypedValue[] tvs = new TypedValue[1] { 
                new TypedValue((int)DxfCode.LayerName, name)  
             };
            SelectionFilter layerFilter = new SelectionFilter(tvs);
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

            psr = ed.SelectAll(layerFilter);

            if (psr.Status == PromptStatus.OK)
            {
                SelectionSet selSet = psr.Value;
                ObjectId[] objIds = selSet.GetObjectIds();

                for (int i = 0; i < objIds.Length; i++)
                {
                    objIdsInLayer.Add(objIds[i]);
                }
            }
            return objIdsInLayer;
        }
        /// <summary>
        /// 获得图层名称
        /// </summary>
        /// <returns></returns>
        public ArrayList GetLayerName()
        {
            // Reads the layer table of the host's working database. Each record's name is
            // collected inside one transaction, which is committed after the read-only pass.
            ArrayList arrLayerName = new ArrayList();
            // The working database belongs to the host, so it is read here and not disposed.
            Database db = HostApplicationServices.WorkingDatabase;
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    using (LayerTable lt =
                        (LayerTable)tr.GetObject(
                                        db.LayerTableId,
                                        OpenMode.ForRead,
                                        false
                                        )
                    )
                    {
                        foreach (ObjectId layerId in lt)
                        {
                            using (
                                LayerTableRecord ltr =
                                    (LayerTableRecord)tr.GetObject(
                                        layerId,
                                        OpenMode.ForRead,
                                        false
                                    )
                            )
                            {
                                arrLayerName.Add(ltr.Name);
                            }
                        }
                    }
                    tr.Commit();
                }
            }
            return arrLayerName;
        }


        /// <summary>
        /// Fills fixed names and a level range of 0 to 100. It takes the colour from the entity's
        /// own Color and looks up its material through m_trans. Texture file names and diffuse
        /// colour are only logged; they are not stored on the element.
        /// </summary>
        private void GetCompAttributes(DBObject item, ref CComponentElement element)
        {




            element.m_sCompName = "3";
            element.m_sDaType = "地面";
            element.m_sXiaoType = "Civil";
            element.SetTCompGuid(Export.CreateGuid());
            element.SetCompGuid(Export.CreateGuid());
            element.m_sCompType = "4";//构件类型

            element.m_dTopLevel = 100;
            element.m_dBottomLevel = 0;

            Autodesk.AutoCAD.DatabaseServices.Entity ent = item as Autodesk.AutoCAD.DatabaseServices.Entity;
            if (null != ent)
            {
                element.m_bypeRed = ent.Color.ColorValue.R;
                element.m_bypeGreen = ent.Color.ColorValue.G;
                element.m_bypeBlue = ent.Color.ColorValue.B;

                // The material is opened through the field m_trans rather than a passed
                // transaction, so that field must already be set.
                Autodesk.AutoCAD.DatabaseServices.Material material = m_trans.GetObject(ent.MaterialId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.Material;

                if (null != material)
                {
                    ImageFileTexture bumpTexture = material.Bump.Texture as ImageFileTexture;
                    if (null != bumpTexture)
                    {
                        Export.LogOut(bumpTexture.SourceFileName,false);
                    }
                    ImageFileTexture diffuseTexture = material.Diffuse.Map.Texture as ImageFileTexture;
                    if(null != diffuseTexture)
                    {
                        Export.LogOut(diffuseTexture.SourceFileName,false);
                    }

                    
                    Export.LogOut(material.Diffuse.Color.Color.Blue + "  " + material.Diffuse.Color.Color.Red + "  " + material.Diffuse.Color.Color.Green,false);
                    ImageFileTexture normalTexture = material.NormalMap.Map.Texture as ImageFileTexture;
                    if (null != normalTexture)
                    {
                        Export.LogOut(normalTexture.SourceFileName,false);
                    }

                    ImageFileTexture refractionTexture = material.Refraction.Map.Texture as ImageFileTexture;
                    if (null != refractionTexture)
                    {
                        Export.LogOut(refractionTexture.SourceFileName,false);

                    }
                }



            }
        }


        /// <summary>
        /// 将cad转换为导出需要的数据
        /// </summary>
        /// <param name="item"></param>
        /// <param name="solid"></param>
        private void ConvertToMySolid(DBObject item, ref CivilDataExport.CSolid solid)
        {
            // Callers pass null and receive a new CSolid; an existing solid is extended.
            if (null == solid)
            {
                solid = new CivilDataExport.CSolid();
            }


            Solid3d solid3d = item as Solid3d;
            TinSurface tin = item as TinSurface;



            if (null != solid3d)
            {
                // A path with a Null subentity id makes the Brep cover the whole solid.
                FullSubentityPath fullSubentity = new FullSubentityPath(new ObjectId[] { solid3d.ObjectId },
                                                                        new SubentityId(SubentityType.Null, IntPtr.Zero));

                Brep brep = new Brep(fullSubentity);
                try
                {

                    CivilDataExport.CFace face = new CivilDataExport.CFace();
                    foreach (Autodesk.AutoCAD.BoundaryRepresentation.Face brepFace in brep.Faces)
                    {
                        foreach (BoundaryLoop loop in brepFace.Loops)
                        {
                            // Each loop writes its vertex count followed by point indices offset
                            // by the points already stored. For example, a first loop of 4
                            // vertices gives 4,0,1,2,3, and a following loop of 3 gives 3,4,5,6.
                            // All faces share this one CFace.
                            int startPos = face.GetPts().Count;
                            int iVertexCount = 0;
                            foreach (Vertex vertex in loop.Vertices)
                            {
                                iVertexCount++;
                                face.AddPt(new STPoint(vertex.Point.X, vertex.Point.Y, vertex.Point.Z));

                            }
                            face.AddFaceIndex(iVertexCount);

                            for (int i = 0; i < iVertexCount; i++)
                            {
                                face.AddFaceIndex(i + startPos);
                            }
                        }
                    }
                    solid.AddFace(face);
                }
                finally
                {
                    // The Brep is disposed even if reading faces throws.
                    brep.Dispose();
                }

            }
            else if (null != tin)
            {
                // A surface with fewer than 3 vertices cannot form a triangle; the solid is
                // returned with no face.
                if (tin.Vertices.Count < 3)
                {
                    return;
                }
                CivilDataExport.CFace face = new CivilDataExport.CFace();
                int index = 0;
                // Each triangle stores its own three points with no sharing. The index list is
                // 3,0,1,2 for the first triangle and 3,3,4,5 for the second, so index always
                // equals the point count.
                foreach (TinSurfaceTriangle triangle in tin.Triangles)
                {
                    if (null != triangle)
                    {
                        face.AddPt(new STPoint(triangle.Vertex1.Location.X, triangle.Vertex1.Location.Y, triangle.Vertex1.Location.Z));
                        face.AddPt(new STPoint(triangle.Vertex2.Location.X, triangle.Vertex2.Location.Y, triangle.Vertex2.Location.Z));
                        face.AddPt(new STPoint(triangle.Vertex3.Location.X, triangle.Vertex3.Location.Y, triangle.Vertex3.Location.Z));
                        face.AddFaceIndex(3);
                        face.AddFaceIndex(index++);
                        face.AddFaceIndex(index++);
                        face.AddFaceIndex(index++);

                    }
                }

                solid.AddFace(face);

            }

        }


        #region 文件路径窗口
        /// <summary>
        /// 设置PDS文件路径
        /// </summary>
        /// <returns></returns>
        public bool ShowPdsSaveFolder(string sFileName)
        {
            // The path is stored, and true returned, only when the user confirms.
            SaveFileDialog sfd = new SaveFileDialog();//显示保存文件夹
            sfd.Filter = "Civil 3D pds files (*.pds)|*.pds";
            sfd.RestoreDirectory = true;
            sfd.DefaultExt = ".lbg";
            sfd.FileName = sFileName;
            sfd.CreatePrompt = false;
            sfd.OverwritePrompt = true;
            sfd.Title = "保存PDS文件路径";
            if (sfd.ShowDialog() == DialogResult.OK)
            {
                m_sFolderPath = sfd.FileName;
                return true;
            }
            return false;

        }
        #endregion


        private void ListAlignments(Transaction trans, CivilDocument civilDoc)
        {
            ListMainCollection(trans, civilDoc.GetAlignmentIds());
        }

        private void ListCorridors(Transaction trans, CivilDocument civilDoc)
        {
            ListMainCollection(trans, civilDoc.CorridorCollection);
        }

        private void ListAssemblies(Transaction trans, CivilDocument civilDoc)
        {

            ListMainCollection(trans, civilDoc.AssemblyCollection);
        }

        private void ListSubassemblies(Transaction trans, CivilDocument civilDoc)
        {

            ListMainCollection(trans, civilDoc.SubassemblyCollection);
        }

        private void ListPipeNetworks(Transaction trans, CivilDocument civilDoc)
        {
            ListMainCollection(trans, civilDoc.GetPipeNetworkIds());
        }

        private void ListSurfaces(Transaction trans, CivilDocument civilDoc)
        {
            ListMainCollection(trans, civilDoc.GetSurfaceIds());
        }

        private void ListPointGroups(Transaction trans, CivilDocument civilDoc)
        {
            ListMainCollection(trans, civilDoc.PointGroups);
        }

        /// <summary>
        /// Adds one component per id, with the fixed attributes from GetCompAttributes and the mesh
        /// from ConvertToMySolid. An AutoCAD runtime exception stops the loop silently, and
        /// components already added stay added.
        /// </summary>
        public void ListMainCollection(Transaction trans, IEnumerable coll)
        {

            try
            {
                foreach (ObjectId id in coll)
                {
                    DBObject obj = trans.GetObject(id, OpenMode.ForRead);
                    Export.CompBegin();

                    CComponentElement element = new CComponentElement();
                    GetCompAttributes(obj, ref element);
                    CSolid solid = null;
                    ConvertToMySolid(obj, ref solid);
                    element.SetSolid(solid);
                    Export.AddComp(element);
                    element.Dispose();
                    Export.CompEnd();
                }
            }
            catch (Autodesk.AutoCAD.Runtime.Exception)
            {
                return;
            }
        }
        #region 属性
        /// <summary>
        /// 导出pds文件接口
        /// </summary>
        DataExport Export
        {
            // The DataExport is created on first use and then shared by every step of the export,
            // from Init to Save.
            get
            {
                if (null == m_DataExport)
                {
                    m_DataExport = new DataExport();

                }
                return m_DataExport;
            }
        }
        #endregion
    }

}
