/*
 * Declares the managed view of a COM ActiveX control that is reached only through IDispatch.
 * _DRTSPClientOCX lists thirteen dispatch methods with ids 1 to 13, plus the standard about box.
 * RTSPClientOCX gives that dispinterface a creatable coclass, and RTSPClientOCXClass binds it to
 * the CLSID that the runtime activates. Calls through the interface or the class have no managed
 * body: the runtime forwards each one to the COM object by its DispId and marshals strings as
 * BSTRs. The event side (_DRTSPClientOCXEvents, its _Event twin and the sink helper) declares no
 * events, so there is nothing for a receiver to get. Apart from the sink helper's single int
 * field, none of these types holds state.
 */
namespace RTSPCLIENTOCXLib
{

    /// <summary>
    /// Implements the event interface, so an instance can stand as a receiver of the control's
    /// events. FHidden keeps it out of type browsers, and ClassInterfaceType.None means COM sees
    /// only the _DRTSPClientOCXEvents interface, not a class interface.
    /// </summary>
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public sealed class _DRTSPClientOCXEvents_SinkHelper : _DRTSPClientOCXEvents
    {
        /// <summary>
        /// Public and writable, so code outside the class sets and reads it. It holds 0 from
        /// construction until something stores another value.
        /// </summary>
        public int m_dwCookie;
        /// <summary>
        /// Internal, so only code in this assembly can create a helper; outside callers cannot
        /// construct one.
        /// </summary>
        internal _DRTSPClientOCXEvents_SinkHelper()
        {
            // Sets the starting value to 0 explicitly, which is also what an int field would hold
            // by default.
            m_dwCookie = 0;
        }
    }

