// Stand-in for the CCRP timer COM server (ccrpTimers6.dll). COM does not run here and the server
// cannot be had, so these plain objects expose the connection points that the event providers of
// the ccrpTimers6 interop library call, and fire the server's events on a real clock.
namespace ccrpTimers6.Stubs
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Runtime.InteropServices.ComTypes;
    using System.Threading;

    /// <summary>One outgoing interface: the sinks advised on it, by cookie.</summary>
    public sealed class StubConnectionPoint : IConnectionPoint
    {
        private readonly Dictionary<int, object> sinks = new Dictionary<int, object>();
        private int nextCookie = 1;

        public void Advise(object pUnkSink, out int pdwCookie)
        {
            lock (sinks)
            {
                pdwCookie = nextCookie++;
                sinks.Add(pdwCookie, pUnkSink);
            }
        }

        public void Unadvise(int dwCookie)
        {
            lock (sinks)
            {
                sinks.Remove(dwCookie);
            }
        }

        /// <summary>Calls each advised sink, as the server raises an event.</summary>
        public void Fire<TSink>(Action<TSink> call)
        {
            List<object> targets;
            lock (sinks)
            {
                targets = new List<object>(sinks.Values);
            }
            foreach (object sink in targets)
            {
                call((TSink)sink);
            }
        }

        public void GetConnectionInterface(out Guid pIID) { throw new NotImplementedException(); }
        public void GetConnectionPointContainer(out IConnectionPointContainer ppCPC) { throw new NotImplementedException(); }
        public void EnumConnections(out IEnumConnections ppEnum) { throw new NotImplementedException(); }
    }

    /// <summary>A server object with one connection point, ticking on a thread-pool timer.</summary>
    public abstract class StubTimerObject : IConnectionPointContainer, IDisposable
    {
        private readonly Guid eventInterface;
        protected readonly StubConnectionPoint connectionPoint = new StubConnectionPoint();
        protected readonly Stopwatch clock = Stopwatch.StartNew();
        private readonly Timer timer;

        protected StubTimerObject(Type eventInterface, int interval)
        {
            this.eventInterface = eventInterface.GUID;
            timer = new Timer(state => OnInterval(), null, interval, interval);
        }

        protected abstract void OnInterval();

        public void FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP)
        {
            if (riid != eventInterface)
            {
                throw new ArgumentException("No connection point for " + riid);
            }
            ppCP = connectionPoint;
        }

        public void EnumConnectionPoints(out IEnumConnectionPoints ppEnum) { throw new NotImplementedException(); }

        public void Dispose()
        {
            timer.Dispose();
        }
    }

    /// <summary>ccrpTimer: fires Timer(milliseconds since the last event) each interval.</summary>
    public sealed class StubCcrpTimer : StubTimerObject
    {
        private long last;

        public StubCcrpTimer(int interval) : base(typeof(__ccrpTimer), interval) { }

        protected override void OnInterval()
        {
            long now = clock.ElapsedMilliseconds;
            int elapsed = (int)(now - Interlocked.Exchange(ref last, now));
            connectionPoint.Fire<__ccrpTimer>(sink => sink.Timer(elapsed));
        }
    }

    /// <summary>ccrpCountdown: fires Tick(milliseconds remaining) each interval, then Timer() once
    /// the length has run out.</summary>
    public sealed class StubCcrpCountdown : StubTimerObject
    {
        private readonly int length;
        private int ended;

        public StubCcrpCountdown(int interval, int length) : base(typeof(__ccrpCountdown), interval)
        {
            this.length = length;
        }

        protected override void OnInterval()
        {
            long remaining = length - clock.ElapsedMilliseconds;
            if (remaining > 0)
            {
                connectionPoint.Fire<__ccrpCountdown>(sink => sink.Tick((int)remaining));
            }
            else if (Interlocked.Exchange(ref ended, 1) == 0)
            {
                Dispose();
                connectionPoint.Fire<__ccrpCountdown>(sink => sink.Timer());
            }
        }
    }
}
