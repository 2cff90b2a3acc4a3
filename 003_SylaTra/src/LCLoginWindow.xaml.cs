using System.Windows;

namespace SylaTra
{
    /// <summary>
    /// LCLoginWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LCLoginWindow : Window
    {
        /// <summary>
        /// 未登录时弹出登录窗口
        /// </summary>
        /// <returns>是否已登录</returns>
        public static bool EnsureLogin(Window owner)
        {
            // When already online, no window is shown and the caller goes on.
            if (LCServer.GetInstance().IsOnline)
            {
                return true;
            }
            LCLoginWindow window = new LCLoginWindow();
            window.Owner = owner;
            // A window closed without logging in yields false or null, so only true counts as
            // logged in.
            return window.ShowDialog() == true;
        }

        public LCLoginWindow()
        {
            InitializeComponent();
            //填入自动登录的账号
            LCServer server = LCServer.GetInstance();
            AccountTB.Text = server.AutoLoginUser;
            // With no saved password for the account, the box is left empty.
            PswdPB.Password = server.GetPswd(server.AutoLoginUser) ?? "";
        }

        private void LoginBtn_Click(object sender, RoutedEventArgs e)
        {
            LCServer server = LCServer.GetInstance();
            // Return codes 1 and 2 are refused below. Any other value is taken as success.
            int ret = server.UserLogin(AccountTB.Text, PswdPB.Password);
            if (ret == 1)
            {
                MessageBox.Show(this, "无法连接服务器。", "提示");
                return;
            }
            if (ret == 2)
            {
                MessageBox.Show(this, "用户名或密码错误。", "提示");
                return;
            }
            //保存账号
            server.UserList[AccountTB.Text] = PswdPB.Password;
            server.AutoLoginUser = AccountTB.Text;
            server.Save();
            // Setting DialogResult closes the dialog and makes ShowDialog return true.
            DialogResult = true;
        }
    }
}
