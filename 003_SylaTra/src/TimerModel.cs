/*
 * Counts time up or down for a bound view. Setting IsRunning starts or stops a DispatcherTimer
 * whose ticks add or subtract the wall-clock time since the previous tick, as chosen by Increment.
 * A countdown that reaches zero clamps there and switches itself off. Each change to the held
 * TimeSpan goes through UpdateTimes, so the formatted text and the three component properties
 * refresh together.
 */
using System;
using System.ComponentModel;
using System.Windows.Threading;

namespace SylaTra
{
    public class TimerModel : INotifyPropertyChanged
    {
        #region Private Field

        private bool isRunning;
        private DispatcherTimer timer;
        private TimeSpan time;
        private DateTime lastTick;

        #endregion

        #region Event and Event Method

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region Property that get or set
        public string FormattedTime
        {
            get
            {
                // Example: 1 h 2 min 3.456 s shows as "1:02:03.45"; hundredths are cut, not
                // rounded, so 59.999 s never shows as 60.00. Hours is only the 0–23
                // component, so whole days are not shown.
                return String.Format("{0:#0}:{1:00}:{2:00.00}",
                                   time.Hours, time.Minutes, time.Seconds +
                            time.Milliseconds / 10 / 100.0);
            }
        }

        private void UpdateTimes()
        {
            this.NotifyPropertyChanged("FormattedTime");
            this.NotifyPropertyChanged("Hours");
            this.NotifyPropertyChanged("Minutes");
            this.NotifyPropertyChanged("Seconds");
        }

        public bool Increment
        {
            get;
            set;
        }

        public int Hours
        {
            get { return time.Hours; }
            set
            {
                // The setter adds the difference from the current component, so out-of-range
                // values carry over. At 0 hours 59 minutes, setting Minutes to 60 adds one minute
                // and gives Hours 1, Minutes 0. Minutes and Seconds work the same way.
                time = time.Add(TimeSpan.FromHours(value - time.Hours));
                UpdateTimes();
            }
        }

        public int Minutes
        {
            get { return time.Minutes; }
            set
            {
                time = time.Add(TimeSpan.FromMinutes(value - time.Minutes));
                UpdateTimes();
            }
        }

        public int Seconds
        {
            get { return time.Seconds; }
            set
            {
                time = time.Add(TimeSpan.FromSeconds(value - time.Seconds)); 
                UpdateTimes();
            }
        }

        public bool IsRunning
        {
            get { return isRunning; }
            set
            {
                // Acting only on a real change keeps a repeated true from restarting the timer and
                // resetting lastTick.
                if (isRunning != value)
                {
                    isRunning = value;
                    if (isRunning)
                        StartTimer();
                    else StopTimer();
                    NotifyPropertyChanged("IsRunning");
                }
            }
        }

        #endregion
        
        #region Method


        private void StartTimer()
        {
            if (timer != null) StopTimer();
            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(1);
            timer.Tick += OnTimerTick;
            // Measuring from now means time spent stopped is never counted. After running 5 s,
            // pausing 10 s and restarting, the first tick adds only the milliseconds since the
            // restart.
            lastTick = DateTime.Now;
            timer.Start();
        }

        private void StopTimer()
        {
            if (timer != null)
            {
                timer.Stop();
                timer = null;
            }
        }

        private void OnTimerTick(object sender, EventArgs e)
        {
            DateTime now = DateTime.Now;
            // Using the measured elapsed time rather than the interval keeps the total accurate
            // even when ticks arrive late or irregularly.
            TimeSpan tickSpan = now - lastTick;
            lastTick = now;

            if (Increment)
                time = time.Add(tickSpan);
            else time = time.Subtract(tickSpan);
            // For example, 3 ms left and a 5 ms tick give −2 ms, which is clamped to zero.
            // Clearing IsRunning then stops the timer from inside its own tick.
            if (!Increment && time.TotalMilliseconds <= 0)
            {
                time = TimeSpan.FromMilliseconds(0);
                IsRunning = false;
            }
            UpdateTimes();
        }

        public void Reset()
        {
            // Stopping first ensures that no later tick changes the zeroed time. Increment is left
            // as it was.
            IsRunning = false;
            time = new TimeSpan();
            UpdateTimes();
        }
        #endregion
    }
}
