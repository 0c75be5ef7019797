// Example of the ccrpTimers6 interop library: handlers added through its event providers on the
// timer server's stand-in (stubs/ccrpTimerServer), then the timer handler removed again.
using System;
using System.Threading;
using ccrpTimers6;
using ccrpTimers6.Stubs;

class Program
{
    /// <summary>
    /// Prints every timer and countdown event, then removes the timer handler and counts any timer
    /// calls seen in the 300 ms after the removal.
    /// </summary>
    static void Main()
    {
        // Raised with Interlocked.Increment because StubTimerObject fires its events from
        // System.Threading.Timer callbacks on thread-pool threads, not on this thread.
        int timerCalls = 0;
        ManualResetEvent ended = new ManualResetEvent(false);
        // Each object starts its timer in its constructor. The timer fires every 100 ms. The
        // countdown fires Tick every 100 ms until 500 ms have passed, then fires its Timer event
        // once.
        using (StubCcrpTimer timer = new StubCcrpTimer(100))
        using (StubCcrpCountdown countdown = new StubCcrpCountdown(100, 500))
        using (__ccrpTimer_EventProvider timerEvents = new __ccrpTimer_EventProvider(timer))
        using (__ccrpCountdown_EventProvider countdownEvents = new __ccrpCountdown_EventProvider(countdown))
        {
            __ccrpTimer_TimerEventHandler onTimer = ms => Console.WriteLine("Timer: {0} ms elapsed ({1})", ms, Interlocked.Increment(ref timerCalls));
            timerEvents.Timer += onTimer;
            countdownEvents.Tick += remaining => Console.WriteLine("Countdown Tick: {0} ms remaining", remaining);
            countdownEvents.Timer += () => { Console.WriteLine("Countdown Timer: ended"); ended.Set(); };

            // Returns when the countdown's Timer handler sets the event, or after 2 seconds if it
            // never does.
            ended.WaitOne(2000);
            timerEvents.Timer -= onTimer;
            // Taken after the removal, so the printed difference covers only the next 300 ms,
            // about three timer intervals.
            int before = timerCalls;
            Thread.Sleep(300);
            Console.WriteLine("Timer handler removed: {0} calls after removal", timerCalls - before);
        }
    }
}
