/*
 * Checks that the event providers pass events fired through a server's connection point on to the
 * delegates added to them, and stop once a delegate is removed or the provider is disposed. Each
 * test wraps a stub server in a provider and adds handlers. It then finds the connection point by
 * the event interface's GUID and fires sink calls through it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices.ComTypes;
using ccrpTimers6;
using ccrpTimers6.Stubs;
using Xunit;

public class ccrpTimersTests
{
    // The stand-ins' own clocks are set far off, so only the events fired here arrive.
    const int Hour = 3600000;

    /// <summary>
    /// Looks up the point by the interface's GUID and casts it to the stub type so tests can call
    /// Fire; the cast throws if the server hands back another kind.
    /// </summary>
    static StubConnectionPoint ConnectionPoint(IConnectionPointContainer server, Type eventInterface)
    {
        Guid iid = eventInterface.GUID;
        IConnectionPoint point;
        server.FindConnectionPoint(ref iid, out point);
        return (StubConnectionPoint)point;
    }

    [Fact]
    public void TimerHandlersGetTheFiredValueUntilRemoved()
    {
        using (StubCcrpTimer server = new StubCcrpTimer(Hour))
        using (__ccrpTimer_EventProvider events = new __ccrpTimer_EventProvider(server))
        {
            List<int> first = new List<int>(), second = new List<int>();
            // Kept in a variable so this exact delegate can be removed later; second's handler is
            // never removed.
            __ccrpTimer_TimerEventHandler onFirst = first.Add;
            events.Timer += onFirst;
            events.Timer += second.Add;
            StubConnectionPoint point = ConnectionPoint(server, typeof(__ccrpTimer));

            // 25 reaches both lists; after the removal, 40 reaches only second.
            point.Fire<__ccrpTimer>(sink => sink.Timer(25));
            events.Timer -= onFirst;
            point.Fire<__ccrpTimer>(sink => sink.Timer(40));

            Assert.Equal(new[] { 25 }, first);
            Assert.Equal(new[] { 25, 40 }, second);

            // Disposed early on purpose: the next fire must leave second at 25, 40, and the using
            // block still calls Dispose again on exit.
            events.Dispose();
            point.Fire<__ccrpTimer>(sink => sink.Timer(55));
            Assert.Equal(new[] { 25, 40 }, second);
        }
    }

    [Fact]
    public void CountdownTickAndTimerReachTheirOwnDelegates()
    {
        using (StubCcrpCountdown server = new StubCcrpCountdown(Hour, Hour))
        using (__ccrpCountdown_EventProvider events = new __ccrpCountdown_EventProvider(server))
        {
            List<int> ticks = new List<int>();
            int ends = 0;
            __ccrpCountdown_TickEventHandler onTick = ticks.Add;
            events.Tick += onTick;
            // Timer here carries no value, so ends just counts calls.
            events.Timer += () => ends++;
            StubConnectionPoint point = ConnectionPoint(server, typeof(__ccrpCountdown));

            point.Fire<__ccrpCountdown>(sink => sink.Tick(300));
            Assert.Equal(new[] { 300 }, ticks);
            Assert.Equal(0, ends);

            // Only Tick is removed, so 200 is dropped while the Timer fire still raises ends to 1.
            events.Tick -= onTick;
            point.Fire<__ccrpCountdown>(sink => sink.Tick(200));
            point.Fire<__ccrpCountdown>(sink => sink.Timer());
            Assert.Equal(new[] { 300 }, ticks);
            Assert.Equal(1, ends);
        }
    }
}
