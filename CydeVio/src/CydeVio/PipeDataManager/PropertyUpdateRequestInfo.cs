/*
 * Bundles a part, one of its properties and a new value for that property into a single request.
 */
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.DatabaseServices;

namespace CydeVio.PipeDataManager
{
    public class PropertyUpdateRequestInfo
    {
        public Part Part;
        public PartProperty Property;
        public object Value;

        public PropertyUpdateRequestInfo(Part part, PartProperty property, object value)
        {
            Part = part;
            Property = property;
            Value = value;
        }
    }
}
