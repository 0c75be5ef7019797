/*
 * Declares the .NET view of a COM timer library: dual dispatch interfaces, creatable classes,
 * notify callback interfaces, event source interfaces, their delegates, and sink helpers that turn
 * COM event calls into delegate calls. Client code writes `new ccrpTimer()`, and the CoClass
 * attribute makes that create ccrpTimerClass, whose extern members the runtime forwards to the COM
 * object registered under that class's Guid. A sink helper implements an IDispatch event
 * interface, and when COM calls one of its methods it passes the argument on to the delegate
 * stored in it. The Guid and DispId on each class member must equal those on the interface it
 * implements and those the COM component uses, or binding and dispatch fail.
 */
namespace ccrpTimers6 {

   using System;
   using System.Reflection;
   using System.Runtime.CompilerServices;
   using System.Runtime.InteropServices;

    /// <summary>
    ///Sink helper for event interface __ccrpTimer
    ///</summary>
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class __ccrpTimer_SinkHelper : __ccrpTimer
    {
        /// <summary>
        /// Run by Timer. While it is null, incoming Timer calls are silently dropped.
        /// </summary>
        public __ccrpTimer_TimerEventHandler m_TimerDelegate;

        /// <summary>
        /// A public slot that the constructor zeroes. Nothing else in this file reads or writes it.
        /// </summary>
        public int m_dwCookie;

        /// <summary>
        /// Called through the __ccrpTimer dispatch interface. An int such as 500 arrives and is
        /// passed unchanged to m_TimerDelegate.
        /// </summary>
        public void Timer(int Milliseconds)
        {
            // The null check lets a callback arrive before any handler is set without throwing a
            // NullReferenceException back into the COM caller.
            if (m_TimerDelegate != null)
            {
                m_TimerDelegate(Milliseconds);
            }
        }
        
        /// <summary>
        /// Internal, so only code in this assembly can build a sink. Each new sink starts with no
        /// delegate attached.
        /// </summary>
        internal __ccrpTimer_SinkHelper()
        {
            m_dwCookie = 0;
            m_TimerDelegate = null;
        }
    }

    /// <summary>
    ///Sink helper for event interface __ccrpCountdown
    ///</summary>
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class __ccrpCountdown_SinkHelper : __ccrpCountdown
    {
        /// <summary>
        /// Run by Tick, and independent of m_TimerDelegate. One sink may have either, both or
        /// neither set.
        /// </summary>
        public __ccrpCountdown_TickEventHandler m_TickDelegate;

        public __ccrpCountdown_TimerEventHandler m_TimerDelegate;

        /// <summary>
        /// A public slot that the constructor zeroes and nothing else in this file touches.
        /// </summary>
        public int m_dwCookie;

        /// <summary>
        /// Forwards the int from the COM Tick call, for example 3000, unchanged to m_TickDelegate.
        /// </summary>
        public void Tick(int TimeRemaining)
        {
            if (m_TickDelegate != null)
            {
                m_TickDelegate(TimeRemaining);
            }
        }

        /// <summary>
        /// Takes no argument, matching the parameterless Timer on __ccrpCountdown and the
        /// __ccrpCountdown_TimerEventHandler delegate.
        /// </summary>
        public void Timer()
        {
            // The same guard as in Tick, so a sink with only a Tick handler ignores Timer calls.
            if (m_TimerDelegate != null)
            {
                m_TimerDelegate();
            }
        }
        
        internal __ccrpCountdown_SinkHelper()
        {
            m_dwCookie = 0;
            m_TickDelegate = null;
            m_TimerDelegate = null;
        }
    }

