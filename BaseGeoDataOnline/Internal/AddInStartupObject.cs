using ESRI.ArcGIS.Desktop.AddIns;

namespace BaseGeoDataOnline.Internal
{
    /// <summary>
    /// The add-in's startup object: ArcMap initialises it with the application as the hook, which
    /// ArcMap.Application then reads through GetHook.
    /// </summary>
    internal sealed class AddInStartupObject : AddInEntryPoint
    {
        private static object s_hook;

        protected override bool Initialize(object hook)
        {
            s_hook = hook;
            return true;
        }

        protected override void Shutdown()
        {
            s_hook = null;
        }

        internal static T GetHook<T>() where T : class
        {
            return s_hook as T;
        }
    }
}
