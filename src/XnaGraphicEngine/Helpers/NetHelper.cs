/*
 * Keeps one static registry each of named TCP clients, TCP servers and UDP clients. Callers
 * create, address, feed and close them by name through this class. Every Create method first
 * initializes lazily, stops if an earlier initialization failed, and rejects a name already
 * present in that registry. UpDate must be called every frame: it drives each registered object
 * and drops clients whose connection state has gone bad. Init also picks a local address from DNS,
 * which MyIP exposes and which each new server is given.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Microsoft.Xna.Framework;

namespace XnaGraphicEngine.Helpers
{
    /// <summary>
    /// All state is static, so every caller in the process shares the same registries, local
    /// address and path head.
    /// </summary>
    public class NetHelper
    {
        /// <summary>
        /// 本机IP
        /// </summary>
        public static string MyIP { get { if (!bNetHelperHasInit) { Init(); } return myIPstring; } }

        /// <summary>
        /// 路径头
        /// </summary>
        public static string PHead { get { return pathHead; } }

        /// <summary>
        /// Holds only clients whose hasLink was true when created; UpDate removes them once hasLink
        /// turns false.
        /// </summary>
        static List<TcpClientClass> tcpClientList = new List<TcpClientClass>();

        /// <summary>
        /// Holds servers created successfully; only OffTcpServer removes entries.
        /// </summary>
        static List<TcpServerClass> tcpServerList = new List<TcpServerClass>();

        /// <summary>
        /// Holds UDP clients whose IsOK was true when created; UpDate removes them once IsOK turns
        /// false.
        /// </summary>
        static List<UdpClientClass> udpClientList = new List<UdpClientClass>();

        /// <summary>
        /// Set by Init and passed to every new TcpServerClass; stays null if Init failed before any
        /// address was read.
        /// </summary>
        private static IPAddress myIPaddress = null;
        /// <summary>
        /// Stays null until Init reads an address, so MyIP can return null after a failed Init.
        /// </summary>
        private static String myIPstring = null;

        /// <summary>
        /// 网络是否出错
        /// </summary>
        static bool bNetHasError = false;

        /// <summary>
        /// 是否初始化
        /// </summary>
        static bool bNetHelperHasInit = false;

        /// <summary>
        /// 路径头
        /// </summary>
        static string pathHead = "#$";

        /// <summary>
        /// 若未初始化初始化，必须在其他方法前调用
        /// </summary>
        public static bool Init()
        {
            // Set before the try, so a failed Init still counts as done and later lazy calls do
            // not retry it.
            bNetHelperHasInit = true;
            try
            {
                String acname = Dns.GetHostName();
                IPHostEntry aHostEntry = Dns.GetHostEntry(acname);
                int iaiNum = aHostEntry.AddressList.Length;
                for (int i = 0; i < iaiNum; i++)
                {
                    myIPaddress = aHostEntry.AddressList[i];
                    myIPstring = myIPaddress.ToString();
                    int Len = myIPstring.Length;
                    if (Len >= 13 && Len <= 15)
                    {
                        break;
                    }
                }
            }
            catch (Exception)
            {
                // Only ever set to true, so after one failure every Create method returns 2 for
                // the rest of the process.
                bNetHasError = true;
                return false;
            }
            return true;
        }

        /// <summary>
        /// 若未初始化初始化，必须在其他方法前调用
        /// 同时设置路径头
        /// </summary>
        public static bool Init(string inPathHead)
        {
            // Same lookup as Init(); the only difference is the path head stored after it
            // succeeds.
            bNetHelperHasInit = true;
            try
            {
                String acname = Dns.GetHostName();
                IPHostEntry aHostEntry = Dns.GetHostEntry(acname);
                int iaiNum = aHostEntry.AddressList.Length;
                for (int i = 0; i < iaiNum; i++)
                {
                    myIPaddress = aHostEntry.AddressList[i];
                    myIPstring = myIPaddress.ToString();
                    int Len = myIPstring.Length;
                    if (Len >= 13 && Len <= 15)
                    {
                        break;
                    }
                }
            }
            catch (Exception)
            {
                bNetHasError = true;
                return false;
            }
            // Reached only on success, so a failed lookup leaves the previous head, "#$" by
            // default.
            pathHead = inPathHead;
            return true;
        }

        /// <summary>
        /// 创建一个TcpClient
        /// 返回 : 0 --- 创建成功
        ///        1 --- 名称不唯一
        ///        2 --- 错误（可能初始化失败）
        /// </summary>
        public static int CreateTcpClient(String name, String ip, int port)
        {
            if (!bNetHelperHasInit) { Init(); }
            // Checked after the lazy Init so a failure in that call is also caught.
            if (bNetHasError) { return 2; }
            // Names are unique within each registry, so the lookups by name can stop at the first
            // match.
            if (GetTcpClientByName(name) != null) { return 1; }
            TcpClientClass newTU = new TcpClientClass(name, ip, port);
            // A client without a link is not added, so later calls by this name find nothing.
            if (newTU.hasLink) { 
                tcpClientList.Add(newTU);
                return 0;
            }
            return 2;
        }

        /// <summary>
        /// 创建一个TcpServer端
        /// 返回 : 0 --- 创建成功
        ///        1 --- 名称不唯一
        ///        2 --- 错误（可能初始化失败）
        /// </summary>
        public static int CreateTcpServer(String name, int port, int iListenerNum)
        {
            if (!bNetHelperHasInit) { Init(); }
            if (bNetHasError) { return 2; }
            if (GetTcpServerByName(name) != null) { return 1; }
            // Uses the address chosen by Init, which may be null if no addresses were returned.
            TcpServerClass newTS = new TcpServerClass(name, port, iListenerNum,myIPaddress);
            if (newTS.hasCreate)
            {
                tcpServerList.Add(newTS);
                return 0;
            }
            return 2;
        }

        /// <summary>
        /// 创建一个UdpClient
        /// 返回 : 0 --- 创建成功
        ///        1 --- 名称不唯一
        ///        2 --- 错误（可能初始化失败）
        /// </summary>
        public static int CreateUdpClient(String name, int inport,int outport,int groupNum)
        {
            if (!bNetHelperHasInit) { Init(); }
            if (bNetHasError) { return 2; }
            if (GetUdpClientByName(name) != null) { return 1; }
            UdpClientClass newUC = new UdpClientClass(name, inport,outport,groupNum);
            if (newUC.IsOK)
            {
                udpClientList.Add(newUC);
                return 0;
            }
            return 2;
        }

        /// <summary>
        /// 每帧更新
        /// </summary>
        public static void UpDate(GameTime gameTime)
        {
            // Servers are only updated here and never dropped. Only OffTcpServer removes them.
            foreach (TcpServerClass ts in tcpServerList)
            {
                ts.UpDate(gameTime);
            }

            {
                // Dead clients are collected and removed after the loop, because removing from a
                // List while iterating it with foreach throws InvalidOperationException.
                List<TcpClientClass> delTCu = new List<TcpClientClass>();

                foreach (TcpClientClass tu in tcpClientList)
                {
                    tu.UpDate(gameTime);
                    if (!tu.hasLink)
                    {
                        delTCu.Add(tu);
                        // Closed before it leaves the registry, so the object is not lost while
                        // still open.
                        tu.Close();
                    }
                }
                foreach (TcpClientClass del in delTCu)
                {
                    tcpClientList.Remove(del);
                }
            }

            {
                List<UdpClientClass> delUCu = new List<UdpClientClass>();

                foreach (UdpClientClass tu in udpClientList)
                {
                    tu.UpDate(gameTime);
                    if (!tu.IsOK)
                    {
                        delUCu.Add(tu);
                        tu.Close();
                    }
                }
                foreach (UdpClientClass del in delUCu)
                {
                    udpClientList.Remove(del);
                }
            }
        }

         /// <summary>
        /// 获取TcpServer数据，是否成功查itype
        /// </summary>
        public static string GetTcpServerNetData(string name, out int itype)
        {
            TcpServerClass ts = GetTcpServerByName(name);
            // itype -1 means no server has this name; 0 means the server's data was read.
            if (ts == null) { itype = -1; return ""; }
            itype = 0;
            return ts.GetNetData();
        }

         /// <summary>
        /// 获取TcpServer中对应端数据数据，是否成功查itype
        /// </summary>
        public static string GetTcpServerNetData(string name, string cname, out int itype)
        {
            TcpServerClass ts = GetTcpServerByName(name);
            if (ts == null) { itype = -1; return ""; }
            // Here itype comes from the server's own client lookup, not from this method.
            return ts.GetClientNetData(cname,out itype);
        }

        /// <summary>
        /// 获取TcpClient数据，是否成功查itype
        /// </summary>
        public static string GetTcpClientNetData(String name, out int itype)
        {
            TcpClientClass tc = GetTcpClientByName(name);
            if (tc == null) { itype = -1; return ""; }
            itype = 0;
            return tc.GetNetData();
        }

        /// <summary>
        /// 获取UdpClient数据，是否成功查itype
        /// </summary>
        public static string GetUdpClientNetData(String name, out int itype)
        {
            UdpClientClass tc = GetUdpClientByName(name);
            if (tc == null) { itype = -1; return ""; }
            itype = 0;
            return tc.GetNetData();
        }

        /// <summary>
        /// 关闭一个TcpClient
        /// </summary>
        public static void OffTcpClient(String name)
        {
            // An unknown name gives null; Remove(null) then matches nothing because the registry
            // holds no nulls.
            TcpClientClass tc = GetTcpClientByName(name);
            if (tc != null)
            {
                tc.Close();
            }
            tcpClientList.Remove(tc);
        }

        /// <summary>
        /// 关闭一个TcpServer
        /// </summary>
        public static void OffTcpServer(String name)
        {
            TcpServerClass ts = GetTcpServerByName(name);
            if (ts != null)
            {
                ts.Close();
            }
            tcpServerList.Remove(ts);
        }

         /// <summary>
        /// 关闭一个UdpClient
        /// </summary>
        public static void OffUdpClient(String name)
        {
            UdpClientClass ur = GetUdpClientByName(name);
            if (ur != null)
            {
                ur.Close();
            }
            udpClientList.Remove(ur);
        }

        /// <summary>
        /// Unknown names are ignored silently; the data is handed to the client, which sends it in
        /// its own updates.
        /// </summary>
        public static void TcpClientSendData(string name, String data)
        {
            TcpClientClass tc = GetTcpClientByName(name);
            if (tc == null) {return;}
            tc.SetSendData(data);
        }

        /// <summary>
        /// Does nothing when no server has this name.
        /// </summary>
        public static void TcpServerSendDataToAll(string name, String data)
        {
            TcpServerClass ts = GetTcpServerByName(name);
            if (ts != null) { ts.SendDataToAll(data); }
        }

        /// <summary>
        /// Does nothing when no UDP client has this name.
        /// </summary>
        public static void UdpClientSendData(string name, String data)
        {
            UdpClientClass ur = GetUdpClientByName(name);
            if (ur == null) { return; }
            ur.SetSendData(data);
        }

        /// <summary>
        /// 从指定位置将字符串分成两份，次方法一般用于TCP等传送后的字符处理
        /// </summary>
        public static void CutStringInCharPos(string findStr, char fchar, out string cutStr, out string oFStr)
        {
            // Only the first occurrence splits: "a#b#c" with '#' gives "a" and "b#c". A null
            // findStr throws.
            int fIndex = findStr.IndexOf(fchar);
            if (fIndex < 0)
            {
                // With no separator, the whole string is the head and the rest is empty.
                cutStr = findStr;
                oFStr = "";
                return;
            }
            else
            {
                cutStr = findStr.Substring(0, fIndex);
                // Skips the separator itself: "abc#def" gives "abc" and "def"; a trailing
                // separator gives an empty rest.
                oFStr = findStr.Substring(fIndex + 1, findStr.Length - fIndex - 1);
            }
        }

        /// <summary>
        /// 通过名称获取TCP通信端口
        /// </summary>
        private static TcpClientClass GetTcpClientByName(String name)
        {
            foreach(TcpClientClass tu in tcpClientList)
            {
                // Compared with ==, an ordinal, case-sensitive match.
                if (tu.clientName == name)
                {
                    return tu;
                }
            }
            return null;
        }

        /// <summary>
        /// 通过名称获取TcpServer端
        /// </summary>
        private static TcpServerClass GetTcpServerByName(String name)
        {
            foreach (TcpServerClass ts in tcpServerList)
            {
                if (ts.serverName == name)
                {
                    return ts;
                }
            }
            return null;
        }

        /// <summary>
        /// 通过名称获取UdpClient端
        /// </summary>
        private static UdpClientClass GetUdpClientByName(String name)
        {
            foreach (UdpClientClass ur in udpClientList)
            {
                if (ur.name == name)
                {
                    return ur;
                }
            }
            return null;
        }
    }
}
