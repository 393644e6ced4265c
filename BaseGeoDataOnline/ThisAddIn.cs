/*
 * Holds the add-in's fixed descriptive strings and the identifiers of its button and dockable
 * window, plus an extension that wraps an identifier string in a UID.
 */
using System;
using ESRI.ArcGIS.Desktop.AddIns;

namespace BaseGeoDataOnline
{
    internal static class ThisAddIn
{
    internal static string Name => "BaseGeoDataOnline";
    internal static string AddInID => "{e6e9372f-c7b6-4bb7-a60b-b280e531cf58}";
    internal static string Company => "";
    internal static string Version => "1.0";
    internal static string Description => "Help to get Basic Geo Data Online";
    internal static string Author => "Jane Roe";
    internal static string Date => "2024/1/11";

    /// <summary>
    /// As an extension method, it lets any identifier string, such as one from IDs, be passed where
    /// ArcObjects expects a UID.
    /// </summary>
    internal static ESRI.ArcGIS.esriSystem.UID ToUID(this string id)
    {
        ESRI.ArcGIS.esriSystem.UID u = new ESRI.ArcGIS.esriSystem.UIDClass
        {
            Value = id
        };
        return u;
    }

    internal class IDs
    {
        internal static string openBtn => "BaseGeoDataOnline_openBtn";
        internal static string window => "BaseGeoDataOnline_window";
    }
}

}
