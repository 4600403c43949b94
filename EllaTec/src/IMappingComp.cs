using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.Runtime;
using ManagedGEO = Autodesk.AutoCAD.DatabaseServices;
namespace EllaTec
{
    /// <summary>
    /// 通过DBObject设置构建构建元素的属性
    /// </summary>
    public interface IMappingComp
    {
        /// <summary>
        /// 初始化类
        /// </summary>
        /// <param name="dbobj"></param>
        void Init(DBObject dbobj);

        /// <summary>
        /// 设置构件元素的属性以及内容
        /// </summary>
        /// <param name="element">构件元素</param>
        /// <param name="trans">实务管理器</param>
        /// <returns>设置是否成功</returns>
        bool MappingComp(ref CivilDataExport.CComponentElement  element , Transaction trans,string  sTempPath);
    }
}
