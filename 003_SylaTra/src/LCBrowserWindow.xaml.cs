/*
 * Hosts a web browser control that OpenUrl points at an address, and lazily creates a single
 * companion float window that holds a back-reference to this window. Closing this window also
 * closes that float window, but only if it was ever created.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace SylaTra
{
    /// <summary>
    /// LCBrowserWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LCBrowserWindow : Window
    {
        /// <summary>
        /// Stays null until FloatWind is first read; Window_Closed checks it to decide whether
        /// there is a float window to close.
        /// </summary>
        LCBrowserFloatWindow floatWind;

        public LCBrowserWindow()
        {
            
            InitializeComponent();


        }


        public void OpenUrl(string str){
            MyBrowser.Navigate( str); 

        }


        private void Btn1_Click(object sender, RoutedEventArgs e)
        {
          
            // Returns the window to its regular size from maximized or minimized.
            WindowState = System.Windows.WindowState.Normal;
        }

        private void Window_StateChanged(object sender, EventArgs e)
        {
            if (this.WindowState == WindowState.Maximized)
            {
             
               
            }
            else if (this.WindowState == WindowState.Normal)
            {
                
            }
        }

        /// <summary>
        /// The first read creates the float window and links it back to this window; later reads
        /// return that same instance.
        /// </summary>
        LCBrowserFloatWindow FloatWind
        {
            get
            {
                if (floatWind == null)
                {

                    floatWind = new LCBrowserFloatWindow();
                   
                   
                    floatWind.BrowserWindow = this;
                    
                }
                return floatWind;
            }
        }


        private void Window_Closed(object sender, EventArgs e)
        {
            if (floatWind != null) floatWind.Close();
        }


    }
}
