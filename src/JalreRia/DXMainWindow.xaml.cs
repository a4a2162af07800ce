/*
 * Runs a server that accepts device connections on port 7000 and turns framed text packets into
 * rows in a local store. A background thread then copies those rows into a MySQL table. The
 * receive handler keeps a partial-packet buffer per connection, answers time and keep-alive
 * queries, and parses fixed-length count and temperature/humidity packets. A one-second dispatcher
 * timer shows the clock and broadcasts the time once a day at the configured hour. Three static
 * log boxes (data, system, error) collect the output, and an INI file supplies database and sync
 * settings. The constructor wires everything up and ends by starting the server.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Media;
using DevExpress.Xpf.Core;
using System.Net;
using JalreRia.ENTITIES;
using System.Linq;
using DXListBox;
using System.Windows.Controls;
using JalreRia.LIB;
using DevExpress.Xpf.Editors;
using System.Threading;
using System.Diagnostics;

namespace JalreRia
{
    /// <summary>
    /// DXMainWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class DXMainWindow : DXWindow
    {
        /// <summary>
        /// Static, so every instance of this window writes to the same three log controls; each is
        /// placed into its host content control by the matching Set...Log method.
        /// </summary>
        public static DXListBox.TMListBox lp_datalog = new DXListBox.TMListBox();
        public static DXListBox.TMListBox lp_systemlog = new DXListBox.TMListBox();
        public static DXListBox.TMListBox lp_errorlog = new DXListBox.TMListBox();
        /// <summary>
        /// Holds one ucIPList row per distinct connected device IP; the constructor makes it the
        /// content of the scroll viewer, and SortList reorders its children.
        /// </summary>
        public static StackPanel _sp = new StackPanel();
        /// <summary>
        /// Created by SetTimer; its Tick runs on the UI thread, so it can touch controls directly.
        /// </summary>
        System.Windows.Threading.DispatcherTimer timer;

        /// <summary>
        /// Created in SetServer, so StartServer, the button handlers and the timer all depend on
        /// SetServer having run first.
        /// </summary>
        EasySocketX.EasySocketXX socket;

        /// <summary>
        /// ipList and ucIpList are appended together in socket_OnSConnected, one IP string and its
        /// row control per device; SortList matches the two by the IP text, not by index.
        /// </summary>
        static List<string> ipList = new List<string>();
        static List<ucIPList> ucIpList = new List<ucIPList>();

        /// <summary>
        /// Gates the inner loop of Run; when false the worker thread only sleeps in three-second
        /// steps until set again or aborted.
        /// </summary>
        private bool isRunning = true;
        private bool bReset = false;
        private int[] arrSignal = new int[3];
        Thread thInsert;
        /// <summary>
        /// Working buffer for the receive call in progress only; the per-device state lives in
        /// recvPackets and is copied in and out around each call.
        /// </summary>
        private string _recvPacket = string.Empty;
        /// <summary>
        /// Keyed by DataID (PeerIP(PeerPort)), so two connections from the same IP on different
        /// ports keep separate buffers.
        /// </summary>
        private Dictionary<string, string> recvPackets = new Dictionary<string, string>();

        static ucIPList item;
        /// <summary>
        /// Running count of created rows; reset to 0 only by Disconnect All, so the next device
        /// after that gets number 1 again.
        /// </summary>
        private static int ucCount = 0;

        #region Constructor

        public DXMainWindow()
        {
            // More than one process with this name means another server is already running.
            // Answering Yes continues startup anyway. Answering No closes the window and stops here.
            Process[] processArr = Process.GetProcessesByName("JalreRia");
            // GetProcessesByName also returns this process, so a length above 1 means at least one
            // other instance.
            if (processArr.Length > 1)
            {
                if (DXMessageBox.Show("이미 실행중인 서버가 있습니다.\n작업관리자에서 종료 후 실행 해 주세요.", "경고", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {

                }
                else
                {
                    this.Close();
                    return;
                }
            }

            // Every named control used below exists only after this call, so nothing that touches
            // XAML elements may move above it.
            this.InitializeComponent();

            string hostName = Dns.GetHostName();                      // 호스트 이름
            IPHostEntry ipHost = Dns.GetHostByName(hostName);      // IP주소
            // Shows the first address DNS returns for this host in the window caption.
            captionIP.Caption = "제어관리" + " [" + ipHost.AddressList[0].ToString() + "]";

            _sp.Orientation = Orientation.Vertical;

            // Settings Scroll Viwer
            _sv.Content = _sp;

            // Setting foreground
            SetDataLog();
            // Foreground colours differ per log: white for data, yellow for system, red for
            // errors.
            SetSystemLog();
            SetErrorLog();

            lp_datalog.Write("TORDABEX 현장정보 수집 미들웨어 서버 v1.00");
            // SetTimer runs before SetServer creates the socket; the first Tick cannot fire until
            // this constructor returns to the dispatcher, so the socket exists by then.
            SetTimer();
            SetServer();
            // Reads the INI only after the log boxes are attached, because GetIni writes each
            // loaded value to the system log.
            GetIni();


            // Tears down in order: stop the clock timer, take the server offline, clear the worker
            // flag, then abort the worker thread.
            this.Unloaded += (s, e) =>
            {
                if (timer.IsEnabled) timer.Stop();
                if (socket.ServerActive) socket.ServerActive = false;
                isRunning = false;
                if (thInsert.IsAlive) thInsert.Abort();
            };

            // List 폴더 열기
            btnShowFolder.Click += (s, e) =>
            {
                try
                {
                    string infoRootPath = @"C:\POPLog";
                    // Opens the folder through the shell; any failure, such as a missing folder,
                    // only goes to the error log.
                    Process.Start(infoRootPath);
                }
                catch (Exception ex)
                {
                    lp_errorlog.Write("btnShowFolder() -> " + ex.Message);
                }
            };

            // Save ini
            btnSaveini.Click += (s, e) =>
            {
                // DATABASE 
                Env.SetEnv("DATABASE", "IP", ini_databaseIP.Text);
                // Each field goes under the DATABASE section with the same key names GetIni reads
                // back; the password comes from the masked editor.
                Env.SetEnv("DATABASE", "PORT", ini_databasePort.Text);
                Env.SetEnv("DATABASE", "ACCOUNT", ini_databaseAccount.Text);
                Env.SetEnv("DATABASE", "PASSWORD", ini_databasePassword.Password);
                Env.SetEnv("DATABASE", "TABLE", ini_databaseTable.Text);

                DXMessageBox.Show("환경설정이 저장되었습니다.", "알림", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            };

            // Save ini
            btnSaveini_Async.Click += (s, e) =>
            {
                // TIMESYNC
                Env.SetEnv("TIMESYNC", "ISSYNC", cbIsSync.IsChecked == true ? "1" : "0");
                // The checkbox is stored as "1" or "0", the only form GetIni treats as checked or
                // unchecked.
                Env.SetEnv("TIMESYNC", "SYNCTIME", cbSyncTime.Text);

                DXMessageBox.Show("환경설정이 저장되었습니다.", "알림", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            };


            // Start Server
            btnStartServer.Click += (s, e) =>
            {
                // StartServer starts a new worker thread each time; isRunning is set after it, so
                // the new thread may first pass one three-second outer wait before its inner loop
                // runs.
                StartServer();
                isRunning = true;
            };

            // Stop Server
            btnStopServer.Click += (s, e) =>
            {
                // Leaves existing rows and buffers in place; only the server state, buttons and
                // worker thread change.
                socket.ServerActive = false;
                lp_systemlog.Write("Middleware Server Program Stoped.");
                btnStartServer.IsEnabled = true;
                btnStopServer.IsEnabled = false;
                btnDisConnectAll.IsEnabled = false;
                btnAsyncTime.IsEnabled = false;

                isRunning = false;
                thInsert.Abort();
            };

            // Disconnect All
            btnDisConnectAll.Click += (s, e) =>
            {
                // New empty lists replace the old ones, so devices that reconnect are treated as
                // new and get fresh numbers from 1.
                ipList = new List<string>();
                ucIpList = new List<ucIPList>();

                ucCount = 0;
                // Drops all clients, then also takes the server offline, which is why the buttons
                // end in the same state as Stop Server.
                socket.SDisconnectAll();
                socket.ServerActive = false;
                _sp.Children.Clear();
                thInsert.Abort();

                btnStartServer.IsEnabled = true;
                btnStopServer.IsEnabled = false;
                btnDisConnectAll.IsEnabled = false;
                btnAsyncTime.IsEnabled = false;
            };

            // Async Time
            btnAsyncTime.Click += (s, e) =>
            {
                // Sends the same "$011" time reply used for count packets, to every client, and
                // logs how many sends succeeded against how many are connected.
                int sentCount = socket.SBrodcastMsg(string.Format("$011   {0:yyyyMMddHHmmss}  #", DateTime.Now));
                lp_systemlog.Write("Client Async Complete! (" + sentCount + "/" + socket.SConnectedCount + ")");
            };

            // Close Program
            btnClose.Click += (s, e) =>
            {
                if (DXMessageBox.Show("서버를 종료하시겠습니까?", "알림", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    this.Close();
                }
            };

            // PasswordView
            cbIsShowPassword.EditValueChanged += (s, e) =>
            {
                // Two borders hold the masked and the plain-text password editors; checking the
                // box swaps which one is visible.
                if ((s as CheckEdit).IsChecked == true)
                {
                    this.bdPassword2.Visibility = Visibility.Visible;
                    this.bdPassword1.Visibility = Visibility.Hidden;
                }
                else
                {
                    this.bdPassword2.Visibility = Visibility.Hidden;
                    this.bdPassword1.Visibility = Visibility.Visible;
                }
            };

            ini_databasePassword.EditValueChanged += (s, e) =>
            {
                // The two password editors mirror each other, so whichever one is visible,
                // btnSaveini reads the current value from the masked one.
                ini_databasePassword2.Text = ini_databasePassword.Password;
            };

            ini_databasePassword2.EditValueChanged += (s, e) =>
            {
                ini_databasePassword.Password = ini_databasePassword2.Text;
            };


            // The server starts at once on launch, so the Start button begins disabled and Stop
            // enabled.
            StartServer();
        }
        #endregion

        private void StartServer()
        {
            // The block size set here equals the length of the longest packet the receive handler
            // accepts (43 characters including '$' and '#').
            socket.SOneBlockSize = 43;
            socket.ServerActive = true;
            lp_systemlog.Write("Middleware Server Program Started.");

            btnStartServer.IsEnabled = false;
            btnStopServer.IsEnabled = true;
            btnDisConnectAll.IsEnabled = true;
            btnAsyncTime.IsEnabled = true;

            // Run loops forever, so the thread ends only through Abort in Stop Server, Disconnect
            // All or Unloaded.
            thInsert = new Thread(Run);
            thInsert.Start();
        }

        /// <summary>
        /// Call SP and copy the stored rows into the production database
        /// </summary>
        private void Run()
        {
            // Outer loop keeps the thread alive while isRunning is false; inner loop does one
            // fetch-and-copy pass every five seconds while it is true.
            while (true)
            {
                while (isRunning)
                {
                    try
                    {
                        //Get
                        object ret = DXProc.Get<PCOUNT>(eSP.IOT_GET, new PCOUNT()
                        {
                            rcvdt = DateTime.Now
                        });

                        // A break here still runs the finally, so a failed fetch waits 5 s, then 3
                        // s in the outer loop, before the next try: 8 s in all.
                        if (ret == null)
                        {
                            break;
                        }

                        // Any non-null result that is not a List<PCOUNT> is logged as search
                        // failure 301 and handled like a null one.
                        List<PCOUNT> rows = ret as List<PCOUNT>;
                        if (rows == null)
                        {
                            lp_errorlog.Write("DATABASE SEARCH FAILED! (ERR CODE: 301)");
                            break;
                        }
                        else if (rows.Count == 0)
                        {
                        }
                        else if (rows.Count > 0)
                        {
                            // Rows are copied one at a time; a row whose insert or follow-up
                            // update fails stops the rest of this batch until the next pass.
                            for (int i = 0; i < rows.Count; i++)
                            {
                                // Set
                                object inserted = DbMySQL.mDML(string.Format(@"INSERT INTO selvozo_생산관리_P_IOTData
                                                                      (
                                                                          ip
                                                                          , type
                                                                          , cnt
                                                                          , val_temp
                                                                          , val_hum
                                                                          , cdt
                                                                      )
                                                                      VALUES
                                                                      (
                                                                          '{0}'
                                                                          , '{1}'
                                                                          , {2}
                                                                          , {3}
                                                                          , {4}
                                                                          , '{5}'
                                                                      )"
                                                        , MySql.Data.MySqlClient.MySqlHelper.EscapeString(rows[i].ip ?? string.Empty)
                                                        , MySql.Data.MySqlClient.MySqlHelper.EscapeString(rows[i].type ?? string.Empty)
                                                        , rows[i].cnt
                                                        , rows[i].val_temp
                                                        , rows[i].val_hum
                                                        , rows[i].rcvdt.ToString("yyyy-MM-dd HH:mm:ss")
                                                        ), false, "");


                                // Success is an affected-row count of exactly 1; only then is the
                                // local row passed to IOT_SET2, after the MySQL insert has already
                                // succeeded.
                                if (Convert.ToInt32(inserted) == 1)
                                {
                                    int updated = DXProc.Set<PCOUNT>(eSP.IOT_SET2, rows[i]);
                                    if (updated == 1)
                                        lp_systemlog.Write("DATABASE INSERT 성공! " + (i + 1) + " / " + rows.Count);
                                    else
                                    {
                                        lp_errorlog.Write("Run -> Update 실패! " + (i + 1) + " / " + rows.Count);
                                        break;
                                    }
                                }
                                else if (Convert.ToInt32(inserted) == 0)
                                {
                                    // A result of 0 stops the batch; any value other than 0 or 1
                                    // matches neither branch, and the loop moves on to the next
                                    // row.
                                    lp_errorlog.Write("Run -> Insert 실패!" + (i + 1) + " / " + rows.Count);
                                    break;
                                }
                            }
                        }
                    }
                    catch (Exception e) when (!(e is ThreadAbortException))
                    {
                        // ThreadAbortException is excluded so an abort from the buttons or
                        // Unloaded is not written to the error log.
                        lp_errorlog.Write("Run() -> " + e.Message);
                    }
                    finally
                    {
                        // Runs after every pass, including empty ones and those left by break, so
                        // the database is polled at most every five seconds.
                        Thread.Sleep(5000);
                    }
                }

                // Reached when isRunning is false or after a break; the thread then re-checks
                // isRunning every three seconds.
                Thread.Sleep(3000);
            }
        }

        /// <summary>
        /// 환경 설정 파일 읽기
        /// </summary>
        private void GetIni()
        {
            // One 255-capacity buffer is reused for every key read below.
            StringBuilder lpstr = new StringBuilder(255);

            // DATABASE 
            Env.GetEnv("DATABASE", "IP", lpstr);
            ini_databaseIP.Text = lpstr.ToString();
            lp_systemlog.Write("INI - DATABASE IP : " + lpstr.ToString() + " -> 설정 완료");

            Env.GetEnv("DATABASE", "PORT", lpstr);
            ini_databasePort.Text = lpstr.ToString();
            lp_systemlog.Write("INI - DATABASE PORT : " + lpstr.ToString() + " -> 설정 완료");

            Env.GetEnv("DATABASE", "ACCOUNT", lpstr);
            ini_databaseAccount.Text = lpstr.ToString();
            lp_systemlog.Write("INI - DATABASE ACCOUNT : " + lpstr.ToString() + " -> 설정 완료");

            Env.GetEnv("DATABASE", "PASSWORD", lpstr);
            ini_databasePassword.Password = lpstr.ToString();
            ini_databasePassword2.Text = lpstr.ToString();
            // The password value is written to both editors but never into the log text.
            lp_systemlog.Write("INI - DATABASE PASSWORD : ******** -> 설정 완료");

            Env.GetEnv("DATABASE", "TABLE", lpstr);
            ini_databaseTable.Text = lpstr.ToString();
            lp_systemlog.Write("INI - TABLE : " + lpstr.ToString() + " -> 설정 완료");


            // TIMESYNC
            Env.GetEnv("TIMESYNC", "ISSYNC", lpstr);
            // Only the exact text "1" checks the box; an empty or other value leaves it unchecked.
            cbIsSync.IsChecked = lpstr.ToString() == "1";
            Env.GetEnv("TIMESYNC", "SYNCTIME", lpstr);
            // The timer compares this text plus "0000" to the current HHmmss, so it must be a
            // two-digit hour such as "07".
            cbSyncTime.Text = lpstr.ToString();
        }

        private void SortList()
        {
            List<string> tmp = ipList.OrderBy(q => q).ToList();
            for (int i = 0; i < tmp.Count; i++)
            {
                for (int j = 0; j < ucIpList.Count; j++)
                {
                    // Each matching row is removed and appended again, so after the pass the rows
                    // sit in sorted order at the end of the panel and lbNo shows their sorted
                    // position.
                    if (tmp[i] == ucIpList[j].lbIP.Content.ToString())
                    {
                        _sp.Children.Remove(ucIpList[j]);
                        ucIpList[j].lbNo.Content = (i + 1).ToString();
                        _sp.Children.Add(ucIpList[j]);
                    }
                }
            }
        }
        
        private void SetDataLog()
        {
            lp_datalog.SetForeGround(Brushes.White);
            lpDatalog.Content = lp_datalog;
        }

        private void SetSystemLog()
        {
            lp_systemlog.SetForeGround(Brushes.Yellow);
            lpSystemlog.Content = lp_systemlog;
        }

        private void SetErrorLog()
        {
            lp_errorlog.SetForeGround(Brushes.Red);
            lpErrorlog.Content = lp_errorlog;
        }

        private void SetTimer()
        {
            try
            {
                timer = new System.Windows.Threading.DispatcherTimer();
                // Ticks once per second, which matches the seconds resolution of the HHmmss
                // comparison below.
                timer.Interval = new TimeSpan(0, 0, 1);
                timer.Tick += (s, e) =>
                {
                    lbDate.Content = DateTime.Now.ToString("yyyy년 MM월 dd일");
                    lbTime.Content = DateTime.Now.ToString("HH:mm:ss");

                    // With SYNCTIME "07" this matches only at 07:00:00, so the sync runs once a
                    // day, in the tick that lands on that second.
                    if (DateTime.Now.ToString("HHmmss") == (cbSyncTime.Text + "0000"))
                    {
                        // Counts shown on the rows are cleared only when sync is enabled; the time
                        // broadcast below is sent either way.
                        if (cbIsSync.IsChecked == true)
                        {
                            for (int i = 0; i < ucIpList.Count; i++)
                            {
                                ucIpList[i].lbCount.Content = "0";
                            }
                        }

                        // Uses the "$time=" form, the same reply sent to a "$time?#" query.
                        int sentCount = socket.SBrodcastMsg(string.Format("$time={0:yyyyMMddHHmmss}#", DateTime.Now));
                        lp_systemlog.Write("Client Async Complete! (" + sentCount + "/" + socket.SConnectedCount + ")");
                    }
                };
                timer.Start();
                lp_systemlog.Write("타이머가 시작되었습니다.");
            }
            catch (Exception ex)
            {
                lp_errorlog.Write("TIMER ERROR: " + ex.Message);
                lp_errorlog.Write("타이머에 문제가 발생하여 종료 후 재시작됩니다.");
                // Restarts the timer after logging any failure in creating, configuring or
                // starting it.
                timer.Stop();
                timer.Start();
            }
        }

        private void SetServer()
        {
            // Devices connect to this port.
            socket = new EasySocketX.EasySocketXX();
            // Connections are handled by three events: OnSConnect assigns the connection id,
            // OnSConnected records the device, and OnSDataReceiveString parses packets.
            socket.SPort = 7000;
            socket.OnSConnect += socket_OnSConnect;
            socket.OnSConnected += socket_OnSConnected;
            socket.OnSDataReceiveString += socket_OnSDataReceiveString;
        }

        private void socket_OnSConnected(string DataID, string LocalName, string PeerIP, string PeerPort, string IP, string Port, int UserDataSize, int UserDataPoint)
        {
            try
            {
                // DataID was set in socket_OnSConnect to PeerIP(PeerPort), so the part before '('
                // is the device IP.
                string deviceIP = DataID.Split('(')[0];

                // Drop null IP
                if (deviceIP == "0.0.0.0" || IP == "0.0.0.0")
                    return;

                // differentCount counts the entries that differ from this IP. The IP is new only
                // when every entry differs. On the first connection, the block above adds it and
                // the loop then finds a match.
                int differentCount = 0;
                if (ipList.Count == 0)
                {
                    // First device: the row is created here, and lbNo is then corrected by
                    // SortList to its sorted position.
                    ucCount++;
                    item = new ucIPList();
                    item.lbNo.Content = ucCount.ToString();
                    item.lbIP.Content = deviceIP;
                    item.lbDateTime.Content = DateTime.Now.ToString("HH:mm:ss");

                    ipList.Add(deviceIP);
                    ucIpList.Add(item);

                    _sp.Children.Add(item);
                    SortList();
                }
                for (int i = 0; i < ipList.Count; i++)
                {
                    if (deviceIP != ipList[i])
                    {
                        differentCount++;
                    }
                    if (differentCount == ipList.Count)
                    {
                        ucCount++;
                        item = new ucIPList();
                        item.lbNo.Content = ucCount.ToString();
                        item.lbIP.Content = deviceIP;
                        item.lbDateTime.Content = DateTime.Now.ToString("HH:mm:ss");

                        ipList.Add(deviceIP);
                        ucIpList.Add(item);

                        _sp.Children.Add(item);
                        SortList();
                    }

                }
            }
            catch (Exception ex)
            {
                // Any failure is only logged; the connection itself is not refused.
                lp_errorlog.Write("socket_OnSConnected() -> " + ex.Message);
            }
        }

        private void socket_OnSConnect(string LocalName, string PeerIP, string PeerPort, string IP, string Port, ref bool Connected, ref string SaveDataID, ref int UserDataSize)
        {
            // Connection id used as DataID in every later event and as the key in recvPackets.
            SaveDataID = PeerIP + "(" + PeerPort + ")";
            lp_systemlog.Write("[" + SaveDataID + "] Client Connected!");
            // Every new connection triggers a time broadcast to all clients.
            int sentCount = socket.SBrodcastMsg(string.Format("$time={0:yyyyMMddHHmmss}#", DateTime.Now));
            // Both logged counts are raised by one over the values the broadcast returns.
            lp_systemlog.Write("Client Async Complete! (" + (sentCount + 1) + "/" + (socket.SConnectedCount + 1) + ")");
        }

        private void socket_OnSDataReceiveString(string DataID, string DataString, int DataSize, int UserDataSize, int UserDataPoint, bool OnTimeOut)
        {
            try
            {
                // Packets are framed by '$' and '#'. A '$' always restarts the buffer, and a '#'
                // completes and handles it. Each device (DataID) keeps its own buffer between calls,
                // so a packet split across receives is reassembled without mixing devices.
                _recvPacket = recvPackets.ContainsKey(DataID) ? recvPackets[DataID] : string.Empty;
                // Reads DataSize characters, not DataString.Length, so DataSize is taken as the
                // count of valid characters in DataString.
                for (int i = 0; i < DataSize; i++)
                {
                    if (DataString[i] == '$')
                    {
                        // Anything gathered since the last '$' is dropped when a new '$' arrives.
                        _recvPacket = string.Empty;
                        _recvPacket += DataString[i];
                    }
                    else if (DataString[i] == '#')
                    {
                        _recvPacket += DataString[i];
                        // Every complete packet is shown in the data log and written to file
                        // before it is interpreted.
                        lp_datalog.Write(_recvPacket);
                        saveAsFile.Write(_recvPacket);

                        // Packets whose second character is 'G' are logged and saved to file but
                        // get no further handling; the rest of the receive is still read.
                        if (_recvPacket.Substring(1, 1) == "G") continue;

                        PacketHeader header = new PacketHeader();
                        // Holds the text between '$' and '#', e.g. "time?" for "$time?#"; only the
                        // 24-character branch replaces and reads it.
                        header.strCmd = _recvPacket.Split('$')[1].Split('#')[0];

                        // Exact-text queries are checked before the length-based branches.
                        if (_recvPacket == "$time?#")
                        {
                            string sendstr = string.Format("$time={0}#", DateTime.Now.ToString("yyyyMMddHHmmss"));
                            socket.SSendString(DataID, sendstr);
                        }
                        else if (_recvPacket == "$alive?#")
                        {
                            string sendstr = "$isalive#";
                            socket.SSendString(DataID, sendstr);
                        }

                        else if (_recvPacket.Length == 32)
                        {
                            // 32-character packets: position 6 is a type letter and positions 7-20
                            // hold a yyyyMMddHHmmss timestamp.
                            PCOUNT item = new PCOUNT();
                            item.ip = DataID.Split('(')[0];
                            item.type = "IOT";

                            // An all-zero timestamp makes the server reply with the current time
                            // and stamp the row with the server's clock instead.
                            if (_recvPacket.Substring(7, 14) == "00000000000000")
                            {
                                string sendstr = string.Format("$011   {0}#", DateTime.Now.ToString("yyyyMMddHHmmss"));
                                socket.SSendString(DataID, sendstr);
                                item.rcvdt = DateTime.Now;
                            }
                            else
                                item.rcvdt = DateTime.ParseExact(_recvPacket.Substring(7, 14), "yyyyMMddHHmmss", CultureInfo.InvariantCulture);

                            // Only type "L" sets cnt to 1; any other letter leaves cnt at its
                            // default.
                            switch (_recvPacket.Substring(6, 1))
                            {
                                case "L":
                                    item.cnt = 1;
                                    break;
                            }
                            // SetterStatus
                            int ret = DXProc.Set<PCOUNT>(eSP.IOT_SET, item);
                            // IOT_SET writes into the local store that Run later reads through
                            // IOT_GET.
                            if (ret == 1)
                            {
                                lp_systemlog.Write("LOCAL DATABASE INSERT COMPLETED!");
                            }
                            else
                            {
                                lp_errorlog.Write("LOCAL DATABASE INSERT FAILED! (ERR CODE: 102)");
                            }
                        }
                        else if(_recvPacket.Length == 43)
                        {
                            // 43-character packets: positions 8-21 hold the timestamp, 22-31 the
                            // temperature and 32-41 the humidity, each ten digits in hundredths.
                            PCOUNT item = new PCOUNT();
                            item.ip = DataID.Split('(')[0];

                            if (_recvPacket.Substring(8, 14) == "00000000000000")
                            {
                                // Here the zero-timestamp reply uses the "$time=" form, unlike the
                                // "$011" reply of the 32-character branch.
                                string sendstr = string.Format("$time={0}#", DateTime.Now.ToString("yyyyMMddHHmmss"));
                                socket.SSendString(DataID, sendstr);
                                item.rcvdt = DateTime.Now;
                            }
                            else
                                item.rcvdt = DateTime.ParseExact(_recvPacket.Substring(8, 14), "yyyyMMddHHmmss", CultureInfo.InvariantCulture);

                            item.type = "TMP";
                            // Example: "0000002534" parses to 2534, and dividing by 100 stores
                            // 25.34.
                            item.val_temp = Convert.ToDouble(_recvPacket.Substring(22, 10)) / 100;
                            item.val_hum = Convert.ToDouble(_recvPacket.Substring(32, 10)) / 100;

                            // SetterStatus
                            int ret = DXProc.Set<PCOUNT>(eSP.IOT_SET, item);
                            if (ret == 1)
                            {
                                lp_systemlog.Write("LOCAL DATABASE INSERT COMPLETED!");
                            }
                            else
                            {
                                lp_errorlog.Write("LOCAL DATABASE INSERT FAILED! (ERR CODE: 102)");
                            }
                        }

                        else if (_recvPacket.Length == 24)
                        {
                            // 명령어 처리
                            header.strCmd = _recvPacket.Substring(1, 3);
                            // Positions 1-3 of a 24-character packet are a three-digit command:
                            // "010" gets the current time back, "020" a fixed reply, and any other
                            // code gets no reply.
                            if (header.strCmd == "010")
                            {
                                string sendstr = string.Format("$011   {0:yyyyMMddHHmmss}00#", DateTime.Now);
                                socket.SSendString(DataID, sendstr);
                            }
                            else if (header.strCmd == "020")
                            {
                                string sendstr = "$021                 00#";
                                socket.SSendString(DataID, sendstr);
                            }
                        }
                        else
                        {
                            // Packets of any other length reach only this log line; nothing is
                            // stored and nothing is sent back.
                            lp_errorlog.Write(_recvPacket + " -> 처리할 수 없는 데이터 입니다.");
                        }
                    }
                    else
                        _recvPacket += DataString[i];
                }
            }
            catch (Exception ex)
            {
                lp_errorlog.Write("socket_OnSDataReceiveString() -> " + ex.Message);
            }
            finally
            {
                // Runs even after an exception, so whatever part of the packet was gathered is
                // kept for this DataID's next receive.
                recvPackets[DataID] = _recvPacket;
            }
        }
    }
}
