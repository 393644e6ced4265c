/*
 * Helpers for feature classes and geometries: load-only mode for geodatabase feature classes,
 * buffering with a fallback when the buffer call throws, and changing a geometry's Z awareness to
 * suit a target. The public Buff tries the requested radius first. On failure it passes the
 * geometry's topological operator to a private overload that widens the radius by 1 per failed
 * attempt up to maxradius, then buffers the convex hull instead.
 */
using System;
using ESRI.ArcGIS.Geometry;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.Geodatabase;
namespace IxriNex
{


    public class DeBug
    {
        /// <summary>
        /// 将要素设置为只加载模式，不允许编辑
        /// </summary>
        /// <param name="featureClass"></param>
        /// <param name="workSpaceType"></param>
        /// <param name="on">是否设置为只加载模式</param>
        internal static void LoadOnlyMode(IFeatureClass featureClass, WorkSpace.WorkSpaceType workSpaceType,bool on)
        {
            // Only geodatabase feature classes get load-only mode; for any other workspace type
            // the call does nothing.
            if(workSpaceType!= WorkSpace.WorkSpaceType.Gdb)
            {
                    return;
            }
            IFeatureClassLoad featureClassLoad = featureClass as IFeatureClassLoad;
            featureClassLoad.LoadOnlyMode = on;   
        }
        /// <summary>
        /// 对要素进行缓冲
        /// </summary>
        /// <param name="buffGeometry"></param>
        /// <param name="radius"></param>
        /// <param name="maxradius"></param>
        /// <returns></returns>
        public static IGeometry Buff(IGeometry buffGeometry, double radius, double maxradius)
        {
            // A zero radius returns the input geometry itself, not a buffered one.
            if (radius == 0)
            {
                return buffGeometry;
            }
           
            IGeometry resultGeometry;
            ITopologicalOperator topologicalOperator = buffGeometry as ITopologicalOperator;
            try
            {
                resultGeometry = topologicalOperator.Buffer(radius);
            }
            catch (Exception)
            {
                // Each failed Buffer retries 1 unit wider while radius+1 stays within maxradius.
                // Example: radius 2 with maxradius 4 tries 2, 3 and 4, and if 4 fails too, the
                // convex hull is buffered by 4. If radius+1 already exceeds maxradius, the hull is
                // buffered at the current radius.
                if (radius+1<= maxradius)
                {
                    resultGeometry = Buff(topologicalOperator, radius +1, maxradius);
                }
                else
                {
                    //使用凸包再进行缓冲
                    IGeometry convexHull = topologicalOperator.ConvexHull();
                    // The fallback buffers the convex hull, which encloses the whole original
                    // geometry. Its COM objects are released afterwards because only the buffer
                    // result is kept.
                    ITopologicalOperator hullTopologicalOperator = convexHull as ITopologicalOperator;
                    resultGeometry = hullTopologicalOperator.Buffer(radius);
                    if (hullTopologicalOperator != null && Marshal.IsComObject(hullTopologicalOperator)) Marshal.ReleaseComObject(hullTopologicalOperator);
                    if (convexHull != null && Marshal.IsComObject(convexHull)) Marshal.ReleaseComObject(convexHull);
                }
               
            }
            return resultGeometry;
        }
        /// <summary>
        /// 将目标要素设置为与原要素相同的Z值
        /// </summary>
        /// <param name="geometry"></param>
        /// <param name="sourceZ"></param>
        /// <param name="targetZ"></param>
        internal static void SameZ(ref IGeometry geometry, bool sourceZ, bool targetZ)
        {
            // When only the source has Z, the Z values are dropped before ZAware is turned off.
            // When only the target has Z, ZAware is switched on without setting any values. Equal
            // flags leave the geometry untouched.
            if (sourceZ && !targetZ)
            {
                
                IZAware zAware = geometry as IZAware;
                zAware.DropZs();
                zAware.ZAware = false;
                return;
            }
            else if (!sourceZ && targetZ)
            {
                IZAware zAware = geometry as IZAware;
                zAware.ZAware = true;
                return;
            }
            return;
        }
      
        /// <summary>
        /// 逐步增大半径递归获取缓冲区
        /// </summary>
        /// <param name="topologicalOperator"></param>
        /// <param name="radius"></param>
        /// <param name="maxradius"></param>
        /// <returns></returns>
        private static IGeometry Buff(ITopologicalOperator topologicalOperator, double radius, double maxradius)
        {
             IGeometry resultGeometry;
            try
            {
                resultGeometry = topologicalOperator.Buffer(radius);
               
            }
            catch (Exception)
            {
              // Same widening rule as the public Buff, applied to the operator passed in; each
              // recursion level is one unit wider than the one that called it.
              if (radius + 1 <= maxradius)
                {
                    resultGeometry = Buff(topologicalOperator, radius + 1, maxradius);
                }
              else
                {
                    //使用凸包再进行缓冲
                    IGeometry convexHull = topologicalOperator.ConvexHull();
                    ITopologicalOperator hullTopologicalOperator = convexHull as ITopologicalOperator;
                    resultGeometry = hullTopologicalOperator.Buffer(radius);
                    if (hullTopologicalOperator != null && Marshal.IsComObject(hullTopologicalOperator)) Marshal.ReleaseComObject(hullTopologicalOperator);
                    if (convexHull != null && Marshal.IsComObject(convexHull)) Marshal.ReleaseComObject(convexHull);
                }

            } 
            return resultGeometry;
        }
      
    }
}
