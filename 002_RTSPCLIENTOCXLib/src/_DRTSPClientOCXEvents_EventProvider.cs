namespace RTSPCLIENTOCXLib {
    internal sealed partial class _DRTSPClientOCXEvents_EventProvider : _DRTSPClientOCXEvents_Event , System.IDisposable {
        private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
        private System.Collections.ArrayList m_aEventSinkHelpers;
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;
        private void Init() {
            System.Runtime.InteropServices.ComTypes.IConnectionPoint pConnectionPoint = null;
            // The IID of the event interface, used to look up its connection point.
            System.Guid iid = typeof(_DRTSPClientOCXEvents).GUID;
            // Uses the container set by the constructor, so Init only works after construction.
            this.m_ConnectionPointContainer.FindConnectionPoint(ref iid, out pConnectionPoint);
            this.m_ConnectionPoint = pConnectionPoint;
            this.m_aEventSinkHelpers = new System.Collections.ArrayList();
        }
        public _DRTSPClientOCXEvents_EventProvider(object container) {
            // The cast throws InvalidCastException if the object lacks IConnectionPointContainer.
            this.m_ConnectionPointContainer = ((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(container));
        }
        public void Dispose() {
            this.ReleaseConnectionPoint();
        }
    }
}
