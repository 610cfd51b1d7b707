/*
 * Carries '^'-delimited text messages over TCP, both for a single client and for a server with
 * several clients, each driven by per-frame UpDate calls. SetSendData queues outgoing text as a
 * length-prefixed message, and UpDate flushes it under a NetHelper.PHead header. Incoming bytes
 * are buffered, split back into messages by DisposeReadData, and collected for GetNetData. Each
 * client queues a heartbeat every 3 seconds and closes after 10 seconds without receiving one.
 * TcpServerClass accepts connections up to MaxlistenerNum, gives each a unique name, updates them
 * every frame, and reports connects and disconnects as event strings through its own GetNetData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.Sockets;
using Microsoft.Xna.Framework;

namespace XnaGraphicEngine.Helpers
{
    /// <summary>
    /// 客户端
    /// </summary>
    public class TcpClientClass
    {

        /// <summary>
        /// tcp客户端
        /// </summary>
        public TcpClient client;

        /// <summary>
        /// 网络流
        /// </summary>
        public NetworkStream stream;

        /// <summary>
        /// 是否连接成功
        /// </summary>
        public bool hasLink;

        /// <summary>
        /// 记录
        /// </summary>
        public float timePass;
        /// <summary>
        /// timePass counts milliseconds since the last received heartbeat, and heartTime counts
        /// milliseconds since the last one was queued; UpDate checks them against 10000 and 3000.
        /// </summary>
        public float heartTime;
        /// <summary>
        /// 客户端名
        /// </summary>
        public string clientName = "";

        // 缓存的 未被处理的 数据
        private string tempData = "";
        // 从Session玩家 那获取的 我们closeSocket需要的 数据
        private string getData = "";
        // 向Session玩家 发送的 数据
        private string sendData = "";
        /// <summary>
        /// 是否需要查找包头
        /// </summary>
        private bool bNeedFindHead = true;       

        /// <summary>
        /// 构造一个TcpClientClass
        /// </summary>
        /// <param name="name">要构造的名字</param>
        /// <param name="Ip">要构造的Ip</param>
        /// <param name="port"> 要构造的端口</param>
        public TcpClientClass(string name,string Ip, int port)
        {
            // The TcpClient constructor connects synchronously, so this blocks until the
            // connection succeeds or fails. On failure hasLink stays false.
            clientName = name;
            try
            {
                client = new TcpClient(Ip, port);
                stream = client.GetStream();
            }
            catch (Exception)
            {
                hasLink = false;    
                return;
            }
            hasLink = true;
        
        }

        /// <summary>
        /// 构造一个TcpClientClass
        /// </summary>
        /// <param name="inclient">系统提供的 Tcp</param>
        /// <param name="name"> 要构造的名字</param>
        public TcpClientClass(TcpClient inclient,string name)
        {
            // Wraps a socket already accepted by TcpServerClass, so it counts as linked at once.
            clientName = name;
            client = inclient;
            stream = client.GetStream();
            hasLink = true;
        }
        
        /// <summary>
        /// 获得服务器发来的网络数据
        /// </summary>
        /// <returns>数据</returns>
        public string GetNetData()
        {
            // Returns the messages received since the last call and clears them; each message
            // keeps its trailing '^', e.g. "move^hit^".
            string temp = getData;
            getData = "";
            return temp;
        }


        /// <summary>
        /// 关闭
        /// </summary>
        public void Close()
        {
            // With hasLink already false nothing happens, so later calls do nothing.
            if (hasLink)
            {
                try
                {
                    // This is queued after any pending messages, so they go out in the same final
                    // write that tells the peer to close.
                    SetSendData("over^");
                    // 发送数据
                    if (stream.CanWrite)
                    {
                        if (sendData.Length > 0)
                        {
                            sendData = NetHelper.PHead + "^" + sendData;
                            byte[] data = System.Text.Encoding.ASCII.GetBytes(sendData);
                            stream.Write(data, 0, data.Length);
                            sendData = "";
                        }
                    }
                }
                catch (Exception)
                {
                    stream.Close();
                    client.Close();
                    hasLink = false;    
                }
                stream.Close();
                client.Close();
                hasLink = false;
            }
        }

        /// <summary>
        /// 更新客户端，
        /// </summary>
        /// <param name="gameTime">外部公用文件</param>
        public void UpDate(GameTime gameTime)
        {
            if (!hasLink)
            {
                return;
            }
            // This frame's milliseconds go into both timers; three 1000 ms frames reach the 3000
            // ms heartbeat threshold.
            timePass += gameTime.ElapsedGameTime.Milliseconds;
            heartTime += gameTime.ElapsedGameTime.Milliseconds;
            // Only a received "heart^" resets timePass, so ten seconds without one ends the link.
            if (timePass >= 10000)
            {
                Close();
                return;
            }
            if (heartTime >= 3000)
            {
                SetSendData("heart^");
                heartTime = 0;
            }
            
            // 读取数据
            try
            {
                if (stream.DataAvailable)
                {
                    // At most 1024 bytes are read per update. A message cut at the buffer edge
                    // waits in tempData for the next read.
                    Byte[] bytes = new Byte[1024];
                    int i = stream.Read(bytes, 0, bytes.Length);
                    if (i != 0)
                    {
                        tempData += System.Text.Encoding.ASCII.GetString(bytes, 0, i);
                        DisposeReadData();
                    }
                }
            }
            catch (Exception)
            {
                Close();
                return;
            }    
            // 发送数据
            try
            {
                if (stream.CanWrite)
                {
                    if (sendData.Length > 0)
                    {
                        // One PHead header precedes the whole buffer, so a single write can carry
                        // several messages, e.g. PHead + "^5^move^6^heart^".
                        sendData = NetHelper.PHead + "^" + sendData;
                        byte[] data = System.Text.Encoding.ASCII.GetBytes(sendData);
                        stream.Write(data, 0, data.Length);
                        sendData = "";
                    }
                }
            }
            catch (Exception)
            {
                Close();
            }
        }

        /// <summary>
        /// 处理读取到的数据
        /// </summary>
        private void DisposeReadData()
        {
            // getTempData is the parse cursor. tempData advances only past whole tokens or
            // messages, so a partly arrived message is parsed again from its size token later.
            string getTempData = tempData;
            string passData = "";
            while (tempData.Length > 0)
            {
                // CutStringInCharPos puts the token before the next '^' in passData and the
                // remainder in getTempData.
                NetHelper.CutStringInCharPos(getTempData, '^', out passData, out getTempData);
                // A header switches to reading size tokens. Until a header is seen, other tokens
                // are dropped by the last branch.
                if (passData == NetHelper.PHead)
                {
                    bNeedFindHead = false;
                    tempData = getTempData;
                }
                else if (!bNeedFindHead)
                {
                    int dataSize = 0;
                    int.TryParse(passData, out dataSize);
                    // A size that is not a positive number sends the parser back to looking for a
                    // header.
                    if (dataSize <= 0)
                    {
                        bNeedFindHead = true;
                    }
                    else
                    {
                        // The message is incomplete. Returning keeps tempData at its size token so
                        // it is read again once more data arrives.
                        if (getTempData.Length < dataSize)
                        {
                            return;
                        }
                        // The size includes the trailing '^', so size 5 takes "move^".
                        string newData = getTempData.Substring(0, dataSize);
                        tempData = getTempData.Substring(dataSize, getTempData.Length - dataSize);
                        getTempData = tempData;

                        // heart 是心跳包, over 是通知关闭连接
                        if (newData == "heart^")
                        {
                            timePass = 0;
                        }
                        else if (newData == "over^")
                        {
                            // 连接终止
                            Close();
                        }
                        else
                        {
                            getData += newData;
                        }
                    }
                }
                else
                {
                    tempData = getTempData;
                }
            }
        }

        /// <summary>
        /// 设置需要发送的数据
        /// </summary>
        /// <param name="NeedsendData"></param>
        public void SetSendData(string NeedsendData)
        {
            // Empty text is ignored.
            if (NeedsendData.Length <= 0)
            {
                return;
            }
            // The message is made to end in '^', and its length and a '^' go in front: "move"
            // becomes "5^move^", where 5 counts the added '^'.
            if (NeedsendData[NeedsendData.Length - 1] != '^')
            {
                NeedsendData += '^';
            }
            sendData += NeedsendData.Length.ToString() + '^' + NeedsendData;
        }

    }

    /// <summary>
    /// 服务器
    /// </summary>
    public class TcpServerClass
    {

        /// <summary>
        /// 服务器
        /// </summary>
        public TcpListener server;
        /// <summary>
        /// 端口号
        /// </summary>
        public int port;
        /// <summary>
        /// 是否创建服务器
        /// </summary>
        public bool hasCreate;

        /// <summary>
        /// 服务器名
        /// </summary>
        public string serverName = "";

        /// <summary>
        /// 客户端列表
        /// </summary>
        public List<TcpClientClass> clientList = new List<TcpClientClass>();

        private List<TcpClientClass> removeList = new List<TcpClientClass>();

        /// <summary>
        /// 最大监听数
        /// </summary>
        public int MaxlistenerNum = 1;

        /// <summary>
        /// 是否关闭
        /// </summary>
        public bool hasStop;
        
        // 缓存的 未被处理的 数据
        private string getData = "";
        /// <summary>
        /// 构造一个TcpServerClass
        /// </summary>
        /// <param name="name">服务器名</param>
        /// <param name="inPort">端口号</param>
        /// <param name="inListenerNum">最大监听数</param>
        /// <param name="inIP">Ip</param>
        public TcpServerClass(string name, int inPort,int inListenerNum, IPAddress inIP)
        {
            serverName = name;
            MaxlistenerNum = inListenerNum;
            try
            {
                server = new TcpListener(inIP, inPort);
                // The listener starts at once with a backlog of inListenerNum; any failure leaves
                // hasCreate false.
                server.Start(inListenerNum);
                clientList.Clear();
                removeList.Clear();

            }
            catch (Exception)
            {
                hasCreate = false;
                return;
            }
            hasCreate = true;
        }

        /// <summary>
        /// 更新TcpServer
        /// </summary>
        /// <param name="gameTime">外部公有文件</param>
        public void UpDate(GameTime gameTime)
        {
            // Connections are accepted only below MaxlistenerNum. The listener is stopped when
            // full and started again here after a client has gone.
            if (clientList.Count < MaxlistenerNum)
            {
                if (hasStop)
                {
                    server.Start();
                    hasStop = false;
                }
                /// 客户端成功连接后 返回客户端
                if (server.Pending())
                {
                    // Random 8-length names are drawn until none matches an existing client, so
                    // names are unique within clientList.
                    string getName = RandomHelper.GetRandomNumString(8);
                    while (GetTcpClientByName(getName) != null)
                    {
                        getName = RandomHelper.GetRandomNumString(8);
                    }
                    TcpClientClass newClient= new TcpClientClass(server.AcceptTcpClient(), getName);
                    clientList.Add(newClient);
                    // Events are queued as code^name^text^, with code 0 for a new client and 2 for
                    // a closed one.
                    getData += "0^" + newClient.clientName + "^ has link !!^";
                    
                    if (clientList.Count >= MaxlistenerNum)
                    {
                        server.Stop();
                        hasStop = true;
                    }
                }
            }
            // Closed clients are collected first and removed after the loop, because removing from
            // clientList inside its foreach would throw.
            List <TcpClientClass> listMoveList=new List<TcpClientClass>();
            foreach (TcpClientClass c in clientList)
            {
                c.UpDate(gameTime);
                if (!c.hasLink)
                {
                    // 将要移除的加入列表
                    listMoveList.Add(c);
                    // Close does nothing more once hasLink is false, but the event is still
                    // recorded.
                    c.Close();
                    getData += "2^" + c.clientName + "^ was Over !!^";
                }
            }
            foreach (TcpClientClass moveC in listMoveList)
            {
                clientList.Remove(moveC);
            }
        }

        private TcpClientClass GetTcpClientByName(string name)
        {
            foreach (TcpClientClass ss in clientList)
            {
                if (ss.clientName == name)
                {
                    return ss;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns and clears the queued connection events, not client messages.
        /// </summary>
        public string GetNetData()
        {
            string temp = getData;
            getData = "";
            return temp;
        }

        /// <summary>
        /// itype is -1 with an empty result when no client has that name. Otherwise it is 0, with
        /// that client's pending messages.
        /// </summary>
        public string GetClientNetData(string name,out int itype)
        {
            TcpClientClass getClient = GetTcpClientByName(name);
            if (getClient == null)
            {
                itype = -1;
                return "";
            }
            itype = 0;
            return getClient.GetNetData();
        }
        /// <summary>
        /// 关闭
        /// </summary>
        public void Close()
        {
            // Each client's Close tries to send "over^" before closing.
            server.Stop();
            
            foreach (TcpClientClass c in clientList)
            {
                c.Close();
            }
            clientList.Clear();
        }

        /// <summary>
        /// 向所有客户端发送数据
        /// </summary>
        /// <param name="data"></param>
        public void SendDataToAll(string data)
        {
            // This only queues the text; it goes out on each client's next UpDate.
            foreach (TcpClientClass c in clientList)
            {
                if (c.hasLink)
                {
                    c.SetSendData(data);
                }
            }
        }
    }
}
