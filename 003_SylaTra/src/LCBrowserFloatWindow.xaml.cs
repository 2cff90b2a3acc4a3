/*
 * A small draggable window that controls an LCBrowserWindow: once BrowserWindow is assigned, one
 * button restores that window to normal size and the other closes it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace SylaTra
{
    public partial class LCBrowserFloatWindow : Window
    {
        private LCBrowserWindow browserWind;
        public LCBrowserWindow BrowserWindow
        {
            get { return browserWind; }
            set
            {
                browserWind = value;
                // Making the browser the owner keeps this window above it and closes it along with
                // the browser.
                this.Owner = browserWind;
            }
        }

        public LCBrowserFloatWindow()
        {
            this.InitializeComponent();
        }
        private void Window_MouseDown(System.Object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Pressing anywhere on the window starts dragging it.
            this.DragMove();
        }
        private void Btn1_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            // Both buttons do nothing until BrowserWindow is set.
            if (BrowserWindow != null)
            {
                BrowserWindow.WindowState = WindowState.Normal;
            }
        }
        private void Btn2_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            if (BrowserWindow != null)
            {
                BrowserWindow.Close();
            }
        }
    }
}
