/*
 * Starts the whiteboard application only when the first command-line argument matches a
 * minute-based MD5 token and the current date lies inside a fixed window. It then keeps one
 * running instance with a named mutex. A second instance finds the mutex held, sends "show" to the
 * first through a named-pipe WCF endpoint and exits. The first instance opens that endpoint in
 * Application_Startup, after creating the main window and tray icon. The pipe command and the tray
 * icon both act on the shared main window through its IsMinimize flag, and Application_Exit
 * releases the icon, the host and the mutex.
 */
using System;
using System.Windows;
using System.ServiceModel;

namespace SylaTra
{
    /// <summary>
    /// 应用程序类
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Reentrant)]
    public partial class App : Application, IMessages
    {
        /// <summary>
        /// 是否调试模式
        /// </summary>
        public static bool DEBUG = false;
        public static int APP_UPGRADE_VERSION = 141017;
        public static String APP_VERSION = "1.0.5";
        public static String APP_TITLE = "星桥电子白板软件";
        /// <summary>
        /// Assigned in Application_Startup and read by ReceiveCommandOnServer and the tray
        /// handlers.
        /// </summary>
        private SylaTraMainWindow2 NoteWind2;
        private ServiceHost _serverHost;
        private System.Threading.Mutex _mutex;
        private System.Windows.Forms.NotifyIcon notifyIcon;//全局托盘类
        /// <summary>
        /// Builds the token that OnStartup accepts: salt prefix, local time to the minute as
        /// yyyyMMddHHmm, salt suffix, then UTF-8 and MD5, written as uppercase hex with no dashes,
        /// so 16 bytes give 32 characters.
        /// </summary>
        private static string GetStartupArg()
        {
            DateTime dt = DateTime.Now;
            string str = "<STARTUP_SALT_PREFIX>";
            str += dt.ToString("yyyyMMddHHmm");
            str += "<STARTUP_SALT_SUFFIX>";
            byte[] md5_src = System.Text.UTF8Encoding.UTF8.GetBytes(str);

            System.Security.Cryptography.MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
            byte[] targetData = md5.ComputeHash(md5_src);
            string oRetVal = BitConverter.ToString(targetData);
            oRetVal = oRetVal.Replace("-", "");
            oRetVal = oRetVal.ToUpper();
            return oRetVal;
        }

        /// <summary>
        /// On a command line the space splits this into two arguments, so Args[0] is the token and
        /// Args[1] is "load", which Application_Startup uses to start without showing the window.
        /// </summary>
        private static string GetLoadArg()
        {
            return GetStartupArg() + " load";
        }
        /// <summary>
        /// Runs three gates in order (token, date window, single instance), and only a process that
        /// passes all three reaches base.OnStartup.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            bool bTrue = false;
            // With no arguments bTrue stays false and startup fails; any exception while hashing
            // is swallowed and also counts as failure.
            if (e.Args != null && e.Args.Length > 0)
            {
                try
                {
                    string arg = e.Args[0];
                    DateTime dt = DateTime.Now;
                    string str = "<STARTUP_SALT_PREFIX>";
                    str += dt.ToString("yyyyMMddHHmm");
                    str += "<STARTUP_SALT_SUFFIX>";
                    byte[] md5_src = System.Text.UTF8Encoding.UTF8.GetBytes(str);

                    System.Security.Cryptography.MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
                    byte[] targetData = md5.ComputeHash(md5_src);
                    string oRetVal = BitConverter.ToString(targetData);
                    oRetVal = oRetVal.Replace("-", "");
                    oRetVal = oRetVal.ToUpper();
                    // The comparison is exact and case-sensitive, so the argument must be
                    // uppercase hex.
                    if (oRetVal.Equals(arg))
                    {
                        bTrue = true;
                    }
                    if (!bTrue)
                    {
                        // Allows one minute of grace: a token made at 10:59:58 and checked at
                        // 11:00:01 fails for minute 1100 but matches for 1059.
                        dt = dt.AddMinutes(-1);
                        string str2 = "<STARTUP_SALT_PREFIX>";
                        str2 += dt.ToString("yyyyMMddHHmm");
                        str2 += "<STARTUP_SALT_SUFFIX>";
                        byte[] md5_src2 = System.Text.UTF8Encoding.UTF8.GetBytes(str2);

                        System.Security.Cryptography.MD5CryptoServiceProvider md52 = new System.Security.Cryptography.MD5CryptoServiceProvider();
                        byte[] targetData2 = md52.ComputeHash(md5_src2);
                        string oRetVal2 = BitConverter.ToString(targetData2);
                        oRetVal2 = oRetVal2.Replace("-", "");
                        oRetVal2 = oRetVal2.ToUpper();
                        if (oRetVal2.Equals(arg))
                        {
                            bTrue = true;
                        }

                    }


                }
                catch (Exception ee)
                {
                }
            }
            if (!bTrue)
            {
                // Returning before base.OnStartup means the Startup event is not raised, so no
                // window, tray icon or pipe host is created.
                MessageBox.Show("软件验证失败！", "提示");
                App.Current.Shutdown();
                return;
            }
            // The flag is reused for the date check, so it must be reset here.
            bTrue = false;
            
            int y = DateTime.Now.Year;
            int m = DateTime.Now.Month;
            int d = DateTime.Now.Day;
            // Accepts days from a fixed start month through the first day of a fixed end month,
            // inclusive; any other day ends the app.
            if (y == 2014 && m >= 9)
            {
                bTrue = true;
            }
            else if (y == 2015 && m < 5)
            {
                bTrue = true;
            }
            else if (y == 2015 && m == 5 && d == 1)
            {
                bTrue = true;
            }
            if (!bTrue)
            {
                MessageBox.Show("软件已过期！", "提示");
                App.Current.Shutdown();
                return;
            }
            var currentProcess = System.Diagnostics.Process.GetCurrentProcess();
            // The mutex is named after the process name and requested as initially owned; bTrue
            // receives createdNew, so false means another process with the same name already holds
            // it.
            _mutex = new System.Threading.Mutex(true, currentProcess.ProcessName, out bTrue);
            if (!bTrue)
            {
                // Asks the running instance to show its window, then quits; base.OnStartup is
                // skipped, so this process opens no pipe host of its own.
                SendCommand();
                App.Current.Shutdown();
            }
            else
            {
                base.OnStartup(e);
            }
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            try
            {
                // 云服务器地址来自配置文件(SylaTra.exe.config)
                LCServer.ServerAddress = SylaTra.Properties.Settings.Default.ServerAddress;
                // GetLeftPart(Authority) keeps only the scheme, host and port, and a slash is
                // added; a malformed address throws and is reported by the catch below.
                LCServer.ServerBaseAddress = new Uri(LCServer.ServerAddress).GetLeftPart(UriPartial.Authority) + "/";
                NoteWind2 = SylaTraMainWindow2.GetInstance();
                InitNotifyIcon();
                // With "load" as the second argument the window stays hidden while the tray icon
                // is still created.
                if (e.Args == null || e.Args.Length <= 1 || !e.Args[1].Equals("load"))
                {
                    NoteWind2.Show();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("程序启动失败：\n" + ex.ToString());
            }

            // This is a separate try, so the pipe host still opens even if window setup failed.
            try
            {
                // A host built from an instance needs InstanceContextMode.Single, which the class
                // attribute sets; every pipe call then reaches this same App object.
                _serverHost = new ServiceHost(this);
                // This URI is interesting. It comes from prefixing the URI with "net.pipe://localhost/" according to this:
                // http://msdn.microsoft.com/en-us/library/system.servicemodel.netnamedpipebinding.aspx
                _serverHost.AddServiceEndpoint(typeof(IMessages), new NetNamedPipeBinding(), "net.pipe://localhost/SylaTraServer");
                _serverHost.Open();
            }
            catch (Exception ex)
            {
                // Cleared so that Application_Exit skips the host.
                _serverHost = null;
                MessageBox.Show("开启单例程序服务遇到异常：\n" + ex.ToString());
            }
        }

        private void Application_Exit(object sender, ExitEventArgs e)
        {
            if (notifyIcon != null)
            {
                notifyIcon.Dispose();
                notifyIcon = null;
            }
            if (_serverHost != null)
            {
                try
                {
                    _serverHost.Abort();
                    _serverHost.Close();
                }
                catch (Exception)
                {

                }
                _serverHost = null;
            }
            if (_mutex != null)
            {
                _mutex.Dispose();
                _mutex.Close();
                _mutex = null;
            }
        }

        private void Application_Activated(object sender, EventArgs e)
        {
        }

        private void Application_Deactivated(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Client side of the pipe, run only in a second instance. Every failure is swallowed, so
        /// if the first instance never opened its host, this process simply exits.
        /// </summary>
        private void SendCommand()
        {
            using (ChannelFactory<IMessages> pipeFactory = new ChannelFactory<IMessages>(
            new NetNamedPipeBinding(),
            new EndpointAddress("net.pipe://localhost/SylaTraServer")))
            {
                IMessages pipeProxy = pipeFactory.CreateChannel();
                try
                {
                    pipeProxy.ReceiveCommandOnServer("show");
                }
                catch (Exception)
                {

                }
                finally
                {
                    try
                    {
                        ((ICommunicationObject)(pipeProxy)).Close();
                    }
                    catch (Exception)
                    {

                    }
                    finally
                    {
                        ((ICommunicationObject)(pipeProxy)).Abort();
                    }
                }
            }
        }

        /// <summary>
        /// Runs in the first instance. Only "show" is handled, and it clears the window's
        /// IsMinimize flag; any other text is ignored.
        /// </summary>
        public void ReceiveCommandOnServer(string text)
        {
            if (text == "show")
            {
                NoteWind2.IsMinimize = false;
            }
        }

        /// <summary>
        /// 初始化托盘
        /// </summary>
        public void InitNotifyIcon()
        {
            notifyIcon = new System.Windows.Forms.NotifyIcon();

            System.Windows.Forms.MenuItem iconMenuItem1 = new System.Windows.Forms.MenuItem("显示");
            System.Windows.Forms.MenuItem iconMenuItem2 = new System.Windows.Forms.MenuItem("退出");

            notifyIcon.BalloonTipText = App.APP_TITLE; //设置程序启动时显示的文本
            notifyIcon.Text = App.APP_TITLE;//最小化到托盘时，鼠标点击图标显示的文本
            notifyIcon.Icon = System.Drawing.Icon.ExtractAssociatedIcon(System.Windows.Forms.Application.ExecutablePath);//程序图标
            notifyIcon.Visible = true;
            // The balloon is requested with a 200 ms timeout.
            notifyIcon.ShowBalloonTip(200);

            iconMenuItem1.Click += new EventHandler(this.IconOpen);
            iconMenuItem2.Click += new EventHandler(this.IconClose);
            System.Windows.Forms.MenuItem[] iconMenuItems = new System.Windows.Forms.MenuItem[]
            {
                iconMenuItem1,iconMenuItem2
            };
            this.notifyIcon.ContextMenu = new System.Windows.Forms.ContextMenu(iconMenuItems);

            // A left click toggles the window's minimized state, while the right button opens the
            // context menu built above.
            notifyIcon.MouseClick += new System.Windows.Forms.MouseEventHandler(IconClick);
        }

        private void IconClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                NoteWind2.IsMinimize = !NoteWind2.IsMinimize;
            }
        }

        private void IconOpen(object sender, EventArgs e)
        {
            NoteWind2.IsMinimize = false;
        }

        private void IconClose(object sender, EventArgs e)
        {
            NoteWind2.Close();
        }
    }
}
