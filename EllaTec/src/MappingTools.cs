/*
 * Resolves the colour an entity is displayed with: a ByLayer colour is replaced by the colour of
 * the entity's layer, read through the caller's transaction; any other colour is returned as set,
 * and a null entity gives null.
 */
using Autodesk.AutoCAD.DatabaseServices;

namespace EllaTec
{
    class MappingTools
    {
        public static Autodesk.AutoCAD.Colors.Color GetEntityColor(Entity entity, Transaction trans)
        {
            if (null != entity)
            {
                Autodesk.AutoCAD.Colors.Color color = entity.Color;
                if (entity.EntityColor.IsByLayer)
                {
                    LayerTableRecord layerTableRecord = trans.GetObject(entity.LayerId, OpenMode.ForRead) as LayerTableRecord;
                    if (null != layerTableRecord)
                    {
                            color = layerTableRecord.Color;
                    }
                }
                return color;
            }
            return null;
        }
    }
}
