/*
 * Static helpers around ArcGIS workspaces. A data path is mapped to its workspace path by the
 * extensions of its parent and grandparent folders: .gdb and .mdb mark a geodatabase, and anything
 * else means the containing folder. A workspace path is opened or created with a factory chosen by
 * its extension: .gdb, .mdb, or otherwise shapefile. StartEdit and EndEdit each resolve the
 * workspace again from the data path and bracket an edit session on it. Most methods turn failures
 * into empty, null, UnKnow or false results, while StartEdit throws instead.
 */
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.CatalogUI;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using System;
using System.Data.OleDb;
using System.IO;
using System.Runtime.InteropServices;

namespace IxriNex
{
	public class WorkSpace
	{
        /// <summary>
        /// 获取数据的工作空间
        /// </summary>
        /// <param name="fcPath">数据的全路径</param>
        /// <returns>数据的工作空间</returns>
        public static string GetWorkPathByDataPath(string fcPath)
        {
            // An empty or null path yields an empty string, while any exception during path
            // parsing yields null, so callers can tell the two apart.
            if (string.IsNullOrEmpty(fcPath))
            {
                return "";
            }
            try
            {
                // A file at a drive root, e.g. "C:\a.shp", has no grandparent: GetDirectoryName("C:\")
                // is null, so its extension stays null and the folder is taken.
                string parentPath = Path.GetDirectoryName(fcPath);
                string parentParentPath = Path.GetDirectoryName(parentPath);
                string dataSetName = Path.GetFileName(parentPath);
                string dataName = Path.GetFileName(fcPath);
                string extension = Path.GetExtension(dataName).ToLower();
                string extension_Parent = Path.GetExtension(parentPath).ToLower();
                string extension_ParentParent = Path.GetExtension(parentParentPath)?.ToLower();
                // A .gdb or .mdb parent wins over the grandparent, and the comparison ignores
                // case. For example, D:\d.gdb\fc gives D:\d.gdb, D:\d.gdb\roads\fc gives D:\d.gdb
                // through the grandparent, and D:\shp\a.shp gives D:\shp.
                if (extension_Parent == ".gdb")
                {
                    return parentPath;
                }
                else if (extension_Parent == ".mdb")
                {
                    return parentPath;
                }
                else if (extension_ParentParent == ".gdb")
                {
                    return parentParentPath;
                }
                else if (extension_ParentParent == ".mdb")
                {
                    return parentParentPath;
                }
                else
                {
                    return parentPath;
                }
            }
            catch
            {
                return null;
            }

        }

