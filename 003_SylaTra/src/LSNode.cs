/*
 * Discovers peers on the local network over UDP and runs a session in which one node shares and
 * other nodes view. Once Launch starts three background threads, each node broadcasts a heartbeat
 * every second with its GUID flag, name and status. It also listens for these heartbeats and for
 * rename, status and quit messages to keep NodesDict up to date, and drops entries not refreshed
 * within 1.8 seconds. OpenShare or OpenView then switches the node to Sharer or Viewer and opens a
 * TCP listener on port 6868. Viewers register with "init", send "comd" commands and leave with
 * "quit", while the sharer pushes data to each registered viewer over a new connection per send.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Threading;

namespace SylaTra
{
    /// <summary>
    /// Describes one peer as stored in NodesDict under its flag; Time holds when the entry was
    /// created or last refreshed and is what CheckNodes compares against to expire it.
    /// </summary>
    public class NodeInf
    {
        public String Flag { get; set; }
        /// <summary>
        /// True when the heartbeat carried this node's own flag, which happens because the listener
        /// also receives the node's own broadcasts.
        /// </summary>
        public bool IsSelf { get; set; }
        public String Address { get; set; }
        public String Name { get; set; }
        public NodeStatus Status { get; set; }
        public DateTime Time { get; set; }
        public NodeInf(String flag, String address, bool isSelf, String name, NodeStatus status)
        {
            Flag = flag;
            IsSelf = isSelf;
            Address = address;
            Name = name;
            Status = status;
            // Set at creation; OnMsgReceived resets it on every "10" heartbeat from the same flag.
            Time = DateTime.Now;
        }
    }

    class ShareNode
    {
        //单例
        private static ShareNode node = null;
        /// <summary>
        /// Creates the instance on the first call; the constructor assigns Name through its setter,
        /// so this first call already broadcasts a rename datagram.
        /// </summary>
        public static ShareNode GetInstance()
        {
            if (node == null)
            {
                node = new ShareNode();
            }
            return node;
        }
        //广播
        private static int PortUdp = 5858;


        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                name = value;
                // Messages are newline-separated fields: sender flag, command code, then
                // arguments; code "2" carries the new name, handled by case "2" in OnMsgReceived.
                String m = Flag + "\n2\n" + name;
                BroadcastMsg(m);
            }
        }

        public NodeStatus Status
        {
            get
            {
                return status;
            }

            private set
            {
                // Assigning the current value sends nothing; only real changes are announced, with
                // code "3" and the numeric enum value.
                if (status == value)
                    return;

                status = value;
                String m = Flag + "\n3\n" + (int)status;
                BroadcastMsg(m);
            }
        }

        public string Flag
        {
            get
            {
                return flag;
            }
        }

        public bool CanShare { get; private set; }
        public bool CanView { get; private set; }

        private String name = "匿名";
        /// <summary>
        /// A fresh GUID for each run of the process; it identifies this node in every message and
        /// is the key peers store it under.
        /// </summary>
        private readonly String flag = Guid.NewGuid().ToString();
        
        /// <summary>
        /// Keyed by sender flag and used by the listener thread, the checker thread and callers of
        /// OpenView and ShareSend; each of them locks on the dictionary itself.
        /// </summary>
        private Dictionary<String, NodeInf> NodesDict = new Dictionary<string, NodeInf>();
      
        public NodeAddedHandler NodeAdded = null;
        public NodeRemovedHandler NodeRemoved = null;
        public NodeModifiedHandler NodeModified = null;

        public WriteInitDataDelegate WriteInitData = null;
        public ReadInitDataDelegate ReadInitData = null;
        public UpdateDataDelegate UpdateData = null;
        public DealCommandDelegate DealCommand = null;

        /// <summary>
        /// Flags of viewers that sent "init" to this sharer; only they receive ShareSend data and
        /// only their commands reach DealCommand.
        /// </summary>
        private List<String> Viewers = new List<String>();

        private NodeStatus status;
        private ShareNode()//防止实例化
        {
            // Assigning through the properties instead of the fields makes construction broadcast
            // the default name.
            Name = "匿名";          
            Status = NodeStatus.Alone;         
        }

        //开启监听与广播线程
        public void Launch()
        {
            // Each loop flag is set before its thread starts; otherwise the thread could read
            // false in its loop condition and end at once.
            Status = NodeStatus.Alone;
            CanView = false;
            CanShare = true;
            IsListen = true;
            Thread listenThread = new Thread(ListenMsgLoop);
            listenThread.IsBackground = true;
            listenThread.Name = "ListenMsgThread";
            listenThread.Start();
            IsBroadcast = true;
            Thread broadcastThread = new Thread(BroadcastMsgLoop);
            broadcastThread.IsBackground = true;
            broadcastThread.Name = "BroadcastMsgThread";
            broadcastThread.Start();
            IsCheck = true;
            Thread checkThread = new Thread(CheckNodes);
            checkThread.IsBackground = true;
            checkThread.Name = "CheckThread";
            checkThread.Start();
        }

        //退出
        public void Quit()
        {
            // Close runs first so a running share or view session tells its peer over TCP; the
            // final "0" message then lets peers remove this node at once instead of after the 1.8
            // s timeout.
            Close();
          
            IsCheck = false;
            IsBroadcast = false;
            IsListen = false;
            String m = Flag + "\n0";
            BroadcastMsg(m);
        }

        //广播线程
        private bool IsBroadcast;
        /// <summary>
        /// Sends the heartbeat (flag, "10", name, numeric status) once per second; after a send
        /// error the client is closed and recreated on the next round.
        /// </summary>
        private void BroadcastMsgLoop()
        {
            UdpClient client = null;
            IPEndPoint ep = new IPEndPoint(IPAddress.Broadcast, PortUdp);
            while (IsBroadcast)
            {
                try
                {
                    String m = Flag;
                    m += "\n10";
                    m += '\n' + Name;
                    m += "\n" + (int)Status;
                    Byte[] byte_m = Encoding.UTF8.GetBytes(m);
                    if (client == null)
                    {
                        client = new UdpClient();
                    }
                    client.Send(byte_m, byte_m.Length, ep);
                }
                catch (Exception)
                {
                    if (client != null)
                        client.Close();
                    client = null;
                }
                finally
                {
                    // Sleeping in finally keeps the loop at one round per second even when sending
                    // keeps failing.
                    Thread.Sleep(1000);
                }
            }
        }

        //广播消息
        private void BroadcastMsg(String msg)
        {
            try
            {
                // Uses a new client for each message and swallows errors, so property setters and
                // Quit never throw because of the network.
                IPEndPoint EndPt = new IPEndPoint(IPAddress.Broadcast, PortUdp);
                Byte[] byte_m = Encoding.UTF8.GetBytes(msg);
                using (UdpClient client = new UdpClient())
                {
                    client.Send(byte_m, byte_m.Length, EndPt);
                }
            }
            catch(Exception)
            {
            }        
        }
        
        //接收笔记消息
        private bool IsListen;
        private void ListenMsgLoop()
        {
            UdpClient client = null;
            while (IsListen)
            {
                try
                {
                    if(client == null)
                    {
                        // Created lazily so that after any error the next round binds the port
                        // again.
                        client = new UdpClient(PortUdp);
                    }
                    IPEndPoint EndPt = new IPEndPoint(IPAddress.Any, 0);
                    Byte[] byte_m = client.Receive(ref EndPt);
                    String msg = Encoding.UTF8.GetString(byte_m);
                    OnMsgReceived(EndPt, msg);
                }
                catch (Exception)
                {
                    if (client != null)
                        client.Close();
                    client = null;
                }
            }
        }

        //接收设备信息
        private void OnMsgReceived(IPEndPoint endPt, String msg)
        {
            // Every handler below runs on the listener thread while NodesDict is locked. A message
            // without a newline makes header[1] throw, which ends up in ListenMsgLoop's catch and
            // rebinds the client.
            lock (NodesDict)
            {       
                String addr = endPt.Address.ToString();
                String[] header = msg.Split('\n');
                String nflag = header[0];
                //判断指令
                switch (header[1])
                {
                //节点删除指令
                case "0":
                    if (NodesDict.ContainsKey(nflag))
                    {
                        NodeInf n = NodesDict[nflag];
                        NodesDict.Remove(nflag);
                        if (NodeRemoved != null)
                        {
                            NodeRemoved.Invoke(n);
                        }
                    }
                    break;
                //节点查询
                case "1":
                    {
                        String m = Flag;
                        m += "\n10";
                        m += '\n' + Name;
                        m += "\n" + (int)Status;
                        BroadcastMsg(m);
                        break;
                    }
                //修改节点名称
                case "2":
                    {
                        String name = header[2];
                        // Renames and status changes only apply to flags already known; for
                        // unknown flags nothing happens until a heartbeat adds them.
                        if (NodesDict.Keys.Contains(nflag))
                        {
                            NodesDict[nflag].Name = name;
                            if (NodeModified != null)
                            {
                                NodeModified.Invoke(NodesDict[nflag]);
                            }
                        }
                        break;
                    }
                //修改节点状态
                case "3":
                    {
                        // Convert.ToInt32 throws on a non-numeric field; Enum.ToObject accepts any
                        // integer, even one with no named NodeStatus value.
                        NodeStatus status = (NodeStatus)Enum.ToObject(typeof(NodeStatus), Convert.ToInt32(header[2]));
                        if (NodesDict.Keys.Contains(nflag))
                        {
                            NodesDict[nflag].Status = status;
                            if (NodeModified != null)
                            {
                                NodeModified.Invoke(NodesDict[nflag]);
                            }
                        }
                        break;
                    }
                //修改节点信息
                case "10":
                    {
                        bool nisSelf = Flag.Equals(header[0]) ? true : false;
                        String nname = header[2];
                        NodeStatus nstatus = (NodeStatus)Enum.ToObject(typeof(NodeStatus), Convert.ToInt32(header[3]));

                        if (NodesDict.Keys.Contains(nflag))
                        {
                            // NodeModified fires only if IsSelf, status, name or address changed,
                            // while Time is refreshed in every case so the entry does not expire.
                            bool nfresh = (NodesDict[nflag].IsSelf != nisSelf) || (NodesDict[nflag].Status != nstatus)
                                || !NodesDict[nflag].Name.Equals(nname) || !NodesDict[nflag].Address.Equals(addr) ? true : false;
                            NodesDict[nflag].IsSelf = nisSelf;
                            NodesDict[nflag].Status = nstatus;
                            NodesDict[nflag].Name = nname;
                            NodesDict[nflag].Address = addr;
                            NodesDict[nflag].Time = DateTime.Now;
                            if (nfresh && NodeModified != null)
                            {
                                NodeModified.Invoke(NodesDict[nflag]);
                            }
                        }
                        else
                        {
                            // A first heartbeat from an unknown flag creates the entry and raises
                            // NodeAdded.
                            NodeInf ninf = new NodeInf(header[0], addr, nisSelf, nname, nstatus);
                            NodesDict.Add(nflag, ninf);
                            if (NodeAdded != null)
                            {
                                NodeAdded(ninf);
                            }
                        }
                        break;
                    }
                }
                CheckStatus();
            }
        }

        /// <summary>
        /// Every 2000 ms, removes entries whose last heartbeat is older than 1800 ms. With
        /// heartbeats every 1000 ms, one lost datagram leaves a gap of about 2000 ms; a check in
        /// that gap removes the node, and the next heartbeat adds it back through NodeAdded.
        /// </summary>
        private void CheckNodes()
        {
            while (IsCheck)
            {
                lock (NodesDict)
                {
                    try
                    {
                        DateTime now = DateTime.Now;
                        // Copies the keys first because removing from the dictionary while
                        // enumerating Keys would throw.
                        String[] keys = NodesDict.Keys.ToArray< String>();
                        foreach (String k in keys)
                        {
                            TimeSpan span = now - NodesDict[k].Time;
                            if (span.TotalMilliseconds > 1800)
                            {
                                NodeInf n = NodesDict[k];
                                NodesDict.Remove(k);
                                if (NodeRemoved != null)
                                    NodeRemoved.Invoke(n);
                            }
                        }
                    }
                    catch(Exception)
                    {
                    }
                    CheckStatus();
                }                 
                Thread.Sleep(2000);
            }
            // Once IsCheck turns false, every remaining entry is removed and reported through
            // NodeRemoved.
            lock (NodesDict)
            {
                String[] keys = NodesDict.Keys.ToArray<String>();
                foreach (String k in keys)
                {
                    NodeInf r = NodesDict[k];
                    NodesDict.Remove(k);
                    if (NodeRemoved != null)
                        NodeRemoved.Invoke(r);
                }
                CheckStatus();
            }   
        }

        //计算状态
        private void CheckStatus()
        {
        }

        //操作-------------------
        //共享转换
        public void OpenShare()
        {
            // Leaves any current role first. Status is set before Start because ShareListen loops
            // only while status is Sharer.
            if(Status != NodeStatus.Alone)
            {
                Close();
            }
            Thread listenThread = new Thread(ShareListen);
            listenThread.IsBackground = true;
            listenThread.Name = "SListenThread";
            Status = NodeStatus.Sharer; 
            listenThread.Start();
        }
        //查看转换
        public void OpenView()
        {
            if (Status != NodeStatus.Alone)
            {
                Close();
            }
            String sFlag = null;
            // Picks the first peer other than itself that announces Sharer; Dictionary order is
            // unspecified, so with several sharers the choice is arbitrary. If none is found,
            // nothing changes.
            lock(NodesDict)
            {
                foreach (String k in NodesDict.Keys)
                {
                    if(!NodesDict[k].IsSelf && NodesDict[k].Status == NodeStatus.Sharer)
                    {
                        sFlag = k;
                        break;
                    }
                }
            }  
            if(sFlag != null)
            {
                ShareFlag = sFlag;
                // The initial data must be read successfully before the listener starts; otherwise
                // the method returns without entering Viewer.
                if (!ViewInit())
                    return;
                Thread listenThread = new Thread(ViewListen);
                listenThread.IsBackground = true;
                listenThread.Name = "VListenThread";
                Status = NodeStatus.Viewer;
                listenThread.Start();              
            }
                      
        }

        public void Close()
        {
            if (Status == NodeStatus.Sharer)
            {
                ShareQuit();
            }
            else if (Status == NodeStatus.Viewer)
            {
                ViewQuit();
            }
            Status = NodeStatus.Alone;
        }

        //共享监听
        private static int PortTcp = 6868;
        private bool IsCheck;

        TcpListener Listener = null;
        private void ShareListen()
        {
            try
            {
                // The sharer binds to its own address as heard in its own heartbeat; if that entry
                // is missing, the lookup throws and finally puts the node back to Alone.
                IPAddress addr = IPAddress.Parse(NodesDict[Flag].Address);
                Listener = new TcpListener(addr, PortTcp);
                Listener.Start();
                // Only the first read of at most 256 bytes is parsed for the sender flag and
                // command, so "init" and "quit" are handled from it alone.
                byte[] buffer = new byte[256];
                while (status == NodeStatus.Sharer)
                {
                    // Accept blocks, so the loop condition is checked again only after a
                    // connection. Listener.Stop in ShareQuit makes the blocked call throw, which
                    // exits through catch and finally.
                    TcpClient viewer = Listener.AcceptTcpClient();
                    NetworkStream stream = viewer.GetStream();
                    int length = stream.Read(buffer, 0, buffer.Length);

                    if (length != 0)
                    {
                        String msg = Encoding.UTF8.GetString(buffer, 0, length);
                        String[] items = msg.Split('\n');

                        if (items[1].Equals("init"))
                        {
                            if (!Viewers.Contains(items[0]))
                            {
                                lock(Viewers)
                                {
                                    Viewers.Add(items[0]);
                                }                   
                            }
                            // WriteInitData writes the current state into this connection before
                            // it is closed below.
                            if (WriteInitData != null)
                                WriteInitData(stream);
                        }
                        else if (items[1].Equals("comd"))
                        {
                            //命令可长于缓冲区或含换行，读到查看端关闭连接为止
                            MemoryStream all = new MemoryStream();
                            all.Write(buffer, 0, length);
                            stream.CopyTo(all);
                            // Splitting into at most three parts keeps newlines inside the
                            // command; for "f\ncomd\nx\ny" the command is "x\ny".
                            String comd = Encoding.UTF8.GetString(all.ToArray()).Split(new char[] { '\n' }, 3)[2];
                            if (DealCommand != null && Viewers.Contains(items[0]))
                                DealCommand(items[0], comd);
                        }
                        else if (items[1].Equals("quit"))
                        {
                            lock (Viewers)
                            {
                                Viewers.Remove(items[0]);
                            }
                        }
                    }                   
                    stream.Close();
                    viewer.Close();
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // A non-null Listener here means the loop ended without ShareQuit, so viewers are
                // still sent the empty payload before the listener stops.
                if (Listener != null)
                {
                    ShareSend(new Byte[0]);        
                    Listener.Stop();
                    Listener = null;
                }  
                lock (Viewers)
                {
                    Viewers.Clear();
                }  
                Status = NodeStatus.Alone;
            }
        }
       
        /// <summary>
        /// Opens one TCP connection per registered viewer and call, writes the data and closes it;
        /// an error for one viewer is swallowed and the rest are still served. Viewers that have
        /// expired from NodesDict are skipped but stay registered.
        /// </summary>
        public void ShareSend(Byte[] data)
        {
            if (data == null)
                return;
            if (Status != NodeStatus.Sharer)
                return;
            NodeInf ninf;
            bool known;
            lock (Viewers)
            {
                foreach (String f in Viewers)
                {
                    lock (NodesDict)
                    {
                        known = NodesDict.TryGetValue(f, out ninf);
                    }
                    if (known)
                    {
                        try
                        {
                            TcpClient client = new TcpClient(ninf.Address, PortTcp);
                            NetworkStream stream = client.GetStream();
                            stream.Write(data, 0, data.Length);
                            stream.Close();
                            client.Close();
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }       
        }

        public void ShareSend(String data)
        {
            if (data == null)
                return;
            Byte[] s = Encoding.UTF8.GetBytes(data);
            ShareSend(s);
        }

        private void ShareQuit()
        {
            if (Listener != null)
            {
                // Each viewer gets a connection that closes with no data, which ViewListen treats
                // as the sharer leaving; Stop then unblocks ShareListen's Accept.
                ShareSend(new Byte[0]);
                Listener.Stop();
                Listener = null;
            }
            
            lock (Viewers)
            {
                Viewers.Clear();
            }   
        }

        //查看监听
        private String ShareFlag;      

        /// <summary>
        /// Returns true only when ReadInitData is set and returns true. Connection and read errors
        /// return false and set the node to Alone.
        /// </summary>
        private bool ViewInit()
        {
            bool init = false;
            TcpClient client = null;
            try
            {
                client = new TcpClient(NodesDict[ShareFlag].Address, PortTcp);
                String m = Flag + "\ninit";
                Byte[] msg = Encoding.UTF8.GetBytes(m);
                NetworkStream stream = client.GetStream();
                stream.Write(msg, 0, msg.Length);

                if (ReadInitData != null)
                    init = ReadInitData(stream);

                stream.Close();
            }
            catch (Exception)
            {
                Status = NodeStatus.Alone;
                init = false;
            }
            finally
            {
                if (client != null)
                    client.Close();
            }
                       
            return init;
        }

        /// <summary>
        /// Viewers listen on their own address from NodesDict, or the first address resolved for
        /// "localhost" if their own entry is missing. Each update from the sharer arrives on its
        /// own connection.
        /// </summary>
        private void ViewListen()
        {
            try
            {
                IPAddress addr;
                if (NodesDict.ContainsKey(Flag))
                    addr = IPAddress.Parse(NodesDict[Flag].Address);
                else
                    addr = Dns.GetHostEntry("localhost").AddressList[0];
                Listener = new TcpListener(addr, PortTcp);
                Listener.Start();
                while (status == NodeStatus.Viewer)
                {
                    TcpClient sharer = Listener.AcceptTcpClient();
                    NetworkStream stream = sharer.GetStream();
                    //等数据到达或连接关闭，关闭而无数据才是共享端退出
                    if (sharer.Client.Poll(-1, SelectMode.SelectRead) && sharer.Available == 0)
                    {
                        stream.Close();
                        sharer.Close();
                        break;
                    }
                    if (UpdateData != null)
                    {
                        UpdateData(stream);
                        stream.Close();
                        sharer.Close();
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Listener is cleared here even if ViewQuit already did so, and the node always
                // ends this thread as Alone.
                if (Listener != null)
                {
                    Listener.Stop();
                }
                Listener = null;
                Status = NodeStatus.Alone;
            }
        }    

        /// <summary>
        /// Sends the header "flag\ncomd\n" and the payload in one write. The sharer reads until the
        /// connection closes, so closing it marks the end of the command. Any error leaves the view
        /// session through Close.
        /// </summary>
        public void ViewSend(Byte[] data)
        {
            TcpClient client = null;
            try
            {
                client = new TcpClient(NodesDict[ShareFlag].Address, PortTcp);
                String m = Flag + "\ncomd\n";
                Byte[] msg = Encoding.UTF8.GetBytes(m);
                NetworkStream stream = client.GetStream();
                Byte[] buffer = new Byte[msg.Length + data.Length];
                for(int i = 0;i < msg.Length;i++)
                {
                    buffer[i] = msg[i];
                }
                for (int i = 0; i < data.Length; i++)
                {
                    buffer[i + msg.Length] = data[i];
                }
                stream.Write(buffer, 0, buffer.Length);
                stream.Close();
            }
            catch (Exception)
            {
                Close();
                return;
            }
            finally
            {
                if (client != null)
                    client.Close();
            }           
        }

        public void ViewSend(String data)
        {
            if (data == null)
                return;
            Byte[] s = Encoding.UTF8.GetBytes(data);
            ViewSend(s);
        }

        /// <summary>
        /// Tells the sharer to drop this viewer, then stops the viewer's own listener so
        /// ViewListen's blocked Accept throws and its finally runs.
        /// </summary>
        private void ViewQuit()
        {
            TcpClient client = null;
            try
            {
                client = new TcpClient(NodesDict[ShareFlag].Address, PortTcp);
                String m = Flag + "\nquit";
                Byte[] msg = Encoding.UTF8.GetBytes(m);
                NetworkStream stream = client.GetStream();
                stream.Write(msg, 0, msg.Length);
                stream.Close();
            }
            catch (Exception)
            {
                Status = NodeStatus.Alone;
            }
            finally
            {
                if (client != null)
                    client.Close();
            }
            if (Listener != null)
            {
                Listener.Stop();
            }
            Listener = null;
            ShareFlag = null;
        }
    }
}
