// Stand-in for the desktop host's plug-in API (BelbedorExtensibility): only the members the
// SyncHeadings plug-in calls, plus the open library's connection that the host hands a plug-in.
// The host itself is not rebuilt: AitApplicationProxy records what a plug-in asks of it.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace BelbedorExtensibility
{
    /// <summary>
    /// Marks a plug-in class; the host creates it with an AitApplicationProxy.
    /// </summary>
    public interface IPlugin
    {
    }

    public enum ObjectType
    {
        SoftContentItem
    }

    public delegate void ContextMenuClickHandler(object sender, BelbedorEventArgs e);

    /// <summary>
    /// An entry a plug-in adds to the context menu of the host's objects.
    /// </summary>
    public class ContextMenuAddArgs
    {
        public string PluginName { get; set; }
        public Image IconImage { get; set; }
        public int SelectedObjectsMin { get; set; }
        public ObjectType[] SelectedObjectsTypes { get; set; }
        public ContextMenuClickHandler OnClick { get; set; }
    }

    /// <summary>
    /// What the host hands a plug-in on a click: the logged-in user, the open library and the
    /// selected objects. A Jet library is a file (LibraryPath); a SQL Server library names its
    /// server and database.
    /// </summary>
    public class BelbedorEventArgs : EventArgs
    {
        public BelbedorEventArgs()
        {
            SelectedObjectIDs = new List<int>();
        }

        public string Username { get; set; }
        public string Password { get; set; }
        public string LibraryName { get; set; }
        public string LibraryPath { get; set; }
        public string SqlServer { get; set; }
        public string SqlDatabase { get; set; }
        public List<int> SelectedObjectIDs { get; set; }
    }

    public enum LibraryRefreshType
    {
        Folder
    }

    public class LibraryRefreshArgs
    {
        public LibraryRefreshType Type { get; set; }
    }

    public enum RefreshType
    {
        Properties
    }

    public class ObjectRefreshArgs
    {
        public int ObjectID { get; set; }
        public RefreshType Reason { get; set; }
    }

    /// <summary>
    /// The host's side of a plug-in: it keeps the context-menu entries added and the refreshes
    /// asked for, and raises an event for each.
    /// </summary>
    public class AitApplicationProxy
    {
        public AitApplicationProxy()
        {
            ContextMenuEntries = new List<ContextMenuAddArgs>();
            LibraryRefreshes = new List<LibraryRefreshArgs>();
            ObjectRefreshes = new List<ObjectRefreshArgs>();
        }

        public event EventHandler Changed;

        public List<ContextMenuAddArgs> ContextMenuEntries { get; private set; }
        public List<LibraryRefreshArgs> LibraryRefreshes { get; private set; }
        public List<ObjectRefreshArgs> ObjectRefreshes { get; private set; }

        public void AddPluginToObjectContextMenu(ContextMenuAddArgs args)
        {
            ContextMenuEntries.Add(args);
            OnChanged();
        }

        public void RefreshLibrary(LibraryRefreshArgs args)
        {
            LibraryRefreshes.Add(args);
            OnChanged();
        }

        public void RefreshObject(ObjectRefreshArgs args)
        {
            ObjectRefreshes.Add(args);
            OnChanged();
        }

        private void OnChanged()
        {
            if (Changed != null)
            {
                Changed(this, EventArgs.Empty);
            }
        }
    }
}
