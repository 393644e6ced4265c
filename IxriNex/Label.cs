/*
 * Sets the label expression, and optionally the line spacing, of a feature layer's first
 * annotation class.
 */
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Display;


namespace IxriNex
{
    public class Label
    {
        /// <summary>
        /// 图层标注
        /// </summary>
        /// <param name="layer"></param>
        /// <param name="expression"></param>
        /// <param name="leading">符号间距</param>
        /// <param name="isExpressionSimple"></param>
        public static void SetLayerExpression(ILayer layer, string expression, double? leading = null, bool isExpressionSimple = true)
        {
            // A null layer is ignored; only a layer that casts to IGeoFeatureLayer reaches the
            // annotation properties below.
            if (layer == null) { return; }
            IAnnotateLayerProperties pAnnoProps;
            IElementCollection pEles, pEles2;
            (layer as IGeoFeatureLayer).AnnotationProperties.QueryItem(0, out pAnnoProps, out pEles, out pEles2);
            //为属性进行设置
            ILabelEngineLayerProperties pLabelEngLyrProps = (ILabelEngineLayerProperties)pAnnoProps;
            // Tells the label engine whether expression uses the simple field syntax or a scripted
            // form.
            pLabelEngLyrProps.IsExpressionSimple = isExpressionSimple;
            //表达式，可以直接使用字段名也可以用字段组合，相当于在arcmap中的表达式的书写规则是一样的
            pLabelEngLyrProps.Expression = expression;
            // Leading changes only when a value is given, and the label symbol must support
            // IFormattedTextSymbol.
            if (leading != null) { (pLabelEngLyrProps.Symbol as IFormattedTextSymbol).Leading = (double)leading; }
            

        }
    }
}
