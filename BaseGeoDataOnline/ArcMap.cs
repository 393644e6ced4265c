/*
 * Gives the add-in shared access to the hosting ArcMap application and to views of it. Application
 * asks the add-in startup object for the host hook once and caches it in a static field. Document,
 * ThisApplication, DockableWindowManager and Events are each derived from that cached object by
 * casting, so they return null when the hook or the cast is unavailable.
 */
using ESRI.ArcGIS.Framework;

namespace BaseGeoDataOnline
{
   internal static  class ArcMap
    {
        private static IApplication s_app = null;
        public static IApplication Application
        {
            get
            {
                // The hook is only requested while the cache is null, so a null result is fetched
                // again on the next access.
                if (s_app == null)
                {
                    s_app = Internal.AddInStartupObject.GetHook<ESRI.ArcGIS.ArcMapUI.IMxApplication>() as IApplication;
                }

                return s_app;
            }
        }
        public static ESRI.ArcGIS.ArcMapUI.IMxDocument Document
        {
            get
            {
                if (Application != null)
                {
                    return Application.Document as ESRI.ArcGIS.ArcMapUI.IMxDocument;
                }
                return null;
            }
        }
        public static ESRI.ArcGIS.ArcMapUI.IMxApplication ThisApplication
        {
            get
            {
                return Application as ESRI.ArcGIS.ArcMapUI.IMxApplication;
            }
        }
        public static ESRI.ArcGIS.Framework.IDockableWindowManager DockableWindowManager
        {
            get
            {
                return Application as ESRI.ArcGIS.Framework.IDockableWindowManager;
            }
        }


        private static ESRI.ArcGIS.ArcMapUI.IDocumentEvents_Event s_docEvent;
        public static ESRI.ArcGIS.ArcMapUI.IDocumentEvents_Event Events
        {
            get
            {
                // This is cast again on every read, so the event source follows whatever
                // Application.Document currently returns.
                s_docEvent = Document as ESRI.ArcGIS.ArcMapUI.IDocumentEvents_Event;
                return s_docEvent;
            }
        }
    }
}
