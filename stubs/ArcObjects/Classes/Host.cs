// Stand-in for the ArcMap host, its add-in framework and the ArcCatalog browse dialog (ArcMap
// cannot be had here). The application loads an add-in from its manifest (Config.esriaddinx),
// initialises its startup object with itself as the hook, and creates its buttons and dockable
// windows by the ids and classes the manifest names. The browse dialog is a plain WinForms dialog
// that takes a path.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Catalog;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Framework;

namespace ESRI.ArcGIS.esriSystem
{
    public class UIDClass : UID
    {
        public object Value { get; set; }
    }
}

namespace ESRI.ArcGIS.Catalog
{
    public class GxFilterTablesAndFeatureClassesClass : IGxObjectFilter { }
    public class GxFilterFeatureClassesClass : IGxObjectFilter { }
    public class GxFilterTablesClass : IGxObjectFilter { }
    public class GxFilterRasterDatasetsClass : IGxObjectFilter { }
    public class GxFilterWorkspacesClass : IGxObjectFilter { }

    internal sealed class GxObjectClass : IGxObject, IEnumGxObject
    {
        bool _read;
        public GxObjectClass(string fullName) { FullName = fullName; }
        public string FullName { get; }
        public void Reset() { _read = false; }
        public IGxObject Next() { if (_read) return null; _read = true; return this; }
    }
}

namespace ESRI.ArcGIS.CatalogUI
{
    /// <summary>A dialog with the title, a box for the path, OK and Cancel.</summary>
    public class GxDialogClass : IGxDialog, IGxObjectFilterCollection
    {
        readonly List<IGxObjectFilter> _filters = new List<IGxObjectFilter>();
        public bool AllowMultiSelect { get; set; }
        public string Title { get; set; }
        public IGxObjectFilter ObjectFilter { get; set; }
        public string Name { get; set; } = "";
        public IGxObject FinalLocation { get; private set; }
        /// <summary>
        /// In this stub the filters are stored, but neither they nor ObjectFilter are ever
        /// consulted; the ArcCatalog dialog lists only the items that pass them.
        /// </summary>
        public void AddFilter(IGxObjectFilter filter, bool isDefault) { _filters.Add(filter); }

        /// <summary>
        /// Here parentWindow and AllowMultiSelect are ignored, and any typed text becomes one
        /// object, whether or not it exists. The ArcCatalog dialog only lets the user pick existing
        /// items, and several of them when AllowMultiSelect is true.
        /// </summary>
        public bool DoModalOpen(int parentWindow, out IEnumGxObject Selection)
        {
            string path = Ask("");
            Selection = path == null ? null : new GxObjectClass(path);
            return path != null;
        }
        public bool DoModalSave(int parentWindow)
        {
            string path = Ask(Name);
            if (path == null) return false;
            FinalLocation = new GxObjectClass(System.IO.Path.GetDirectoryName(path));
            Name = System.IO.Path.GetFileName(path);
            return true;
        }

        string Ask(string initial)
        {
            using (var form = new Form { Text = Title, Width = 520, Height = 130, StartPosition = FormStartPosition.CenterScreen, FormBorderStyle = FormBorderStyle.FixedDialog })
            {
                var box = new TextBox { Text = initial, Left = 10, Top = 12, Width = 480 };
                var ok = new Button { Text = "确定", DialogResult = DialogResult.OK, Left = 320, Top = 45 };
                var cancel = new Button { Text = "取消", DialogResult = DialogResult.Cancel, Left = 410, Top = 45 };
                form.Controls.AddRange(new Control[] { box, ok, cancel });
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                return form.ShowDialog() == DialogResult.OK && box.Text.Trim() != "" ? box.Text.Trim() : null;
            }
        }
    }
}

namespace ESRI.ArcGIS.Desktop.AddIns
{
    public abstract class AddInEntryPoint
    {
        protected virtual bool Initialize(object hook) => true;
        /// <summary>
        /// Nothing in this stub can reach Shutdown, as there is no host wrapper for it; ArcMap
        /// calls it when the add-in is unloaded.
        /// </summary>
        protected virtual void Shutdown() { }
        internal bool HostInitialize(object hook) => Initialize(hook);
    }

    public abstract class Button
    {
        public bool Enabled { get; set; } = true;
        protected virtual void OnClick() { }
        protected virtual void OnUpdate() { }
        internal void HostClick() => OnClick();
        internal void HostUpdate() => OnUpdate();
    }

    public abstract class DockableWindow : IDisposable
    {
        protected object Hook { get; private set; }
        protected virtual IntPtr OnCreateChild() => IntPtr.Zero;
        protected virtual void Dispose(bool disposing) { }
        public void Dispose() { Dispose(true); }
        internal IntPtr HostCreate(object hook) { Hook = hook; return OnCreateChild(); }
    }
}

