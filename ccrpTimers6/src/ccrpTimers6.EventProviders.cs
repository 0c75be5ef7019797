/*
 * Bridges COM connection-point events from timer objects to .NET event handlers. Each provider
 * casts its source object to IConnectionPointContainer; every handler added becomes its own sink
 * helper, advised through ConnectionPoints.Advise, which looks up the connection point on the
 * first add and returns it for the provider to keep. Sinks and their cookies sit in a list, locked
 * on that list, so removal and Dispose can unadvise them.
 */
namespace ccrpTimers6 {

   using System;
   using System.Collections.Generic;
   using System.Runtime.InteropServices;
   using System.Runtime.InteropServices.ComTypes;

    /// <summary>
    ///Event provider for event interface __ccrpTimer
    ///</summary>
    /// <remarks>
    /// Made on a timer object; each handler added gets its own sink, advised on the object's
    /// __ccrpTimer connection point, and the sink keeps the cookie for Unadvise.
    /// </remarks>
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class __ccrpTimer_EventProvider : __ccrpTimer_Event, IDisposable
    {
        private readonly IConnectionPointContainer m_ConnectionPointContainer;
        /// <summary>
        /// Null until the first handler is added, then reused, so later Advise and Unadvise calls
        /// all go to the same point.
        /// </summary>
        private IConnectionPoint m_ConnectionPoint;
        /// <summary>
        /// One entry per added handler; adding the same delegate twice makes two sinks, and each
        /// removal takes out only the first match.
        /// </summary>
        private readonly List<__ccrpTimer_SinkHelper> m_aEventSinkHelpers = new List<__ccrpTimer_SinkHelper>();

        public __ccrpTimer_EventProvider(object pSrc)
        {
            // The cast throws InvalidCastException when the source exposes no connection points.
            m_ConnectionPointContainer = (IConnectionPointContainer)pSrc;
        }

        public event __ccrpTimer_TimerEventHandler Timer
        {
            add
            {
                lock (m_aEventSinkHelpers)
                {
                    __ccrpTimer_SinkHelper sink = new __ccrpTimer_SinkHelper();
                    sink.m_TimerDelegate = value;
                    // The cookie is written straight into the sink through the out parameter; if
                    // Advise throws, the sink never joins the list.
                    m_ConnectionPoint = ConnectionPoints.Advise(m_ConnectionPointContainer, m_ConnectionPoint, typeof(__ccrpTimer), sink, out sink.m_dwCookie);
                    m_aEventSinkHelpers.Add(sink);
                }
            }
            remove
            {
                lock (m_aEventSinkHelpers)
                {
                    // Matches by delegate equality; removing a handler that was never added finds
                    // nothing and does nothing.
                    __ccrpTimer_SinkHelper sink = m_aEventSinkHelpers.Find(s => s.m_TimerDelegate == value);
                    if (sink != null)
                    {
                        m_ConnectionPoint.Unadvise(sink.m_dwCookie);
                        m_aEventSinkHelpers.Remove(sink);
                    }
                }
            }
        }

        /// <summary>
        /// With no handlers added the connection point is still null, but the list is empty, so the
        /// loop never touches it.
        /// </summary>
        public void Dispose()
        {
            lock (m_aEventSinkHelpers)
            {
                foreach (__ccrpTimer_SinkHelper sink in m_aEventSinkHelpers)
                {
                    m_ConnectionPoint.Unadvise(sink.m_dwCookie);
                }
                m_aEventSinkHelpers.Clear();
            }
        }
    }

    /// <summary>
    ///Event provider for event interface __ccrpCountdown
    ///</summary>
    /// <remarks>
    /// Tick and Timer handlers get sinks of their own, so either is added and removed without
    /// touching the other.
    /// </remarks>
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class __ccrpCountdown_EventProvider : __ccrpCountdown_Event, IDisposable
    {
        private readonly IConnectionPointContainer m_ConnectionPointContainer;
        private IConnectionPoint m_ConnectionPoint;
        private readonly List<__ccrpCountdown_SinkHelper> m_aEventSinkHelpers = new List<__ccrpCountdown_SinkHelper>();

        public __ccrpCountdown_EventProvider(object pSrc)
        {
            m_ConnectionPointContainer = (IConnectionPointContainer)pSrc;
        }

        /// <summary>
        /// Each sink carries one delegate and leaves the other null, so a Tick sink never answers a
        /// Timer removal.
        /// </summary>
        private void AddSink(__ccrpCountdown_SinkHelper sink)
        {
            lock (m_aEventSinkHelpers)
            {
                m_ConnectionPoint = ConnectionPoints.Advise(m_ConnectionPointContainer, m_ConnectionPoint, typeof(__ccrpCountdown), sink, out sink.m_dwCookie);
                m_aEventSinkHelpers.Add(sink);
            }
        }

        /// <summary>
        /// The caller's predicate picks which delegate field to compare, keeping Tick and Timer
        /// removals apart.
        /// </summary>
        private void RemoveSink(Predicate<__ccrpCountdown_SinkHelper> match)
        {
            lock (m_aEventSinkHelpers)
            {
                __ccrpCountdown_SinkHelper sink = m_aEventSinkHelpers.Find(match);
                if (sink != null)
                {
                    m_ConnectionPoint.Unadvise(sink.m_dwCookie);
                    m_aEventSinkHelpers.Remove(sink);
                }
            }
        }

        public event __ccrpCountdown_TickEventHandler Tick
        {
            add { AddSink(new __ccrpCountdown_SinkHelper { m_TickDelegate = value }); }
            remove { RemoveSink(s => s.m_TickDelegate == value); }
        }

        public event __ccrpCountdown_TimerEventHandler Timer
        {
            add { AddSink(new __ccrpCountdown_SinkHelper { m_TimerDelegate = value }); }
            remove { RemoveSink(s => s.m_TimerDelegate == value); }
        }

        public void Dispose()
        {
            lock (m_aEventSinkHelpers)
            {
                foreach (__ccrpCountdown_SinkHelper sink in m_aEventSinkHelpers)
                {
                    m_ConnectionPoint.Unadvise(sink.m_dwCookie);
                }
                m_aEventSinkHelpers.Clear();
            }
        }
    }

    /// <summary>
    /// Shared by both providers so each does the same lazy lookup before advising.
    /// </summary>
    internal static class ConnectionPoints
    {
        /// <summary>
        /// Finds the connection point for the event interface on first use, then advises the sink
        /// on it; returns the connection point so the provider can keep it for Unadvise.
        /// </summary>
        internal static IConnectionPoint Advise(IConnectionPointContainer container, IConnectionPoint point, Type eventInterface, object sink, out int cookie)
        {
            // A null point means no sink has been advised yet, so the container is asked once, by
            // the event interface's GUID.
            if (point == null)
            {
                Guid riid = eventInterface.GUID;
                container.FindConnectionPoint(ref riid, out point);
            }
            // The returned cookie is the only handle Unadvise accepts for this sink.
            point.Advise(sink, out cookie);
            return point;
        }
    }
}
