using System;
using System.Threading;

namespace SolvaVex.Core.Utilities
{
    // A SAFE "TIMER" INSTANCE (no need to worry about execution time getting messy)
    public class TimerInstance
    {
        //generic + internal initializations
        private bool CloseTimer = false;
        private InstanceUtils IU;
        private bool UseThreadpool;
        private Thread TimerThread;
        private bool Enabled = false;

        // * Expose properties for timer setting/state feedback *
        // READ ONLY FOR THIS CLASS that can only be changed by clas methods.
        public int GetTimerInterval_Ms
        {
            get { return IntervalMS; }
        }

        public bool Is_Enabled
        {
            get { return Enabled; }
        }


        // Declare an event
        public event EventHandler TimerInstance_Has_Ticked;
        private int IntervalMS = 1000;
        private bool AllowDelay = true;
        

        // initialize Timer instance class with given interval
        public TimerInstance(double Timer_Interval_MS = 1000, bool _UseThreadpool = true)
        {
            UseThreadpool = _UseThreadpool;
            IU = new InstanceUtils();
            if (Timer_Interval_MS < 1) Timer_Interval_MS = 1;
            // Convert.ToInt32 rounds half to even, so 1.5 becomes 2 and 2.5 becomes 2. Values
            // below 1 are first raised to 1.
            IntervalMS = Convert.ToInt32(Timer_Interval_MS);
            TimerThread = new Thread(RunTimer);
            TimerThread.IsBackground = true;
            TimerThread.Start();
        }

        // * method allows merging in new settings and restart *
        public void Change_Interval(int Timer_Interval_MS = 1)
        {
            if (Timer_Interval_MS < 1) Timer_Interval_MS = 1;
            // A wait already running keeps its old length; the new value applies from the next
            // cycle.
            IntervalMS = Timer_Interval_MS;
        }

        
        //Thread.Sleep using threads and threadpool identical and more consistent then using task.delay or thread local timers etc.
        //see test results here: https://stackoverflow.com/questions/13487546/what-is-faster-thread-threading-timer-or-task-delay-in-net/13488405#13488405
        private void RunTimer()
        {
            // Intervals up to 1000 ms are a single wait that a close request cannot cut short.
            // Longer ones become whole seconds through Breakable_Delay, truncated by integer
            // division, so 2500 ms waits 2 s and 1999 ms waits 1 s.
            while (!CloseTimer)
            {
                    try
                    {
                        //pass over bad ms inputs
                        if (IntervalMS < 0) IntervalMS = 1000;

                        //relevant for running many successive ManualResetEvent  trough different sub-Class Threads due to thread safe limitations
                        if (IntervalMS <= 1000)//dont interupt delay from stopping timerinstance
                        {
                            using (var wait = new ManualResetEvent(false)) wait.WaitOne(IntervalMS);
                            // This runs even if CloseTimer was set during the wait, so one more
                            // tick can follow a close request while enabled.
                            ExecuteTimer();
                        }
                        else
                        {
                            var interval = IntervalMS/1000;
                            if (interval == 0) interval = 1; //due to conversion, can be 0
                            if (IU.Breakable_Delay(ref CloseTimer, interval))
                                ExecuteTimer();
                        }
                    }
                    catch (Exception)
                    {
                    }
    
            }
        }

        /// <summary>
        /// Handlers run on a pool thread or on a new highest-priority thread, so slow handlers can
        /// overlap later ticks.
        /// </summary>
        private void ExecuteTimer()
        {
            if (Enabled)
            {
                if (UseThreadpool)
                {
                    //thread will start the thread using a SYSTEM MANAGED THREAD(global thread-pool). 
                    //In most cases, you will find that ThreadPool-based Thread creation has superior overall performance — and, most importantly — performance 
                    //that's more properly managed as it scales to larger thread counts (think: answers to https://stackoverflow.com/q/129389/150605). 
                    ThreadPool.QueueUserWorkItem(TimerInstance_Ticked, null);
                }
                else new Thread(TimerInstance_Ticked) {Priority = ThreadPriority.Highest, IsBackground = true}.Start();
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

            if (Delay_Seconds < 0)
            {
                if (!Enabled) Enabled = true;
            }
            else if (!Enabled)
            {
                // The default start delay is the interval in whole seconds, so intervals under
                // 1000 ms enable at once and 2500 ms waits 2 s.
                if (Delay_Seconds == 0) Delay_Seconds = IntervalMS/1000;
                if (Delay_Seconds == 0)
                {
                    Enabled = true;
                    return;
                }

                // A flag still cleared by an earlier stop would otherwise cancel this delay on its
                // first check.
                AllowDelay = true; //start thread active in the beginning
                //parameterized thread with delegate
                new Thread(DelayedStart) {IsBackground = true}.Start(Delay_Seconds);
            }
        }

        private void DelayedStart(object DelayInt)

        {
            var delaySeconds = Convert.ToInt32(DelayInt);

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
        ~TimerInstance()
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
            // Handler exceptions are swallowed here, so a failing handler neither stops the timer
            // nor ends the process.
            try
            {
                //if an event handler is defined, then invoke it
                    TimerInstance_Has_Ticked?.Invoke(this, null);
            }
            catch (Exception)
            {
            }
        }
    }
}
