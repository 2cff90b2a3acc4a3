/*
 * Defines the three states a node can be in and the delegate types used for node list changes,
 * reading or writing data over a NetworkStream, lock, unlock, delete and clone actions, and
 * handling commands made of a flag plus a command string.
 */
using System.Net.Sockets;

namespace SylaTra
{
    public enum NodeStatus
    {
        Alone,
        Sharer,
        Viewer,
    }

    public delegate void NodeAddedHandler(NodeInf n);
    public delegate void NodeRemovedHandler(NodeInf n);
    public delegate void NodeModifiedHandler(NodeInf n);
    public delegate void UpdateDataDelegate(NetworkStream stream);
    public delegate void WriteInitDataDelegate(NetworkStream stream);
    /// <summary>
    /// Unlike its writing counterpart, it returns a bool, so the reader can report whether the
    /// initial data was read.
    /// </summary>
    public delegate bool ReadInitDataDelegate(NetworkStream stream);
    public delegate void MsgReceivedHandler();
    public delegate void LockDelegate();
    public delegate void UnlockDelegate();
    public delegate void DeleteDelegate();
    public delegate void CloneDelegate();
    public delegate void DefaultHandler(object sender);
    public delegate void DealCommandDelegate(string flag, string command);
}
