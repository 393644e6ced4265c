/*
 * A toolbar button that shows the add-in's dockable window when clicked, and is enabled only while
 * the host application is available.
 */
using ESRI.ArcGIS.Desktop.AddIns;

namespace BaseGeoDataOnline
{
    public class openBtn : ESRI.ArcGIS.Desktop.AddIns.Button
    {
        public openBtn()
        {
        }

        protected override void OnClick()
        {
            ESRI.ArcGIS.esriSystem.UID uid = new ESRI.ArcGIS.esriSystem.UIDClass();
            uid.Value = ThisAddIn.IDs.window;
            ESRI.ArcGIS.Framework.IDockableWindow window = ArcMap.DockableWindowManager.GetDockableWindow(uid);
            // Show is skipped when the window is already visible, so a repeated click leaves it
            // open.
            if (!window.IsVisible()) { window.Show(true); }
        }
        protected override void OnUpdate()
        {
            Enabled = ArcMap.Application != null;

        }
    }

}
