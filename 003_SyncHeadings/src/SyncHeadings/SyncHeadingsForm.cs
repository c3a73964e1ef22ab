namespace SyncHeadings
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Reflection;
    using System.Windows.Forms;
    using BelbedorExtensibility;
    using Belbedor.API.Configuration;

    /// <summary>
    /// Modal dialog that syncs topic headings for the selected objects on a BackgroundWorker.
    /// ControlBox is off and CancelButton is btnCancel, so Escape and the Cancel button both go
    /// through btnCancel_Click.
    /// </summary>
    public class SyncHeadingsForm : Form
    {
        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private IContainer components = null;
        private CheckBox chkPrint;
        private CheckBox chkHelp;
        private CheckBox chkWeb;
        private GroupBox grpHeadings;
        private ToolTip tooltipMain;
        private Button btnSync;
        private Button btnCancel;
        /// <summary>
        /// Name passed to LoggerWrapper when the constructor creates the logger.
        /// </summary>
        private const string loggerName = "SyncHeadingsLogger";
        private Button btnSaveSettings;
        private BackgroundWorker bw;
        private StatusStrip statusStrip1;
        private ToolStripProgressBar progBar;
        private ToolStripStatusLabel lblSelected;
        private GroupBox grpSettings;
        private CheckBox chkOverwrite;
        private string nlogConfigFile;
        private string logFileName;
        private PluginLogger.LoggerWrapper logger;
        private string btnCancelText;
        private string btnCancelTooltip;
        private string btnSaveSettingsText;
        private string btnSaveSettingsTooltip;
        private string btnSyncText;
        private string btnSyncTooltip;
        private string chkHelpLbl;
        private string chkHelpTooltip;
        private string chkOverwriteLbl;
        private string chkOverwriteTooltip;
        private string chkPrintLbl;
        private string chkPrintTooltip;
        private string chkWebLbl;
        private string chkWebTooltip;
        private Config config;
        private string errorDialogTitle;
        private bool formShowIcon;
        private string formTitle;
        private string grpHeadingsLbl;
        private string grpHeadingsTooltip;
        private string lblObjectsSelected;
        private string lblObjectsSelectedTooltip;
        private bool overwriteHeadings;
        private string progBarTooltip;
        private string saveSettingsDialogMessage;
        private string saveSettingsDialogTitle;
        private bool showVersion;
        private string syncCancelledMessage;
        private string syncCancelledTitle;
        private string syncCompleteMessage;
        private string syncCompleteTitle;
        private bool syncHelp;
        private string syncNoHeadingsMessage;
        private bool syncPrint;
        private bool syncWeb;
        private string versionFormat;
        /// <summary>
        /// Must be set before the form loads, because SyncHeadingsForm_Load reads
        /// SelectedObjectIDs.Count from it.
        /// </summary>
        private BelbedorEventArgs aitArgs;

        /// <summary>
        ///  Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">
        ///  true if managed resources should be disposed; otherwise, false.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // components owns tooltipMain, so the tooltips are released here. Nothing managed is
            // touched when called from the finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.chkPrint = new System.Windows.Forms.CheckBox();
            this.chkHelp = new System.Windows.Forms.CheckBox();
            this.chkWeb = new System.Windows.Forms.CheckBox();
            this.grpHeadings = new System.Windows.Forms.GroupBox();
            this.chkOverwrite = new System.Windows.Forms.CheckBox();
            this.btnSaveSettings = new System.Windows.Forms.Button();
            this.tooltipMain = new System.Windows.Forms.ToolTip(this.components);
            this.btnSync = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.bw = new System.ComponentModel.BackgroundWorker();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.progBar = new System.Windows.Forms.ToolStripProgressBar();
            this.lblSelected = new System.Windows.Forms.ToolStripStatusLabel();
            this.grpSettings = new System.Windows.Forms.GroupBox();
            this.grpHeadings.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.grpSettings.SuspendLayout();
            this.SuspendLayout();
            // 
            // chkPrint
            // 
            this.chkPrint.AutoSize = true;
            this.chkPrint.Location = new System.Drawing.Point(8, 23);
            this.chkPrint.Margin = new System.Windows.Forms.Padding(4);
            this.chkPrint.Name = "chkPrint";
            this.chkPrint.Size = new System.Drawing.Size(59, 21);
            this.chkPrint.TabIndex = 3;
            this.chkPrint.Text = "Print";
            this.chkPrint.UseVisualStyleBackColor = true;
            // 
            // chkHelp
            // 
            this.chkHelp.AutoSize = true;
            this.chkHelp.Location = new System.Drawing.Point(8, 44);
            this.chkHelp.Margin = new System.Windows.Forms.Padding(4);
            this.chkHelp.Name = "chkHelp";
            this.chkHelp.Size = new System.Drawing.Size(59, 21);
            this.chkHelp.TabIndex = 4;
            this.chkHelp.Text = "Help";
            this.chkHelp.UseVisualStyleBackColor = true;
            // 
            // chkWeb
            // 
            this.chkWeb.AutoSize = true;
            this.chkWeb.Location = new System.Drawing.Point(8, 65);
            this.chkWeb.Margin = new System.Windows.Forms.Padding(4);
            this.chkWeb.Name = "chkWeb";
            this.chkWeb.Size = new System.Drawing.Size(59, 21);
            this.chkWeb.TabIndex = 5;
            this.chkWeb.Text = "Web";
            this.chkWeb.UseVisualStyleBackColor = true;
            // 
            // grpHeadings
            // 
            this.grpHeadings.Controls.Add(this.chkOverwrite);
            this.grpHeadings.Controls.Add(this.chkHelp);
            this.grpHeadings.Controls.Add(this.chkWeb);
            this.grpHeadings.Controls.Add(this.chkPrint);
            this.grpHeadings.Location = new System.Drawing.Point(8, 23);
            this.grpHeadings.Margin = new System.Windows.Forms.Padding(4);
            this.grpHeadings.Name = "grpHeadings";
            this.grpHeadings.Padding = new System.Windows.Forms.Padding(4);
            this.grpHeadings.Size = new System.Drawing.Size(343, 95);
            this.grpHeadings.TabIndex = 6;
            this.grpHeadings.TabStop = false;
            this.grpHeadings.Text = "Headings";
            // 
            // chkOverwrite
            // 
            this.chkOverwrite.AutoSize = true;
            this.chkOverwrite.Location = new System.Drawing.Point(116, 44);
            this.chkOverwrite.Margin = new System.Windows.Forms.Padding(4);
            this.chkOverwrite.Name = "chkOverwrite";
            this.chkOverwrite.Size = new System.Drawing.Size(211, 21);
            this.chkOverwrite.TabIndex = 6;
            this.chkOverwrite.Text = "&Overwrite existing headings?";
            this.chkOverwrite.UseVisualStyleBackColor = true;
            // 
            // btnSaveSettings
            // 
            this.btnSaveSettings.Location = new System.Drawing.Point(75, 126);
            this.btnSaveSettings.Margin = new System.Windows.Forms.Padding(4);
            this.btnSaveSettings.Name = "btnSaveSettings";
            this.btnSaveSettings.Size = new System.Drawing.Size(208, 28);
            this.btnSaveSettings.TabIndex = 10;
            this.btnSaveSettings.Text = "Save as Default";
            this.btnSaveSettings.UseVisualStyleBackColor = true;
            this.btnSaveSettings.Click += new System.EventHandler(this.btnSaveSettings_Click);
            // 
            // btnSync
            // 
            this.btnSync.Location = new System.Drawing.Point(199, 192);
            this.btnSync.Margin = new System.Windows.Forms.Padding(4);
            this.btnSync.Name = "btnSync";
            this.btnSync.Size = new System.Drawing.Size(100, 28);
            this.btnSync.TabIndex = 7;
            this.btnSync.Text = "Sync";
            this.btnSync.UseVisualStyleBackColor = true;
            this.btnSync.Click += new System.EventHandler(this.btnSync_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(91, 192);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(4);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(100, 28);
            this.btnCancel.TabIndex = 9;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // bw
            // 
            this.bw.WorkerReportsProgress = true;
            this.bw.WorkerSupportsCancellation = true;
            this.bw.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bw_DoWork);
            this.bw.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.bw_ProgressChanged);
            this.bw.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bw_RunWorkerCompleted);
            // 
            // statusStrip1
            // 
            this.statusStrip1.GripMargin = new System.Windows.Forms.Padding(0);
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.progBar,
            this.lblSelected});
            this.statusStrip1.Location = new System.Drawing.Point(0, 252);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Padding = new System.Windows.Forms.Padding(1, 0, 19, 0);
            this.statusStrip1.ShowItemToolTips = true;
            this.statusStrip1.Size = new System.Drawing.Size(391, 26);
            this.statusStrip1.SizingGrip = false;
            this.statusStrip1.TabIndex = 11;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // progBar
            // 
            this.progBar.AutoToolTip = true;
            this.progBar.Name = "progBar";
            this.progBar.Size = new System.Drawing.Size(133, 20);
            // 
            // lblSelected
            // 
            this.lblSelected.AutoToolTip = true;
            this.lblSelected.Name = "lblSelected";
            this.lblSelected.Size = new System.Drawing.Size(57, 21);
            this.lblSelected.Text = "  topics";
            // 
            // grpSettings
            // 
            this.grpSettings.Controls.Add(this.grpHeadings);
            this.grpSettings.Controls.Add(this.btnSaveSettings);
            this.grpSettings.Location = new System.Drawing.Point(16, 14);
            this.grpSettings.Margin = new System.Windows.Forms.Padding(4);
            this.grpSettings.Name = "grpSettings";
            this.grpSettings.Padding = new System.Windows.Forms.Padding(4);
            this.grpSettings.Size = new System.Drawing.Size(359, 171);
            this.grpSettings.TabIndex = 6;
            this.grpSettings.TabStop = false;
            this.grpSettings.Text = "Settings";
            // 
            // SyncHeadingsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(391, 278);
            this.ControlBox = false;
            this.Controls.Add(this.grpSettings);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnSync);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SyncHeadingsForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "SyncHeadingsForm";
            this.Load += new System.EventHandler(this.SyncHeadingsForm_Load);
            this.grpHeadings.ResumeLayout(false);
            this.grpHeadings.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.grpSettings.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        /// <summary>
        ///  Constructor accepting parameter
        /// </summary>
        /// <param name="args">An object that contains the properties and methods that are part of the BelbeDor UI (whether OLF, Context Menu, etc.)</param>
        public SyncHeadingsForm(BelbedorEventArgs args, Config pluginConfig)
        {
            this.config = pluginConfig;

            // The config values are read before the try block so the logger exists for the catch
            // below.
            this.nlogConfigFile = this.config.NLogConfigFileName;
            this.logFileName = this.config.LogFileName;

            // The logger is created outside the try so that a failure in InitializeComponent can
            // still be logged and rethrown.
            this.logger = new PluginLogger.LoggerWrapper(loggerName, this.nlogConfigFile, this.logFileName);

            try
            {
                this.InitializeComponent();
                // Assigned only after InitializeComponent succeeds. If that throws, the form is
                // never returned to the caller.
                this.aitArgs = args;

                this.logger.WriteInfo(PluginLogger.LogEventType.OperationSuccess);
            }
            catch (Exception ex)
            {
                this.logger.WriteFatalException(PluginLogger.LogEventType.OperationFailed, ex);
                // Rethrows the original exception so the caller sees the real failure after it is
                // logged.
                throw;
            }
        }

        /// <summary>
        /// Object that contains the BelbeDor plug‐in arguments.
        /// </summary>
        public BelbedorEventArgs AitArgs
        {
            get
            {
                return this.aitArgs;
            }
            // Replacing the args only affects later runs. btnSync_Click copies the current value
            // into the worker parameters when it starts.
            set
            {
                this.aitArgs = value;
            }
        }

        /// <summary>
        /// Get the version number
        /// </summary>
        /// <returns>Returns the major, minor, build, and revison numbers</returns>
        public string GetVersion()
        {
            Version version = Assembly.GetExecutingAssembly().GetName().Version;

            string versionString = string.Format(
                System.Globalization.CultureInfo.InvariantCulture,
                "{0}.{1}.{2}.{3}",
                version.Major, version.Minor, version.Build, version.Revision);
            return versionString;
        }

        #region Form element events

        /// <summary>
        /// Cancels the current execution
        /// </summary>
        /// <param name="sender">The object that sent the event</param>
        /// <param name="e">The event data</param>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Prevent the user from selecting the button... again
            this.btnCancel.Enabled = false;

            // Cancel the operation if it's running, otherwise close the form
            if (this.bw.IsBusy)
            {
                // The button's own DialogResult would close the dialog now; it closes when the
                // worker has stopped.
                this.DialogResult = DialogResult.None;
                // CancelAsync only sets CancellationPending. The worker stops before its next
                // object, and bw_RunWorkerCompleted shows the message and closes the form.
                this.bw.CancelAsync();
            }
            else
            {
                // Nothing is running, so the dialog closes at once with Cancel.
                this.DialogResult = DialogResult.Cancel;
                this.Close();
            }
        }

        /// <summary>
        /// Sets the settings to the default
        /// </summary>
        /// <param name="sender">The object that sent the event</param>
        /// <param name="e">The event data</param>
        private void btnSaveSettings_Click(object sender, EventArgs e)
        {
            try
            {
                // Update the settings
                Properties.Settings.Default.SyncHeadingHelp = this.chkHelp.Checked;
                // These are user-scoped settings. Save persists them per user, and
                // SyncHeadingsForm_Load reads them back into the checkboxes next time.
                Properties.Settings.Default.SyncHeadingPrint = this.chkPrint.Checked;
                Properties.Settings.Default.SyncHeadingWeb = this.chkWeb.Checked;
                Properties.Settings.Default.OverwriteHeadings = this.chkOverwrite.Checked;

                // Save the modified user settings
                Properties.Settings.Default.Save();

                MessageBox.Show(this.saveSettingsDialogMessage, this.saveSettingsDialogTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            catch (Exception ex)
            {
                // A failed save is logged and reported, and the form stays open with its current
                // selections.
                this.logger.WriteLog(NLog.LogLevel.Error, PluginLogger.LogEventType.OperationFailed, ex.Message);
                MessageBox.Show(ex.Message, this.errorDialogTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Synchronize the topic headings based on the user selections
        /// </summary>
        /// <param name="sender">The object that sent the event</param>
        /// <param name="e">The event data</param>
        private void btnSync_Click(object sender, EventArgs e)
        {
            // Disable the controls so the user can't mess stuff up
            this.enableDisableControls(false);

            // Figure out what headings we need
            HeadingType headings = HeadingType.None;

            if (this.chkPrint.Checked)
            {
                headings |= HeadingType.Print;
            }

            if (this.chkHelp.Checked)
            {
                headings |= HeadingType.Help;
            }

            if (this.chkWeb.Checked)
            {
                headings |= HeadingType.Web;
            }

            // HeadingType is combined as flags. None means no box was checked, so the worker is
            // not started.
            if (!headings.Equals(HeadingType.None))
            {
                // Build the parameters
                List<object> parameters = new List<object>();
                // The order here is the contract with bw_DoWork: args, then headings, then the
                // overwrite flag.
                parameters.Add(this.aitArgs);
                parameters.Add(headings);
                parameters.Add(this.chkOverwrite.Checked);

                // Make it so
                this.bw.RunWorkerAsync(parameters);
            }
            else
            {
                // You have to select something
                MessageBox.Show(this.syncNoHeadingsMessage, this.syncCompleteTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                // Controls were disabled at the start of the click and must be re-enabled, or the
                // dialog is left unusable.
                this.enableDisableControls(true);
            }
        }

        #endregion

        #region Background process events

        /// <summary>
        /// The actual worker method used to for dowork events for background worker
        /// </summary>
        /// <param name="sender">The instance of the class that fired the event</param>
        /// <param name="e">Arguments for the event (data, cancellations and completion status</param>
        private void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            // The sender is the form's own bw, which is needed to check CancellationPending and
            // report progress.
            BackgroundWorker b = sender as BackgroundWorker;

            // Unpacks the list in the order btnSync_Click built it. Changing one side without the
            // other breaks these casts.
            List<object> parameters = (List<object>)e.Argument;
            BelbedorEventArgs args = (BelbedorEventArgs)parameters[0];
            HeadingType headings = (HeadingType)parameters[1];
            bool chkOverwrite = (bool)parameters[2];

            // This runs on the worker thread, so only the values passed in are used here, not the
            // form's controls.
            SyncHeadings sync = new SyncHeadings(args, true);

            // With no selected objects the loop does nothing and the run completes normally.
            for (int i = 0; i < args.SelectedObjectIDs.Count; i++)
            {
                // Cancellation is checked before each object. An object already being synchronized
                // always finishes first.
                if (b.CancellationPending == true)
                {
                    // Setting e.Cancel before returning is what makes RunWorkerCompleted report
                    // Cancelled instead of success.
                    e.Cancel = true;
                    return;
                }
                else
                {
                    sync.Synchronize(args.SelectedObjectIDs[i], headings, chkOverwrite);
                    // The percentage is reported after each object. With 4 objects it is 0, 25,
                    // 50, 75. bw_ProgressChanged ignores this value.
                    b.ReportProgress((i * 100) / args.SelectedObjectIDs.Count);
                }
            }
        }

        /// <summary>
        /// Performs the progress updating
        /// </summary>
        /// <param name="sender">The instance of the class that fired the event</param>
        /// <param name="e">Callback arguments</param>
        private void bw_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Advances the bar by Step (1) per processed object. Because Maximum equals the object
            // count, the bar counts objects, not percent.
            this.progBar.PerformStep();
        }

        /// <summary>
        /// Called after the background task is complete.  We use this to display the finishing dialog
        /// and exit the plugin.
        /// </summary>
        /// <param name="sender">The instance of the class that fired the event</param>
        /// <param name="e">Callback arguments</param>
        private void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Error is checked first. An exception thrown in bw_DoWork lands here, and the form
            // stays open with its controls re-enabled so the user can retry.
            if (e.Error != null)
            {
                this.logger.WriteLog(NLog.LogLevel.Error, PluginLogger.LogEventType.OperationFailed, this.aitArgs.Username, null, string.Empty, e.Error.Message);
                MessageBox.Show(e.Error.Message, this.errorDialogTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.enableDisableControls(true);
            }
            else if (e.Cancelled == true)
            {
                // A cancelled run always closes the dialog with Cancel after the message.
                this.logger.WriteLog(NLog.LogLevel.Warn, PluginLogger.LogEventType.OperationCancelled, this.aitArgs.Username, null, string.Empty, this.syncCancelledMessage);
                MessageBox.Show(this.syncCancelledMessage, this.syncCancelledTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                this.DialogResult = DialogResult.Cancel;
                this.Close();
            }
            else
            {
                this.logger.WriteInfo(PluginLogger.LogEventType.OperationSuccess, this.aitArgs.Username, null, string.Empty);
                // Fills the bar fully before the completion message on success.
                this.progBar.Value = this.progBar.Maximum;
                MessageBox.Show(this.syncCompleteMessage, this.syncCompleteTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }

        #endregion

        #region Miscellaneous

        /// <summary>
        /// Uniform way to enable and disable the controls on the dialog
        /// </summary>
        /// <param name="enabled">Either true to enable or false to disable</param>
        private void enableDisableControls(bool enabled)
        {
            // btnCancel is deliberately left out so it stays usable while the worker runs.
            this.chkHelp.Enabled = enabled;
            this.chkPrint.Enabled = enabled;
            this.chkWeb.Enabled = enabled;
            // Keeping Sync disabled during a run prevents a second RunWorkerAsync call while bw is
            // busy, which BackgroundWorker rejects with an exception.
            this.btnSync.Enabled = enabled;
            this.chkOverwrite.Enabled = enabled;
            this.btnSaveSettings.Enabled = enabled;
        }

        /// <summary>
        /// Loads the texts, settings and icon, then applies them to the controls. Any failure while
        /// reading is logged and rethrown, and nothing after the try is applied.
        /// </summary>
        private void SyncHeadingsForm_Load(object sender, EventArgs e)
        {
            this.progBar.Minimum = 0;
            // One step per selected object. With zero objects Maximum is 0, and the bar already
            // shows full.
            this.progBar.Maximum = this.aitArgs.SelectedObjectIDs.Count;
            this.progBar.Step = 1;

            try
            {
                this.formTitle = Properties.Resources.PluginFormTitle;
                this.logger.WriteResourceRead(ReflectionUtility.GetPropertyName(() => Properties.Resources.PluginFormTitle), this.formTitle);

                // The icon and version flags come from the plugin Config. The logged name is taken
                // from the matching Settings property.
                this.formShowIcon = this.config.FormShowIcon;
                this.logger.WriteSettingRead(ReflectionUtility.GetPropertyName(() => Properties.Settings.Default.FormShowIcon), this.formShowIcon.ToString());

                // The icon is always assigned. ShowIcon, set after the try, decides whether it is
                // shown.
                this.Icon = Properties.Resources.sync_icon_16;
                this.logger.WriteResourceRead(ReflectionUtility.GetPropertyName(() => Properties.Resources.sync_icon_16), this.Icon.ToString());

                this.showVersion = this.config.FormShowVersion;
                this.logger.WriteSettingRead(ReflectionUtility.GetPropertyName(() => Properties.Settings.Default.FormShowVersion), this.showVersion.ToString());

                if (this.showVersion == true)
                {
                    // The version format is only loaded when it will be used. The title code after
                    // the try checks the same flag.
                    this.versionFormat = Properties.Resources.VersionFormatString;
                    this.logger.WriteResourceRead(ReflectionUtility.GetPropertyName(() => Properties.Resources.VersionFormatString), this.versionFormat);
                }

                // The heading choices come from the user-scoped settings that
                // btnSaveSettings_Click saves, not from the plugin Config.
                this.syncPrint = Properties.Settings.Default.SyncHeadingPrint;
                this.logger.WriteSettingRead(ReflectionUtility.GetPropertyName(() => Properties.Settings.Default.SyncHeadingPrint), this.syncPrint.ToString());

                this.syncHelp = Properties.Settings.Default.SyncHeadingHelp;
                this.logger.WriteSettingRead(ReflectionUtility.GetPropertyName(() => Properties.Settings.Default.SyncHeadingHelp), this.syncHelp.ToString());

                this.syncWeb = Properties.Settings.Default.SyncHeadingWeb;
                this.logger.WriteSettingRead(ReflectionUtility.GetPropertyName(() => Properties.Settings.Default.SyncHeadingWeb), this.syncWeb.ToString());

                this.overwriteHeadings = Properties.Settings.Default.OverwriteHeadings;
                this.logger.WriteSettingRead(ReflectionUtility.GetPropertyName(() => Properties.Settings.Default.OverwriteHeadings), this.overwriteHeadings.ToString());

                this.grpHeadingsLbl = Properties.Resources.FormHeadingsGroupTitle;
                this.logger.WriteResourceRead(ReflectionUtility.GetPropertyName(() => Properties.Resources.FormHeadingsGroupTitle), this.grpHeadingsLbl);

                this.grpHeadingsTooltip = Properties.Resources.FormHeadingsGroupTooltip;
                this.logger.WriteResourceRead(ReflectionUtility.GetPropertyName(() => Properties.Resources.FormHeadingsGroupTooltip), this.grpHeadingsTooltip);

                this.chkPrintLbl = Properties.Resources.FormChkPrintLabel;
                this.logger.WriteResourceRead(ReflectionUtility.GetPropertyName(() => Properties.Resources.FormChkPrintLabel), this.chkPrintLbl);

                this.chkPrintTooltip = Properties.Resources.FormChkPrintTooltip;
                this.logger.WriteResourceRead(ReflectionUtility.GetPropertyName(() => Properties.Resources.FormChkPrintTooltip), this.chkPrintTooltip);

                this.chkHelpLbl = Properties.Resources.FormChkHelpLabel;
                this.logger.WriteResourceRead(ReflectionUtility.GetPropertyName(() => Properties.Resources.FormChkHelpLabel), this.chkHelpLbl);

                this.chkHelpTooltip = Properties.Resources.FormChkHelpTooltip;
                this.logger.WriteResourceRead(ReflectionUtility.GetPropertyName(() => Properties.Resources.FormChkHelpTooltip), this.chkHelpTooltip);

                this.chkWebLbl = Properties.Resources.FormChkWebLabel;
                this.logger.WriteResourceRead(ReflectionUtility.GetPropertyName(() => Properties.Resources.FormChkWebLabel), this.chkWebLbl);

                this.chkWebTooltip = Properties.Resources.FormChkWebTooltip;
                this.logger.WriteResourceRead(ReflectionUtility.GetPropertyName(() => Properties.Resources.FormChkWebTooltip), this.chkWebTooltip);

                this.chkOverwriteLbl = Properties.Resources.FormChkOverwriteLabel;
                this.logger.WriteResourceRead(ReflectionUtility.GetPropertyName(() => Properties.Resources.FormChkOverwriteLabel), this.chkOverwriteLbl);

                this.chkOverwriteTooltip = Properties.Resources.FormChkOverwriteTooltip;
                this.logger.WriteResourceRead(ReflectionUtility.GetPropertyName(() => Properties.Resources.FormChkOverwriteTooltip), this.chkOverwriteTooltip);

                this.syncCancelledMessage = Properties.Resources.DialogSyncCancelledMessage;
                this.logger.WriteResourceRead(ReflectionUtility.GetPropertyName(() => Properties.Resources.DialogSyncCancelledMessage), this.syncCancelledMessage);

                this.syncCancelledTitle = Properties.Resources.DialogSyncCancelledTitle;
                this.logger.WriteResourceRead(ReflectionUtility.GetPropertyName(() => Properties.Resources.DialogSyncCancelledTitle), this.syncCancelledTitle);

                this.lblObjectsSelected = Properties.Resources.FormLblSelectedObjects;
                this.logger.WriteResourceRead(ReflectionUtility.GetPropertyName(() => Properties.Resources.FormLblSelectedObjects), this.lblObjectsSelected);

                this.lblObjectsSelectedTooltip = Properties.Resources.FormLblSelectedObjectsTooltip;
                this.logger.WriteResourceRead(ReflectionUtility.GetPropertyName(() => Properties.Resources.FormLblSelectedObjectsTooltip), this.lblObjectsSelectedTooltip);

                this.progBarTooltip = Properties.Resources.FormProgbarTooltip;
                this.logger.WriteResourceRead(ReflectionUtility.GetPropertyName(() => Properties.Resources.FormProgbarTooltip), this.progBarTooltip);

                this.btnCancelText = Properties.Resources.FormBtnCancelText;
                this.logger.WriteResourceRead(ReflectionUtility.GetPropertyName(() => Properties.Resources.FormBtnCancelText), this.btnCancelText);

                this.btnCancelTooltip = Properties.Resources.FormBtnCancelTooltip;
                this.logger.WriteResourceRead(ReflectionUtility.GetPropertyName(() => Properties.Resources.FormBtnCancelTooltip), this.btnCancelTooltip);

                this.btnSaveSettingsText = Properties.Resources.FormBtnSaveSettingsText;
                this.logger.WriteResourceRead(ReflectionUtility.GetPropertyName(() => Properties.Resources.FormBtnSaveSettingsText), this.btnSaveSettingsText);

                this.btnSaveSettingsTooltip = Properties.Resources.FormBtnSaveSettingsTooltip;
                this.logger.WriteResourceRead(ReflectionUtility.GetPropertyName(() => Properties.Resources.FormBtnSaveSettingsTooltip), this.btnSaveSettingsTooltip);

                this.btnSyncText = Properties.Resources.FormBtnSyncText;
                this.logger.WriteResourceRead(ReflectionUtility.GetPropertyName(() => Properties.Resources.FormBtnSyncText), this.btnSyncText);

                this.btnSyncTooltip = Properties.Resources.FormBtnSyncTooltip;
                this.logger.WriteResourceRead(ReflectionUtility.GetPropertyName(() => Properties.Resources.FormBtnSyncTooltip), this.btnSyncTooltip);

                this.errorDialogTitle = Properties.Resources.FormDialogErrorTitle;
                this.logger.WriteResourceRead(ReflectionUtility.GetPropertyName(() => Properties.Resources.FormDialogErrorTitle), this.errorDialogTitle);

                this.saveSettingsDialogTitle = Properties.Resources.FormDialogSettingsSavedTitle;
                this.logger.WriteResourceRead(ReflectionUtility.GetPropertyName(() => Properties.Resources.FormDialogSettingsSavedTitle), this.saveSettingsDialogTitle);

                this.saveSettingsDialogMessage = Properties.Resources.FormDialogSettingsSavedMessage;
                this.logger.WriteResourceRead(ReflectionUtility.GetPropertyName(() => Properties.Resources.FormDialogSettingsSavedMessage), this.saveSettingsDialogMessage);

                this.syncCompleteTitle = Properties.Resources.DialogSyncCompleteTitle;
                this.logger.WriteResourceRead(ReflectionUtility.GetPropertyName(() => Properties.Resources.DialogSyncCompleteTitle), this.syncCompleteTitle);

                this.syncCompleteMessage = Properties.Resources.DialogSyncCompleteMessage;
                this.logger.WriteResourceRead(ReflectionUtility.GetPropertyName(() => Properties.Resources.DialogSyncCompleteMessage), this.syncCompleteMessage);

                this.syncNoHeadingsMessage = Properties.Resources.DialogSyncNoHeadingsMessage;
                this.logger.WriteResourceRead(ReflectionUtility.GetPropertyName(() => Properties.Resources.DialogSyncNoHeadingsMessage), this.syncNoHeadingsMessage);
            }
            catch (Exception ex)
            {
                this.logger.WriteFatalException(PluginLogger.LogEventType.OperationFailed, ex);
                // Rethrown so the form does not open with missing texts.
                throw;
            }

            // Set form title
            if (this.showVersion == true)
            {
                // versionFormat is a composite format whose {0} receives GetVersion(), and the
                // result is appended to the title.
                this.formTitle += string.Format(this.versionFormat, this.GetVersion());
            }

            this.Text = this.formTitle;
            this.ShowIcon = this.formShowIcon;

            // Set progress bar label
            this.lblObjectsSelected = string.Format(this.lblObjectsSelected, this.aitArgs.SelectedObjectIDs.Count);
            // lblObjectsSelected now holds the formatted text, with {0} replaced by the number of
            // selected objects.
            this.lblSelected.Text = this.lblObjectsSelected;
            this.lblSelected.ToolTipText = this.lblObjectsSelectedTooltip;

            // Set child control text
            this.progBar.ToolTipText = this.progBarTooltip;

            this.grpHeadings.Text = this.grpHeadingsLbl;
            this.tooltipMain.SetToolTip(this.grpHeadings, this.grpHeadingsTooltip);

            this.chkPrint.Text = this.chkPrintLbl;
            this.tooltipMain.SetToolTip(this.chkPrint, this.chkPrintTooltip);

            this.chkHelp.Text = this.chkHelpLbl;
            this.tooltipMain.SetToolTip(this.chkHelp, this.chkHelpTooltip);

            this.chkWeb.Text = this.chkWebLbl;
            this.tooltipMain.SetToolTip(this.chkWeb, this.chkWebTooltip);

            this.btnCancel.Text = this.btnCancelText;
            this.tooltipMain.SetToolTip(this.btnCancel, this.btnCancelTooltip);

            this.btnSync.Text = this.btnSyncText;
            this.tooltipMain.SetToolTip(this.btnSync, this.btnSyncTooltip);

            this.btnSaveSettings.Text = this.btnSaveSettingsText;
            this.tooltipMain.SetToolTip(this.btnSaveSettings, this.btnSaveSettingsTooltip);

            this.chkOverwrite.Text = this.chkOverwriteLbl;
            this.tooltipMain.SetToolTip(this.chkOverwrite, this.chkOverwriteTooltip);

            // Set form controls
            this.chkPrint.Checked = this.syncPrint;
            // Controls are set from the saved settings last, after all texts are in place.
            this.chkHelp.Checked = this.syncHelp;
            this.chkWeb.Checked = this.syncWeb;
            this.chkOverwrite.Checked = this.overwriteHeadings;

            this.logger.WriteInfo(PluginLogger.LogEventType.OperationSuccess);
        }
        #endregion
    }
}
