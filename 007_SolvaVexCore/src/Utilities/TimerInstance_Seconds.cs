using System;
using System.Threading;

namespace SolvaVex.Core.Utilities
{
    // A SAFE "TIMER" INSTANCE (no need to worry about execution time getting messy)
    public class TimerInstance_Seconds
    {
        //generic + internal initializations
        private bool CloseTimer = false;
        private InstanceUtils IU;
        private Thread TimerThread;
        private bool Enabled = false;

        // * Expose properties for timer setting/state feedback *
        // READ ONLY FOR THIS CLASS that can only be changed by clas methods.
        public int GetTimerInterval_Sec
        {
            get { return IntervalSec; }
        }

        public bool Is_Enabled
        {
            get { return Enabled; }
        }


        // Declare an event
        public event EventHandler TimerInstance_Has_Ticked;
        
        //when Utilize threadpool(true) is active, ticks are queued on the system thread pool, otherwise a new thread is started per tick.
        private bool UseThreadpool = true;

        private int IntervalSec = 1;
        private bool AllowDelay = true;


        // initialize Timer instance class with given interval
        public TimerInstance_Seconds(int Timer_Interval_Sec = 1, bool _UseThreadpool = true)
        {
            UseThreadpool = _UseThreadpool;
            IU = new InstanceUtils();
            // Intervals below 1 second are raised to 1.
            if (Timer_Interval_Sec < 1) Timer_Interval_Sec = 1;
            IntervalSec = Timer_Interval_Sec;
            TimerThread = new Thread(RunTimer);
            TimerThread.IsBackground = true;
            TimerThread.Start();
        }

        // * method allows merging in new settings and restart *
        public void Change_Interval(int Timer_Interval_Sec = 1)
        {
            if (Timer_Interval_Sec < 1) Timer_Interval_Sec = 1;
            // A wait already running keeps its old length; the new interval applies from the next
            // cycle.
            IntervalSec = Timer_Interval_Sec;
        }

        /// <summary>
        /// One background thread loops until Stop_TimerInstance. It waits IntervalSec in
        /// one-second steps and then hands the tick to another thread, so handler run time does not
        /// delay the next tick and slow handlers can overlap. While disabled, the loop keeps
        /// waiting but fires nothing.
        /// </summary>
        private void RunTimer()
        {
            while (!CloseTimer)
            {
                try
                {
                    var interval = IntervalSec;
                    if (interval == 0) interval = 1;
                    // False means CloseTimer was set during the wait, so no tick follows a close
                    // request.
                    if (IU.Breakable_Delay(ref CloseTimer, interval))
                        if (Enabled)
                        {
                            
                                 if (UseThreadpool)//Thread  and ThreadPool IDENTICAL SPEED https://codereview.stackexchange.com/questions/50684/performance-of-threadpool-vs-manually-managed-threads#comment88076_50684
                                 {
                                    //thread will start the thread using a SYSTEM MANAGED THREAD(global thread-pool). 
                                    //In most cases, you will find that ThreadPool-based Thread creation has superior overall performance — and, most importantly — performance 
                                    //that's more properly managed as it scales to larger thread counts (think: answers to https://stackoverflow.com/q/129389/150605). 
                                    ThreadPool.QueueUserWorkItem(TimerInstance_Ticked, null);
                                 }
                                  else
                                    new Thread(TimerInstance_Ticked){Priority = ThreadPriority.Highest,IsBackground = true}.Start();
                        }
                }
                catch (Exception)
                {
                }
            }
        }

        // * Start Timer OR Start Thread gating App task`s *
        // argument is seconds-delay before the timer activates
        public void Start_TimerInstance(int Delay_Seconds = 0)
        {
            if (!TimerThread.IsAlive) //ended by Stop_TimerInstance: start it again
            {
                CloseTimer = false;
                TimerThread = new Thread(RunTimer) {IsBackground = true};
                TimerThread.Start();
            }

            // A negative delay enables at once, 0 waits one interval first, and a call while
            // already enabled does nothing. Enabling after a delay happens on another thread, so
            // Is_Enabled stays false until then.
            if (Delay_Seconds < 0)
            {
                if (!Enabled) Enabled = true;
            }
            else if (!Enabled)
            {
                if (Delay_Seconds == 0) Delay_Seconds = IntervalSec;
                if (Delay_Seconds == 0)
                {
                    Enabled = true;
                    return;
                }

                new Thread(DelayedStart) {IsBackground = true}.Start(Delay_Seconds);
            }
        }

        private void DelayedStart(object DelayInt)

        {
            var delaySeconds = Convert.ToInt32(DelayInt);

            // Stop_TimerInstance clears AllowDelay during this wait, which makes it return false
            // and leaves the timer disabled.
            if (new InstanceUtils().Breakable_Delay_Inverse(ref AllowDelay, delaySeconds)) //we only delay once
                Enabled = true;
        }


        // * Stop TimerInstance (also cancels delay function in it`s wait mode)
        public void Stop_TimerInstance()
        {
            AllowDelay = false; //close any breakable delays
            CloseTimer = true; //end the timer thread, so a stopped timer that is dropped can be collected
            // One second matches the step of Breakable_Delay_Inverse, which reads AllowDelay only
            // after each one-second wait. Resetting the flag sooner could let a pending delayed
            // start through.
            new ManualResetEvent(false).WaitOne(1000); //wait for delay callbacks to process.
            Enabled = false; //turn off session
            TimerThread.Join();
            AllowDelay = true; //reset it for Use
        }

        // * Abort the Timer*
        ~TimerInstance_Seconds()
        {
            AllowDelay = false; //close any breakable delays
            CloseTimer = true; //close all threads from this class
            new ManualResetEvent(false).WaitOne(1000); //wait for delay callbacks to process.
            if (TimerThread != null)
            {
                TimerThread.Join(1000);
                TimerThread = null;
            }

            IU = null;
        }

        // * Trigger Event call from within a thread*
        private void TimerInstance_Ticked(object state)
        {
            try
            {
                //if an event handler is defined, then invoke it
                if (TimerInstance_Has_Ticked != null)
                    TimerInstance_Has_Ticked.Invoke(this, null);
            }
            catch (Exception ex)
            {
                // A handler exception is rethrown on the pool or tick thread, where nothing
                // catches it, so it ends the process.
                throw ex;//if for some reason InstanceTimer or Main app is throwning an exception
            }
        }
    }
}
