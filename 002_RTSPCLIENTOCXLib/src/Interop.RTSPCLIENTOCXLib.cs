namespace RTSPCLIENTOCXLib {
    internal sealed partial class _DRTSPClientOCXEvents_EventProvider : _DRTSPClientOCXEvents_Event , System.IDisposable {
        private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
        private System.Collections.ArrayList m_aEventSinkHelpers;
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;
        private void Init() {
            System.Runtime.InteropServices.ComTypes.IConnectionPoint pConnectionPoint = null;
            // These 16 bytes give the interface ID used to look up the connection point; the Guid
            // byte constructor needs exactly 16.
            System.Guid iid = new System.Guid(new byte[] {
                        245,
                        64,
                        72,
                        210,
                        238,
                        209,
                        32,
                        78,
                        188,
                        119,
                        50,
                        11,
                        212,
                        229,
                        34,
                        195});
            // Uses the container set by the constructor, so Init only works after construction.
            this.m_ConnectionPointContainer.FindConnectionPoint(ref iid, out pConnectionPoint);
            this.m_ConnectionPoint = ((System.Runtime.InteropServices.ComTypes.IConnectionPoint)(pConnectionPoint));
            this.m_aEventSinkHelpers = new System.Collections.ArrayList();
        }
        public _DRTSPClientOCXEvents_EventProvider(object container) {
            // The cast throws InvalidCastException if the object lacks IConnectionPointContainer.
            this.m_ConnectionPointContainer = ((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(container));
        }
        public void Dispose() {
            // Finalize here is the private method that unadvises the sinks, not a finalizer; the class
            // has none, so SuppressFinalize has nothing to stop.
            this.Finalize();
            System.GC.SuppressFinalize(this);
        }
    }
}
