/*
 * A WPF user control that reads taxpayer and device details through DriveHelper.GetTaxInfo, lets
 * the user edit them, saves them through IDC.Instance.SetSettingsEx and starts uploads through
 * IDC.Instance.StartEx. A read (ReadSP or ReadSPWithoutUI) fills both Global.SettingModel and the
 * text boxes. Save then validates the text boxes, copies them into Global.SettingModel and saves
 * on a background task, whose continuation starts uploading unless an upload is already in
 * progress. State is shared through the static Global members and the _hasError code, which
 * StartAutoThing returns. A read must come first, because Save rejects empty device or taxpayer
 * fields and a device number that differs from the one now attached.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using veltelix.DbHelper;
using veltelix.DriverHelper;
using veltelix.Log;
using veltelix.Model;
using DALMEVIA.VALMENO.Common.Controls;

namespace veltelix
{
    /// <summary>
    /// SettingControl.xaml 的交互逻辑
    /// </summary>
    public partial class SettingControl : UserControl
    {
        /// <summary>
        /// 错误状态：-1无错误，0已处理，1网络不通或读取税盘失败，2未读取税盘，3税盘改变
        /// </summary>
        private int _hasError = -1;

        public SettingControl()
        {
            InitializeComponent();
        }

        private SettingModel sm = new SettingModel();
        /// <summary>
        /// Pushes the given settings straight to IDC.Instance; as everywhere in this control, an
        /// empty result string means success and any other text is an error message shown to the
        /// user.
        /// </summary>
        public SettingControl(SettingModel sm)
        {
            InitializeComponent();

            string result = "";
            result = IDC.Instance.SetSettingsEx(sm);
            if (!string.IsNullOrEmpty(result))
            {
                MessageBoxHelper.Show(result, "提示", MessageBoxButton.OK, 347, 187);
            }
        }

        /// <summary>
        /// Reads the device without prompts, forces a 10-minute interval and auto mode on the UI
        /// thread, then saves silently. SaveWithoutUI sets _hasError when the network is down or
        /// the device read fails.
        /// </summary>
        public int StartAutoThing(string timeInterval)
        {
            // With an empty argument, a failed device read here leaves _hasError alone; the
            // failure is caught again by SaveWithoutUI, which repeats the read and sets 1.
            ReadSPWithoutUI("");//先读取税盘

            //设置为自动
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => {
               // Dispatcher.Invoke blocks until this runs, so the text boxes and
               // Global.SettingModel already hold 10 and "1" when SaveWithoutUI starts.
               tbxInterval.Text = "10";//间隔时间设置为10分钟
               CbxIsAuto.IsChecked = true;//设置为自动
               Global.SettingModel.Interval = 10;
               Global.SettingModel.IsAuto = "1";
            }));

            // This saves Global.SettingModel, including the interval and auto flag set just
            // above.
            SaveWithoutUI(true);
            // SaveWithoutUI only sets _hasError synchronously on its network and device failures;
            // the values from the background save (-1 or 0) are posted later with BeginInvoke, so
            // they may not be set yet when this returns.
            return this._hasError;
        }

        /// <summary>
        /// The state argument is ignored. Save(false) runs on the UI thread, so its inner
        /// Dispatcher.Invoke calls run inline; with false it shows no message boxes and leaves
        /// _hasError unchanged.
        /// </summary>
        private void timerDoAutoThing(object state)
        {
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                Save(false);
            }));
        }

        /// <summary>
        /// The getter asks IDC.Instance for the settings on every read rather than caching them;
        /// the setter discards the message returned by SetSettingsEx.
        /// </summary>
        public SettingModel Sm
        {
            get
            {
                return IDC.Instance.GetSettings("");
            }
            set
            {
                IDC.Instance.SetSettingsEx(value);
            }
        }

        /// <summary>
        /// Copies Global.SettingModel into the form through the dispatcher, so it can be called
        /// from any thread; IsAuto "1" checks the box and any other value clears it.
        /// </summary>
        public void LoadSm()
        {
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                tbxDeviceNo.Text = Global.SettingModel.DeviceNo;
                tbxInterval.Text = Global.SettingModel.Interval.ToString();
                tbxTaxpayerAlias.Text = Global.SettingModel.TaxpayerAlias;
                tbxTaxpayerCode.Text = Global.SettingModel.TaxpayerCode;
                tbxTaxpayerName.Text = Global.SettingModel.TaxpayerName;
                CbxIsAuto.IsChecked = Global.SettingModel.IsAuto == "1" ? true : false;
            }));
        }

        /// <summary>
        /// Sets the check box directly, without the dispatcher, so it must be called on the UI
        /// thread.
        /// </summary>
        public void SwitchAutoBox(bool isChecked)
        {
            CbxIsAuto.IsChecked = isChecked;
        }

        // <summary>
        // 手动上传.
        // </summary>
        public void doUpload()
        {
            // The click handler ignores sender and arguments, so nulls are enough; Upload(true)
            // shows prompts and sets _hasError.
            btnUpload_Click(null, null);
        }

        // <summary>
        // 保存并开始自动上传.
        // </summary>
        public void doSave()
        {
            // Same pattern as doUpload; Save(true) shows message boxes and sets _hasError.
            btnSave_Click(null, null);
        }

        private void CbxIsAuto_Checked(object sender, RoutedEventArgs e)
        {
            
        }

        /// <summary>
        /// A form-free version of Save: it saves whatever is already in Global.SettingModel without
        /// reading or checking the text boxes or comparing device numbers. _hasError changes only
        /// when showWarning is true.
        /// </summary>
        public void SaveWithoutUI(bool showWarning = true)
        {
            string result = "";

            // No connection: this returns before anything is saved, with code 1 when warnings are
            // on.
            if (!Global.GetInternetStatus())
            {
                if (showWarning)
                {
                    this._hasError = 1;
                }
                return;
            }

            //读取税盘失败
            if (!string.IsNullOrEmpty(veltelix.DriverHelper.DriveHelper.GetTaxInfo().MsgData))
            {
                // A non-empty MsgData from GetTaxInfo means the device read failed; nothing is
                // saved.
                if (showWarning)
                {
                    this._hasError = 1;
                }
                return;
            }

            //异步保存配置
            Task<bool> task = new Task<bool>(() => {
                // result is a captured local, written on the pool thread and reused by the
                // continuation for the StartEx message.
                result = IDC.Instance.SetSettingsEx(Global.SettingModel);
                if (!string.IsNullOrEmpty(result))
                {
                    return false;
                }
                else
                {
                    return true;
                }
            });
            // A task built with new Task does not run until Start is called; the method returns
            // right after scheduling, without waiting for the save.
            task.Start();

			//启动自动上传
            task.ContinueWith(t =>
            {
                // The continuation runs only after the task has completed, so reading Result here
                // does not block. A false result (save failed) ends the chain with nothing further
                // done.
                if (task.Result)
                {
                    if (Global.SettingModel.IsAuto == "1")
                    {
                        // An upload is treated as in progress when the done and needed counts
                        // differ or IsRunning is set; for example, Done 3 of Need 5 skips StartEx
                        // and only records -1.
                        if (Global.DoneUploadCount != Global.NeedUploadCount || Global.IsRunning)
                        {
                            this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                if (showWarning)
                                {
                                    this._hasError = -1;
                                }
                            }));
                        }
                        else
                        {
                            // Uploads are started only in auto mode and only when nothing is in
                            // progress. An error text from StartEx maps to -1, and an empty result
                            // maps to 0.
                            result = IDC.Instance.StartEx();
                            if (!string.IsNullOrEmpty(result))
                            {
                                this.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    if (showWarning)
                                    {
                                        this._hasError = -1;
                                    }
                                }));
                            }
                            else
                            {
                                this.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    if (showWarning)
                                    {
                                        this._hasError = 0;
                                    }
                                }));
                            }
                        }
                    }
                    else
                    {
                        // In manual mode a successful save does not start anything and records 0.
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            if (showWarning)
                            {
                                this._hasError = 0;
                            }
                        }));
                    }
                }
                else
                {
                    //什么也不做
                }
            });
        }


        /// <summary>
        /// 保存配置
        /// </summary>
        /// <param name="showWarning"></param>
        public void Save(bool showWarning = true)
        {
            // Every read or write of a control goes through Dispatcher.Invoke, so Save can run
            // from a non-UI thread. The checks run in order (network, filled fields, interval,
            // device read, unchanged device), and the first failure returns before anything is
            // saved.
            string result = "";

            //启动loading
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                imgLoading.Visibility = System.Windows.Visibility.Visible;
            }));

            try
            {
                // Network down gives code 1 and, with warnings on, a message box; the finally
                // block still hides the loading image.
                if (!Global.GetInternetStatus())
                {
                    if (showWarning)
                    {
                        this._hasError = 1;
                        MessageBoxHelper.Show("网络连接断开,请稍后重试!", "提示", MessageBoxButton.OK, 347, 187);
                    }
                    return;
                }
                // A return inside a dispatcher lambda only leaves the lambda, so each check sets
                // isValid and the outer code tests it to stop Save.
                bool isValid = true;
                //判断是否已读取税盘
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    // Device number, taxpayer code and taxpayer name must be non-blank after
                    // trimming; the alias may be empty. Failures are logged even when warnings are
                    // off.
                    if (string.IsNullOrEmpty(tbxDeviceNo.Text.Trim()) || string.IsNullOrEmpty(tbxTaxpayerCode.Text.Trim()) || string.IsNullOrEmpty(tbxTaxpayerName.Text.Trim()))
                    {
                        LogHelper.WriteLog("请先读取税盘!");
                        if (showWarning)
                        {
                            this._hasError = 2;
                            MessageBoxHelper.Show("请先读取税盘!", "提示", MessageBoxButton.OK, 347, 187);
                        }
                        isValid = false;
                        return;
                    }
                }));
                if (!isValid)
                {
                    return;
                }

                //判断间隔时间
                int temp = 0;
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    // TryParse leaves temp at 0 on failure. For example, "abc" fails IsNumber, "0"
                    // gives temp 0 < 1, a digit string too large for Int32 also leaves 0, and "15"
                    // passes.
                    Int32.TryParse(tbxInterval.Text.Trim(), out temp);
                    if (string.IsNullOrEmpty(tbxInterval.Text.Trim()) || !IsNumber(tbxInterval.Text.Trim()) || temp < 1)
                    {
                        if (showWarning)
                        {
                            // An invalid interval stores code 0 here, not one of the failure
                            // codes.
                            this._hasError = 0;
                            MessageBoxHelper.Show("请输入正确的间隔时间!", "提示", MessageBoxButton.OK, 347, 187);
                        }
                        isValid = false;
                        return;
                    }
                }));
                if (!isValid)
                {
                    return;
                }

                //确保读取的税盘没有改变
                Msg msg = new Msg();
                // The device is read again on every save so that the number in the form can be
                // compared with the device attached now; a read error gives code 1.
                msg = veltelix.DriverHelper.DriveHelper.GetTaxInfo();
                if (!string.IsNullOrEmpty(msg.MsgData))
                {
                    if (showWarning)
                    {
                        this._hasError = 1;
                        MessageBoxHelper.Show(msg.MsgData, "提示", MessageBoxButton.OK, 347, 187);
                    }
                    return;
                }
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    // A mismatch between the form's device number and the live one gives code 3
                    // and asks for a new read.
                    if (tbxDeviceNo.Text.Trim() != msg.DeviceNo)
                    {
                        if (showWarning)
                        {
                            this._hasError = 3;
                            MessageBoxHelper.Show("税盘改变,请重新读取税盘!", "提示", MessageBoxButton.OK, 347, 187);
                        }
                        isValid = false;
                        return;
                    }
                }));
                if (!isValid)
                {
                    return;
                }

                // Only here are the form values copied into Global.SettingModel; Convert.ToInt32
                // relies on the interval having passed the digit and minimum checks above, so it
                // yields at least 1.
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    Global.SettingModel.DeviceNo = tbxDeviceNo.Text.Trim();
                    Global.SettingModel.IsAuto = CbxIsAuto.IsChecked.Value ? "1" : "0";
                    Global.SettingModel.Interval = Convert.ToInt32(tbxInterval.Text.Trim());
                    Global.SettingModel.TaxpayerAlias = tbxTaxpayerAlias.Text.Trim();
                    Global.SettingModel.TaxpayerCode = tbxTaxpayerCode.Text.Trim();
                    Global.SettingModel.TaxpayerName = tbxTaxpayerName.Text.Trim();
                }));

                //异步保存
                Task<bool> task = new Task<bool>(() => {
                    // On a failed save, the message is posted to the UI thread and false is
                    // returned, which makes the continuation do nothing.
                    result = IDC.Instance.SetSettingsEx(Global.SettingModel);
                    if (!string.IsNullOrEmpty(result))
                    {
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            if (showWarning)
                            {
                                MessageBoxHelper.Show(result, "提示", MessageBoxButton.OK, 347, 187);
                            }
                        }));
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                });
                task.Start();

                // Same decision chain as SaveWithoutUI, with message boxes added when showWarning
                // is true.
                task.ContinueWith(t =>
                {
                    if (task.Result)
                    {
                        if (Global.SettingModel.IsAuto == "1")
                        {
                            // While an upload is in progress, Save still reports success and
                            // "start auto upload" without calling StartEx.
                            if (Global.DoneUploadCount != Global.NeedUploadCount || Global.IsRunning)
                            {
                                this.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    if (showWarning)
                                    {
                                        this._hasError = -1;
                                        MessageBoxHelper.Show("保存成功!", "提示", MessageBoxButton.OK, 347, 187);
                                        MessageBoxHelper.Show("开始自动上传!", "提示", MessageBoxButton.OK, 347, 187);
                                    }
                                }));
                            }
                            else
                            {
                                result = IDC.Instance.StartEx();
                                if (!string.IsNullOrEmpty(result))
                                {
                                    this.Dispatcher.BeginInvoke(new Action(() =>
                                    {
                                        if (showWarning)
                                        {
                                            this._hasError = -1;
                                            MessageBoxHelper.Show(result, "提示", MessageBoxButton.OK, 347, 187);
                                        }
                                    }));
                                }
                                else
                                {
                                    this.Dispatcher.BeginInvoke(new Action(() =>
                                    {
                                        if (showWarning)
                                        {
                                            this._hasError = 0;
                                            MessageBoxHelper.Show("保存成功!", "提示", MessageBoxButton.OK, 347, 187);
                                            MessageBoxHelper.Show("开始自动上传!", "提示", MessageBoxButton.OK, 347, 187);
                                        }
                                    }));
                                }
                            }
                        }
                        else
                        {
                            this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                if (showWarning)
                                {
                                    this._hasError = 0;
                                    MessageBoxHelper.Show("保存成功!", "提示", MessageBoxButton.OK, 347, 187);
                                }
                            }));
                        }
                    }
                    else
                    {
                        //什么也不做
                    }
                });

            }
            finally
            {
                // The finally block runs when Save returns, which is before the background save
                // finishes, so the loading image can be hidden while saving is still under way.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    imgLoading.Visibility = System.Windows.Visibility.Collapsed;
                }));
            }
        }
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            Save(true);
        }

        /// <summary>
        /// Sets imgLoading directly at the start, so it must be called on the UI thread. It then
        /// checks the network, the saved taxpayer, any upload in progress and the device, in that
        /// order, before calling StartEx.
        /// </summary>
        public void Upload(bool showWarning = true)
        {
            //启动loading
            imgLoading.Visibility = System.Windows.Visibility.Visible;

            string result = "";

            try
            {
                if (!Global.GetInternetStatus())
                {
                    if (showWarning)
                    {
                        this._hasError = 1;
                        MessageBoxHelper.Show("网络连接断开,请稍后重试!", "提示", MessageBoxButton.OK, 347, 187);
                    }
                    return;
                }

                // TaxpayerSeq is filled only when a read found a matching record in the local
                // database, and cleared otherwise. An empty value means the company has not been
                // saved yet.
                if (string.IsNullOrEmpty(Global.TaxpayerSeq))
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (showWarning)
                        {
                            this._hasError = 1;
                            MessageBoxHelper.Show("请先保存企业信息", "提示", MessageBoxButton.OK, 347, 187);
                        }
                    }));

                    return;
                }
                // Uses the same in-progress test as Save. Here it refuses to start with code 1
                // instead of reporting success.
                if (Global.DoneUploadCount != Global.NeedUploadCount || Global.IsRunning)
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (showWarning)
                        {
                            this._hasError = 1;
                            MessageBoxHelper.Show("上传中,请稍后!", "提示", MessageBoxButton.OK, 347, 187);
                        }
                    }));
                    return;
                }

                //确保税盘没有改变
                Task<string> t = new Task<string>(() => {
                    Msg msg = veltelix.DriverHelper.DriveHelper.GetTaxInfo();
                    if (!string.IsNullOrEmpty(msg.MsgData))
                    {
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            if (showWarning)
                            {
                                this._hasError = 1;
                                MessageBoxHelper.Show(msg.MsgData, "提示", MessageBoxButton.OK, 347, 187);
                            }
                        }));
                        // Only the emptiness of the returned string is tested after Wait, so any
                        // non-empty return stops the upload.
                        return "msg.MsgData";
                    }
                    // Compares the live device with the number saved in Global.SettingModel, not
                    // with the text box. A mismatch gives code 3.
                    if (msg.DeviceNo != Global.SettingModel.DeviceNo)
                    {
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            if (showWarning)
                            {
                                this._hasError = 3;
                                MessageBoxHelper.Show("税盘改变,请重新读取!", "提示", MessageBoxButton.OK, 347, 187);
                            }
                        }));
                        return "税盘改变,请重新读取!";
                    }
                    else
                    {
                        return "";
                    }
                });
                t.Start();
                t.Wait();//等待上一个task执行完毕
                // A non-empty result means a failure message has already been queued, so the
                // method returns without starting.
                if (!string.IsNullOrEmpty(t.Result))
                {
                    return;
                }

                // A failed StartEx shows its result and stops here.
                result = IDC.Instance.StartEx();
                if (!string.IsNullOrEmpty(result))
                {
                    if (showWarning)
                    {
                        this._hasError = 1;
                        MessageBoxHelper.Show(result, "提示", MessageBoxButton.OK, 347, 187);
                    }
                    return;
                }

                // In auto mode StartEx is enough. In manual mode the shared Global.Collectnow flag
                // is also set to true, and only in this branch.
                if (Global.SettingModel.IsAuto == "1")
                {
                    if (showWarning)
                    {
                        this._hasError = 0;
                        MessageBoxHelper.Show("开始自动上传!", "提示", MessageBoxButton.OK, 347, 187);
                    }
                }
                else
                {
                    if (showWarning)
                    {
                        this._hasError = 0;
                        MessageBoxHelper.Show("开始上传!", "提示", MessageBoxButton.OK, 347, 187);
                    }
                    Global.Collectnow = true;
                }
            } 
            finally
            {
                // Hiding is queued with BeginInvoke. Because Upload itself runs on the UI thread,
                // it takes effect after the queued messages above.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    imgLoading.Visibility = System.Windows.Visibility.Collapsed;
                }));
            }
        }
        private void btnUpload_Click(object sender, RoutedEventArgs e)
        {
            Upload(true);
        }

        /// <summary>
        /// When no settings have been loaded yet the form is left blank. Otherwise it mirrors
        /// Global.SettingModel, just as LoadSm does.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (Global.SettingModel == null)
            {
                return;
            }
            tbxDeviceNo.Text = Global.SettingModel.DeviceNo;
            tbxInterval.Text = Global.SettingModel.Interval.ToString();
            tbxTaxpayerAlias.Text = Global.SettingModel.TaxpayerAlias;
            tbxTaxpayerCode.Text = Global.SettingModel.TaxpayerCode;
            tbxTaxpayerName.Text = Global.SettingModel.TaxpayerName;
            CbxIsAuto.IsChecked = Global.SettingModel.IsAuto == "1" ? true : false;
            LogHelper.WriteLog("加载控件!");
        }

        /// <summary>
        /// The pattern allows zero or more ASCII digits, so "" returns true, "-5" and "12a" return
        /// false. Save relies on its separate empty check to reject blank input.
        /// </summary>
        public bool IsNumber(string number)
        {
            return System.Text.RegularExpressions.Regex.IsMatch(number, "^[0-9]*$");
        }


        /// <summary>
        /// Same read as ReadSP, but it neither clears the form nor shows the loading image, and it
        /// never opens a message box. Any exception is swallowed, leaving the form and Global state
        /// as they were at the point of failure.
        /// </summary>
        public void ReadSPWithoutUI(string nsrsbh = "")
        {
            try
            {
                // Creates an empty model when none exists. The value returned by GetSettings is
                // not stored here.
                if (Global.SettingModel == null)
                {
                    Global.SettingModel = new SettingModel();
                    IDC.Instance.GetSettings("");
                }

                //从金税盘读取
                Msg msg = new Msg();
                msg = DriveHelper.GetTaxInfo();

                if (!string.IsNullOrEmpty(msg.MsgData))
                {
                    // Only a non-empty argument records code 1; with "" a read failure leaves
                    // _hasError unchanged.
                    if (!string.IsNullOrEmpty(nsrsbh))//非空表示自动上传，不提示
                    {
                        this._hasError = 1;
                    }
                    return;
                }

                //UI显示当前纳税人信息
                Taxpayerinfo info = new Taxpayerinfo();
                info.TaxDeviceNo = msg.DeviceNo;
                info.TaxpayerCode = msg.TaxpayerNo;
                info.TaxpayerName = msg.TaxpayerName;
                // Looks up the local record matching device number, taxpayer code and name. The
                // result replaces info and may be null.
                info = SqliteHelper.Instance.GetTaxpayerInfoModel(info);
                string alias = "";
                if (info != null)
                {
                    Global.SettingModel.TaxpayerAlias = info.TaxpayerAlias;
                    alias = info.TaxpayerAlias;
                    Global.SettingModel.TaxpayerCode = info.TaxpayerCode;
                    Global.SettingModel.TaxpayerName = info.TaxpayerName;
                    Global.SettingModel.DeviceNo = info.TaxDeviceNo;
                    Global.TaxpayerSeq = info.TaxpayerSeq;
                    // A found record also switches the model to auto mode, so the check box
                    // appears ticked after the read.
                    Global.SettingModel.IsAuto = "1";
                }
                else
                {
                    alias = "";
                    Global.TaxpayerSeq = "";
                }

                // GetTimes receives info even when it is null, meaning no record was found.
                Global.GetTimes(info);

                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    // The form shows the device number, code and name from the live read. Only the
                    // alias and the interval come from the stored data.
                    tbxDeviceNo.Text = msg.DeviceNo;
                    tbxInterval.Text = Global.SettingModel.Interval.ToString();
                    tbxTaxpayerAlias.Text = alias;
                    tbxTaxpayerCode.Text = msg.TaxpayerNo;
                    tbxTaxpayerName.Text = msg.TaxpayerName;
                    CbxIsAuto.IsChecked = Global.SettingModel.IsAuto == "1" ? true : false;
                }));
                return;//读取税盘成功
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                // Hides the loading image on every exit path, including the early return and the
                // swallowed exception.
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    imgLoading.Visibility = System.Windows.Visibility.Collapsed;
                }));
            }
        }

        /// <summary>
        /// The interactive read: it clears the form and shows the loading image first. With an
        /// empty argument, a read failure is shown in a message box; with a non-empty one it only
        /// sets code 1.
        /// </summary>
        public void ReadSP(string nsrsbh = "")
        {
            try
            {
                //重置数据
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    imgLoading.Visibility = System.Windows.Visibility.Visible;

                    tbxDeviceNo.Text = "";

                    tbxInterval.Text = "";

                    tbxTaxpayerAlias.Text = "";

                    tbxTaxpayerCode.Text = "";

                    tbxTaxpayerName.Text = "";

                    CbxIsAuto.IsChecked = false;
                }));

                // As in ReadSPWithoutUI, a missing model is replaced by an empty one, and the
                // settings fetched from IDC.Instance are not kept.
                if (Global.SettingModel == null)
                {
                    Global.SettingModel = new SettingModel();
                    IDC.Instance.GetSettings("");
                }

                //从金税盘读取
                Msg msg = new Msg();
                msg = DriveHelper.GetTaxInfo();

                if (!string.IsNullOrEmpty(msg.MsgData))
                {
                    if (!string.IsNullOrEmpty(nsrsbh))//非空表示自动上传，不提示
                    {
                        this._hasError = 1;
                    }
                    else
                    {
                        MessageBoxHelper.Show(msg.MsgData, "提示", MessageBoxButton.OK, 347, 187);
                    }
                    return;
                }

                //UI显示当前纳税人信息
                Taxpayerinfo info = new Taxpayerinfo();
                info.TaxDeviceNo = msg.DeviceNo;
                info.TaxpayerCode = msg.TaxpayerNo;
                info.TaxpayerName = msg.TaxpayerName;
                // A null result means this device and taxpayer pair has no local record.
                // TaxpayerSeq is then cleared, which blocks Upload until the company is saved.
                info = SqliteHelper.Instance.GetTaxpayerInfoModel(info);
                string alias = "";
                if (info != null)
                {
                    Global.SettingModel.TaxpayerAlias = info.TaxpayerAlias;
                    alias = info.TaxpayerAlias;
                    Global.SettingModel.TaxpayerCode = info.TaxpayerCode;
                    Global.SettingModel.TaxpayerName = info.TaxpayerName;
                    Global.SettingModel.DeviceNo = info.TaxDeviceNo;
                    Global.TaxpayerSeq = info.TaxpayerSeq;
                    // A known taxpayer forces IsAuto to "1", overriding whatever the model held
                    // before the read.
                    Global.SettingModel.IsAuto = "1";
                }
                else
                {
                    alias = "";
                    Global.TaxpayerSeq = "";
                }

                Global.GetTimes(info);

                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    tbxDeviceNo.Text = msg.DeviceNo;
                    tbxInterval.Text = Global.SettingModel.Interval.ToString();
                    tbxTaxpayerAlias.Text = alias;
                    tbxTaxpayerCode.Text = msg.TaxpayerNo;
                    tbxTaxpayerName.Text = msg.TaxpayerName;
                    CbxIsAuto.IsChecked = Global.SettingModel.IsAuto == "1" ? true : false;
                }));
                return;//读取税盘成功
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    imgLoading.Visibility = System.Windows.Visibility.Collapsed;
                }));
            }
        }


        /// <summary>
        /// Runs on the UI thread, so ReadSP's Dispatcher.Invoke calls execute inline and the device
        /// read blocks the UI until it returns.
        /// </summary>
        private void btnRead_Click(object sender, RoutedEventArgs e)
        {
            ReadSP("");
        }
    }
}
