/*
 * Locates and prepares the plugin's working files under the user's Personal folder: GetDocument
 * and mapViewPath create the folder chain on demand, and bdMapPath and geoJsonPath build file
 * paths inside it. ExportResource copies an embedded manifest resource out to disk. It compares
 * the file's last-write time with the build time from GetAssemblyBuildDate, so an existing file is
 * rewritten only when the assembly is newer or force is set. After writing, the file is stamped
 * with that build time, so the next comparison is equal and the rewrite is skipped.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using BaseGeoDataOnline.Properties;
using BaseGeoDataOnline.PUBLIC;
using Microsoft.Web.WebView2.Core;

namespace BaseGeoDataOnline.Helper
{
    /// <summary>
    /// 常用的路径快捷方法
    /// </summary>
    public class PathHelper
    {
        /// <summary>
        /// 导出嵌入资源到指定路径
        /// </summary>
        /// <param name="resourceName">资源名</param>
        /// <param name="filePath">完整路径及文件名</param>
        /// <returns></returns>
        public static bool ExportResource(string resourceName, string filePath, bool force = false)
        {
            // A missing resource yields null; then nothing is written and the result only reports
            // whether a file already exists at filePath.
            byte[] resourceBytes = GetResourceBytes(resourceName);
            if (resourceBytes != null)
            {
                // A missing file compares as DateTime.MinValue, so any build time counts as newer.
                var fileTime = File.Exists(filePath) ? File.GetLastWriteTime(filePath) : DateTime.MinValue;
                var resourceTime = GetAssemblyBuildDate(Assembly.GetExecutingAssembly());

                if (!File.Exists(filePath) || resourceTime > fileTime || force)
                {
                    File.WriteAllBytes(filePath, resourceBytes);
                    // Stamping the copy with the build time rather than the current time keeps
                    // resourceTime > fileTime false on later calls from the same build.
                    File.SetLastWriteTime(filePath, resourceTime);
                }
            }
            return File.Exists(filePath);
        }

        /// <summary>
        /// 获取嵌入资源的字节数组
        /// </summary>
        /// <param name="resourceName">资源名</param>
        /// <returns>字节数组</returns>
        private static byte[] GetResourceBytes(string resourceName)
        {
            using (Stream resourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
            {
                if (resourceStream == null) return null;

                byte[] bytes = new byte[resourceStream.Length];
                resourceStream.Read(bytes, 0, (int)resourceStream.Length);
                return bytes;
            }
        }

        /// <summary>
        /// 确定模块生成时间
        /// </summary>
        /// <param name="assembly">当前模块</param>
        /// <returns>模块生成时间</returns>
        private static DateTime GetAssemblyBuildDate(Assembly assembly)
        {
            AssemblyInformationalVersionAttribute informationalVersionAttribute =
                    assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>();
            if (informationalVersionAttribute?.InformationalVersion != null)
            {
                string informationalVersion = informationalVersionAttribute.InformationalVersion;

                // Looks for a "+build" marker followed by a timestamp in exactly the
                // yyyyMMddHHmmss form; a marker at index 0 is ignored because the test is > 0.
                int buildDateStart = informationalVersion.IndexOf("+build");
                if (buildDateStart > 0)
                {
                    informationalVersion = informationalVersion.Substring(buildDateStart + "+build".Length);
                    DateTime buildDate;
                    if (DateTime.TryParseExact(informationalVersion, "yyyyMMddHHmmss", null, System.Globalization.DateTimeStyles.None, out buildDate))
                    {
                        return buildDate;
                    }
                }
            }

            // Falls back to the assembly file's own last-write time when the attribute, the marker
            // or the timestamp is missing or fails to parse.
            return File.GetLastWriteTime(assembly.Location);
        }

        /// <summary>
        /// 取得插件文档路径
        /// </summary>
        private static string GetDocument()
        {
            string documentPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal)
                , "NORRODOR");
            if (!Directory.Exists(documentPath))
            {
                Directory.CreateDirectory(documentPath);
            }
            return documentPath;
        }

        public static string mapViewPath()
        {
            // Each call re-checks and creates both the document folder and MapWeb, so callers need
            // no setup order before asking for a path.
            string viewPath = GetDocument() + "\\MapWeb";
            if (!Directory.Exists(viewPath))
            {
                Directory.CreateDirectory(viewPath);
            }
            return viewPath;
        }

        public static string bdMapPath()
        {
            return mapViewPath() + "\\bdMap.html";
        }

        public static string geoJsonPath()
        {
            return mapViewPath() + "\\geoJson.json";
        }
    }
}
