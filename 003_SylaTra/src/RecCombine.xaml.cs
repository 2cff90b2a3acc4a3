/*
 * Merges the temp-folder video.mp4 and audio.mp4 into the given output file through a native
 * library and shows the progress. On load it tries to start the merge, then polls progress every
 * 0.2 seconds. A progress bar shows each reading, capped at 100. A drop from a positive reading to
 * zero counts as completion, which stops polling and closes the window.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using System.Runtime.InteropServices;

namespace SylaTra
{
    /// <summary>
    /// RecCombine.xaml 的交互逻辑
    /// </summary>
    public partial class RecCombine : Window
    {
        [DllImport(@"lsavc.dll", CharSet = CharSet.Auto)]
        public static extern int StartCombine(string VideoFileName,string AudioFileName,string OutputFileName, float f);

        [DllImport(@"lsavc.dll", CharSet = CharSet.Auto)]
        public static extern int StopCombine();

        [DllImport(@"lsavc.dll", CharSet = CharSet.Auto)]
        public static extern int QueryCombineProgress();
        
        private DispatcherTimer myTimerCombine = new DispatcherTimer();
        private string Mp4FileName;
        /// <summary>
        /// Stays 0 until a positive reading arrives, so zeros before the merge reports progress are
        /// not taken as completion.
        /// </summary>
        private int iOldProgress = 0;

        public RecCombine(string FileName)
        {
            InitializeComponent();
            Mp4FileName = FileName;
            myTimerCombine.Tick += new EventHandler(myTimerCombineTick);
            // Closing the window before the merge finishes stops the polling.
            this.Closed += (s, e) => myTimerCombine.Stop();
        }

        private void myTimerCombineTick(Object sender, EventArgs e)
        {
            int iCurrentProgress = QueryCombineProgress();
            if (iOldProgress > 0 && iCurrentProgress == 0)
            {
                myTimerCombine.Stop();
                MessageBox.Show("微视频生成完成。");
                // Moves the window off-screen before it closes.
                this.Left = -1000;
                this.Close();
            }
            else
            {
                iOldProgress = iCurrentProgress;
                double barValue = iCurrentProgress;
                // Readings above 100 are clamped so the bar never exceeds full.
                if (barValue > 100.0)
                {
                    barValue = 100.0;
                }
                ProgressBar1.Value = barValue;
            }
        }

        private void WinRecCombine_Loaded(object sender, RoutedEventArgs e)
        {
            System.Threading.Thread.Sleep(500);
            // Up to 11 rounds of two calls each; a return of 0 means the merge started.
            for (int j = 0; j < 11; j++)
            {
                int iRes = -1;
                // For minute m, f is cos(m/15 + m), e.g. 1 at minute 0, recomputed each round.
                float f = float.Parse(DateTime.Now.Minute.ToString());
                f = (float)Math.Cos(f / 15.0 + f);
                for (int i = 0; i < 2; i++)
                {
                    iRes = StartCombine(System.IO.Path.GetTempPath() +
                        "video.mp4", System.IO.Path.GetTempPath() + "audio.mp4", Mp4FileName, f);
                    if (iRes == 0)
                    {
                        break;
                    }                    
                }
                if (iRes == 0) break;
                // If every round fails, the timer is never started.
                if (j == 10)
                {
                    MessageBox.Show("启动合并失败。");
                    return;
                }
                System.Threading.Thread.Sleep(500);
            }

            myTimerCombine.Interval = TimeSpan.FromSeconds(0.2);
            myTimerCombine.Start();
        }
    }
}
