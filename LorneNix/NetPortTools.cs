/*
 * Reads the Windows IPv4 TCP table through iphlpapi, joins its rows to owning process IDs, and
 * answers port questions built on that. GetOwnedTcpRows is the core: it sizes and fills a native
 * buffer, copies each row into a managed struct, and filters by port. FindOwnerPid narrows those
 * rows to one local port, and IsPortOwnedByCurrentSession passes that PID to a session comparison.
 * FindFreePort works apart from the table, using the managed IPGlobalProperties snapshot instead.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;

public sealed class NetPortTools
{
    //端口占用检查类
    [StructLayout(LayoutKind.Sequential)]
    public struct MIB_TCPROW_OWNER_PID
    {
        /// <summary>
        /// Field order and sizes must match the native row, since rows are copied straight out of
        /// the buffer; the six 4-byte parts make each row 24 bytes.
        /// </summary>
        public uint state;
        public uint localAddr;
        public byte localPort1;
        public byte localPort2;
        public byte localPort3;
        public byte localPort4;
        public uint remoteAddr;
        public byte remotePort1;
        public byte remotePort2;
        public byte remotePort3;
        public byte remotePort4;
        public int owningPid;

        public ushort LocalPort
        {
            get
            {
                // The port sits in network byte order in the first two bytes, so they are swapped
                // before conversion. For port 8080 (0x1F90), localPort1 is 0x1F and localPort2 is
                // 0x90; the array {0x90, 0x1F} reads as 0x1F90 = 8080 on a little-endian machine.
                return BitConverter.ToUInt16(new byte[2] { localPort2, localPort1 }, 0);
            }
        }

        public ushort RemotePort
        {
            get
            {
                return BitConverter.ToUInt16(new byte[2] { remotePort2, remotePort1 }, 0);
            }
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct MIB_TCPTABLE_OWNER_PID
    {
        public uint dwNumEntries;
        /// <summary>
        /// Only the count is read from this struct; rows are read one by one from the offset just
        /// past dwNumEntries.
        /// </summary>
        MIB_TCPROW_OWNER_PID table;
    }

    /// <summary>
    /// The members are passed by their ordinal value, so their order must stay as is;
    /// TCP_TABLE_OWNER_PID_ALL is 5.
    /// </summary>
    enum TCP_TABLE_CLASS
    {
        TCP_TABLE_BASIC_LISTENER,
        TCP_TABLE_BASIC_CONNECTIONS,
        TCP_TABLE_BASIC_ALL,
        TCP_TABLE_OWNER_PID_LISTENER,
        TCP_TABLE_OWNER_PID_CONNECTIONS,
        TCP_TABLE_OWNER_PID_ALL,
        TCP_TABLE_OWNER_MODULE_LISTENER,
        TCP_TABLE_OWNER_MODULE_CONNECTIONS,
        TCP_TABLE_OWNER_MODULE_ALL
    }

    // Import the necessary functions from shlwapi.dll and iphlpapi.dll
    [DllImport("shlwapi.dll", SetLastError = true, EntryPoint = "#437")]
    private static extern bool IsOS(int dwOS);

        [DllImport("iphlpapi.dll", SetLastError = true)]
    private static extern uint GetExtendedTcpTable(IntPtr pTcpTable, ref int dwOutBufLen, bool sort, int ipVersion, TCP_TABLE_CLASS tblClass, uint reserved = 0);

    /// <summary>
    /// 检测操作系统是否为服务器系统。
    /// </summary>
    /// <returns>如果操作系统是服务器系统，则返回true，否则返回false。</returns>
    public static bool IsTerminalServer()
    {
        // OS_ANYSERVER selects the "any server edition" check, so this returns true on server
        // editions, not only when running under a terminal session.
        const int OS_ANYSERVER = 29;
        return IsOS(OS_ANYSERVER);
    }

    /// <summary>
    /// 获取指定端口的TCP连接的进程信息。
    /// </summary>
    /// <param name="port">要查询的端口号，如果为0则获取所有端口的连接信息。</param>
    /// <returns>符合指定端口的TCP连接的进程信息列表。</returns>
    public static List<MIB_TCPROW_OWNER_PID> GetOwnedTcpRows(ushort port)
    {
        var AF_INET = 2;    // IP_v4
        var lpBuffSize = 0; // 接受缓冲区要求的地址指针的大小
        // A zero pointer with size 0 asks only for the needed size, which comes back in
        // lpBuffSize; sort is true, so rows arrive ordered.
        var ret = GetExtendedTcpTable(IntPtr.Zero, ref lpBuffSize, true, AF_INET, TCP_TABLE_CLASS.TCP_TABLE_OWNER_PID_ALL);
        switch (ret)
        {
            case 0:     // NO_ERROR
            // The first call passes no buffer only to learn the required size, so 122 is the
            // expected result here. If the table grows between the calls, the buffer is made anew
            // at the size the call reports, until it fits.
            case 122:   // ERROR_INSUFFICIENT_BUFFER，有时GetExtendedTcpTable需要2次才正确调用，这里第一次将获得需要的缓冲区大小
                IntPtr buffTable = Marshal.AllocHGlobal(lpBuffSize);
                try
                {
                    // Each retry frees the old block before allocating the newly reported size, so
                    // only one block is live when the finally runs.
                    while ((ret = GetExtendedTcpTable(buffTable, ref lpBuffSize, true, AF_INET, TCP_TABLE_CLASS.TCP_TABLE_OWNER_PID_ALL)) == 122)
                    {
                        Marshal.FreeHGlobal(buffTable);
                        buffTable = Marshal.AllocHGlobal(lpBuffSize);
                    }
                    if (ret != 0) throw new Exception("GetExtendedTcpTable error :" + ret);

                    var tcpRecordTable = (MIB_TCPTABLE_OWNER_PID)Marshal.PtrToStructure(buffTable, typeof(MIB_TCPTABLE_OWNER_PID));
                    // Rows begin 4 bytes into the buffer, right after the uint count.
                    var rowPtr = (IntPtr)((long)buffTable + Marshal.SizeOf(tcpRecordTable.dwNumEntries));

                    var tcpRowsRecord = new List<MIB_TCPROW_OWNER_PID>();
                    for (var i = 0; i < tcpRecordTable.dwNumEntries; i++)
                    {
                        var tcpRecord = (MIB_TCPROW_OWNER_PID)Marshal.PtrToStructure(rowPtr, typeof(MIB_TCPROW_OWNER_PID));
                        // Port 0 means no filter; otherwise a row matches if either its local or
                        // its remote end uses the port.
                        if (port != 0)
                        {
                            if (tcpRecord.LocalPort == port || tcpRecord.RemotePort == port)
                            {
                                tcpRowsRecord.Add(tcpRecord);
                            }
                        }
                        else
                        {
                            tcpRowsRecord.Add(tcpRecord);
                        }
                        // Advancing by Marshal.SizeOf of the row (24 bytes) walks the packed
                        // array; a mismatch with the native layout would misread every later row.
                        rowPtr = (IntPtr)((long)rowPtr + Marshal.SizeOf(tcpRecord));   // next entry
                    }
                    return tcpRowsRecord;
                }
                finally
                {
                    // 释放分配的内存
                    Marshal.FreeHGlobal(buffTable);
                }
            default:
                throw new Exception("Get GetExtendedTcpTable of AF_INET failture,RetCode :" + ret);
        }
    }

    /// <summary>
    /// 获取端口对应的进程ID
    /// </summary>
    /// <param name="port">端口号</param>
    /// <param name="localPort">本地端口号</param>
    /// <returns>进程ID</returns>
    public static int FindOwnerPid(string port, string localPort)
    {
        int owningPid = 0;
        // ushort.Parse throws on text that is not a number from 0 to 65535; passing "0" fetches
        // every row.
        var tcpRecordRows = GetOwnedTcpRows(ushort.Parse(port));
        ushort portNumber = ushort.Parse(localPort);
        // The first filter keeps rows touching port at either end; this keeps only those whose
        // local end is localPort, and the result is 0 when none match.
        var tcpProcessRecords = tcpRecordRows.Where(x => x.LocalPort == portNumber).ToList();
        tcpProcessRecords.Reverse();
        // 这里至少匹配一个进程
        if (tcpProcessRecords.Count > 0)
        {
            //匹配以进程列表的最后的进程为准
            owningPid = tcpProcessRecords[0].owningPid;
        }

        return owningPid;
    }

    /// <summary>
    /// 测试指定进程是否存在于当前会话ID下
    /// </summary>
    /// <param name="processId">进程ID</param>
    /// <returns>如果进程存在于当前会话ID下则返回true，否则返回false</returns>
    public static bool IsProcessInCurrentSession(int processId)
    {
        try
        {
            // PID 0 is what FindOwnerPid returns for no match, so it is answered false without a
            // lookup.
            if (processId == 0) return false;
            // 获取当前进程的SessionId
            var process = Process.GetProcessById(processId);
            Process currentProcess = Process.GetCurrentProcess();
            // Any exception, such as a process that has already exited, falls to the catch and
            // yields false.
            return process.SessionId == currentProcess.SessionId;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// 检查占用指定端口的进程是否在当前会话中
    /// </summary>
    /// <param name="port">要检查的端口号</param>
    /// <param name="localPort">本地端口号</param>
    /// <returns>如果该进程在当前会话中存在，则返回true；否则返回false。</returns>
    public static bool IsPortOwnedByCurrentSession(int port, int localPort)
    {
        // No matching row gives PID 0 and therefore false, the same answer as an owner in another
        // session.
        return IsProcessInCurrentSession(FindOwnerPid(port.ToString(), localPort.ToString()));
    }

    /// <summary>
    /// 获取未被使用的端口号
    /// </summary>
    /// <param name="beginPort">起始端口号</param>
    /// <param name="endPort">结束端口号</param>
    /// <returns>未被使用的端口号，若没有找到合适的端口则返回0</returns>
    public static int FindFreePort(int beginPort, int endPort)
    {
        int port;

        // 获取本地计算机属性的确切信息
        IPGlobalProperties ipGlobalProperties = IPGlobalProperties.GetIPGlobalProperties();
        // Ports below beginPort are dropped from all three sources; duplicates across sources are
        // harmless for the Contains check.
        List<int> lstUsedPort = new List<int>();
        // 获取 TCP/IP 连接统计信息
        lstUsedPort.AddRange(ipGlobalProperties.GetActiveTcpConnections().Where(x => x.LocalEndPoint.Port >= beginPort).Select(x => x.LocalEndPoint.Port));
        //获取活动的本地 TCP 侦听器终结点
        lstUsedPort.AddRange(ipGlobalProperties.GetActiveTcpListeners().Where(x => x.Port >= beginPort).Select(x => x.Port));
        //获得活动的本地 UDP 侦听器终结点
        lstUsedPort.AddRange(ipGlobalProperties.GetActiveUdpListeners().Where(x => x.Port >= beginPort).Select(x => x.Port));
        //对端口列表进行排序
        lstUsedPort.Sort();

        // The scan is linear and inclusive of endPort; for beginPort 5000 with 5000 and 5001 in
        // use, it returns 5001 only if endPort is at least 5001.
        for (port = beginPort; port <= endPort; port++)
        {
            if (!lstUsedPort.Contains(port))
            {
                return port;
            }
        }

        // Reached when every port in the range is in use, or when beginPort is greater than
        // endPort.
        return 0;
    }
}
