/*
 * Runs the main window: it connects to a TL3 through the modal FormAddConnect dialog and then
 * polls Program.TpFcns for readings on a UI-thread timer. Each reading has its timestamp corrected
 * for the device's clock offset, is written to a LogFile and is added to a bound grid capped at
 * 3600 rows. ProgramStates, stored in mProgState by UpdateControls, decide which controls are
 * enabled and which branch each handler takes. All disconnect paths share one SemaphoreSlim,
 * because awaits inside async void handlers let other UI events run mid-disconnect. The last
 * connection and the auto-connect choice are kept in the registry through ProgRegistry, and CSV
 * files can also be opened and saved for viewing offline.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using System.Threading.Tasks;

namespace DalveVo
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// UpdateControls stores one of these in mProgState, and btnScanDisc_Click,
        /// ClearTableToolStripMenuItem_Click and AutoConnectUpdate branch on it. Scan changes no
        /// controls, but once it is stored the Scan/Disconnect button ignores clicks until the
        /// dialog finishes and a new state is set.
        /// </summary>
        private enum ProgramStates 
        { 
            Startup,
            Scan,
            Connected,
            FileOpen,
            Disconnected
        }; //ProgramStates
        //data displayed and stored to file
        private System.Windows.Forms.Timer mAutoLoadTimer;  //when program first loads, it attemps a connect to startup, here's the timer to attemp that
                                       //after the form closes
        private BindingList<LoggedReadingsItem> mblLoggedReadingsItem;
        /// <summary>
        /// Sits between mblLoggedReadingsItem and the grid. BindingSource.Clear empties the
        /// underlying list, so clearing through either field empties the same table.
        /// </summary>
        private BindingSource mbsLoggedReadings;
        private bool mbClearTable;  //if user chooses to clear the data table,
                                    //wait until the timer is at zero so readings aren't interrupted

	    //datagridview parms
        private int miDispRowCount;
        /// <summary>
        /// miRowHeight and miDispHeight are read once in Form1_Load and only used to derive
        /// miDispRowCount.
        /// </summary>
        private int miRowHeight;
        private int miDispHeight;

        //file for writing readings
        private LogFile mLogFile;
        /// <summary>
        /// Holds only the file name without its directory, set by Open and offered as the default
        /// name in Save As; it stays empty until a file has been opened.
        /// </summary>
        private string mstrOpenFileName = "";
        private string mstrTruncOpenFileName = "";
        /// <summary>
        /// This is the starting folder for the open and save dialogs. It is loaded from the
        /// registry in the constructor and updated after Open, Save As and New Dir. New log files
        /// do not use it; CreateOpenLogFile reads the registry directory instead.
        /// </summary>
        private string mstrCurDir = "";
        private string mstrTruncCurDir = "";

        //adapter management
        private string mstrLastSavedConnectionName = "";   //when program re-starts, will try to re-connect to the device it was previously connected to
        /// <summary>
        /// These four strings are written to the registry by AutoConnectUpdate only when every one
        /// of them is non-empty.
        /// </summary>
        private string mstrLastSavedConnectionModel = "";
        private string mstrLastSavedConnectionSerial = "";
        private string mstrLastSavedConnectionId = "";
        /// <summary>
        /// This counts consecutive scan-timer ticks that returned no readings. It is reset to zero
        /// by any reading, by a successful connect and by a successful reconnect.
        /// </summary>
        private int miConnTimeout;
        private System.Windows.Forms.Timer mScanTimer;    //used to display readings and connection timeout,
                                     //disconnect the BLe device if timeout occurs
        private const bool NewLog = true;
        private const bool NoNewLog = false;
        private const bool NoAutoConnect = false;
        private const bool AutoConnect = true;
        /// <summary>
        /// While this is true, the next tick that gets readings recomputes mtsTl3Corr from them and
        /// then clears the flag. Every successful connect or reconnect sets it again.
        /// </summary>
        private bool mbScanTimerComputeTl3Corr = true;
        /// <summary>
        /// Holds the computer's time minus the device's clock; AdjustDateTime adds it to every
        /// reading's timestamp.
        /// </summary>
        private TimeSpan mtsTl3Corr;
        /// <summary>
        /// It starts with a count of 1, and every caller uses Wait(0), which returns false at once
        /// when taken. A second disconnect attempt started while the first is suspended at an await
        /// is therefore refused or skipped, never queued.
        /// </summary>
        private SemaphoreSlim msemDisconnect = new SemaphoreSlim(1);
        private ProgramStates mProgState;
        /// <summary>
        /// Exit sets this after the user confirms closing while a disconnect is running, so that
        /// Form1_FormClosing does not ask the same question again.
        /// </summary>
        private bool mbForceClose;

        public Form1()
        {
            // AutoConnectUpdate is re-entered through cbAutoConnect_CheckedChanged during
            // Form1_Load with whatever mProgState holds, so it must read Startup then.
            mProgState = ProgramStates.Startup;
            ProgRegistry progRegistry = new ProgRegistry();

            // Controls exist only after InitializeComponent, so the handler hookups and the
            // SetupLayout and InitLoggedReadings calls below must follow it.
            InitializeComponent();
            this.Load += new EventHandler(Form1_Load);
            //menu for file ops
            openToolStripMenuItem.Click += new EventHandler(OpenToolStripMenuItem_Click);
            saveAsToolStripMenuItem.Click += new EventHandler(SaveAsToolStripMenuItem_Click);
            closeToolStripMenuItem.Click += new EventHandler(CloseToolStripMenuItem_Click);
            newDirToolStripMenuItem.Click += new EventHandler(NewDirToolStripMenuItem_Click);
            exitToolStripMenuItem.Click += new EventHandler(ExitToolStripMenuItem_Click);

            //menu for bluetooth connection
            scanToolStripMenuItem.Click += new EventHandler(ScanToolStripMenuItem_Click);
            disconnectToolStripMenuItem.Click += new EventHandler(DisconnectToolStripMenuItem_Click);
            clearTableToolStripMenuItem.Click += new EventHandler(ClearTableToolStripMenuItem_Click);

            SetupLayout();
            InitLoggedReadings();
            // The registry's default log directory becomes the first starting folder for the file
            // dialogs.
            progRegistry.GetDefaultFileDir(out mstrCurDir);
            // This only creates and configures the timer; OpenScanDialog starts it after a
            // successful connect.
            SetScanTimer();
        } //Form1

        /// <summary>
        /// Without a working adapter the handler disables every file and connection control and
        /// returns early. The state then stays Startup and the auto-connect timer is never created.
        /// </summary>
        private async void Form1_Load(object sender, EventArgs e)
        {
            //check for adapter
            if (!await Program.TpFcns.TpCheckAdapterAsync())
            {
                MessageBox.Show(string.Format("{0}\n\nerror: {1}",
                    "Bluetooth Low Energy adapter not detected. Is it enabled?",
                    Program.TpFcns.TpGetCheckAdapterErr()),
                    "can't find adapter");
                openToolStripMenuItem.Enabled = false;
                saveAsToolStripMenuItem.Enabled = false;
                closeToolStripMenuItem.Enabled = false;
                newDirToolStripMenuItem.Enabled = false;
                scanToolStripMenuItem.Enabled = false;
                disconnectToolStripMenuItem.Enabled = false;
                clearTableToolStripMenuItem.Enabled = false;
                btnScanDisc.Enabled = false;
                return;
            }

            // AutoConnectUpdate must run first: it loads the saved connection strings and the
            // checkbox from the registry, and UpdateControls(Startup) then shows the saved name
            // and serial.
            AutoConnectUpdate(ProgramStates.Startup);
            UpdateControls(ProgramStates.Startup);
            toolStripStatusLabelForm1.Text = "Click 'Scan' or 'Add/Connect->Scan' from the menu to search for available TL3s.";

            //compute the visible height of the todayDataGridView in rows
            miRowHeight = mdgvLoggedReadings.RowTemplate.Height;
            miDispHeight = mdgvLoggedReadings.DisplayRectangle.Height;
            if (miRowHeight > 0)
            {
                // For example, a display height of 250 with rows 25 high gives 10 rows, which the
                // next step reduces to 9; ScanTimer_Tick starts scrolling once the table holds
                // more than this count.
                miDispRowCount = miDispHeight / miRowHeight;
                if (miDispRowCount > 1)
                {
                    miDispRowCount--;
                }
            }

            //set up for logging to a file
            Program.TpKeepLog = LogFile.CheckLogSettings();
            string err;
            // The error log starts only if LogFile.CheckLogSettings enabled it; a failure to start
            // is shown, but loading carries on.
            if (Program.TpKeepLog)
            {
                if (!Program.TpFcns.TpStartLog(out err))
                {
                    MessageBox.Show(err, "Error Log File Error");
                }
            } //if

            // The checkbox was set from the registry by AutoConnectUpdate above. The one-shot 500
            // ms timer lets Load return and the form appear before the modal scan dialog opens.
            if (cbAutoConnect.Checked)
            {
                mAutoLoadTimer = new System.Windows.Forms.Timer();
                mAutoLoadTimer.Tick += new EventHandler(AutoLoadTimer_Tick);
                mAutoLoadTimer.Interval = 500;
                mAutoLoadTimer.Start();
            }

        } //Form1_Load



        /// <summary>
        /// Sets grid behaviour that does not depend on the bound data, namely single full-row
        /// selection and filling column widths, before InitLoggedReadings binds the list.
        /// </summary>
        private void SetupLayout()
        {
            //set up collumns
            mdgvLoggedReadings.MultiSelect = false; //select only one item at a time
            mdgvLoggedReadings.RowHeadersVisible = false;
            mdgvLoggedReadings.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            mdgvLoggedReadings.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
            mdgvLoggedReadings.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
        } //SetupLayout

        /// <summary>
        /// Replaces both the list and the binding source with new empty ones and binds the grid to
        /// them. Assigning the grid's DataSource generates its columns from LoggedReadingsItem's
        /// properties. The column setup below indexes columns 0 to 5, so it expects at least six of
        /// them and would throw on fewer.
        /// </summary>
        private void InitLoggedReadings()
        {
            mblLoggedReadingsItem = null;
            mblLoggedReadingsItem = new BindingList<LoggedReadingsItem>();

            mbsLoggedReadings = null;
            mbsLoggedReadings = new BindingSource();
            mbsLoggedReadings.DataSource = mblLoggedReadingsItem;
            mdgvLoggedReadings.DataSource = mbsLoggedReadings;

            //set up collumns
            mdgvLoggedReadings.Font = new Font(mdgvLoggedReadings.Font.FontFamily, 12, FontStyle.Regular);
            mdgvLoggedReadings.ColumnHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.BottomCenter;
            mdgvLoggedReadings.ColumnHeadersDefaultCellStyle.Font = new Font(mdgvLoggedReadings.Font.FontFamily, 12, FontStyle.Bold);
            mdgvLoggedReadings.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.Raised;
            mdgvLoggedReadings.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;

            //set read property and text alignment of the collumns
            mdgvLoggedReadings.Columns[0].AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            mdgvLoggedReadings.Columns[0].ReadOnly = true;
            mdgvLoggedReadings.Columns[0].DefaultCellStyle.Alignment = DataGridViewContentAlignment.BottomCenter;
            mdgvLoggedReadings.Columns[1].AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            mdgvLoggedReadings.Columns[1].ReadOnly = true;
            mdgvLoggedReadings.Columns[1].DefaultCellStyle.Alignment = DataGridViewContentAlignment.BottomCenter;
            mdgvLoggedReadings.Columns[2].AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            mdgvLoggedReadings.Columns[2].ReadOnly = true;
            mdgvLoggedReadings.Columns[2].DefaultCellStyle.Alignment = DataGridViewContentAlignment.BottomCenter;
            mdgvLoggedReadings.Columns[3].AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            mdgvLoggedReadings.Columns[3].ReadOnly = true;
            mdgvLoggedReadings.Columns[3].DefaultCellStyle.Alignment = DataGridViewContentAlignment.BottomCenter;
            mdgvLoggedReadings.Columns[4].AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            mdgvLoggedReadings.Columns[4].ReadOnly = true;
            mdgvLoggedReadings.Columns[4].DefaultCellStyle.Alignment = DataGridViewContentAlignment.BottomCenter;
            mdgvLoggedReadings.Columns[5].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            mdgvLoggedReadings.Columns[5].ReadOnly = true;
            mdgvLoggedReadings.Columns[5].DefaultCellStyle.Alignment = DataGridViewContentAlignment.BottomCenter;
        } //InitLoggedReadings
         
        private void OpenToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string strLogLine = "";
            string[] parts;
            LoggedReadingsItem lriItem = null;

            using OpenFileDialog logFileDlg = new OpenFileDialog();
            logFileDlg.Title = "Open Log File";
            logFileDlg.InitialDirectory = mstrCurDir;
            logFileDlg.Filter = "txt files (*.csv)|*.csv|All files (*.*)|*.*";
            // Filter indexes count from 1, so 2 preselects "All files" rather than the csv filter.
            logFileDlg.FilterIndex = 2;
            // The table is emptied before the dialog opens, so cancelling still leaves an empty
            // table and keeps the current state.
            mbsLoggedReadings.Clear();
            if (logFileDlg.ShowDialog() == DialogResult.OK)
            {
                // SafeFileName has no directory part; the directory goes separately into
                // mstrCurDir.
                mstrOpenFileName = logFileDlg.SafeFileName;
                TruncateString(mstrOpenFileName, out mstrTruncOpenFileName, 80);
                mstrCurDir = Path.GetDirectoryName(logFileDlg.FileName);
                // Disposing the StreamReader at the end of the using block also disposes this
                // stream.
                System.IO.Stream logFileOpen = logFileDlg.OpenFile();
                mblLoggedReadingsItem.Clear();

                //read each line of the logFile and write the data
                //to the datagridviews
                int iLinesRead = 0;
                using (System.IO.StreamReader sr = new System.IO.StreamReader(logFileOpen))
                {
                    while (strLogLine != null)
                    {
                        // The check runs before each read. Exactly 3600 lines are read, and the
                        // message appears at the top of the next pass. Lines skipped for a wrong
                        // field count still count toward the 3600.
                        if (iLinesRead++ == 3600)
                        {
                            MessageBox.Show("This program can only display 3600 (1 hour) of readings.\nIf you need to view a larger file, use a spreadsheet or other program.", "Can't display all data in this file");
                            toolStripStatusLabelForm1.Text = "maximum viewable readings exceeded.";
                            break;
                        } 
                        strLogLine = sr.ReadLine();
                        if (strLogLine != null)
                        {
                            parts = strLogLine.Split(',');
                            // Only lines that split into exactly six comma-separated fields become
                            // rows. A value that itself contains a comma gives more fields, and
                            // that line is skipped without notice.
                            if (parts.Length == 6)
                            {
                                lriItem = new LoggedReadingsItem(parts[0], parts[1], parts[2], parts[3], parts[4], parts[5]);
                                mblLoggedReadingsItem.Add(lriItem);
                            } //if
                        } //if
                    } //while
                    sr.Close();
                } //using

                // FileOpen disables Scan, Disconnect, Clear Table and the button until Close
                // returns the form to Disconnected.
                UpdateControls(ProgramStates.FileOpen);
                toolStripStatusLabelForm1.Text = string.Format("File Open: {0}", mstrTruncOpenFileName);
            } //if
        } //OpenToolStripMenuItem_Click

        private void SaveAsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Stream saveFileStream;
            SaveFileDialog saveFileDlg = new SaveFileDialog();
            saveFileDlg.Filter = "txt files (*.csv)|*.csv|All files (*.*)|*.*";
            saveFileDlg.FilterIndex = 2;
            // The default name is the last opened file's name, and it is empty if no file has been
            // opened this session.
            saveFileDlg.FileName = mstrOpenFileName;
            saveFileDlg.InitialDirectory = mstrCurDir;
            if (saveFileDlg.ShowDialog() == DialogResult.OK)
            {
                if ((saveFileStream = saveFileDlg.OpenFile()) != null)
                {
                    // Each row is written as the same GetRecord text that ScanTimer_Tick writes to
                    // the live log. ASCII encoding replaces any non-ASCII character with '?'.
                    using (StreamWriter sw = new StreamWriter(saveFileStream, System.Text.Encoding.ASCII))
                    {
                        foreach (LoggedReadingsItem liSave in mblLoggedReadingsItem)
                        {
                            sw.WriteLine(liSave.GetRecord());
                        } //foreach
                    } //using
                    saveFileStream.Close();
                    mstrCurDir = Path.GetDirectoryName(saveFileDlg.FileName);
                    toolStripStatusLabelForm1.Text = string.Format("saved file: {0}", saveFileDlg.FileName);
                } //if
            } //if
        } //SaveAsToolStripMenuItem_Click

        /// <summary>
        /// ResetBindings makes the grid redraw the now-empty list. Disconnected re-enables Open,
        /// Scan and Clear Table and disables Close and Save As.
        /// </summary>
        private void CloseToolStripMenuItem_Click(object sender, EventArgs e)
        {
            mblLoggedReadingsItem.Clear();
            mblLoggedReadingsItem.ResetBindings();
            toolStripStatusLabelForm1.Text = "file closed";
            UpdateControls(ProgramStates.Disconnected);
            toolStripStatusLabelForm1.Text = "Disconnected";
        } //CloseToolStripMenuItem_Click

        private void NewDirToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ProgRegistry progRegistry = new ProgRegistry();
            progRegistry.GetDefaultFileDir(out string fileDir);
            using (FolderBrowserDialog fbDlg = new FolderBrowserDialog())
            {
                fbDlg.ShowNewFolderButton = true;
                fbDlg.RootFolder = Environment.SpecialFolder.MyDocuments;
                fbDlg.SelectedPath = fileDir;
                if (fbDlg.ShowDialog() == DialogResult.OK)
                {
                    if (!string.IsNullOrWhiteSpace(fbDlg.SelectedPath))
                    {
                        // The chosen folder is saved as the registry default, and
                        // CreateOpenLogFile reads it for every new log file. The display path is
                        // shortened to 80 characters for the status bar.
                        progRegistry.SetDefaultFileDir(fbDlg.SelectedPath);
                        mstrCurDir = fbDlg.SelectedPath;
                        TruncateString(mstrCurDir, out mstrTruncCurDir, 80);
                        toolStripStatusLabelForm1.Text = string.Format("new log file path: {0}", mstrTruncCurDir);
                    } //if
                } //if
            } //using
        } //NewDirToolStripMenuItem_Click

        private async void ExitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // If the semaphore is free, this path owns the disconnect. Close then raises
            // Form1_FormClosing, which finds no live connection, takes the semaphore itself and
            // only stops the error log.
            if (msemDisconnect.Wait(0))
            {
                if (Program.TpFcns.TpIsConnected())
                {
                    mScanTimer.Stop();
                    await DisconnectBle();
                    CloseLogFile();
                }
                msemDisconnect.Release();
                Close();
            }
            else
            {
                DialogResult dr = MessageBox.Show("Busy disconnecting. Close anyway?", "Trying to disconnect.", MessageBoxButtons.YesNo);
                if (dr == DialogResult.Yes)
                {
                    // The flag tells Form1_FormClosing that the user has already agreed, so it
                    // lets the close go ahead without a second prompt.
                    mbForceClose = true;
                    Close();
                }
            }
        } //ExitToolStripMenuItem_Click

        private async void DisconnectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (msemDisconnect.Wait(0))
            {
                if (Program.TpFcns.TpIsConnected())
                {
                    // Invalidate followed by Update repaints the button and status bar at once,
                    // before the await, so "Busy" is visible while the disconnect runs.
                    btnScanDisc.Text = "Busy";
                    btnScanDisc.Invalidate();
                    btnScanDisc.Update();
                    toolStripStatusLabelForm1.Text = "Busy disconnecting.";
                    toolStripStatusLabelForm1.Invalidate();
                    statusStripForm1.Update();
                    // The timer is stopped first so no tick polls for readings or starts a
                    // reconnect during the disconnect.
                    mScanTimer.Stop();
                    await DisconnectBle();
                    CloseLogFile();
                    UpdateControls(ProgramStates.Disconnected);
                }
                // "Disconnected" is shown even when no device was connected; the semaphore is
                // released on both paths.
                toolStripStatusLabelForm1.Text = "Disconnected";
                msemDisconnect.Release();
            }
            else
            {
                MessageBox.Show("Already disconnecting");
            }
        } //DisconnectToolStripMenuItem_Click

        private async void ScanToolStripMenuItem_Click(object sender, EventArgs e)
        {
            UpdateControls(ProgramStates.Scan);
            toolStripStatusLabelForm1.Text = "Scanning for available TL3s";
            if(await OpenScanDialog(NoAutoConnect, "", "", NewLog))
            {
                // OpenScanDialog's success path contains no await, so its task is already complete
                // here. This line therefore runs before the newly started scan timer can tick.
                mbScanTimerComputeTl3Corr = true;
            }
        } //ScanToolStripMenuItem_Click

        private void ClearTableToolStripMenuItem_Click(object sender, EventArgs e)
        {
            //needs to be connected to a TL3
            if(mProgState == ProgramStates.Connected)
            {
                // While connected, the clear waits for the scan timer's next tick that brings
                // readings. Otherwise the table is cleared at once.
                mbClearTable = true;
            }
            else
            {
                mbsLoggedReadings.Clear();
            }
        } //ClearTableToolStripMenuItem_Click


        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using About aboutForm = new About();            
            aboutForm.ShowDialog();
        } //aboutToolStripMenuItem_Click

        /// <summary>
        /// Connected disconnects using the same sequence as the Disconnect menu item. Disconnected
        /// and Startup open the scan dialog. Scan and FileOpen fall through both branches, so a
        /// click then does nothing.
        /// </summary>
        private async void btnScanDisc_Click(object sender, EventArgs e)
        {
            if (mProgState == ProgramStates.Connected) //connected
            {
                if (msemDisconnect.Wait(0))
                {
                    if (Program.TpFcns.TpIsConnected())
                    {
                        btnScanDisc.Text = "Busy";
                        btnScanDisc.Invalidate();
                        btnScanDisc.Update();
                        toolStripStatusLabelForm1.Text = "Busy disconnecting.";
                        toolStripStatusLabelForm1.Invalidate();
                        statusStripForm1.Update();
                        mScanTimer.Stop();
                        await DisconnectBle();
                        CloseLogFile();
                        UpdateControls(ProgramStates.Disconnected);
                    }
                    toolStripStatusLabelForm1.Text = "Disconnected";
                    msemDisconnect.Release();
                } //if
                else
                {
                    MessageBox.Show("Already disconnecting");
                } //else
            } //if
            else if((mProgState == ProgramStates.Disconnected) ||
                (mProgState == ProgramStates.Startup)) //disconnected
            {
                if (await OpenScanDialog(NoAutoConnect, "", "", NewLog))
                {
                    mbScanTimerComputeTl3Corr = true;
                }
            } //else if
        } //btnScanDisc_Click
        
        /// <summary>
        /// Shows FormAddConnect modally, optionally in auto-connect mode with a saved id and name.
        /// On a connect it may create a new log file, then stores the device identity, persists
        /// auto-connect, switches to Connected and starts polling. It returns true only when
        /// connected with a usable log. The reconnect path passes bNewLog false so the existing log
        /// and table are kept.
        /// </summary>
        private async Task<bool> OpenScanDialog(bool bAttemptAutoConnect, string strAutoConnectId, string strAutoConnectName, bool bNewLog)
        {
            bool status = false;
            string strSerial, strModel, strOpenFileErrMsg;
            using FormAddConnect formAddConnect = new FormAddConnect();
            formAddConnect.SetAutoConnect(bAttemptAutoConnect, strAutoConnectId, strAutoConnectName);
            // ShowDialog blocks until the dialog closes, and IsConnected then reports whether a
            // device was connected.
            formAddConnect.ShowDialog();
            if (formAddConnect.IsConnected())
            {
                if (bNewLog)
                {
                    // Trim removes NUL characters from both ends, so the file name and display use
                    // the text without NUL padding.
                    strModel = formAddConnect.ConnectedModel().Trim('\0');
                    strSerial = formAddConnect.ConnectedSerial().Trim('\0');
                    if (CreateOpenLogFile(strModel, strSerial, out strOpenFileErrMsg))
                    {
                        status = true;
                    }
                    else
                    {
                        // Opening the log failed, so the device is disconnected again. If another
                        // disconnect holds the semaphore, that one is left to finish. The result
                        // is false either way.
                        if(msemDisconnect.Wait(0))
                        {
                            MessageBox.Show(strOpenFileErrMsg + "\nTry selecting a new folder from the menu under 'File'->'New Dir'", "Error Creating Log File: " + strOpenFileErrMsg);
                            //error on create log file, restore display to last collected data
                            if (Program.TpFcns.TpIsConnected())
                            {
                                await DisconnectBle();
                                toolStripStatusLabelForm1.Text = "Disconnected";
                            }
                            msemDisconnect.Release();
                        }
                        status = false;
                    } //else
                    // With a new log the table is cleared whether or not the log opened, so
                    // readings from the previous device are not mixed in.
                    mbsLoggedReadings.Clear();
                } //if
                else
                {
                    status = true;
                }
                if (status)
                {
                    mstrLastSavedConnectionModel = formAddConnect.ConnectedModel().Trim('\0');
                    mstrLastSavedConnectionSerial = formAddConnect.ConnectedSerial().Trim('\0');
                    mstrLastSavedConnectionId = formAddConnect.ConnectedId();
                    mstrLastSavedConnectionName = formAddConnect.ConnectedName();
                    // AutoConnectUpdate(Connected) runs after the four identity fields are stored,
                    // so a checked box writes this device to the registry.
                    AutoConnectUpdate(ProgramStates.Connected);
                    UpdateControls(ProgramStates.Connected);
                    toolStripStatusLabelForm1.Text = string.Format("Connected to {0} {1}", mstrLastSavedConnectionModel, mstrLastSavedConnectionSerial);
                    // The timeout count starts at zero so a slow first reading does not inherit an
                    // earlier count.
                    miConnTimeout = 0;
                    mScanTimer.Start();
                } //if
                else
                {
                    UpdateControls(ProgramStates.Disconnected);
                } //else
            } //if
            else
            {
                toolStripStatusLabelForm1.Text = "Disconnected";
                UpdateControls(ProgramStates.Disconnected);
                status = false;
            } //else

            return status;
        } //OpenScanDialog

        //attempts to open a log file for writting using the properties set in the dialog
        private bool CreateOpenLogFile(string strModel, string strSerial, out string strOpenFileErrMsg)
        {
            // The directory comes from the registry and the file name from
            // LogFileName.GetNewLogFileName, using model and serial. mLogFile holds the new
            // LogFile whether or not opening succeeds. The error message is always built, but
            // callers use it only when false is returned.
            ProgRegistry progRegistry = new ProgRegistry();
            bool bOpened = false;
            progRegistry.GetDefaultFileDir(out string strLastFileDir);
            LogFileName.GetNewLogFileName(strModel, strSerial, out string strFileName);
            mLogFile = new LogFile(strLastFileDir, strFileName, NewLog);
            if (mLogFile.LogFileOpenWrite(out string strFilePath, out string strErr))
            {
                bOpened = true;
            }
            strOpenFileErrMsg = string.Format("{0} path: {1}", strErr, strFilePath);
            return bOpened;
        } //CreateOpenLogFile

        //close it
        private void CloseLogFile()
        {
            // Because mLogFile is set to null, any later call does nothing; several disconnect
            // paths call this one after another.
            if (mLogFile != null)
            {
                mLogFile.LogFileCloseWrite();
                mLogFile = null;
            } //if
        } //CloseLogFile

        /// <summary>
        /// A Windows Forms timer raises Tick on the UI thread, so the handler can touch controls
        /// and the binding list directly.
        /// </summary>
        private void SetScanTimer()
        {
            mScanTimer = new System.Windows.Forms.Timer();
            mScanTimer.Tick += new EventHandler(ScanTimer_Tick);
            mScanTimer.Interval = 995;
        } //SetScanTimer

        //while connected, wait for incomming readings
        //format them and display them
        private async void ScanTimer_Tick(object sender, EventArgs e)
        {
            // Each buffer holds up to 20 entries, and 20 is passed as the limit; TpGetRdngs
            // returns how many entries it filled.
            float[] farrRdngs = new float[20];
            byte[] barrUnits = new byte[20];
            byte[] barrHr = new byte[20];
            byte[] barrMin = new byte[20];
            byte[] barrSec = new byte[20];
            byte[] barrYr = new byte[20];
            byte[] barrMo = new byte[20];
            byte[] barrDay = new byte[20];
            int iNumRet = Program.TpFcns.TpGetRdngs(farrRdngs, barrUnits, barrYr, barrMo, barrDay, barrHr, barrMin, barrSec, 20);
            if (iNumRet > 0)
            {
                miConnTimeout = 0;
                toolStripStatusLabelForm1.Text = string.Format("Connected to {0} {1}.", mstrLastSavedConnectionModel, mstrLastSavedConnectionSerial);
            } //if
            else
            {
                // Trace from zero: the first two empty ticks stay silent, and the third shows a
                // countdown of 3. The seventh consecutive empty tick sees the counter at 6, so 6 >
                // 5 holds, the timer stops and ReconnectAsync runs.
                if (miConnTimeout > 1)
                {
                    toolStripStatusLabelForm1.Text = string.Format("Waiting for readings. Resetting connection in {0}", 5 - miConnTimeout);
                } //if
                if (miConnTimeout++ > 5)
                {
                    toolStripStatusLabelForm1.Text = "Lost connection.";
                    mScanTimer.Stop();
                    // The timer restarts only after a successful reconnect. On failure polling
                    // stays stopped until the user scans again.
                    if (await ReconnectAsync())
                    {
                        mScanTimer.Start();
                    } //if
                } //if
                // An empty batch leaves the table, the log and the big display fields unchanged.
                return; //nothing more to do 
            } //else

            if (mbScanTimerComputeTl3Corr) //did the user connect to a new device?
            {
                // The clock offset comes from the newest reading in the batch, and the year byte
                // is an offset added to 2000.
                InitDateTimeCorrection(barrYr[iNumRet - 1] + 2000, barrMo[iNumRet - 1], barrDay[iNumRet - 1], barrHr[iNumRet - 1],
                    barrMin[iNumRet - 1], barrSec[iNumRet - 1]);
            } //if

            //log file error check
            if (mLogFile == null)
            {
                // Readings arrived but no log file is open, so this is treated as an error: the
                // device is disconnected and the form shows Disconnected.
                MessageBox.Show("Error writing to log file", "File Error");
                toolStripStatusLabelForm1.Text = string.Format("Log File error - disconnecting from the TL3");
                toolStripStatusLabelForm1.Invalidate();
                statusStripForm1.Update();
                mScanTimer.Stop();
                await DisconnectBle();
                UpdateControls(ProgramStates.Disconnected);
                return;
            } //if

            //clear table if user wants
            if (mbClearTable)
            {
                // The deferred clear runs before this batch is added, so the new readings start an
                // empty table.
                mbClearTable = false;
                mbsLoggedReadings.Clear();
            }

            //display the readings
            string strLogLine, errLog;
            string strReading = "";
            for (int i = 0; i < iNumRet; i++)
            {
                // Each reading's device timestamp is shifted by mtsTl3Corr before it is logged and
                // shown.
                DateTime dtAdj = AdjustDateTime(barrYr[i] + 2000, barrMo[i], barrDay[i], barrHr[i],
                    barrMin[i], barrSec[i]);
                LoggedReadingsItem logRdng = new LoggedReadingsItem(mstrLastSavedConnectionModel, mstrLastSavedConnectionSerial,
                    farrRdngs[i], barrUnits[i], dtAdj);
                strLogLine = logRdng.GetRecord();
                // A failed write shows the error and disconnects. The reading is still added to
                // the table below, as are the rest of the batch once the log file is closed.
                if (mLogFile != null && !mLogFile.LogFileWriteData(strLogLine, out errLog))
                {
                    //this should block on the MessageBox until the dialog is 
                    //dismissed by the user
                    MessageBox.Show(errLog, "Log File Error");
                    //if this is the 1st disconnect to run, stop and do the disconnect
                    //- the connection will be gone already
                    if (msemDisconnect.Wait(0))
                    {
                        if (Program.TpFcns.TpIsConnected())
                        {
                            mScanTimer.Stop();
                            await DisconnectBle();
                            CloseLogFile();
                            UpdateControls(ProgramStates.Disconnected);
                        }
                        msemDisconnect.Release();
                    } //if
                } //if

                //write to today's datagridview
                mblLoggedReadingsItem.Add(logRdng);

                //scroll down to recently added line only if need to
                if (mbsLoggedReadings.Count > miDispRowCount)
                {
                    // Once the table holds more rows than fit, the view scrolls by one row for
                    // each added row, which keeps the newest row in view. Until then it stays at
                    // the top.
                    mdgvLoggedReadings.FirstDisplayedScrollingRowIndex++;
                }
                else
                {
                    mdgvLoggedReadings.FirstDisplayedScrollingRowIndex = 0;
                }

                //limit the datgridviews to 3600 rows - this setting causes the
                //scrollbar functions to keep working even when
                //there are more than miDispRow on the displayGridView
                if (mblLoggedReadingsItem.Count > 3600)
                {
                    // Removing the oldest row whenever the count goes past 3600 keeps the table at
                    // exactly 3600 rows, the same limit Open uses.
                    mblLoggedReadingsItem.RemoveAt(0);
                }

                // Only the last reading of a batch updates the large display fields; earlier ones
                // appear only in the table and the log.
                if(i == (iNumRet - 1))
                {
                    //set display
                    txtDate.Text = logRdng.Date;
                    txtModel.Text = logRdng.Model;
                    txtSerial.Text = logRdng.Serial;
                    strReading = "";
                    try
                    {
                        // The reading text is parsed with the invariant culture and shown with
                        // three decimals, e.g. "72.5" shows as "72.500".
                        float fReading = float.Parse(logRdng.Reading, CultureInfo.InvariantCulture);
                        strReading = string.Format("{0:0.000}", fReading);
                    }
                    catch (Exception ex)
                    {
                        if (Program.TpKeepLog)
                        {
                            Program.TpFcns.AddErrLogEntry("ScanTimer_Tick", ex.Message);
                        } //if
                        // Text that cannot be parsed shows ERR, and the error is logged when the
                        // error log is on.
                        strReading = "ERR";
                    }
                    finally
                    {
                        // The finally block sets the display on success and failure alike.
                        txtTemp.Text = strReading;
                    } //finally

                    txtTime.Text = logRdng.Time;
                    txtUnits.Text = logRdng.Units;
                }
            } //for
        } //ScanTimer_Tick


        //final timeout is disconnect (5 consecutive connect timeouts)
        //2 timeouts then warnings in the statusbar panel, then attempt a reconnect, as the statebar
        //messages indicate
        private async Task<bool> ReconnectAsync()
        {
            // This runs only if no other disconnect holds the semaphore; otherwise it returns
            // false and the caller leaves the timer stopped. It disconnects and reopens the scan
            // dialog in auto-connect mode for the saved device. If the device is already not
            // connected, it only shows Disconnected and returns false.
            bool bConnected = false;
            if(msemDisconnect.Wait(0))
            {
                if (Program.TpFcns.TpIsConnected())
                {
                    toolStripStatusLabelForm1.Text = "Connection timed out - disconnecting from the TL3";
                    toolStripStatusLabelForm1.Invalidate();
                    statusStripForm1.Update();
                    await DisconnectBle();
                    toolStripStatusLabelForm1.Text = "attempting to reconnect";
                    toolStripStatusLabelForm1.Invalidate();
                    statusStripForm1.Update();
                    UpdateControls(ProgramStates.Disconnected);

                    // NoNewLog keeps mLogFile open and the table intact, so readings after a
                    // successful reconnect continue in the same log file.
                    if (await OpenScanDialog(AutoConnect, mstrLastSavedConnectionId, mstrLastSavedConnectionName, NoNewLog))
                    {
                        mbScanTimerComputeTl3Corr = true;
                        bConnected = true;
                        miConnTimeout = 0;
                    } //if
                    else
                    {
                        // A failed reconnect closes the log, because no further readings will
                        // arrive for it.
                        CloseLogFile();
                        toolStripStatusLabelForm1.Text = "Unable to reconnect";
                        toolStripStatusLabelForm1.Invalidate();
                        statusStripForm1.Update();
                    } //else
                } //if
                else
                {
                    UpdateControls(ProgramStates.Disconnected);
                } //else
                msemDisconnect.Release();
            } //if
            return bConnected;
        } //ReconnectAsync

        //calculate how far off the tl3's internal clock is from the computer time
        private void InitDateTimeCorrection(int iYr, int iMo, int iDay, int iHr, int iMin, int iSec)
        {
            // The offset is the computer's time minus the device's time. For example, if the
            // device reads 12:00:00 when the computer reads 12:01:30, the offset is +90 s, and a
            // later reading stamped 12:05:00 is shown as 12:06:30.
            DateTime rdngTime;
            try
            {
                rdngTime = new DateTime(iYr, iMo, iDay, iHr, iMin, iSec);
            }
            catch (ArgumentOutOfRangeException ex)
            {
                // Date fields that do not form a valid date fall back to the current time, which
                // makes the offset close to zero.
                rdngTime = DateTime.Now;
                if (Program.TpKeepLog)
                {
                    Program.TpFcns.AddErrLogEntry("ScanTimer_Tick", ex.Message);
                }
            } //catch
            DateTime currTime = DateTime.Now;
            mtsTl3Corr = currTime - rdngTime;
            // Clearing the flag limits the calculation to one per connection; later ticks only
            // apply the stored offset.
            mbScanTimerComputeTl3Corr = false;
        } //InitDateTimeCorrection

        //adjust the current TL3 reading by the time difference
        private DateTime AdjustDateTime(int iYr, int iMo, int iDay, int iHr, int iMin, int iSec)
        {
            // Any exception, whether from invalid fields or from adding the offset past DateTime's
            // range, gives the uncorrected current time instead.
            try
            {
                DateTime rdngTime = new DateTime(iYr, iMo, iDay, iHr, iMin, iSec);
                return rdngTime.Add(mtsTl3Corr);
            }
            catch (Exception ex)
            {
                if (Program.TpKeepLog)
                {
                    Program.TpFcns.AddErrLogEntry("ScanTimer_Tick", ex.Message);
                }
                return DateTime.Now;
            }
        } //AdjustDateTime


        private async void AutoLoadTimer_Tick(object sender, EventArgs e)
        {
            // Stopping the timer and removing the handler makes this a one-shot event, 500 ms
            // after Load.
            mAutoLoadTimer.Stop();
            mAutoLoadTimer.Tick -= AutoLoadTimer_Tick;
            // The box is checked again because the user may have changed it during the delay.
            if (cbAutoConnect.Checked)
            {
                UpdateControls(ProgramStates.Scan);
                // Unlike a reconnect, auto-connect at startup creates a new log file.
                if (await OpenScanDialog(AutoConnect, mstrLastSavedConnectionId, mstrLastSavedConnectionName, NewLog))
                {
                    mbScanTimerComputeTl3Corr = true;
                }
            }
        } //AutoLoadTimer_Tick


        private void cbAutoConnect_CheckedChanged(object sender, EventArgs e)
        {
             // The event also fires when code changes Checked, so AutoConnectUpdate re-enters here
             // with the current mProgState.
             AutoConnectUpdate(mProgState);
        } //cbAutoConnect_CheckedChanged

        /// <summary>
        /// At Startup it loads the saved device and the checkbox from the registry. In Connected or
        /// Disconnected it writes the checkbox choice, and the device identity when checked. A
        /// FileOpen state only shows a message, and Scan does nothing.
        /// </summary>
        private void AutoConnectUpdate(ProgramStates eProgState)
        {
            ProgRegistry progRegistry = new ProgRegistry();
            switch (eProgState)
            {
                case ProgramStates.Startup:
                    {
                        if (progRegistry.GetAttemptAutoConnect())
                        {
                            // If this changes Checked, CheckedChanged re-enters this method.
                            // mProgState is still Startup then, so the re-entry only repeats the
                            // registry read.
                            cbAutoConnect.Checked = true;
                            progRegistry.GetAutoConnectId(out mstrLastSavedConnectionId);
                            progRegistry.GetAutoConnectName(out mstrLastSavedConnectionName);
                            progRegistry.GetAutoConnectModel(out mstrLastSavedConnectionModel);
                            progRegistry.GetAutoConnectSerial(out mstrLastSavedConnectionSerial);
                            // If any saved field is empty, all four are cleared and auto-connect
                            // is unchecked, so a partial record is never used to connect.
                            if (mstrLastSavedConnectionId.Length == 0 ||
                                mstrLastSavedConnectionName.Length == 0 ||
                                mstrLastSavedConnectionModel.Length == 0 ||
                                mstrLastSavedConnectionSerial.Length == 0)
                            {
                                mstrLastSavedConnectionId = "";
                                mstrLastSavedConnectionModel = "";
                                mstrLastSavedConnectionName = "";
                                mstrLastSavedConnectionSerial = "";
                                cbAutoConnect.Checked = false;
                            }
                        }
                        else
                        {
                            cbAutoConnect.Checked = false;
                        }
                    } //case
                break;

                case ProgramStates.Connected:
                case ProgramStates.Disconnected:
                    {
                        if (cbAutoConnect.Checked)
                        {
                            // Registry data is written only when all four identity fields are
                            // known, and only while the box is checked.
                            if (mstrLastSavedConnectionId.Length > 0 &&
                                mstrLastSavedConnectionName.Length > 0 &&
                                mstrLastSavedConnectionModel.Length > 0 &&
                                mstrLastSavedConnectionSerial.Length > 0)
                            {
                                progRegistry.SetAttemptAutoConnect(true);
                                progRegistry.SetAutoConnectId(mstrLastSavedConnectionId);
                                progRegistry.SetAutoConnectName(mstrLastSavedConnectionName);
                                progRegistry.SetAutoConnectModel(mstrLastSavedConnectionModel);
                                progRegistry.SetAutoConnectSerial(mstrLastSavedConnectionSerial);
                            } //if
                            else
                            {
                                MessageBox.Show("There is missing connection data. Did you connect to a TL3 before checking auto-connect?", "Missing data");
                                    // Unchecking raises CheckedChanged, which re-enters with the
                                    // same state, takes the unchecked branch and stores false in
                                    // the registry.
                                    cbAutoConnect.Checked = false;
                            } //else
                        } //if
                        else
                        {
                            progRegistry.SetAttemptAutoConnect(false);
                        } //else
                    } //case
                    break;

                case ProgramStates.FileOpen:
                    //don't allow change when a file is open - this is confusing
                    MessageBox.Show("You need to be connected or just disconnected to change auto-connect settings.", "Can't change settings with a file open.");
                break;

                case ProgramStates.Scan:
                break;

                default:
                break;
            } //switch

        } //AutoConnectUpdate

        
        /// <summary>
        /// This wrapper gives every disconnect path one awaitable call into Program.TpFcns.
        /// </summary>
        private async Task DisconnectBle()
        {
            await Program.TpFcns.TpDisconnect();
        } //DisconnectBle
        
        /// <summary>
        /// This records the state first and then sets the enabled flags and the button text for it.
        /// The Connected state also shows the saved model and serial.
        /// </summary>
        private void UpdateControls(ProgramStates eState)
        {
            mProgState = eState;
            switch (eState)
            {
                case ProgramStates.Disconnected:
                    openToolStripMenuItem.Enabled = true;
                    closeToolStripMenuItem.Enabled = false;
                    saveAsToolStripMenuItem.Enabled = false;
                    newDirToolStripMenuItem.Enabled = true;
                    scanToolStripMenuItem.Enabled = true;
                    disconnectToolStripMenuItem.Enabled = false;
                    clearTableToolStripMenuItem.Enabled = true;
                    cbAutoConnect.Enabled = true;
                    btnScanDisc.Text = "Scan";
                    btnScanDisc.Enabled = true;
                    break;

                case ProgramStates.Connected:
                    openToolStripMenuItem.Enabled = false;
                    saveAsToolStripMenuItem.Enabled = false;
                    closeToolStripMenuItem.Enabled = false;
                    newDirToolStripMenuItem.Enabled = false;
                    scanToolStripMenuItem.Enabled = false;
                    disconnectToolStripMenuItem.Enabled = true;
                    clearTableToolStripMenuItem.Enabled = true;
                    cbAutoConnect.Enabled = true;
                    btnScanDisc.Text = "Disconnect";
                    btnScanDisc.Enabled = true;
                    txtModel.Text = mstrLastSavedConnectionModel;
                    txtSerial.Text = mstrLastSavedConnectionSerial;
                    break;

               case ProgramStates.FileOpen:
                    openToolStripMenuItem.Enabled = false;
                    closeToolStripMenuItem.Enabled = true;
                    saveAsToolStripMenuItem.Enabled = true;
                    newDirToolStripMenuItem.Enabled = true;
                    scanToolStripMenuItem.Enabled = false;
                    disconnectToolStripMenuItem.Enabled = false;
                    clearTableToolStripMenuItem.Enabled = false;
                    cbAutoConnect.Enabled = false;
                    btnScanDisc.Text = "Scan";
                    btnScanDisc.Enabled = false;
               break;

                // Scan leaves every control as it was; only mProgState changes.
                case ProgramStates.Scan:
                    break;

                case ProgramStates.Startup:
                    openToolStripMenuItem.Enabled = true;
                    closeToolStripMenuItem.Enabled = false;
                    saveAsToolStripMenuItem.Enabled = false;
                    newDirToolStripMenuItem.Enabled = true;
                    scanToolStripMenuItem.Enabled = true;
                    disconnectToolStripMenuItem.Enabled = false;
                    clearTableToolStripMenuItem.Enabled = false;
                    cbAutoConnect.Enabled = false;
                    btnScanDisc.Text = "Scan";
                    btnScanDisc.Enabled = true;
                    // At startup the model box shows the saved device name, and the serial box
                    // shows the saved serial.
                    txtModel.Text = mstrLastSavedConnectionName.Length > 0 ? mstrLastSavedConnectionName : "";
                    txtSerial.Text = mstrLastSavedConnectionSerial.Length > 0 ? mstrLastSavedConnectionSerial : "";
                    break;

                default:
                break;
            } //switch

        } //UpdateControls

        /// <summary>
        /// When the text is longer than the limit, only its tail is kept, behind "...". For a
        /// 100-character path and a limit of 80, Substring(100 - 80 + 3) keeps the last 77
        /// characters, giving 80 in total. The limit must be at least 3. It returns whether the
        /// text was shortened.
        /// </summary>
        private bool TruncateString(string strInput, out string strOutput, int iMaxLen)
        {
            bool bTruncated = false;
            if (strInput.Length > iMaxLen)
            {
                strOutput = string.Format("...{0}", strInput.Substring(strInput.Length - iMaxLen + 3));
                bTruncated = true;
            }
            else
            {
                strOutput = strInput;
            }
            return bTruncated;
        } //TruncateString

        private async void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            bool bHadToDisconnect = false;
            if (msemDisconnect.Wait(0))
            {
                if (Program.TpFcns.TpIsConnected())
                {
                    toolStripStatusLabelForm1.Text = "Disconnecting from the TL3";
                    // Cancel must be set before the first await, because the close decision is
                    // read when the handler first yields. The close is then redone below after the
                    // disconnect.
                    e.Cancel = true;
                    mScanTimer.Stop();
                    await DisconnectBle();
                    CloseLogFile();
                    bHadToDisconnect = true;
                }
                //stop logging
                if (Program.TpKeepLog)
                {
                    Program.TpFcns.TpStopLog();
                }
                msemDisconnect.Release();
                if (bHadToDisconnect)
                {
                    // Calling Close again raises this handler once more. The device is now
                    // disconnected and the semaphore released, so the second pass does not cancel.
                    Close();
                }
            }
            else    //already trying to disconnect
            {
                // Another path holds the semaphore. Unless Exit already got the user's consent,
                // the user is asked, and answering No keeps the form open.
                if (!mbForceClose)
                {
                    DialogResult dr = MessageBox.Show("Busy disconnecting. Close anyway?", "Trying to disconnect.", MessageBoxButtons.YesNo);
                    if (dr == DialogResult.No)
                    {
                        e.Cancel = true;
                    }
                }
            }
        } //Form1_FormClosing

    } //Form1
} //DalveVo
