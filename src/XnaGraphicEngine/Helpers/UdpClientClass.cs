/*
 * Exchanges the same length-prefixed, '^'-delimited messages as the TCP client, but over a UDP
 * multicast group. The constructor binds to portIN, joins group 224.100.0.inUdpGroup, and aims
 * sends at that group on portOUT. UpDate then reads at most one datagram and flushes the queued
 * text each frame. DisposeReadData parses received text and collects it for GetNetData, with no
 * heartbeat or close handling; a socket error in UpDate closes the client.
 */
using System;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.Sockets;
using Microsoft.Xna.Framework;




namespace XnaGraphicEngine.Helpers
{
    public class UdpClientClass
    {
        /// <summary>
        /// 自己的名字
        /// </summary>
        public string name = "";

        /// <summary>
        /// 是否创建成功 
        /// </summary>
        public bool IsOK = false;
        /// <summary>
        /// 连接的端口号
        /// </summary>
        public int portIN;
        /// <summary>
        /// out的endPoint端口号
        /// </summary>
        public int portOUT;

        /// <summary>
        /// 使用的组
        /// </summary>
        public string udpGroup = "";
        /// <summary>
        /// UDP 客户端
        /// </summary>
        public UdpClient sock;
        /// <summary>
        /// 发送出去的URI 也是组播 组IP
        /// </summary>
        IPEndPoint sendIPend;
        /// <summary>
        /// 用来接收数据的 uri
        /// </summary>
        IPEndPoint anyIP = new IPEndPoint(IPAddress.Any, 0);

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
        /// 构造一个UdpClient
        /// </summary>
        /// <param name="inName">构造者的名字</param>
        /// <param name="inPort">接受端口号</param>
        /// <param name="outPort">发送端口号</param>
        /// <param name="inUdpGroup">组IP地址(1-255)</param>
        public UdpClientClass(string inName, int inPort, int outPort, int inUdpGroup)
        {
            name = inName;
            portIN = inPort;
            portOUT = outPort;
            // 组播地址为  224.100.0.inUdpGroup
            udpGroup = "224.100.0.";
            // For example, inUdpGroup 7 gives 224.100.0.7. If IPAddress.Parse rejects the result,
            // the exception is caught and IsOK stays false.
            udpGroup += inUdpGroup;
            try
            {
                sock = new UdpClient(portIN);
                // Joins with a time-to-live of 50 for outgoing multicast packets.
                sock.JoinMulticastGroup(IPAddress.Parse(udpGroup), 50);
                sendIPend = new IPEndPoint(IPAddress.Parse(udpGroup), portOUT);
            }
            catch (Exception)
            {
                IsOK = false;
                return;
            }
            IsOK = true;
        }

        /// <summary>
        /// 关闭UdpClient
        /// </summary>
        public void Close()
        {
            if (IsOK)
            {
                // The group is left before the socket closes; with IsOK false nothing is done.
                sock.DropMulticastGroup(IPAddress.Parse(udpGroup));
                sock.Close();
                IsOK = false;
            }
        }


        public void SetSendData(string NeedsendData)
        {
            if (NeedsendData.Length <= 0)
            {
                return;
            }
            if (NeedsendData[NeedsendData.Length - 1] != '^')
            {
                NeedsendData += '^';
            }
            // Same framing as the TCP client: "move" is queued as "5^move^".
            sendData += NeedsendData.Length.ToString() + '^' + NeedsendData;
            
        }
        /// <summary>
        /// 更新UdpClient
        /// </summary>
        /// <param name="gameTime">外部公用文件</param>
        public void UpDate(GameTime gameTime)
        {
            if (!IsOK)
            {
                return;
            }
            // 读取
            try
            {
                // One datagram is taken per update, and Receive overwrites anyIP with the sender's
                // endpoint.
                if (sock.Available > 0)
                {
                    byte[] bytes = sock.Receive(ref anyIP);
                    tempData += System.Text.Encoding.ASCII.GetString(bytes, 0, bytes.Length);
                    DisposeReadData();
                }
            }
            catch (Exception)
            {
                Close();
                return;
            }
            // 发送
            try
            {
                if (sendData.Length>0)
                {
                    // The whole buffer goes out as one datagram under a single PHead header.
                    sendData = NetHelper.PHead + "^" + sendData;
                    byte[] data = System.Text.Encoding.ASCII.GetBytes(sendData);
                    sock.Send(data, data.Length, sendIPend);
                    sendData = "";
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
            // Same parser as the TCP client, except every complete message, heartbeat text
            // included, is added to getData.
            string getTempData = tempData;
            string passData = "";
            while (tempData.Length > 0)
            {
                NetHelper.CutStringInCharPos(getTempData, '^', out passData, out getTempData);
                if (passData == NetHelper.PHead)
                {
                    bNeedFindHead = false;
                    tempData = getTempData;
                }
                else if (!bNeedFindHead)
                {
                    int dataSize = 0;
                    int.TryParse(passData, out dataSize);
                    if (dataSize <= 0)
                    {
                        bNeedFindHead = true;
                    }
                    else
                    {
                        if (getTempData.Length < dataSize)
                        {
                            return;
                        }
                        string newData = getTempData.Substring(0, dataSize);
                        tempData = getTempData.Substring(dataSize, getTempData.Length - dataSize);
                        getTempData = tempData;

                        getData += newData;
                    }
                }
                else
                {
                    tempData = getTempData;
                }
            }
        }

        /// <summary>
        /// Returns and clears the received messages, each still ending in '^'.
        /// </summary>
        public string GetNetData()
        {
            string temp = getData;
            getData = "";
            return temp;
        }

        

    }


}
