// ArcMap's part, played by the stand-in: load the add-in from its manifest beside this program,
// update and press its toolbar button, then run the message loop until the panel's window closes.
using System;
using System.IO;
using System.Windows.Forms;
using ESRI.ArcGIS.ArcMapUI;

class Program
{
    [STAThread]
    static void Main()
    {
        var arcMap = new MxApplicationClass();
        arcMap.LoadAddIn(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config.esriaddinx"));
        if (arcMap.UpdateCommand("BaseGeoDataOnline_openBtn")) arcMap.ClickCommand("BaseGeoDataOnline_openBtn");
        Application.Run(Application.OpenForms[0]);
    }
}
