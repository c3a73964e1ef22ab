// Stand-in for the desktop host program: not the host itself, only what a plug-in needs of it.
// It loads a plug-in assembly, creates its IPlugin class with a proxy, lists the selected topics
// with the plug-in's context-menu entry, and on a click hands the plug-in the user, the library
// and the selected topic ids.
//
// Usage: PluginHost.exe <plug-in.dll> <library file> <user> <password> <topic id>... [--click]
// (--click chooses the entry once the window shows).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BelbedorExtensibility;

namespace PluginHost
{
    internal class HostForm : Form
    {
        private readonly AitApplicationProxy _proxy = new AitApplicationProxy();
        private readonly ListBox _objects = new ListBox { Dock = DockStyle.Fill, SelectionMode = SelectionMode.MultiExtended };
        private readonly Label _status = new Label { Dock = DockStyle.Bottom, Height = 40 };
        private readonly ContextMenuStrip _menu = new ContextMenuStrip();
        private readonly BelbedorEventArgs _library;

        public HostForm(string pluginPath, BelbedorEventArgs library)
        {
            _library = library;
            Text = "Plug-in host - " + library.LibraryName;
            Width = 480;
            Height = 320;
            foreach (int objectId in library.SelectedObjectIDs)
            {
                _objects.Items.Add(objectId);
            }
            for (int i = 0; i < _objects.Items.Count; i++)
            {
                _objects.SetSelected(i, true);
            }
            _objects.ContextMenuStrip = _menu;
            Controls.Add(_objects);
            Controls.Add(_status);

            _proxy.Changed += (sender, e) => ShowStatus();
            foreach (Type pluginType in Assembly.LoadFrom(pluginPath).GetTypes().Where(t => typeof(IPlugin).IsAssignableFrom(t) && !t.IsAbstract))
            {
                Activator.CreateInstance(pluginType, _proxy);
            }
            _menu.Opening += (sender, e) => FillMenu();
            FillMenu();
        }

        public void ClickEntry(int index)
        {
            FillMenu();
            _menu.Items[index].PerformClick();
        }

        private void FillMenu()
        {
            _menu.Items.Clear();
            foreach (ContextMenuAddArgs entry in _proxy.ContextMenuEntries)
            {
                ContextMenuAddArgs chosen = entry;
                var item = new ToolStripMenuItem(entry.PluginName, entry.IconImage);
                item.Enabled = _objects.SelectedItems.Count >= entry.SelectedObjectsMin;
                item.Click += (sender, e) => chosen.OnClick(this, Selection());
                _menu.Items.Add(item);
            }
        }

        private BelbedorEventArgs Selection()
        {
            return new BelbedorEventArgs
            {
                Username = _library.Username,
                Password = _library.Password,
                LibraryName = _library.LibraryName,
                LibraryPath = _library.LibraryPath,
                SelectedObjectIDs = _objects.SelectedItems.Cast<int>().ToList()
            };
        }

        private void ShowStatus()
        {
            _status.Text = string.Join(Environment.NewLine, _proxy.ContextMenuEntries.Select(e =>
                string.Format("Entry: {0} (at least {1} of {2})", e.PluginName, e.SelectedObjectsMin, string.Join(", ", e.SelectedObjectsTypes ?? new ObjectType[0])))
                .Concat(new[] { string.Format("Refreshed: {0} folder(s); objects {1}", _proxy.LibraryRefreshes.Count, string.Join(", ", _proxy.ObjectRefreshes.Select(r => r.ObjectID))) }));
        }

        [STAThread]
        private static int Main(string[] args)
        {
            List<string> arguments = args.Where(a => a != "--click").ToList();
            if (arguments.Count < 5)
            {
                Console.Error.WriteLine("Usage: PluginHost.exe <plug-in.dll> <library file> <user> <password> <topic id>... [--click]");
                return 2;
            }
            var library = new BelbedorEventArgs
            {
                LibraryPath = Path.GetFullPath(arguments[1]),
                LibraryName = Path.GetFileNameWithoutExtension(arguments[1]),
                Username = arguments[2],
                Password = arguments[3],
                SelectedObjectIDs = arguments.Skip(4).Select(int.Parse).ToList()
            };
            Application.EnableVisualStyles();
            var form = new HostForm(Path.GetFullPath(arguments[0]), library);
            if (args.Contains("--click"))
            {
                form.Shown += (sender, e) => form.BeginInvoke(new Action(() => form.ClickEntry(0)));
            }
            Application.Run(form);
            return 0;
        }
    }
}
