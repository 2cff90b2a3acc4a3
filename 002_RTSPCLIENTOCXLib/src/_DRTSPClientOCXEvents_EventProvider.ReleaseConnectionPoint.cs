namespace RTSPCLIENTOCXLib {
    internal sealed partial class _DRTSPClientOCXEvents_EventProvider {
        // Called by Dispose: unadvises every sink that was advised on the connection point and
        // releases the connection point, which stays null until Init has run.
        private void ReleaseConnectionPoint() {
            lock (this) {
                if (this.m_ConnectionPoint == null) {
                    return;
                }
                foreach (_DRTSPClientOCXEvents_SinkHelper sinkHelper in this.m_aEventSinkHelpers) {
                    this.m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                }
                this.m_aEventSinkHelpers.Clear();
                System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                this.m_ConnectionPoint = null;
            }
        }
    }
}
