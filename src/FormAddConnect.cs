/*
 * Shows a dialog that scans for Bluetooth TL3 devices, lists them in a grid, and pairs and
 * connects one chosen by the user or matched by a stored auto-connect id, leaving the outcome in
 * fields read through the getters after it closes. Load starts the scan and a two-second scan
 * timer whose ticks merge found devices into a binding list behind the grid. The tick,
 * double-click and Connect paths all call TryPairAndConnect under a one-slot semaphore taken with
 * Wait(0), so an overlapping attempt is refused, not queued. Cancel, Stop and closing cancel the
 * token and await mPairComplete, which PairAndConnectItem completes last.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Drawing;
using System.Threading;
using System.Collections.Generic;

namespace DalveVo
{
    public partial class FormAddConnect : Form
    {
        /// <summary>
        /// Filled from TpGetLastError only when a connect fails; shown in the status bar and
        /// failure messages, and keeps the last failure's text until the next failure.
        /// </summary>
        private string mstrPairingStatus = "";
        /// <summary>
        /// These four are set only after a successful connect: model and serial are read from the
        /// device, id and name from the snapshot of the chosen list entry.
        /// </summary>
        private string mstrConnModel = "";
        private string mstrConnSerial = "";
        private string mstrConnId = "";
        private string mstrConnName = "";

        /// <summary>
        /// List index of the entry being connected, or -1 when no attempt runs; PairingTimer_Tick
        /// blinks this row, and each connect path sets it back to -1 after its attempt.
        /// </summary>
        private int miSelIdx = -1;
        /// <summary>
        /// Id the scan timer looks for in auto-connect mode; the name is only displayed.
        /// </summary>
        private string mstrAutoConnectId = "";
        private string mstrAutoConnectName = "";

        /// <summary>
        /// The timers are created here but not started; Load starts the scan timer once the first
        /// scan is running. DialogResult defaults to OK, so a close without an explicit result
        /// reports OK and success is told apart by IsConnected.
        /// </summary>
        public FormAddConnect()
        {
            InitializeComponent();
            this.Load += new System.EventHandler(this.FormAddConnect_Load);
            this.FormClosed += new FormClosedEventHandler(this.FormAddConnect_FormClosed);

            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.DialogResult = DialogResult.OK;

            msemConn = new SemaphoreSlim(1);
            SetScanTimer();
            SetPairingTimer();
        }

        /// <summary>
        /// Must be called before the form loads, because Load reads mbAutoConnect to choose between
        /// the auto-connect and plain scanning layouts.
        /// </summary>
        public void SetAutoConnect(bool bAttemptAutoConnect, string strAutoConnectId, string strAutoConnectName)
        {
            mbAutoConnect = bAttemptAutoConnect;
            mstrAutoConnectId = strAutoConnectId;
            mstrAutoConnectName = strAutoConnectName;
        }
        /// <summary>
        /// The getters reflect the last attempt; model, serial, id and name stay empty unless a
        /// connect succeeded.
        /// </summary>
        public bool IsConnected()
        {
            return mbConnected;
        }
        public string ConnectedModel()
        {
            return mstrConnModel;
        }
        public string ConnectedSerial()
        {
            return mstrConnSerial;
        }
        public string ConnectedId()
        {
            return mstrConnId;
        }
        public string ConnectedName()
        {
            return mstrConnName;
        }

        /// <summary>
        /// Single full-row selection means btnConnect_Click sees at most one selected row.
        /// </summary>
        private void SetupLayout()
        {
            mdgvScanData.MultiSelect = false;
            mdgvScanData.RowHeadersVisible = false;
            mdgvScanData.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            mdgvScanData.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
            mdgvScanData.SelectionMode = DataGridViewSelectionMode.FullRowSelect;

            this.Name = "FormAddConnect";
            this.Text = "Connect to TL3";

            this.PerformLayout();
        }

        /// <summary>
        /// Builds the binding chain from list to BindingSource to grid; the grid generates its
        /// columns from the item type, so the Columns[0], [1] and [2] lines need at least three
        /// generated columns or the indexer throws. Called once from Load, so the double-click
        /// handler is attached once.
        /// </summary>
        private void InitTpAdvData()
        {
            mblTpDispBleAdvItem = null;
            mblTpDispBleAdvItem = new BindingList<TpDispBleAdvItem>();
            mbsTpAdvList = null;
            mbsTpAdvList = new BindingSource();
            mbsTpAdvList.DataSource = mblTpDispBleAdvItem;
            mdgvScanData.DataSource = mbsTpAdvList;
            this.mdgvScanData.Font = new Font(mdgvScanData.Font.FontFamily, 12, FontStyle.Regular);

            this.mdgvScanData.ColumnHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.BottomCenter;
            this.mdgvScanData.ColumnHeadersDefaultCellStyle.Font = new Font(mdgvScanData.Font.FontFamily, 12, FontStyle.Bold);
            this.mdgvScanData.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.Raised;
            this.mdgvScanData.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;

            mdgvScanData.Columns[0].Width = 150;
            mdgvScanData.Columns[0].ReadOnly = true;
            mdgvScanData.Columns[1].AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            mdgvScanData.Columns[1].ReadOnly = true;
            mdgvScanData.Columns[2].AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            mdgvScanData.Columns[2].ReadOnly = true;

            mdgvScanData.CellDoubleClick +=
                new DataGridViewCellEventHandler(TpAdvList_CellDoubleClick);
        }

        /// <summary>
        /// Order matters: layout, binding, mode-specific controls, then the first scan. A scan that
        /// fails to start is stopped and retried once; a second failure closes with OK and
        /// mbConnected false. The scan timer and mbIsFormInit are set only when this method reaches
        /// its end, so if TpStartScan throws, the early return leaves both off and the buttons keep
        /// answering "still initializing".
        /// </summary>
        private async void FormAddConnect_Load(object sender, EventArgs e)
        {
            bool bScan = false;

            SetupLayout();
            InitTpAdvData();

            // Auto-connect mode keeps the last-connection label and the Stop button; plain mode
            // hides and disables them.
            if (mbAutoConnect)
            {
                txtLastConnection.Text = mstrAutoConnectName;
                txtConnectMsg.Text = "Attempting to auto-connect. Click 'Stop' to stop.";
                toolStripStatusLabel.Text = "auto connect";
                toolStripStatusLabel.Invalidate();
                statusStripAddConnect.Update();
            }
            else
            {
                txtLastConnection.Text = "";
                txtLastConnection.Visible = false;
                btnCancelAutoConnect.Enabled = false;
                btnCancelAutoConnect.Visible = false;
                label1.Enabled = false;
                label1.Visible = false;
                toolStripStatusLabel.Text = "scanning";
                toolStripStatusLabel.Invalidate();
                statusStripAddConnect.Update();
            }

            if (Program.TpFcns == null)
            {
                MessageBox.Show("Error accessing BLE functions, close and re-start this program",
                    "Program error");
            }
            else
            {
                toolStripStatusLabel.Text = "starting scan for Bluetooth devices.";
                toolStripStatusLabel.Invalidate();
                statusStripAddConnect.Update();

                try
                {
                    bScan = Program.TpFcns.TpStartScan();
                }
                catch (Exception lEx)
                {
                    MessageBox.Show(string.Format("Error Starting Scan. Try to correct the error, close and reopen the program.\n{0}",
                    lEx.Message));
                    return;
                }
                // A false return from TpStartScan is treated as failure; the scan is stopped
                // before the single retry.
                if (!bScan)
                {
                    await Program.TpFcns.TpStopScanAsync();
                    if (!Program.TpFcns.TpStartScan())
                    {
                        MessageBox.Show("Error starting scan\n.Make sure you have a bluetooth adapter\n and that it is enabled.",
                            "Device Watcher error");
                        mbConnected = false;
                        this.DialogResult = DialogResult.OK;
                        this.Close();
                        return;
                    }
                }
                toolStripStatusLabel.Text = "scanning for Bluetooth devices.";
                toolStripStatusLabel.Invalidate();
                statusStripAddConnect.Update();
            }
            mScanTimer.Start();
            mbIsFormInit = true;
        }

        private async void FormAddConnect_FormClosed(object sender, FormClosedEventArgs e)
        {
            await Program.TpFcns.TpStopScanAsync();
            mScanTimer.Stop();
        }

        // timer used repetitively to scan for a TL3 using Bluetooth
        //
        private void SetScanTimer()
        {
            // A WinForms timer raises Tick on the UI thread, so the tick handler can touch the
            // binding list and controls directly.
            this.mScanTimer = new System.Windows.Forms.Timer();
            mScanTimer.Tick += new EventHandler(ScanTimer_Tick);
            mScanTimer.Interval = 2000; // in miliseconds
        }

        /// <summary>
        /// Each tick first marks every known entry unavailable with an RSSI of -100, then refreshes
        /// or appends entries from the current results, matched by device id. Example: the list
        /// holds A and B and the scan returns B and C; A ends unavailable at -100, B is available
        /// with the new RSSI and name, C is appended. Entries are removed only by RestartScan
        /// clearing the list. A -1 from TpGetAvailTl3 skips the merge but not the auto-connect
        /// step.
        /// </summary>
        private async void ScanTimer_Tick(object sender, EventArgs e)
        {
            List<TpBleAdvItem> objTpFoundDevs = new List<TpBleAdvItem>();
            bool bFound = false;

            if (Program.TpFcns.TpGetAvailTl3(objTpFoundDevs) != -1)
            {
                foreach (TpDispBleAdvItem Ad in mblTpDispBleAdvItem)
                {
                    Ad.UpdAvailState(TpDispBleAdvItem.AvailState.UNAVAILABLE);
                    Ad.UpdRssi(-100);
                }
                // go thru the list of currently found bluetooth TL3 devices
                foreach (TpBleAdvItem foundad in objTpFoundDevs)
                {
                    bFound = false;
                    // go through list of TL3 we've found in the past, even though they may not currently be avail
                    foreach (TpDispBleAdvItem oldad in mblTpDispBleAdvItem)
                    {
                        // is current in the list of all found TL3 we've seen in the past
                        if (oldad.GetDevId().CompareTo(foundad.GetDevId()) == 0)
                        {
                            // found TL3 already in the list. Update info
                            oldad.UpdAvailState(TpDispBleAdvItem.AvailState.AVAILABLE);
                            oldad.UpdRssi(foundad.Rssi);
                            oldad.UpdName(foundad.Name);
                            bFound = true;
                            break;
                        }
                    }
                    // the dev isn't in the list of TL3 found in the past, add it.
                    if (bFound == false)
                    {
                        // the tl3 doesn't exist in the list, add to list.
                        mblTpDispBleAdvItem.Add(new TpDispBleAdvItem(foundad));
                    }
                }
                // Refreshes every grid row at once after the merge.
                mblTpDispBleAdvItem.ResetBindings();
            }
            if (mbAutoConnect)
            {
                // Wait(0) tries the semaphore without blocking; if an attempt already holds it,
                // this tick skips auto-connect and a later tick tries again. Each path below
                // releases it once: before closing on success, otherwise at the end of this block.
                if (msemConn.Wait(0) == true)
                {
                    // With no row matching the stored id, nothing is attempted this tick.
                    miSelIdx = CheckListForMatchingId(mstrAutoConnectId);
                    if (miSelIdx != -1)
                    {
                        // TryPairAndConnect stops this timer during the attempt and restarts it
                        // afterwards, so no other tick runs meanwhile.
                        mbConnected = await TryPairAndConnect(miSelIdx);
                        miSelIdx = -1;
                        if (mbConnected)
                        {
                            msemConn.Release();
                            this.DialogResult = DialogResult.OK;

                            this.Close();
                            return;
                        }
                        toolStripStatusLabel.Text = "Connection Failed: " + mstrPairingStatus;
                        toolStripStatusLabel.Invalidate();
                        statusStripAddConnect.Update();
                        // After a failed attempt the list is cleared and the scan restarted, so
                        // the device must be seen again before the next auto-connect try.
                        if (await RestartScan() == false)
                        {
                            toolStripStatusLabel.Text = "restarting scan failed.";
                            toolStripStatusLabel.Invalidate();
                            statusStripAddConnect.Update();

                            MessageBox.Show("Error starting scan\n.Make sure you have a bluetooth adapter\n and that it is enabled.",
                                "Device Watcher error");
                            mbConnected = false;
                            this.DialogResult = DialogResult.OK;
                            this.Close();
                        }
                    }
                    msemConn.Release();
                }
                else
                {
                    Debug.WriteLine("msemConn.WaitAsync fail");
                }
            }
        }

        /// <summary>
        /// Unlike btnConnect_Click, this path does not check the row's availability and does not
        /// restart the scan after a failure. A header double-click gives a RowIndex of -1, which
        /// TryPairAndConnect turns into false, so the failure message appears.
        /// </summary>
        private async void TpAdvList_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            int selIdx = e.RowIndex;

            if (mbIsFormInit == false)
            {
                MessageBox.Show("Form is still initializing.", "not ready");
                return;
            }

            // The semaphore is released before the dialog closes or any message shows.
            if (msemConn.Wait(0) == true)
            {
                mbConnected = await TryPairAndConnect(selIdx);
                miSelIdx = -1;
                msemConn.Release();
                if (mbConnected)
                {
                    this.DialogResult = DialogResult.OK;
                    this.Close();
                }
                else
                {
                    toolStripStatusLabel.Text = "Error connecting: " + mstrPairingStatus;
                    toolStripStatusLabel.Invalidate();
                    statusStripAddConnect.Update();
                    MessageBox.Show("Failed to connect - " + mstrPairingStatus,
                        "connection failure");
                }
            }
            else
            {
                MessageBox.Show("Already trying to connect. The program will show a message on connection success/fail.",
                    "Program busy");
            }
        }

        /// <summary>
        /// While a connect is in progress, cancels its token and waits for PairAndConnectItem to
        /// finish; the dialog closes with Cancel only if that attempt ended unconnected, otherwise
        /// the connecting handler closes it with OK. With no attempt running it closes with Cancel
        /// unless already connected.
        /// </summary>
        private async void btnCancel_Click(object sender, EventArgs e)
        {
            if (mbIsFormInit == false)
            {
                MessageBox.Show("Form is still initializing.", "not ready");
                return;
            }

            if (mbConnecting == true)
            {
                try
                {
                    mTokSource.Cancel();
                    if (await mPairComplete.Task == false)
                    {
                        this.DialogResult = DialogResult.Cancel;
                        toolStripStatusLabel.Text = "Canceling connection.";
                        toolStripStatusLabel.Invalidate();
                        statusStripAddConnect.Update();

                        this.Close();
                    }
                }
                catch (Exception ex)
                {
                    // The error is logged only when logging is on; the message box shows either
                    // way.
                    if (Program.TpKeepLog == true)
                    {
                        Program.TpFcns.AddErrLogEntry("FormAddDonnect btnCancel_Click", ex.Message);
                    }
                    MessageBox.Show("Error aborting connection. You may need to manually remove the connected TL3 in Windows.");
                }
            }
            else if (mbConnected == false)
            {
                this.DialogResult = DialogResult.Cancel;
                this.Close();
            }
        }

        /// <summary>
        /// Takes the first selected row; an unavailable selection leaves miSelIdx unchanged (-1
        /// when no attempt runs) and leads to the prompt. On failure the scan is restarted, which
        /// empties the list, and a restart that fails twice closes the dialog with OK and
        /// mbConnected false.
        /// </summary>
        private async void btnConnect_Click(object sender, EventArgs e)
        {
            var selectedRows = mdgvScanData.SelectedRows;

            if (mbIsFormInit == false)
            {
                MessageBox.Show("Form is still initializing.", "not ready");
                return;
            }

            foreach (DataGridViewRow selRow in selectedRows)
            {
                if (selRow.Selected)
                {
                    if(mblTpDispBleAdvItem[selRow.Index].GetAvailState() == TpDispBleAdvItem.AvailState.UNAVAILABLE)
                    {
                        break;
                    }
                    miSelIdx = selRow.Index;
                    break;
                }
            }
            if (miSelIdx == -1)
            {
                MessageBox.Show("Select an available TL3 to connect to.",
                    "Click an available TL3");
                return;
            }
            if (msemConn.Wait(0) == true)
            {
                mbConnected = await TryPairAndConnect(miSelIdx);
                miSelIdx = -1;
                msemConn.Release();
                if (mbConnected)
                {
                    this.DialogResult = DialogResult.OK;
                    this.Close();
                }
                else
                {
                    toolStripStatusLabel.Text = "Error connecting: " + mstrPairingStatus;
                    toolStripStatusLabel.Invalidate();
                    statusStripAddConnect.Update();
                    MessageBox.Show("Failed to connect - " + mstrPairingStatus, 
                        "connection failure");

                    if (await RestartScan() == false)
                    {
                        toolStripStatusLabel.Text = "restarting scan failed.";
                        toolStripStatusLabel.Invalidate();
                        statusStripAddConnect.Update();

                        MessageBox.Show("Error starting scan\n.Make sure you have a bluetooth adapter\n and that it is enabled.",
                            "Device Watcher error");
                        mbConnected = false;
                        this.DialogResult = DialogResult.OK;
                        this.Close();
                    }
                }
            }
            else
            {
                MessageBox.Show("Already trying to connect. The program will show a message on connection success/fail.",
                    "Program busy");
            }
        }

        /// <summary>
        /// Turns off auto-connect for the rest of the dialog. A running attempt is cancelled and
        /// awaited first, and auto-connect is turned off only if it did not connect; a successful
        /// one closes the dialog through its own path. The button is disabled but stays visible.
        /// </summary>
        private async void btnCancelAutoConnect_Click(object sender, EventArgs e)
        {
            if (mbIsFormInit == false)
            {
                MessageBox.Show("Form is still initializing.", "not ready");
                return;
            }

            if (mbConnecting == true)
            {
                try
                {
                    mTokSource.Cancel();
                    await mPairComplete.Task;
                    if (mbConnected == false)
                    {
                        mbAutoConnect = false;
                        btnCancelAutoConnect.Enabled = false;
                        label1.Enabled = false;
                        txtConnectMsg.Text = "Select an available TL3 by double clicking or hightlight and click 'Connect'";
                    }
                }
                catch (Exception ex)
                {
                    if (Program.TpKeepLog == true)
                    {
                        Program.TpFcns.AddErrLogEntry("FormAddDonnect btnCancelAutoConnect_Click", ex.Message);
                    }
                    MessageBox.Show("Error aborting connection. You may need to manually remove the connected TL3 in Windows.");
                }
            }
            else
            {
                mbAutoConnect = false;
                btnCancelAutoConnect.Enabled = false;
                label1.Enabled = false;
                txtConnectMsg.Text = "Select an available TL3 by double clicking or hightlight and click 'Connect'";
            }
        }

        /// <summary>
        /// Shared entry for every connect path; -1 means no selection and returns false at once.
        /// The scan timer is stopped so ticks cannot merge into the list or start an auto-connect
        /// meanwhile, and the pairing timer blinks the row at miSelIdx; both are swapped back
        /// afterwards, also after an exception.
        /// </summary>
        private async Task<bool> TryPairAndConnect(int iSelIdx)
        {
            if (iSelIdx == -1)
            {
                return false;
            }
            miSelIdx = iSelIdx;
            mScanTimer.Stop();
            mPairingTimer.Start();
            try
            {
                mbConnected = await PairAndConnectItem(miSelIdx);
            }
            catch (Exception ex)
            {
                if (Program.TpKeepLog == true)
                {
                    Program.TpFcns.AddErrLogEntry("FormAddDonnect TryPairAndConnect", ex.Message);
                }
                Debug.WriteLine("TryPairAndConnect - exception: {0}", ex.Message);
                // A throw skips the end of PairAndConnectItem, so the cancel handlers and
                // FormClosing that wait on mPairComplete are released here.
                mbConnecting = false;
                if (mPairComplete != null)
                {
                    // TrySetResult does not throw on a source that is already completed, such as
                    // one left from an earlier attempt when the throw came before a new one was
                    // made.
                    mPairComplete.TrySetResult(mbConnected);
                }
            }
            mPairingTimer.Stop();
            mScanTimer.Start();

            return mbConnected;
        }

        /// <summary>
        /// Copies the chosen entry before any await, then connects with a fresh token source and
        /// completion source. mbConnecting is true only across TpConnect, the window in which the
        /// cancel handlers and FormClosing call Cancel on the token. After a failure the error text
        /// is fetched, the link dropped and scanning restarted; after success model, serial, id and
        /// name are stored. mPairComplete is completed after all of this, so waiters see the final
        /// mbConnected.
        /// </summary>
        private async Task<bool> PairAndConnectItem(int iListIdx)
        {
            // Progress<T> captures the UI SynchronizationContext when created here, so reports
            // from TpConnect update the label on the UI thread.
            Progress<string> progressReport =
                new Progress<string>(msg =>
                    {
                        toolStripStatusLabel.Text = msg;
                    });

            // Guards against an index past the end of the list.
            if (mblTpDispBleAdvItem.Count <= iListIdx)
            {
                return false;
            }

            TpBleAdvItem foundad = new TpBleAdvItem(
                mblTpDispBleAdvItem[iListIdx].GetAddr(),
                mblTpDispBleAdvItem[iListIdx].Name,
                mblTpDispBleAdvItem[iListIdx].GetRssi(),
                mblTpDispBleAdvItem[iListIdx].GetDevId(),
                mblTpDispBleAdvItem[iListIdx].GetDevKind(),
                mblTpDispBleAdvItem[iListIdx].GetIsPaired());

            toolStripStatusLabel.Text = string.Format("Connecting to TL3 {0}", mblTpDispBleAdvItem[iListIdx].Name);
            toolStripStatusLabel.Invalidate();
            statusStripAddConnect.Update();
            // A new token source per attempt; it is disposed and nulled at the end, after
            // mbConnecting is already false and the handlers no longer call Cancel on it.
            mTokSource = new System.Threading.CancellationTokenSource();
            mToken = mTokSource.Token;

            mPairComplete = null;
            mPairComplete = new TaskCompletionSource<bool>();
            mbConnecting = true;
            mbConnected = await Program.TpFcns.TpConnect(foundad, progressReport, mToken);
            mbConnecting = false;

            if (mbConnected == false)
            {
                Program.TpFcns.TpGetLastError(ref mstrPairingStatus);
            }
            // The scan is stopped on both outcomes; on failure it is started again below.
            await Program.TpFcns.TpStopScanAsync();
            if (mbConnected == true)
            {
                mstrConnModel = await Program.TpFcns.TpGetTl3Model(mstrConnModel);
                mstrConnSerial = await Program.TpFcns.TpGetTl3Serial(mstrConnSerial);
                // Taken from the copy, since a rescan may have cleared the list meanwhile.
                mstrConnId = foundad.GetDevId();
                mstrConnName = foundad.Name;
            }
            else
            {
                await Program.TpFcns.TpDisconnect();
                if (Program.TpFcns.TpStartScan() == false)
                {
                    MessageBox.Show("Error scanning for Bluetooth devices. Please close and restart.",
                        "error starting scan");
                }
            }
            // Releases any handler awaiting mPairComplete.Task; the fresh source made above has
            // not been completed yet, so SetResult does not throw.
            mPairComplete.SetResult(mbConnected);
            mTokSource.Dispose();
            mTokSource = null;
            return mbConnected;
        }

        /// <summary>
        /// At 500 ms per tick, a blinking row goes through one BLINK/AVAILABLE cycle per second.
        /// </summary>
        private void SetPairingTimer()
        {
            this.mPairingTimer = new System.Windows.Forms.Timer();
            mPairingTimer.Tick += new EventHandler(PairingTimer_Tick);
            mPairingTimer.Interval = 500; // in miliseconds
        }

        /// <summary>
        /// Alternates the row being connected between BLINK and AVAILABLE and refreshes only that
        /// row with ResetItem. The bounds check skips the tick when no attempt runs (-1) or the
        /// list is shorter than the index.
        /// </summary>
        private void PairingTimer_Tick(object sender, EventArgs e)
        {
            if (miSelIdx != -1 && miSelIdx >= 0 && miSelIdx < mblTpDispBleAdvItem.Count)
            {
                if (mbAvailBlink == true)
                {
                    mbAvailBlink = false;
                    mblTpDispBleAdvItem[miSelIdx].UpdAvailState(TpDispBleAdvItem.AvailState.AVAILABLE);
                }
                else
                {
                    mbAvailBlink = true;
                    mblTpDispBleAdvItem[miSelIdx].UpdAvailState(TpDispBleAdvItem.AvailState.BLINK);
                }
                mblTpDispBleAdvItem.ResetItem(miSelIdx);
            }
        }

        /// <summary>
        /// Returns the index of the first grid row whose bound item has the given id, or -1.
        /// TryPairAndConnect uses that row index as a list index, which relies on grid rows and
        /// list entries keeping the same order.
        /// </summary>
        private int CheckListForMatchingId(string strId)
        {
            int iRetVal = -1;
            foreach (DataGridViewRow Row in mdgvScanData.Rows)
            {
                if (((TpDispBleAdvItem)Row.DataBoundItem).GetDevId().CompareTo(strId) == 0)
                {
                    iRetVal = Row.Index;
                    break;
                }
            }
            return iRetVal;
        }

        /// <summary>
        /// While an attempt runs, the first close is cancelled, the token cancelled and the attempt
        /// awaited, then Close is called again; by then mbConnecting is false, so the second pass
        /// lets the form close. e.Cancel has to be set before the await, because the event has
        /// already returned to WinForms once the handler first awaits.
        /// </summary>
        private async void FormAddConnect_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (mbConnecting == true)
            {
                try
                {
                    mTokSource.Cancel();
                    e.Cancel = true;
                    await mPairComplete.Task;
                    this.DialogResult = DialogResult.Cancel;
                    this.Close();
                }
                catch (Exception ex)
                {
                    if (Program.TpKeepLog == true)
                    {
                        Program.TpFcns.AddErrLogEntry("FormAddDonnect FormAddConnect_FormClosing", ex.Message);
                    }
                    MessageBox.Show("Error aborting connection. You may need to manually remove the connected TL3 in Windows.");
                    // Cleared so the repeated Close is not held up by the connecting check.
                    mbConnecting = false;
                    this.Close();
                }
            }
        }

        /// <summary>
        /// mbIsFormInit doubles as a busy flag: clearing it makes the buttons and the double-click
        /// answer "still initializing" until the rescan finishes. The scan timer does not check it,
        /// so ticks keep running during the rescan.
        /// </summary>
        private async void btnRescan_Click(object sender, EventArgs e)
        {
            if (mbIsFormInit == false)
            {
                MessageBox.Show("Form is still initializing.", "not ready");
                return;
            }
            mbIsFormInit = false;

            if (await RestartScan() == false)
            {
                toolStripStatusLabel.Text = "restarting scan failed.";
                toolStripStatusLabel.Invalidate();
                statusStripAddConnect.Update();

                MessageBox.Show("Error starting scan\n.Make sure you have a bluetooth adapter\n and that it is enabled.",
                    "Device Watcher error");
                mbConnected = false;
                this.DialogResult = DialogResult.OK;
                this.Close();
            }

            mbIsFormInit = true;
        }

        /// <summary>
        /// Stops the scan, empties the list and starts again, with one stop-and-retry if the first
        /// start fails. Returns false only if both starts fail; the final status text is written
        /// either way, and each caller overwrites it on failure.
        /// </summary>
        private async Task<bool> RestartScan()
        {
            bool bSuccess = true;

            toolStripStatusLabel.Text = "stopping scan";
            toolStripStatusLabel.Invalidate();
            statusStripAddConnect.Update();

            await Program.TpFcns.TpStopScanAsync();

            // The grid empties through its binding, and any index taken before this no longer
            // points at the same device; the next ticks rebuild the list from scratch.
            mblTpDispBleAdvItem.Clear();

            toolStripStatusLabel.Text = "starting scan";
            toolStripStatusLabel.Invalidate();
            statusStripAddConnect.Update();
            if (Program.TpFcns.TpStartScan() == false)
            {
                toolStripStatusLabel.Text = "start scan failed, retrying";
                toolStripStatusLabel.Invalidate();
                statusStripAddConnect.Update();
                await Program.TpFcns.TpStopScanAsync();
                if (Program.TpFcns.TpStartScan() == false)
                {
                    bSuccess = false;
                }
            }
            toolStripStatusLabel.Text = "scanning for Bluetooth devices.";
            toolStripStatusLabel.Invalidate();
            statusStripAddConnect.Update();
            return bSuccess;
        }
    }
}
