/*
 * Registers a context-menu entry with the host application and runs the heading sync dialog when
 * it is clicked. The constructor reads the plugin name, icon and minimum selection count, logging
 * each read. It then hands the menu definition and its click callback to the proxy, and any
 * failure there is logged as fatal and rethrown. On a confirmed dialog, the click handler
 * refreshes the library folder and then each selected object. The config and logger are created
 * once and shared by every later click.
 */
using Belbedor.API.Configuration;
using BelbedorExtensibility;
using PluginLogger;
using System;
using System.Drawing;
using System.Windows.Forms;
using NLog;
using LogLevel = NLog.LogLevel;

namespace SyncHeadings
{
    class PluginManager : IPlugin
    {
        private const string loggerName = "SyncHeadingsLogger";
        private Config config;
        private LoggerWrapper logger;
        private AitApplicationProxy pluginProxy;

        public PluginManager(AitApplicationProxy proxy)
        {
            config= new Config();
            // The logger must exist before the try blocks below, since each catch writes to it.
            logger = new LoggerWrapper(loggerName, config.NLogConfigFileName, config.LogFileName);
            pluginProxy = proxy;

            ContextMenuAddArgs objectContextMenu = new ContextMenuAddArgs();

            // Resource reads, setting reads and registration are in separate try blocks so the
            // logged event type tells which stage failed; each rethrows, so any failure aborts
            // construction.
            try
            {
                objectContextMenu.PluginName = global::SyncHeadings.Properties.Resources.PluginNameContext;
                logger.WriteResourceRead(ReflectionUtility.GetPropertyName<string>(() => global::SyncHeadings.Properties.Resources.PluginNameContext), objectContextMenu.PluginName);

                objectContextMenu.IconImage = global::SyncHeadings.Properties.Resources.sync_16;
                logger.WriteResourceRead(ReflectionUtility.GetPropertyName<Bitmap>(() => global::SyncHeadings.Properties.Resources.sync_16), objectContextMenu.IconImage.ToString());
            }
            catch (Exception exp)
            {
                logger.WriteFatalException(LogEventType.ReadResourceFailed, exp);
                throw;
            }

            try
            {
                objectContextMenu.SelectedObjectsMin = config.MinimumSelectedObjects;
                logger.WriteSettingRead(ReflectionUtility.GetPropertyName<int>(() => global::SyncHeadings.Properties.Settings.Default.MinimumSelectedObjects), objectContextMenu.SelectedObjectsMin.ToString());
            }
            catch (Exception exp)
            {
                logger.WriteFatalException(LogEventType.ReadSettingFailed, exp);
                throw;
            }

            try
            {
                // The entry is restricted to SoftContentItem objects, and the handler is bound
                // here so later clicks reach clickHandlerContext on this instance.
                objectContextMenu.SelectedObjectsTypes = new ObjectType[] { ObjectType.SoftContentItem };
                objectContextMenu.OnClick = new ContextMenuClickHandler(clickHandlerContext);

                pluginProxy.AddPluginToObjectContextMenu(objectContextMenu);
                logger.WriteInfo(LogEventType.OperationSuccess);
            }
            catch (Exception exp)
            {
                logger.WriteFatalException(LogEventType.OperationFailed, exp);
                throw;
            }
        }

        private void clickHandlerContext(object sender, BelbedorEventArgs e)
        {
            try
            {
                SyncHeadingsForm form = new SyncHeadingsForm(e, config);
                // ShowDialog blocks until the form closes; only OK leads to refreshes, and any
                // other result just disposes the form.
                DialogResult result = form.ShowDialog();

                switch (result)
                {
                    case DialogResult.OK:
                        // The folder refresh runs first, then each selected object is refreshed
                        // with RefreshType.Properties.
                        this.RefreshFolder(e);
                        this.RefreshObjects(e, RefreshType.Properties);
                        break;
                }


                form.Dispose();
                logger.WriteInfo(LogEventType.OperationSuccess);
            }
            catch(Exception exp)
            {
                // Exceptions are logged as fatal but not rethrown, so a failed click never
                // propagates out of this handler.
                this.logger.WriteLog(LogLevel.Fatal, LogEventType.OperationFailed, exp.Message);
            }
        }

        private void RefreshFolder(BelbedorEventArgs args)
        {
            LibraryRefreshArgs libraryArgs = new LibraryRefreshArgs();
            libraryArgs.Type = LibraryRefreshType.Folder;
            try
            {
                pluginProxy.RefreshLibrary(libraryArgs);
                // Logged with the event's username and no object id, since this refresh concerns
                // the folder rather than one object.
                logger.WriteInfo(LogEventType.OperationSuccess, args.Username, null, string.Empty);
            }
            catch (Exception exp)
            {
                // A failed folder refresh is logged at Error and swallowed, so RefreshObjects
                // still runs afterwards.
                logger.WriteLog(LogLevel.Error, LogEventType.OperationFailed, args.Username, null, string.Empty,
                    exp.Message);
            }
        }

        private void RefreshObjects(BelbedorEventArgs args, RefreshType reason)
        {
            foreach (int objectId in args.SelectedObjectIDs)
            {
                // The try sits inside the loop so one object's failure is logged with its id and
                // the remaining objects are still refreshed.
                try
                {
                    ObjectRefreshArgs objectArgs = new ObjectRefreshArgs();
                    objectArgs.ObjectID = objectId;
                    objectArgs.Reason = reason;
                    pluginProxy.RefreshObject(objectArgs);

                    logger.WriteInfo(LogEventType.OperationSuccess, args.Username, objectId, string.Empty);

                }
                catch (Exception exp)
                {
                    logger.WriteLog(LogLevel.Error, LogEventType.OperationFailed, args.Username, objectId, string.Empty,
                        exp.Message);
                }
            }
        }
    }
}
