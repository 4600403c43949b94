/*
 * Declares two enumerations: EProjInfo numbers project-information fields from 0 in declaration
 * order, and EMappingType lists kinds of mapped objects from ETinSurface = 0 to EOther.
 */
namespace EllaTec
{
    /// <summary>
    /// 工程信息
    /// </summary>
    public enum EProjInfo
    {
        ENUM_PROJ_NAME =0,              //工程名称
        ENUM_PROJ_ADDRESS,              //工程地址
        ENUM_STRUCTURE_TYPE,            //结构类型
        ENUM_CONSTRUCTION_SCOPE,        //建筑面积
        ENUM_BUILD_UNIT,                //建设单位
        ENUM_DESIGNED_UNIT,             //设计单位
        ENUM_CONSTRUCTION_UNIT,         //施工单位
        ENUM_INTENDANCE_MGR_UNIT,       //监理单位
        ENUM_CONSULATION_UNIT,          //咨询单位
        ENUM_AUTHORIZED_UNIT,           //授权发证单位
        /// <summary>
        /// Valued 10 as the last implicitly numbered member, so inserting a member above it shifts
        /// this value and every one after it.
        /// </summary>
        ENUM_GUID                       //文件GUID序列号
    }

    enum EMappingType
    {
        ETinSurface = 0,
        ESolid3d,
        EBody,
        EAlignment,
        ESampleLineGroup,
        ETable,
        EOther
    }
}
