using System.Net.Sockets;

namespace SylaTra
{
    public enum NodeStatus
    {
        Alone,
        Sharer,
        Viewer,
    }

    public delegate void NodeAddedHandled(NodeInf n);
    public delegate void NodeRemovedHandled(NodeInf n);
    public delegate void NodeModifiedHandled(NodeInf n);
    public delegate void UpdateDateDelegate(NetworkStream stream);
    public delegate void WriteInitDataDelegate(NetworkStream stream);
    public delegate bool ReadInitDataDelegate(NetworkStream stream);
    public delegate void MsgReceivedHandled();
    public delegate void LockDelegate();
    public delegate void UnlockDelegate();
    public delegate void DeleteDelegate();
    public delegate void CloneDelegate();
    public delegate void DefaultHandler(object sender);
    public delegate void DealCommandDelegate(string flag, string command);
}