        /// <summary>
        /// 获取数据的工作空间
        /// </summary>
        /// <param name="fcPath">输入路径</param>
        /// <param name="dataSetName">工作数据集名字</param>
        /// <param name="dataName">数据名字</param>
        /// <param name="type">工作空间类型</param>
        /// <returns>工作空间路径</returns>
        public static string GetWorkPathByDataPath(string fcPath, out string dataSetName, out string dataName, out WorkSpaceType type)
        {
            // Unlike the one-argument overload, file tests come first. A .dbf or .shp name, or a
            // parent ending in .xls, is a File workspace in its containing folder, which for .xls
            // is the workbook path itself. These checks run before any geodatabase test, and every
            // branch, including the catch, assigns all three out values.
            if (string.IsNullOrEmpty(fcPath))
            {
                dataSetName = string.Empty;
                type = WorkSpaceType.UnKnow;
                dataName = string.Empty;
                return "";
            }
            try
            {
                string parentPath = Path.GetDirectoryName(fcPath);
                string parentParentPath = Path.GetDirectoryName(parentPath);
                string parentName = Path.GetFileName(parentPath);
                dataName = Path.GetFileName(fcPath);
                string extension = Path.GetExtension(dataName).ToLower();
                string extension_Parent = Path.GetExtension(parentPath).ToLower();
                string extension_ParentParent = Path.GetExtension(parentParentPath)?.ToLower();
                if (extension == ".dbf")
                {
                    dataSetName = string.Empty;
                    type = WorkSpaceType.File;
                    return parentPath;
                }
                else if (extension_Parent == ".xls")
                {
                    dataSetName = string.Empty;
                    type = WorkSpaceType.File;
                    return parentPath;
                }
                else if (extension == ".shp")
                {
                    dataSetName = string.Empty;
                    type = WorkSpaceType.File;
                    return parentPath;
                }
                else if (extension_Parent == ".gdb")
                {
                    dataSetName = string.Empty;
                    type = WorkSpaceType.Gdb;
                    return parentPath;
                }
                else if (extension_Parent == ".mdb")
                {
                    dataSetName = string.Empty;
                    type = WorkSpaceType.Mdb;
                    return parentPath;
                }
                else if (extension_ParentParent == ".gdb")
                {
                    // For example, D:\d.gdb\roads\line returns D:\d.gdb with dataSetName roads and
                    // type Gdb, while a feature class directly inside the geodatabase gets an
                    // empty dataSetName.
                    dataSetName = parentName;
                    type = WorkSpaceType.Gdb;
                    return parentParentPath;
                }
                else if (extension_ParentParent == ".mdb")
                {
                    dataSetName = parentName;
                    type = WorkSpaceType.Mdb;
                    return parentParentPath;
                }
                else
                {
                    // Any other path, such as a plain folder of files, is treated as a File
                    // workspace in its containing folder.
                    dataSetName = string.Empty;
                    type = WorkSpaceType.File;
                    return parentPath;
                }
            }
            catch
            {
                // Out values are reset to empty and UnKnow, overwriting dataName even if it was
                // already set.
                dataSetName = string.Empty;
                type = WorkSpaceType.UnKnow;
                dataName = string.Empty;
                return null;
            }
        }

        /// <summary>
        /// 根据工作空间路径获取工作FeatureWorkspace
        /// </summary>
        /// <param name="workSpacePath">工作空间路径</param>
        public static IFeatureWorkspace GetFeatureWorkspaceByPath(string workSpacePath)
        {
            try
            {
                // A failure to open, or a workspace without IFeatureWorkspace (where the as cast
                // gives null), yields null.
                IWorkspace workspace = WorkSpace.GetWorkspaceByPath(workSpacePath);
                if (workspace == null)
                {
                    return null;
                }
                else
                {
                    return workspace as IFeatureWorkspace;
                }
            }
            catch
            {
                return null;
            }

        }

        /// <summary>
        /// 根据工作空间路径获取工作空间
        /// </summary>
        /// <param name="workSpacePath">工作空间路径</param>
        public static IWorkspace GetWorkspaceByPath(string workSpacePath)
            {
                try
                {
                    Type type = null;
                    // The factory depends only on the extension, so a folder path or any unknown
                    // extension opens as a shapefile workspace. A null path makes GetExtension
                    // return null and ToLower throw, so the method returns null.
                    string extension = Path.GetExtension(workSpacePath).ToLower();
                    if (extension == ".gdb")
                    {
                        type = typeof(ESRI.ArcGIS.DataSourcesGDB.FileGDBWorkspaceFactoryClass);
                    }
                    else if (extension == ".mdb")
                    {
                        type = typeof(ESRI.ArcGIS.DataSourcesGDB.AccessWorkspaceFactoryClass);
                    }
                    else
                    {
                        type = typeof(ESRI.ArcGIS.DataSourcesFile.ShapefileWorkspaceFactoryClass);
                    }
                    // A missing or unreadable workspace makes OpenFromFile throw, and the method
                    // returns null.
                    IWorkspaceFactory workspaceFactory = (IWorkspaceFactory)Activator.CreateInstance(type);
                    return workspaceFactory.OpenFromFile(workSpacePath, 0);
                }
                catch
                {
                    return null;
                }

            }

