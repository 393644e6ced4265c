/*
 * Two shape tests: GetBoundLen measures the line two shapes share, and CheckRelation answers a
 * chosen relationship through IRelationalOperator on the first shape.
 */
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using System;

namespace IxriNex.Geometry
{
    /// <summary>
    /// 图形计算
    /// </summary>
    public class Geometry
    {
        public static double GetBoundLen(IGeometry shape1, IGeometry shape2)
        {
            var line = (shape1 as ITopologicalOperator2).Intersect(shape2, esriGeometryDimension.esriGeometry1Dimension) as IPolyline;
            // A null or empty 1-D intersection, as for shapes that meet only at points or not at
            // all, gives 0.
            if (line != null && !line.IsEmpty)
                return line.Length;
            return 0;
        }
        public enum GeoRelationship
        {
            Contain, Cross, BoundTouch, Equal
        }
        public static bool CheckRelation(IGeometry geo1, IGeometry geo2, GeoRelationship geoRelationship)
        {
            var rela = geo1 as IRelationalOperator;
            switch (geoRelationship)
            {
                case GeoRelationship.Contain:
                    return rela.Contains(geo2);
                case GeoRelationship.Cross:
                    return rela.Crosses(geo2);
                case GeoRelationship.BoundTouch:
                    return rela.Touches(geo2);
                case GeoRelationship.Equal:
                    // This resolves to IRelationalOperator.Equals, which compares the shapes
                    // spatially rather than as objects.
                    return rela.Equals(geo2);
                default:
                    return false;
            };
        }
    }
}
