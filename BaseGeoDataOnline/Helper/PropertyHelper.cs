/*
 * Reflection helpers that read a public property value by name and list the visible property names
 * of an object's runtime type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace BaseGeoDataOnline.Helper
{
    /// <summary>
    /// 属性帮助类
    /// </summary>
    public class PropertyHelper
    {
        /// <summary>
        /// 获取指定实体类指定属性值
        /// </summary>
        /// <param name="obj">实体类</param>
        /// <param name="propertyName">属性名</param>
        /// <returns>属性值</returns>
        public static Object GetPropertyByName(object obj, string propertyName)
        {
            // An unknown name returns DBNull.Value rather than null, so callers can tell a missing
            // property from one whose value is null; a null obj throws here.
            PropertyInfo property = obj.GetType().GetProperty(propertyName);
            Object objPropertyValue = DBNull.Value;
            if (property != null)
            {
                objPropertyValue = property.GetValue(obj);
            }
            return objPropertyValue;
        }

        /// <summary>
        /// 获取实体类中的属性名集合
        /// </summary>
        /// <param name="obj">实体类</param>
        /// <returns>属性名集合</returns>
        public static List<string> GetPropertyNames(object obj)
        {
            List<string> propertieNames = new List<string>();
            // 使用反射获取对象的属性
            PropertyInfo[] properties = obj.GetType().GetProperties();
            foreach (PropertyInfo property in properties)
            {
                var attribute = property.GetCustomAttribute<BrowsableAttribute>();
                // Properties without a Browsable attribute are included; only those marked
                // Browsable(false) are skipped.
                if (attribute == null || attribute.Browsable)
                    propertieNames.Add(property.Name);
            }
            return propertieNames;
        }
    }
}