        /// <summary>
        /// 根据工作空间路径获取工作空间
        /// </summary>
        /// <param name="workSpacePath">工作空间路径</param>
        public static IWorkspace GetWorkspaceByPath(string workSpacePath, out WorkSpaceType type)
        {
            try
            {
                // Uses the same factory choice as the one-argument overload and also reports the
                // type. The catch overwrites type with UnKnow when opening fails, even for a .gdb
                // or .mdb path.
                Type tp = null;
                string extension = Path.GetExtension(workSpacePath).ToLower();
                if (extension == ".gdb")
                {
                    tp = typeof(ESRI.ArcGIS.DataSourcesGDB.FileGDBWorkspaceFactoryClass);
                    type = WorkSpaceType.Gdb;
                }
                else if (extension == ".mdb")
                {
                    tp = typeof(ESRI.ArcGIS.DataSourcesGDB.AccessWorkspaceFactoryClass);
                    type = WorkSpaceType.Mdb;
                }
                else
                {
                    tp = typeof(ESRI.ArcGIS.DataSourcesFile.ShapefileWorkspaceFactoryClass);
                    type = WorkSpaceType.File;
                }
                IWorkspaceFactory workspaceFactory = (IWorkspaceFactory)Activator.CreateInstance(tp);
                return workspaceFactory.OpenFromFile(workSpacePath, 0);
            }
            catch
            {
                type = WorkSpaceType.UnKnow;
                return null;
            }
        }

        /// <summary>
        /// 获取工作空间类型
        /// </summary>
        public static WorkSpaceType GetWorkspaceType(string workSpacePath)
        {
            try
            {
                WorkSpaceType type;
                // Only the extension is examined and nothing is opened or checked on disk, so a
                // nonexistent D:\x.gdb still gives Gdb; a null path ends in the catch and gives
                // UnKnow.
                string extension = Path.GetExtension(workSpacePath).ToLower();
                if (extension == ".gdb")
                {
                    type = WorkSpaceType.Gdb;
                }
                else if (extension == ".mdb")
                {
                    type = WorkSpaceType.Mdb;
                }
                else
                {
                    type = WorkSpaceType.File;
                }
                return type;
            }
            catch
            {
                WorkSpaceType type = WorkSpaceType.UnKnow;
                return type;
            }
        }