namespace ESRI.ArcGIS.ArcMapUI
{
    public class MxDocumentClass : IDocument, IMxDocument, IDocumentEvents_Event
    {
        public IMap FocusMap { get; set; } = new MapClass();
    }

    /// <summary>The ArcMap application: its document, its add-ins' commands and dockable windows.</summary>
    public class MxApplicationClass : IApplication, IMxApplication, IDockableWindowManager
    {
        readonly Dictionary<string, string> _classes = new Dictionary<string, string>();
        readonly Dictionary<string, XElement> _windows = new Dictionary<string, XElement>();
        Assembly _assembly;
        readonly Dictionary<string, object> _created = new Dictionary<string, object>();
        public IDocument Document { get; } = new MxDocumentClass();

        /// <summary>Reads the manifest, loads its library beside it and starts the add-in with this application as the hook.</summary>
        public void LoadAddIn(string manifestPath)
        {
            var root = XDocument.Load(manifestPath).Root;
            var addIn = root.Descendants().First(e => e.Name.LocalName == "AddIn");
            var assembly = _assembly = Assembly.LoadFrom(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(manifestPath)), (string)addIn.Attribute("library")));
            string ns = (string)addIn.Attribute("namespace");
            foreach (var element in addIn.Descendants().Where(e => e.Name.LocalName == "Button" && e.Attribute("class") != null || e.Name.LocalName == "DockableWindow"))
            {
                _classes[(string)element.Attribute("id")] = ns + "." + (string)element.Attribute("class");
                if (element.Name.LocalName == "DockableWindow") _windows[(string)element.Attribute("id")] = element;
            }
            Type[] types;
            try { types = assembly.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
            foreach (var type in types.Where(t => !t.IsAbstract && t.IsSubclassOf(typeof(Desktop.AddIns.AddInEntryPoint))))
                ((Desktop.AddIns.AddInEntryPoint)Activator.CreateInstance(type, true)).HostInitialize(this);
        }

        object Create(string id)
        {
            if (!_created.TryGetValue(id, out var item)) _created[id] = item = Activator.CreateInstance(_assembly.GetType(_classes[id], true), true);
            return item;
        }
        /// <summary>Asks a button to update itself, as ArcMap does on idle, and tells whether it is enabled.</summary>
        public bool UpdateCommand(string id)
        {
            var button = (Desktop.AddIns.Button)Create(id);
            button.HostUpdate();
            return button.Enabled;
        }
        public void ClickCommand(string id) { ((Desktop.AddIns.Button)Create(id)).HostClick(); }

        public IDockableWindow GetDockableWindow(UID dockWindowID)
        {
            string id = Convert.ToString(dockWindowID.Value);
            return _classes.ContainsKey(id) ? new DockableWindowSite(this, (Desktop.AddIns.DockableWindow)Create(id), _windows[id]) : null;
        }

        /// <summary>Shows a dockable window's control in a plain form captioned and sized from the manifest; closing the form hides the window.</summary>
        sealed class DockableWindowSite : IDockableWindow
        {
            readonly MxApplicationClass _app; readonly Desktop.AddIns.DockableWindow _window; readonly XElement _element;
            public DockableWindowSite(MxApplicationClass app, Desktop.AddIns.DockableWindow window, XElement element) { _app = app; _window = window; _element = element; }
            public bool IsVisible() => _app._forms.TryGetValue(_window, out var form) && form.Visible;
            public void Show(bool Show)
            {
                _app._forms.TryGetValue(_window, out var form);
                if (!Show) { form?.Hide(); return; }
                if (form == null)
                {
                    if (!_app._children.TryGetValue(_window, out var child))
                        (_app._children[_window] = child = Control.FromHandle(_window.HostCreate(_app))).Dock = DockStyle.Fill;
                    // Only the width and height of the initial placement are read, and the form
                    // floats on its own; ArcMap docks the window where the placement's other
                    // attributes say.
                    var placement = _element.Elements().First(e => e.Name.LocalName == "InitialPlacement");
                    form = _app._forms[_window] = new Form { Text = (string)_element.Attribute("caption"), Width = (int)placement.Attribute("width"), Height = (int)placement.Attribute("height") };
                    form.Controls.Add(child);
                    // The control outlives the form, so the button can show it again in a new one.
                    form.FormClosing += (sender, e) => { form.Controls.Remove(child); _app._forms.Remove(_window); };
                }
                form.Show();
            }
        }
        readonly Dictionary<Desktop.AddIns.DockableWindow, Control> _children = new Dictionary<Desktop.AddIns.DockableWindow, Control>();
        readonly Dictionary<Desktop.AddIns.DockableWindow, Form> _forms = new Dictionary<Desktop.AddIns.DockableWindow, Form>();
    }
}