    /// <summary>
    ///Wrapper class for ICcrpCountdownNotify
    ///</summary>
    [ComImport()]
    [Guid("42F1592E-830C-11D2-BBDE-0055003B26DE")]
    [ClassInterface(ClassInterfaceType.None)]
    public class ICcrpCountdownNotifyClass : _ICcrpCountdownNotify, ICcrpCountdownNotify
    {
        /// <summary>
        /// extern with InternalCall means no .NET body exists and the runtime sends the call to the
        /// COM object. The DispId must equal the one on _ICcrpCountdownNotify.Tick.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809344)]
        public virtual extern void Tick([In()] int TimeRemaining);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809345)]
        public virtual extern void Timer();
    }

    /// <summary>
    ///Wrapper class for ICcrpCountdownNotifyEx
    ///</summary>
    [ComImport()]
    [Guid("42F15930-830C-11D2-BBDE-0055003B26DE")]
    [ClassInterface(ClassInterfaceType.None)]
    public class ICcrpCountdownNotifyExClass : _ICcrpCountdownNotifyEx, ICcrpCountdownNotifyEx
    {
        /// <summary>
        /// Alongside the value, this passes the calling ccrpCountdown, marshaled as a COM interface
        /// pointer.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809344)]
        public virtual extern void Tick([In()] int TimeRemaining, [In()] [MarshalAs(UnmanagedType.Interface)] ccrpCountdown Tmr);

        /// <summary>
        /// The only argument is the countdown object itself, passed as an interface pointer.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809345)]
        public virtual extern void Timer([In()] [MarshalAs(UnmanagedType.Interface)] ccrpCountdown Tmr);
    }


    /// <summary>
    ///Wrapper class for ICcrpTimerNotify
    ///</summary>
    [ComImport()]
    [Guid("42F15924-830C-11D2-BBDE-0055003B26DE")]
    [ClassInterface(ClassInterfaceType.None)]
    public class ICcrpTimerNotifyClass : _ICcrpTimerNotify, ICcrpTimerNotify
    {
        /// <summary>
        /// The DispId must match _ICcrpTimerNotify.Timer.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809344)]
        public virtual extern void Timer([In()] int Milliseconds);
    }

    /// <summary>
    ///Wrapper class for ICcrpTimerNotifyEx
    ///</summary>
    [ComImport()]
    [Guid("42F15926-830C-11D2-BBDE-0055003B26DE")]
    [ClassInterface(ClassInterfaceType.None)]
    public class ICcrpTimerNotifyExClass : _ICcrpTimerNotifyEx, ICcrpTimerNotifyEx
    {
        /// <summary>
        /// Like ICcrpTimerNotifyClass.Timer, with the calling ccrpTimer added as an interface
        /// pointer.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809344)]
        public virtual extern void Timer([In()] int Milliseconds, [In()] [MarshalAs(UnmanagedType.Interface)] ccrpTimer Tmr);
    }


    /// <summary>
    /// A hidden dual interface behind ccrpCountdown. Its Guid is the same one the ccrpCountdown
    /// interface carries.
    /// </summary>
    [ComImport()]
    [Guid("42F15931-830C-11D2-BBDE-0055003B26DE")]
    [TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    [DefaultMember("Interval")]
    public interface _ccrpCountdown
    {
        /// <summary>
        /// Runs the COM object's About. The DispId must match ccrpCountdownClass.About.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809353)]
        void About();
    }

    [ComImport()]
    [Guid("42F15921-830C-11D2-BBDE-0055003B26DE")]
    [TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface _ccrpStopWatch
    {
        /// <summary>
        /// The DispId must match ccrpStopWatchClass.About.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809349)]
        void About();

        /// <summary>
        /// Takes and returns nothing, so its whole effect lies inside the COM object.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809350)]
        void Reset();
    }

    /// <summary>
    /// A hidden dual interface behind ccrpTimer, sharing its Guid with that interface.
    /// </summary>
    [ComImport()]
    [Guid("42F15927-830C-11D2-BBDE-0055003B26DE")]
    [TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    [DefaultMember("Interval")]
    public interface _ccrpTimer
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809352)]
        void About();
    }
    
    /// <summary>
    ///CoClass for ccrpCountdown
    ///</summary>
    [ComImport()]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [Guid("42F15932-830C-11D2-BBDE-0055003B26DE")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces("ccrpTimers6.__ccrpCountdown\0\0")]
    [DefaultMember("Interval")]
    public class ccrpCountdownClass : _ccrpCountdown, ccrpCountdown, __ccrpCountdown_Event, _ICcrpTimerNotify
    {
        /// <summary>
        /// Forwarded by the runtime to the COM object.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809353)]
        public virtual extern void About();

        /// <summary>
        /// The explicit implementation keeps this Timer(int) off the class's public surface, where
        /// it would clash with the Timer event of the same name. It is reachable only through an
        /// _ICcrpTimerNotify reference.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void _ICcrpTimerNotify.Timer([In()] int Milliseconds);

        /// <summary>
        /// An extern event has no add or remove body here. The runtime handles subscription through
        /// the provider named by ComEventInterface on __ccrpCountdown_Event.
        /// </summary>
        public virtual extern event __ccrpCountdown_TickEventHandler Tick;

        /// <summary>
        /// Raised with no argument, unlike Tick.
        /// </summary>
        public virtual extern event __ccrpCountdown_TimerEventHandler Timer;
    }

    /// <summary>
    ///CoClass for ccrpStopWatch
    ///</summary>
    [ComImport()]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [Guid("42F15922-830C-11D2-BBDE-0055003B26DE")]
    [ClassInterface(ClassInterfaceType.None)]
    public class ccrpStopWatchClass : _ccrpStopWatch, ccrpStopWatch
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809349)]
        public virtual extern void About();

        /// <summary>
        /// Forwarded to the COM object's Reset through the dual interface.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809350)]
        public virtual extern void Reset();
    }

    /// <summary>
    ///CoClass for ccrpTimer
    ///</summary>
    [ComImport()]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [Guid("42F15928-830C-11D2-BBDE-0055003B26DE")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces("ccrpTimers6.__ccrpTimer\0\0")]
    [DefaultMember("Interval")]
    public class ccrpTimerClass : _ccrpTimer, ccrpTimer, __ccrpTimer_Event
    {
        /// <summary>
        /// The DispId must match _ccrpTimer.About.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809352)]
        public virtual extern void About();

        /// <summary>
        /// Subscription goes through the provider named on __ccrpTimer_Event.
        /// </summary>
        public virtual extern event __ccrpTimer_TimerEventHandler Timer;
    }

    /// <summary>
    /// With CoClass, `new ccrpCountdown()` in C# creates ccrpCountdownClass.
    /// </summary>
    [ComImport()]
    [Guid("42F15931-830C-11D2-BBDE-0055003B26DE")]
    [CoClass(typeof(ccrpCountdownClass))]
    public interface ccrpCountdown : _ccrpCountdown, __ccrpCountdown_Event
    {
    }

    /// <summary>
    /// `new ccrpStopWatch()` creates ccrpStopWatchClass. The interface has no members beyond
    /// _ccrpStopWatch.
    /// </summary>
    [ComImport()]
    [Guid("42F15921-830C-11D2-BBDE-0055003B26DE")]
    [CoClass(typeof(ccrpStopWatchClass))]
    public interface ccrpStopWatch : _ccrpStopWatch
    {
    }

    /// <summary>
    /// `new ccrpTimer()` creates ccrpTimerClass and exposes both About and the Timer event.
    /// </summary>
    [ComImport()]
    [Guid("42F15927-830C-11D2-BBDE-0055003B26DE")]
    [CoClass(typeof(ccrpTimerClass))]
    public interface ccrpTimer : _ccrpTimer, __ccrpTimer_Event
    {
    }

    /// <summary>
    /// The CoClass lets `new ICcrpCountdownNotify()` create the COM-imported
    /// ICcrpCountdownNotifyClass.
    /// </summary>
    [ComImport()]
    [Guid("42F1592D-830C-11D2-BBDE-0055003B26DE")]
    [CoClass(typeof(ICcrpCountdownNotifyClass))]
    public interface ICcrpCountdownNotify : _ICcrpCountdownNotify
    {
    }

    /// <summary>
    /// The same pattern as ICcrpCountdownNotify, for the variant that carries the caller.
    /// </summary>
    [ComImport()]
    [Guid("42F1592F-830C-11D2-BBDE-0055003B26DE")]
    [CoClass(typeof(ICcrpCountdownNotifyExClass))]
    public interface ICcrpCountdownNotifyEx : _ICcrpCountdownNotifyEx
    {
    }

    [ComImport()]
    [Guid("42F15923-830C-11D2-BBDE-0055003B26DE")]
    [CoClass(typeof(ICcrpTimerNotifyClass))]
    public interface ICcrpTimerNotify : _ICcrpTimerNotify
    {
    }

    [ComImport()]
    [Guid("42F15925-830C-11D2-BBDE-0055003B26DE")]
    [CoClass(typeof(ICcrpTimerNotifyExClass))]
    public interface ICcrpTimerNotifyEx : _ICcrpTimerNotifyEx
    {
    }

    /// <summary>
    /// ComEventInterface ties these .NET events to the __ccrpCountdown source interface and its
    /// provider type. ComVisible(false) keeps the interface out of COM.
    /// </summary>
    [ComEventInterface(typeof(__ccrpCountdown), typeof(__ccrpCountdown_EventProvider))]
    [ComVisible(false)]
    public interface __ccrpCountdown_Event
    {
        /// <summary>
        /// Handlers receive the int that COM passes to Tick.
        /// </summary>
        event __ccrpCountdown_TickEventHandler Tick;

        event __ccrpCountdown_TimerEventHandler Timer;
    }

    /// <summary>
    /// Links the Timer event to __ccrpTimer and its provider type.
    /// </summary>
    [ComEventInterface(typeof(__ccrpTimer), typeof(__ccrpTimer_EventProvider))]
    [ComVisible(false)]
    public interface __ccrpTimer_Event
    {
        event __ccrpTimer_TimerEventHandler Timer;
    }

    /// <summary>
    /// The same Tick and Timer shape as the __ccrpCountdown events, but as a dual interface with
    /// its own DispIds.
    /// </summary>
    [ComImport()]
    [Guid("42F1592D-830C-11D2-BBDE-0055003B26DE")]
    [TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface _ICcrpCountdownNotify
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809344)]
        void Tick([In()] int TimeRemaining);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809345)]
        void Timer();
    }

    /// <summary>
    /// Like _ICcrpCountdownNotify, but every method also receives the calling ccrpCountdown.
    /// </summary>
    [ComImport()]
    [Guid("42F1592F-830C-11D2-BBDE-0055003B26DE")]
    [TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface _ICcrpCountdownNotifyEx
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809344)]
        void Tick([In()] int TimeRemaining, [In()] [MarshalAs(UnmanagedType.Interface)] ccrpCountdown Tmr);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809345)]
        void Timer([In()] [MarshalAs(UnmanagedType.Interface)] ccrpCountdown Tmr);
    }

    /// <summary>
    /// ccrpCountdownClass also implements this, explicitly.
    /// </summary>
    [ComImport()]
    [Guid("42F15923-830C-11D2-BBDE-0055003B26DE")]
    [TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface _ICcrpTimerNotify
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809344)]
        void Timer([In()] int Milliseconds);
    }

    /// <summary>
    /// Like _ICcrpTimerNotify, plus the calling ccrpTimer.
    /// </summary>
    [ComImport()]
    [Guid("42F15925-830C-11D2-BBDE-0055003B26DE")]
    [TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface _ICcrpTimerNotifyEx
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809344)]
        void Timer([In()] int Milliseconds, [In()] [MarshalAs(UnmanagedType.Interface)] ccrpTimer Tmr);
    }

    /// <summary>
    ///Event interface for ccrpCountdown
    ///</summary>
    [ComImport()]
    [TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    [Guid("42F15933-830C-11D2-BBDE-0055003B26DE")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface __ccrpCountdown
    {
        /// <summary>
        /// PreserveSig means the runtime does not turn a failure HRESULT into an exception here.
        /// Through IDispatch, COM invokes Tick on a sink by DispId 1.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(1)]
        void Tick([In()] int TimeRemaining);

        /// <summary>
        /// FUiDefault marks Timer as the default event for design tools. DispId 2 must stay
        /// distinct from Tick's 1.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [TypeLibFunc(TypeLibFuncFlags.FUiDefault)]
        [DispId(2)]
        void Timer();
    }

    /// <summary>
    ///Delegate declaration for Event Tick
    ///</summary>
    [ComVisible(false)]
    public delegate void __ccrpCountdown_TickEventHandler([In()] int TimeRemaining);

    /// <summary>
    ///Delegate declaration for Event Timer
    ///</summary>
    [ComVisible(false)]
    public delegate void __ccrpCountdown_TimerEventHandler();

    /// <summary>
    ///Event interface for ccrpTimer
    ///</summary>
    [ComImport()]
    [Guid("42F1592A-830C-11D2-BBDE-0055003B26DE")]
    [TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface __ccrpTimer
    {
        /// <summary>
        /// This DispId 1 is separate from Tick's DispId 1 on __ccrpCountdown, because each dispatch
        /// interface numbers its own members.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [TypeLibFunc(TypeLibFuncFlags.FUiDefault)]
        [DispId(1)]
        void Timer([In()] int Milliseconds);
    }

    /// <summary>
    ///Delegate declaration for Event Timer
    ///</summary>
    [ComVisible(false)]
    public delegate void __ccrpTimer_TimerEventHandler([In()] int Milliseconds);
    
    /// <summary>
    ///Define the different timer types.
    ///</summary>
    [Guid("42F15929-830C-11D2-BBDE-0055003B26DE")]
    public enum TimerEventTypes
    {
        /// <summary>
        ///One-shot timer.
        ///</summary>
        TimerOneShot = 0,

        /// <summary>
        ///Periodic timer.
        ///</summary>
        TimerPeriodic = 1,
    }
}