    /// <summary>
    /// The control's event (source) interface. The control raises no events, so it has no members;
    /// the IID is the one the event provider looks up on the connection point container.
    /// </summary>
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden | System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable)]
    [System.Runtime.InteropServices.Guid("D24840F5-D1EE-4E20-BC77-320BD4E522C3")]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
    public interface _DRTSPClientOCXEvents
    {
    }

    /// <summary>
    /// The managed event interface of the event source; with no events it has no members.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    [System.Runtime.InteropServices.ComEventInterface(typeof(_DRTSPClientOCXEvents), typeof(_DRTSPClientOCXEvents_EventProvider))]
    public interface _DRTSPClientOCXEvents_Event
    {
    }

    /// <summary>
    /// The coclass interface: it shares the IID of _DRTSPClientOCX, and `new RTSPClientOCX()`
    /// creates RTSPClientOCXClass.
    /// </summary>
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.Guid("D03D1CB4-3A39-4398-A4CF-0EE0A6E63479")]
    [System.Runtime.InteropServices.CoClass(typeof(RTSPClientOCXClass))]
    public interface RTSPClientOCX : _DRTSPClientOCX, _DRTSPClientOCXEvents_Event
    {
    }

    /// <summary>
    /// Dispatch-only interface: each call goes through IDispatch using the DispId on the member,
    /// not through a vtable slot. The ids, not the declaration order, must match the control's type
    /// library, and renumbering or reusing an id sends the call to a different method of the
    /// control.
    /// </summary>
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden | System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable)]
    [System.Runtime.InteropServices.Guid("D03D1CB4-3A39-4398-A4CF-0EE0A6E63479")]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
    public interface _DRTSPClientOCX
    {
        /// <summary>
        /// The URL is passed as a BSTR. The int that comes back is whatever the control reports,
        /// and nothing in this code interprets it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(1)]
        int PlayURL([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string url);

        /// <summary>
        /// Takes no arguments and returns the control's int result under DispId 2.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(2)]
        int TearDown();

        /// <summary>
        /// Passes four BSTR strings and then a 32-bit int. Dispatch arguments are matched by
        /// position, so reordering these parameters would hand each value to the wrong slot in the
        /// control.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(3)]
        int PlayURLS([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string localurl, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string upnpurl, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string stunurl, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string stunip, int stunport);

        /// <summary>
        /// The scale is marshaled as a single-precision float, so a double must be narrowed by the
        /// caller, for example 2.0 becomes 2.0f. The member name is used exactly as the control's
        /// type library has it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(4)]
        int FastPaly(float scale);

        /// <summary>
        /// t is a plain 32-bit int. Its unit and valid range are set by the control and are not
        /// checked here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(5)]
        int SetRequestTimeout(int t);

        /// <summary>
        /// Takes no arguments; like the other int members, its result is passed back to the caller
        /// unexamined.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(6)]
        int Pause();

        /// <summary>
        /// Replay has no parameters, and this code keeps no record of whether Pause was called
        /// first.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(7)]
        int Replay();

        /// <summary>
        /// The file name goes over as a BSTR. A null string reaches the control as a null BSTR, and
        /// whether that is accepted is up to the control.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(8)]
        int Snap([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string filename);

        /// <summary>
        /// Uses the same string marshaling as Snap. StartRecord and StopRecord are separate calls,
        /// and nothing here tracks whether recording is active.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(9)]
        int StartRecord([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string filename);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(10)]
        int StopRecord();

        /// <summary>
        /// Returns an int that nothing in this code inspects, so a caller that cares about failure
        /// must check the value itself.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(11)]
        int PlayFile([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string filename);

        /// <summary>
        /// Paired by name with PlayFile, but the code does nothing to enforce that pairing or its
        /// order.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(12)]
        int StopPlayFile();

        /// <summary>
        /// One of the two void members. The bool is marshaled as a COM VARIANT_BOOL, and no result
        /// comes back to the caller.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(13)]
        void SetupAudio(bool opened);

        /// <summary>
        /// DispId -552 is the standard about-box id that ActiveX containers use to show a control's
        /// about dialog, which is why it sits outside the 1 to 13 range of the control's own
        /// methods.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(-552)]
        void AboutBox();
    }

    /// <summary>
    /// This GUID is the CLSID. ComImport on a class makes new perform COM activation of this CLSID
    /// instead of running a managed constructor, so the control must be registered where the
    /// program runs. The ComSourceInterfaces string names the event interface by its full type name
    /// and ends with the double null that closes that list. FCanCreate and FControl mark the class
    /// as creatable and as a control.
    /// </summary>
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.Guid("BB205CAA-4F6F-4C43-B600-EB0FC1666B16")]
    [System.Runtime.InteropServices.ComSourceInterfaces("RTSPCLIENTOCXLib._DRTSPClientOCXEvents\0\0")]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FCanCreate | System.Runtime.InteropServices.TypeLibTypeFlags.FControl)]
    public class RTSPClientOCXClass : _DRTSPClientOCX, RTSPClientOCX, _DRTSPClientOCXEvents_Event
    {
        /// <summary>
        /// Each member here is extern with no body. A call on the class goes to the COM object
        /// under the same DispId as the matching interface member, so the two lists must keep
        /// identical ids.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(1)]
        public virtual extern int PlayURL([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string url);
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(2)]
        public virtual extern int TearDown();
        /// <summary>
        /// Keeps the same five parameters in the same order as the interface. This method is what
        /// implements the interface member, so a different signature would leave _DRTSPClientOCX
        /// unimplemented.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(3)]
        public virtual extern int PlayURLS([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string localurl, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string upnpurl, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string stunurl, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string stunip, int stunport);
        /// <summary>
        /// Keeps the member name exactly as the interface declares it. Renaming it only here would
        /// leave the interface member without an implementation.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(4)]
        public virtual extern int FastPaly(float scale);
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(5)]
        public virtual extern int SetRequestTimeout(int t);
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(6)]
        public virtual extern int Pause();
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(7)]
        public virtual extern int Replay();
        /// <summary>
        /// Snap on the class and Snap on the interface both dispatch id 8, so a call through either
        /// reaches the same control method.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(8)]
        public virtual extern int Snap([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string filename);
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(9)]
        public virtual extern int StartRecord([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string filename);
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(10)]
        public virtual extern int StopRecord();
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(11)]
        public virtual extern int PlayFile([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string filename);
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(12)]
        public virtual extern int StopPlayFile();
        /// <summary>
        /// Declared void to match the interface, so a call through the class also returns no value.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(13)]
        public virtual extern void SetupAudio(bool opened);
        /// <summary>
        /// Keeps DispId -552 on the class too, so a call through either the class or the interface
        /// asks the control for the same standard dialog.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(-552)]
        public virtual extern void AboutBox();
    }
}
