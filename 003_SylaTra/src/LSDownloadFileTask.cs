/*
 * Declares a download task whose only behaviour is raising PropertyChanged through
 * NotifyPropertyChanged, which does nothing while no handler is subscribed.
 */
using System.ComponentModel;

namespace SylaTra
{
    /// <summary>
    /// LS下载任务
    /// </summary>
    public class LSDownloadFileTask : INotifyPropertyChanged
    {
        #region 属性更改事件
        public event PropertyChangedEventHandler PropertyChanged;

        // 通知属性修改
        private void NotifyPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion
    }
}