        /// <summary>
        /// 检查工作空间是否已存在
        /// </summary>
        /// <param name="workSpacePath">工作空间路径</param>
        public static bool CheckIsExistWorkSpace(string workSpacePath)
        {
            // Existence means the path opens as a feature workspace; the opened COM object is
            // released at once so the check keeps no reference to it.
            IFeatureWorkspace workspace = WorkSpace.GetFeatureWorkspaceByPath(workSpacePath);
            if (workspace!=null)
            {
                if (workspace != null && Marshal.IsComObject(workspace)) Marshal.ReleaseComObject(workspace);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 创建工作空间，如果存在则直接返回
        /// </summary>
        /// <param name="workSpacePath">工作空间路径</param>
        /// <param name="msg">过程信息</param>
		public static bool CreateWorkspace(string workSpacePath,out string msg,out IFeatureWorkspace featureWorkspace)
		{
			try
			{
				// An existing workspace is handed back as is, with true and a message saying no
				// creation was needed.
				featureWorkspace = WorkSpace.GetFeatureWorkspaceByPath(workSpacePath);
				if (featureWorkspace != null)
				{
					msg = "工作空间已存在，无需创建";
					return true;
				}
                // The path must contain a separator; without one, Substring(0, -1) throws and the
                // method returns false. Example: "D:\out\r.gdb" gives folder "D:\out" and name
                // "r.gdb".
                int index= workSpacePath.LastIndexOfAny(new[] { '\\', '/' });
                string directoryPath = workSpacePath.Substring(0, index);
                string fileName = workSpacePath.Substring(index+1);
                // A missing parent folder is created before the factory is asked to create the
                // workspace in it.
                if (Directory.Exists(directoryPath)==false)
                {
                    Directory.CreateDirectory(directoryPath);
                }
				Type type = null;
                string extension = Path.GetExtension(fileName).ToLower();
                if (extension == ".gdb")
                {
                    type = typeof(ESRI.ArcGIS.DataSourcesGDB.FileGDBWorkspaceFactoryClass);
                }
                else if(extension == ".mdb")
                {
                    type = typeof(ESRI.ArcGIS.DataSourcesGDB.AccessWorkspaceFactoryClass);
                }
                else
                {
                    type = typeof(ESRI.ArcGIS.DataSourcesFile.ShapefileWorkspaceFactoryClass);
                }
				IWorkspaceFactory workspaceFactory = (IWorkspaceFactory)Activator.CreateInstance(type);
				// Create takes the parent folder and the workspace name and returns a name object,
				// which is opened to get the new workspace.
				IName name = (IName)workspaceFactory.Create(directoryPath, fileName, null, 0);
				IWorkspace workspace = (IWorkspace)name.Open();
				featureWorkspace = (IFeatureWorkspace)workspace;
				if (featureWorkspace != null)
				{
					msg = "工作空间创建成功";
					return true;
				}
				msg = "工作空间创建失败";
				return false;
			}
			catch (Exception e)
			{
				// Any failure, such as a path without a separator or a factory error, returns
				// false with a null workspace and the exception message and stack trace in msg.
				featureWorkspace = null;
				msg = "工作空间创建失败：" + e.Message + "\r\n" + e.StackTrace;
                return false;
			}
		}

        /// <summary>
        /// 开始编辑
        /// </summary>
        /// <param name="dataPath">数据全路径</param>
        public static void StartEdit(string dataPath)
        {
            try
            {
                // The workspace is found from the data path through GetWorkPathByDataPath; then an
                // edit session with undo/redo is started, followed by an edit operation, in that
                // order.
                IWorkspaceEdit workspaceEdit = WorkSpace.GetWorkspaceByPath(WorkSpace.GetWorkPathByDataPath(dataPath)) as IWorkspaceEdit;
                workspaceEdit.StartEditing(true);
                workspaceEdit.StartEditOperation();
            }
            catch
            {
                // Any failure, including a path that does not open or a workspace without
                // IWorkspaceEdit (where the as cast gives null), is replaced by an exception with
                // a fixed message.
                throw new Exception("图层开始编辑失败！");
            }
        }

        /// <summary>
        /// 停止编辑
        /// </summary>
        /// <param name="dataPath">数据全路径</param>
        /// <param name="save">是否保留编辑</param>
        public static bool EndEdit(string dataPath,out string msg,bool save = true)
        {
            try
            {
                // The workspace is resolved again from the data path, so this call should get a
                // path in the same workspace that StartEdit used.
                IWorkspaceEdit workspaceEdit = WorkSpace.GetWorkspaceByPath(WorkSpace.GetWorkPathByDataPath(dataPath)) as IWorkspaceEdit;
                // Steps run in the reverse order of StartEdit: the operation, if still open, is
                // closed before the session.
                if ((workspaceEdit as IWorkspaceEdit2)?.IsInEditOperation != false) workspaceEdit.StopEditOperation();
                workspaceEdit.StopEditing(save);
                // save only picks the success message; the method returns true in either case.
                if (save)
                {
                    msg = "保存编辑成功";
                }
                else
                {
                    msg = "停止编辑成功";
                }
                return true;
            }
            catch(Exception e)
            {
                if (save)
                {
                    msg = "保存编辑失败：" + e.Message + "\r\n" + e.StackTrace;
                    string msg_temp;
                    // After a failed save, the session is ended without saving so the workspace is
                    // not left in edit mode; an operation already stopped is not stopped again. The
                    // inner call passes save=false, whose catch never recurses, so at most one extra
                    // call runs; its message is appended to msg.
                    WorkSpace.EndEdit(dataPath,out msg_temp,false);//停止编辑不保存
                    msg += "\r\n" + msg_temp;
                    return false;
                }
                else
                {
                    // Without save there is no retry, and the failure is only reported in msg.
                    msg = "停止编辑失败：" + e.Message + "\r\n" + e.StackTrace;
                    return false;
                }
            }

        }

		/// <summary>
		/// UnKnow is what the path and open helpers report when a path is empty or an exception is
		/// caught.
		/// </summary>
		public enum WorkSpaceType
		{
			/// <summary>
			/// 文件型
			/// </summary>
			File,
			/// <summary>
			/// 几何数据库
			/// </summary>
			Gdb,
			/// <summary>
			/// 个人几何数据库
			/// </summary>
			Mdb,
			/// <summary>
			/// 未知
			/// </summary>
			UnKnow
		}
	}
}
