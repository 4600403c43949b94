/*
 * Picks the converter for a drawing object. A lazily created single factory holds one shared
 * converter instance per mapping type, and the instances are registered on first use.
 * GetMappingCompMethod classifies the object by its runtime type, looks up that instance, calls
 * Init with the object and returns it. Because the instances are shared, a later request for
 * another object of the same type replaces the object held by the earlier converter. Each returned
 * converter should therefore be used before the next request.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.DatabaseServices;
using System.Collections.Generic;

namespace EllaTec
{
    class MappingCompFactory
    {
		#region 成员变量
		/// <summary>
		/// Created on the first GetInstance call and returned by every call after that.
		/// </summary>
		private static MappingCompFactory m_clsFactory = null;
		private Dictionary<EMappingType, IMappingComp> m_dicMappingMethod;
		#endregion
		/// <summary>
		/// 获取转换对象工厂
		/// </summary>
		/// <returns></returns>
		public static MappingCompFactory GetInstance()
        {
			if (m_clsFactory == null)
			{
				m_clsFactory = new MappingCompFactory();
			}
			return m_clsFactory;
		}
		/// <summary>
		/// 构造函数
		/// </summary>
		private MappingCompFactory()
		{
			m_dicMappingMethod = new Dictionary<EMappingType, IMappingComp>();
		}
		/// <summary>
		/// 获取转换方式
		/// </summary>
		/// <param name="dbobj"></param>
		/// <returns></returns>
		public IMappingComp GetMappingCompMethod(DBObject dbobj)
		{
			InitMappingMethod();
			EMappingType mappingType = GetMappingType(dbobj);
			IMappingComp mappingMethod = null;
			if (m_dicMappingMethod.ContainsKey(mappingType))
			{
				mappingMethod = m_dicMappingMethod[mappingType];
			}
			// Every value that GetMappingType can return is registered, so once the table is
			// filled the lookup finds an instance.
			mappingMethod.Init(dbobj);
			return mappingMethod;

		}
		private void InitMappingMethod()
		{
			// init 
			if (m_dicMappingMethod.Count == 0)
			{
				m_dicMappingMethod[EMappingType.EOther] = new MappingOtherComps();
				m_dicMappingMethod[EMappingType.ESolid3d] = new MappingSolid3dComps();
				m_dicMappingMethod[EMappingType.EBody] = new MappingBodyComps();
				m_dicMappingMethod[EMappingType.ETinSurface] = new MappingTinSurfaceComps();
				m_dicMappingMethod[EMappingType.EAlignment] = new MappingAlignmentComps();
				m_dicMappingMethod[EMappingType.ESampleLineGroup] = new MappingSampleLineComps();
				m_dicMappingMethod[EMappingType.ETable] = new MappingTables();
				
			}
		}
		private EMappingType GetMappingType(DBObject dbobj)
		{
			// The checks run in order and the first match wins. Anything unmatched falls back to
			// EOther, whose converter meshes the object directly.
			if (dbobj is Solid3d)
			{
				return EMappingType.ESolid3d;
			}
			else if (dbobj is Body)
			{
				return EMappingType.EBody;
			}
			else if (dbobj is TinSurface)
			{
				return EMappingType.ETinSurface;
			}
			else if (dbobj is Alignment)
			{
				return EMappingType.EAlignment;
			}
			else if (dbobj is SampleLineGroup)
			{
				return EMappingType.ESampleLineGroup;
			}
			else if(dbobj is Autodesk.Civil.DatabaseServices.Table)
            {
				return EMappingType.ETable;
            }
            else if (dbobj is Autodesk.AutoCAD.DatabaseServices.Table)
            {
				return EMappingType.ETable;
			}
			else
			{
				return EMappingType.EOther;
			}
		}
	}
}
