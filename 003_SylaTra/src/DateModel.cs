/*
 * Exposes the current date and time as display strings and notifies bindings when they change. The
 * constructor starts a DispatcherTimer that raises a Time change on every tick. It raises a Date
 * change only when the day of the month differs from lastDay, so both getters just reread
 * DateTime.Now whenever a listener asks.
 */
using System;
using System.ComponentModel;

namespace SylaTra
{
    public class DateModel : INotifyPropertyChanged
    {
        public string Date
        {
            get
            {
                // The year is padded to four digits and the month and day to two, then joined with
                // the 年, 月 and 日 markers.
                DateTime dt = DateTime.Now;
                return dt.Year.ToString("0000") 
                      +"年"+ dt.Month.ToString("00") 
                      +"月"+ dt.Day.ToString("00") +"日";
            }
        }

        public string Time 
        {
            get
            {
                DateTime dt = DateTime.Now;
                // Each field is zero-padded, so 9:05:03 shows as "09:05:03".
                return dt.Hour.ToString("00") 
                        + ":" + dt.Minute.ToString("00") 
                        + ":" + dt.Second.ToString("00");
            }
        }

        private int lastDay = DateTime.Now.Day;

        public DateModel()
        {
            var timer = new System.Windows.Threading.DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(1);
            timer.Tick += (o, t) =>
                    {
                        this.NotifyPropertyChanged("Time");
                        if (DateTime.Now.Day != lastDay)
                        {
                            lastDay = DateTime.Now.Day;
                            this.NotifyPropertyChanged("Date");
                        }
                    };
            timer.Start();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }


    }
}
