/*
 * Keeps one outbound socket channel to a remote relay open: it registers with the relay, reads
 * framed packets from it, turns the HTTP-flagged frames into local HTTP POSTs and sends each
 * response back over the socket. After Open, three background threads share the work.
 * channelThread runs GenerateChannel to build and connect the socket. monitorThread runs
 * Monitoring, which rebuilds the socket when it is null and sends heartbeats once registered.
 * newExecuteFlow runs TransferData, which drains dataPiple. Received bytes come in through
 * After_Recived into DataAction, which either updates registSuccess or queues the bytes in
 * dataPiple. The static communicateConfig and syncRoot are shared by every TChannel instance in
 * the process.
 */
using System;
using System.IO;
using System.Threading;
using Ufida.T.EAP.Logging;
using Ufida.T.EAP.NetJoin.DTO;
using Ufida.T.EAP.NetJoin.Utility;
using Ufida.T.EAP.Aop;
using Ufida.T.SM.Interface;
using Ufida.T.EAP.DALREVIK.Interface;
using System.Collections;
using System.Net.Sockets;
using System.Text;
using System.Collections.Generic;

namespace Ufida.T.EAP.NetJoin.BE
{
    /// <summary>
    /// One relay connection per enterprise or domain. Frames are read as a 4-byte length prefix,
    /// then a 4-byte business flag at offset 4 that is compared with protocol.HttpHeaderByte, then
    /// header bytes up to offset 44, then the HTTP payload.
    /// </summary>
    public class TChannel
    {
        #region 变量

        private ILog log;

        /// <summary>
        /// Resolved once per instance when it is constructed; GetTokenByOrgid reads the patch build
        /// info from it only while the static info cache is still empty.
        /// </summary>
        IBuildInfo compileInfo = ServiceFactory.getService<IBuildInfo>();

        private Thread newExecuteFlow;

        private Thread channelThread;

        private Thread monitorThread;

        /// <summary>
        /// Static, so DataAction and the socket rebuilds in Monitoring and
        /// SendAuthenticationCommandAgain are serialized across all channels, not just within one.
        /// </summary>
        static object syncRoot = new object();

        /// <summary>
        /// 远程服务
        /// </summary>
        private ICSPService cspSrv;

        /// <summary>
        /// Static and created by the first domain-mode constructor only; every later instance
        /// reuses the same timer and WatchPort callback.
        /// </summary>
        private static System.Threading.Timer portThreadTimer = null;

        /// <summary>
        /// SendAuthenticationCommand holds a reader lock around the registration send, and
        /// DataAction takes the writer side while checking a reply, so the two do not overlap.
        /// </summary>
        private System.Threading.ReaderWriterLock rwl = new ReaderWriterLock();

        /// <summary>
        /// Queue between the receive callback (producer, DataAction) and TransferData/LocatePackage
        /// (consumers); one Put may hold a partial frame or several frames.
        /// </summary>
        private DataPiple dataPiple = new DataPiple();

        /// <summary>
        /// Static cache, filled by the first GetTokenByOrgid call and then reused by every
        /// instance.
        /// </summary>
        private static Ufida.T.EAP.DataStruct.Context.PatchBuildInfo info = null;

        /// <summary>
        /// Static and shared. GenerateChannel reassigns it, RefreshConfig and Monitoring refresh it
        /// by ref, WatchPort rewrites its port, and Monitoring may rewrite its heartbeat, so one
        /// channel's change is seen by all.
        /// </summary>
        private static Ufida.T.EAP.NetJoin.DTO.ConfigItem communicateConfig = ConfigManager.GetInstance(true).GetConfig(true);
        /// <summary>
        /// Defaults to JDP. Only Open(ChannelType) changes it, so a channel built with the domain
        /// constructor and opened with Open() still connects and registers as JDP.
        /// </summary>
        private ChannelType curChannelType = ChannelType.JDP;

        /// <summary>
        /// Set true when a reply holds the auth-true marker, the match-error command or the pong
        /// command, and back to false on an auth-false reply. Monitoring sends heartbeats only
        /// while it is true.
        /// </summary>
        private bool registSuccess = false;

        /// <summary>
        /// Incremented once per registration packet actually written to the socket.
        /// </summary>
        private int registCounter = 0;

        private string channelId = string.Empty;

        /// <summary>
        /// Static TPLUS packer used by every instance to read the declared frame length and the
        /// message id, whatever curChannelType is.
        /// </summary>
        private static Packing oPack = new Packing(ChannelType.TPLUS);

        /// <summary>
        /// Replaced in both constructors: RestProtocol for the enterprise form, WebProtocol for the
        /// domain form. Its markers and commands drive all reply matching below.
        /// </summary>
        private Protocol protocol = new Protocol();

        /// <summary>
        /// Null until GenerateChannel runs on channelThread. Monitoring and
        /// SendAuthenticationCommandAgain call GenerateChannel again whenever it is still null.
        /// </summary>
        private TSocketClient socketClient;

        /// <summary>
        /// Set after the first registration send from the connect callback.
        /// SendAuthenticationCommandAgain uses it to decide whether to resend before or after the
        /// heartbeat wait.
        /// </summary>
        private bool IsChannelRegistered = false;        

        //企业唯一标识
        private string curEntFlag = "";
        /// <summary>
        /// These credentials are overwritten by GetTokenByOrgid on every JDP registration, so the
        /// constructor values are only a starting point.
        /// </summary>
        private string curToken = "";
        private string curAppKey = "";
        private string curOrgUniqueInfo = "";

        //T+变换
        private string curLanmeriaUser = string.Empty;
        /// <summary>
        /// Copied from the server identifier in the configuration when the domain-mode constructor
        /// runs.
        /// </summary>
        private string curServerUniqueInfo = string.Empty;

        /// <summary>
        /// Time of the last server-info refresh in Monitoring, which refreshes again once about
        /// three minutes have passed.
        /// </summary>
        private DateTime latest = System.DateTime.Now;

        public string ChannelID { get { return this.channelId; } set { this.channelId = value; } }

        #endregion

        #region 构造
        /// <summary>
        /// JDO通道 时用到的
        /// </summary>
        /// <param name="enterpriseId"></param>
        /// <param name="token"></param>
        /// <param name="appKey"></param>
        /// <param name="orgUniqueInfo"></param>
        public TChannel(string enterpriseId, string token, string appKey, string orgUniqueInfo )
        {
            if (this.log == null)
            {
                // The log file name includes the enterprise id, so each enterprise channel logs to
                // its own file.
                this.log = Ufida.T.EAP.Logging.LogManager.GetLogger("NetJoin" + enterpriseId + ".log", "TplusChannel");
            }
			this.protocol = new RestProtocol();   
            this.channelId = enterpriseId;
            this.curEntFlag = enterpriseId;
            this.curToken = token;
            this.curAppKey = appKey;
            this.curOrgUniqueInfo = orgUniqueInfo;            
        }

        /// <summary>
        /// T+域名模式
        /// </summary>
        /// <param name="lanmeriaUser"></param>
        /// <param name="token"></param>
        /// <param name="domain"></param>
        public TChannel(string lanmeriaUser, string token, string domain)
        {
            if (this.log == null)
            {
                this.log = Ufida.T.EAP.Logging.LogManager.GetLogger("NetJoin" + domain + ".log", "TplusChannel");
            }
            // The callback first runs immediately (due time 0), then every 10000 ms, on a
            // thread-pool thread.
            if (portThreadTimer == null)
            {
                portThreadTimer = new System.Threading.Timer(new System.Threading.TimerCallback(WatchPort), communicateConfig, 0, 10000);
            }
            
            this.protocol = new WebProtocol();
            this.curLanmeriaUser = lanmeriaUser;
            this.curToken = token;            
            this.curEntFlag = domain;
            this.curServerUniqueInfo = ConfigManager.GetInstance(true).GetConfig(true).TPServer.Identifier;
            // Fixed app key for the domain form; it is sent as the appkey field of the TPLUS
            // registration JSON.
            this.curAppKey = "YOUR_TPLUS_APP_KEY";
        }
        /// <summary>
        /// 监控WebServer端口号，修改通道内WebServerPort
        /// </summary>
        /// <param name="state"></param>
        private static void WatchPort(object state)
        {
            communicateConfig.TPServer.Domain.Port = ConfigManager.GetWebServerPort();
        }
        #endregion
        #region 连接处理

        /// <summary>
        /// 能通讯开关.在做服务级别通讯管理时用到
        /// </summary>
        public void Open()
        {
            // With communication disabled, no thread is started and Opened stays false.
            if (communicateConfig.Proxy.ComType == CommunicationType.NoneCommunication)
            {
                return;
            }

           
            #region 通道业务处理

            this.OnOpen();

            this.OpenChannel();

            // The one-millisecond sleeps only yield the CPU between thread starts; nothing later
            // relies on the earlier thread having finished.
            Thread.Sleep(1);

            this.StartNetMonitoring();

            Thread.Sleep(1);

            this.StartRequest();

            Thread.Sleep(1);

            #endregion
        }

        /// <summary>
        /// JDP通道,工厂服务有使用
        /// </summary>
        /// <param name="channelType"></param>
        public void Open(ChannelType channelType)
        {
            // Must be set before Open, because GenerateChannel and GenerateAuthenticationCommand
            // read curChannelType on the new threads.
            this.curChannelType = channelType;

            this.Open();
        }

        private void OnOpen()
        {
        }

        private void OpenChannel()
        { 
            // Background thread, so it does not keep the process alive; it ends once Connect
            // returns or fails.
            this.channelThread = new Thread(new ParameterizedThreadStart(GenerateChannel));
            this.channelThread.Priority = ThreadPriority.Normal;
            this.channelThread.IsBackground = true;
            this.channelThread.Start(null);
        }

        /// <summary>
        /// Builds the TSocketClient from the current configuration and connects it. Any exception
        /// is logged, and socketClient keeps its previous value (null on the first run), which
        /// leads Monitoring to call this again.
        /// </summary>
        private void GenerateChannel(object data)
        {
            try
            {
                string host = string.Empty;
                int port = 8992;

                #region 获取本机SocketChannel配置信息
                // Reloads into the static field, so every other channel sees this configuration
                // from here on.
                communicateConfig = ConfigManager.GetInstance(true).GetConfig(true);
                // JDP connects to the proxy's remote host and port; every other type uses the
                // domain remote host and port. Both branches overwrite the default of 8992.
                if (this.curChannelType == Ufida.T.EAP.NetJoin.Utility.ChannelType.JDP)
                {
                    host = communicateConfig.Proxy.RemotHost;
                    port = communicateConfig.Proxy.RemotPort;
                    int heartBeat = communicateConfig.Proxy.HeartBeat;
                }
                else
                {
                    log.Warn("DomainRemoteHost:" + communicateConfig.Proxy.DomainRemoteHost);
                    log.Warn("DomainRemotePort:" + communicateConfig.Proxy.DomainRemotePort.ToString());
                    host = communicateConfig.Proxy.DomainRemoteHost;
                    port = communicateConfig.Proxy.DomainRemotePort;
                    int heartBeat = communicateConfig.Proxy.HeartBeat;
                }
                #endregion

                TSocketConnectionInfo connectionInfo = GenerateConnectInfo(communicateConfig, host, port);

                this.socketClient = new TSocketClient(connectionInfo, this.curEntFlag);
                // Handlers are attached before Connect, so a connect or receive event raised
                // during Connect already reaches this channel.
                this.socketClient.AfterRecivedEventHandler += new TSocketClient_RecivedEventHandler(After_Recived);
                this.socketClient.AfterConnectedEventHandler += new TSocketClient_ConnectionEventHnadle(AfterConnected_Registered);
                this.socketClient.ReFreshConnectionInfoEventHandler += new TSocketClient_ReFreshConnectionInfo(RefreshConnectionInfo);

                this.socketClient.Connect();
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
                log.Error(ex.StackTrace);
                log.Error("at GenerateChannel");
            }
        }

        /// <summary>
        /// socket连接成功后，进行注册信息的发送
        /// </summary>
        public void AfterConnected_Registered()
        {
            try
            {
                if (!this.registSuccess) 
                {
                    this.SendAuthenticationCommand();
                    this.IsChannelRegistered = true;
                    // Pause after the send, before the callback returns to the socket client.
                    System.Threading.Thread.Sleep(100);
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
                log.Error(ex.StackTrace);
                log.Error("at AfterConnected_Registered");
            }
            finally
            {
                //释放读取锁
                if (rwl.IsWriterLockHeld)
                {
                    rwl.ReleaseWriterLock();
                }
                else if (rwl.IsReaderLockHeld)
                {
                    rwl.ReleaseReaderLock();
                }
            }
        }

        /// <summary>
        /// Called by the socket client with a ref argument before it reconnects. It reloads the
        /// relay address, chooses the JDP or domain endpoint, and hands back a new connection-info
        /// object.
        /// </summary>
        private void RefreshConnectionInfo(ref TSocketConnectionInfo connectionInfo)
        {
            ConfigItem config = ConfigManager.GetInstance(true).RefreshRemotHostInfo();
            if (this.curChannelType == ChannelType.JDP)
            {
                connectionInfo.Host = config.Proxy.RemotHost;
                connectionInfo.Port = config.Proxy.RemotPort;
            }
            else
            {
                connectionInfo.Host = config.Proxy.DomainRemoteHost;
                connectionInfo.Port = config.Proxy.DomainRemotePort;
            }
            // Replaces the caller's reference, so the SOCKS proxy and heartbeat settings also come
            // from the refreshed configuration, not only host and port.
            connectionInfo = GenerateConnectInfo(config, connectionInfo.Host, connectionInfo.Port);
        }

        /// <summary>
        /// Uses the SOCKS proxy form only when a proxy host is set; otherwise a direct connection
        /// with just host, port and heartbeat. The parameter hides the static field of the same
        /// name.
        /// </summary>
        private TSocketConnectionInfo GenerateConnectInfo(Ufida.T.EAP.NetJoin.DTO.ConfigItem communicateConfig, string host, int port)
        {
            TSocketConnectionInfo connectionInfo = null;
            if (!string.IsNullOrEmpty(communicateConfig.Proxy.SocksPorxyHost) && communicateConfig.Proxy.SocksPorxyHost.Length > 0)
            {
                connectionInfo = new TSocketConnectionInfo(host, port,
                communicateConfig.Proxy.SocksPorxyHost, communicateConfig.Proxy.SocksPorxyPort, communicateConfig.Proxy.SocksPorxyUser, communicateConfig.Proxy.SocksPorxyPassword, communicateConfig.Proxy.HeartBeat);
            }
            else
            {
                connectionInfo = new TSocketConnectionInfo(host, port,communicateConfig.Proxy.HeartBeat);
            }
            return connectionInfo;
        }

        /// <summary>
        /// Called when the relay rejects registration. It runs on the thread that handled the
        /// reply, so the heartbeat sleep holds up that thread. For example, HeartBeat 10 means a
        /// 10000 ms wait.
        /// </summary>
        private void SendAuthenticationCommandAgain()
        {
            if ((!this.registSuccess) && this.socketClient!=null && this.socketClient.Connected)
            {
                // Before the first registration the packet goes out immediately and the wait comes
                // after; once a registration has been sent, the wait comes first, so resends are
                // spaced at least one heartbeat apart.
                if (!this.IsChannelRegistered)
                {
                    SendAuthenticationCommand();
                    System.Threading.Thread.Sleep(1000 * communicateConfig.Proxy.HeartBeat);
                }
                else
                { 
                    System.Threading.Thread.Sleep(1000 * communicateConfig.Proxy.HeartBeat);
                    SendAuthenticationCommand();
                }
            }

            if (this.socketClient == null)
            {
                // DataAction calls this while holding syncRoot; Monitor locks are re-entrant, so
                // taking syncRoot again on the same thread does not block.
                lock (TChannel.syncRoot)
                {
                    this.GenerateChannel(null);
                }
            }
        }

        /// <summary>
        /// Sends nothing when GenerateAuthenticationCommand returns an empty string, that is when
        /// no credentials or domain entry were found.
        /// </summary>
        private void SendAuthenticationCommand()
        {            
            string authenticationCommand = GenerateAuthenticationCommand(this.curChannelType);
            if (!string.IsNullOrEmpty(authenticationCommand))
            {
                try
                {
                    //注册包
                    byte[] registBuffer = System.Text.Encoding.UTF8.GetBytes(authenticationCommand);

                    // Waits at most 50 ms; on timeout ReaderWriterLock throws
                    // ApplicationException, which the catch below logs and throws on to the
                    // caller.
                    rwl.AcquireReaderLock(50);
                    try
                    {
                        // Checked again under the lock, so a registration accepted by DataAction
                        // in the meantime stops a duplicate send.
                        if (!this.registSuccess)
                        {
                            log.Warn("send:" + registBuffer.Length);
                            this.socketClient.Send(registBuffer);
                            this.registCounter++;
                        }
                    }
                    finally
                    {
                        if (rwl.IsReaderLockHeld)
                        {
                            rwl.ReleaseReaderLock();
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Error(ex.Message);
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Builds the registration text as "00", then protocol.Version, then a JSON object. For
        /// orgid A and token T in JDP mode the text starts "00" + Version +
        /// {"orgid":"A","token":"T",... and ends with the appkey and orgUniqueInfo fields.
        /// </summary>
        private string GenerateAuthenticationCommand(ChannelType channelType)
        {
            string authenticationCommand = string.Empty;
            // Looks the orgid up again each time it is called, so a token changed on the account
            // service is picked up on every registration attempt. It returns empty when the orgid
            // is not found.
            Func<string> JDPAuthenticationCommandCreator = new Func<string>(() =>
            {
                string UnqueInfo = string.Empty;
                string[] cred = GetTokenByOrgid(this.curEntFlag);
                if (cred == null)
                {
                    log.Warn("没有获取到企业:" + this.curEntFlag);
                    return string.Empty;

                }
                this.curEntFlag = cred[0];
                this.curToken = cred[1];
                this.curOrgUniqueInfo = cred[2];
                return "00" +protocol.Version+ "{\"orgid\":\"" + this.curEntFlag + "\",\"token\":\"" + this.curToken + "\",\"appkey\":\"" + this.curAppKey + "\",\"orgUniqueInfo\":\"" + this.curOrgUniqueInfo + "\"}";
            });

            // TPLUS takes user, token and domain from IDomainManager and adds the customer key as
            // uuid. JDP and any other type use the orgid lookup.
            switch (channelType)
            {
                case ChannelType.JDP:
                    authenticationCommand = JDPAuthenticationCommandCreator();
                    break;
                case ChannelType.TPLUS:
                    ISystemRunTime srv = ServiceFactory.getService<ISystemRunTime>();
                    //获取域名信息
                    string[] tplusDomain = GetTPlusDomain();
                    if (tplusDomain==null)
                    {
                        log.Warn("没有相关域名注册信息:" + this.curEntFlag);
                        return string.Empty;
                    }
                    this.curLanmeriaUser = tplusDomain[0];
                    this.curToken = tplusDomain[1];
                    this.curEntFlag = tplusDomain[2];

                    string uuid = srv.GetCustomerKey();
                    authenticationCommand = "00" + protocol.Version + "{\"orgid\":\"" + this.curLanmeriaUser + "\",\"token\":\"" + this.curToken + "\",\"domain\":\"" + this.curEntFlag + "\",\"uuid\":\"" + uuid + "\",\"appkey\":\"" + this.curAppKey + "\"}";
                    break;
                default:
                    authenticationCommand = JDPAuthenticationCommandCreator();
                    break;
            }
            return authenticationCommand;
        }

        #region 获取信息
        /// <summary>
        /// Below-normal priority: heartbeats are less urgent than draining received data on
        /// newExecuteFlow.
        /// </summary>
        private void StartNetMonitoring()
        {
            this.monitorThread = new Thread(new ParameterizedThreadStart(Monitoring));
            this.monitorThread.Priority = ThreadPriority.BelowNormal;
            this.monitorThread.IsBackground = true;
            this.monitorThread.Start(null);
        }

        /// <summary>
        /// Fetches the account list for the cached patch version, with the app key returned through
        /// ref, and takes the first entry whose Item1 matches orgid case-insensitively. On a match
        /// it also updates channelId and all current credentials as a side effect. It returns null
        /// when nothing matches or the service throws.
        /// </summary>
        private string[] GetTokenByOrgid(string orgid)
        {
            string[] cred = new string[3];
            bool GetAccountOrgInfoFlag = false;
            string AppKey = string.Empty;
            try
            {
                this.cspSrv = ServiceFactory.getService<ICSPService>();
        
                if (info == null)
                {
                    info = this.compileInfo.GetPatchBuildInfo();
                }
                IList<Tuple<string, string, string>> accountList = this.cspSrv.GetAccountOrgInfo(info.PatchVersion, ref AppKey);
            
                foreach (Tuple<string, string, string> t in accountList)
                {
                    if (System.String.Compare(orgid, t.Item1, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        log.Warn("ReGetEntId:" + t.Item1);
                        this.channelId = t.Item1;
                        this.curEntFlag = t.Item1;
                        this.curToken = t.Item2;
                        this.curAppKey = AppKey;
                        this.curOrgUniqueInfo = t.Item3;
                        cred[0] = t.Item1;
                        cred[1] = t.Item2;
                        cred[2] = t.Item3;
                        GetAccountOrgInfoFlag = true;
                        break;
                    }
                }
              
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
            }
            if (GetAccountOrgInfoFlag)
            {
                return cred;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 获取T+域名相关信息
        /// </summary>
        /// <returns></returns>
        private string[] GetTPlusDomain()
        {
            string[] tplusDomain = new string[3];
            #region  基础代码
            Dictionary<string, string> domianTemp = ServiceFactory.getService<IDomainManager>().GetDomainInfor();
            if (domianTemp != null && domianTemp.Count > 0)
            {
                if (domianTemp.ContainsKey("lanmeriaUserId") && domianTemp.ContainsKey("accessToken")
                     && domianTemp.ContainsKey("domainAll"))
                { //域名注册应该使用这个，去掉ip
                    tplusDomain[0] = domianTemp["lanmeriaUserId"];
                    tplusDomain[1] = domianTemp["accessToken"];
                    tplusDomain[2] = domianTemp["domainAll"];
                }
                else
                {
                    tplusDomain = null;
                }
            }
            #endregion

            return tplusDomain;
        }
        #endregion

        /// <summary>
        /// Runs for the life of the channel. Each pass rebuilds a missing socket, sends a ping and
        /// sleeps one heartbeat when registered, always sleeps one more second, and refreshes
        /// server info about every three minutes. While unregistered it therefore just polls about
        /// once a second.
        /// </summary>
        private void Monitoring(object data)
        {
            while (true)
            {
                try
                {
                    try
                    {
                        if (this.socketClient == null)
                        {
                            lock (TChannel.syncRoot)
                            {
                                this.GenerateChannel(null);
                            }
                        }

                        if (this.registSuccess)
                        {
                            // Clearing the reconnect record after each ping while registered lets
                            // the socket client count reconnect attempts from the last healthy
                            // state.
                            socketClient.ClearReConnectRecord();
                           
                            //发送心跳包
                            log.Warn("send:" + this.protocol.PingCommand);
                            this.socketClient.Send(this.protocol.PingCommandByte);
                            // Heartbeats under 3 seconds are raised to 10 in the shared
                            // configuration, which changes the interval for every channel.
                            if (communicateConfig.Proxy.HeartBeat < 3)
                            {
                                communicateConfig.Proxy.HeartBeat = 10;
                            }
                            Thread.Sleep(1000 * communicateConfig.Proxy.HeartBeat);
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Error(ex.Message);
                        log.Error(ex.StackTrace);
                        log.Error("at Monitoring");

                    }
                    System.Threading.Thread.Sleep(1000);

                    // Convert.ToInt32 rounds the minutes to the nearest whole number, ties to
                    // even. So 2.6 minutes rounds to 3 and triggers a refresh, while 2.5 rounds to
                    // 2 and does not.
                    if (Convert.ToInt32((DateTime.Now - latest).TotalMinutes) >= 3) 
                    {
                        ConfigManager.GetTplusServerInfo(ref communicateConfig);
                        latest = DateTime.Now;
                    }
                }
                catch (Exception ex2)
                {
                    log.Error(ex2.Message);
                    log.Error(ex2.StackTrace);
                }
                
            }
        }

        /// <summary>
        /// Receive callback from TSocketClient. The bytes are handled synchronously on the thread
        /// that raised the event.
        /// </summary>
        private void After_Recived(byte[] data)
        {
            DataAction(data);
        }
        #region 处理数据

        /// <summary>
        /// Classifies one received chunk under the static syncRoot. Registration replies (auth true
        /// or false, pong, match error) change registSuccess and are not queued; empty chunks are
        /// dropped; everything else goes to dataPiple for TransferData.
        /// </summary>
        private void DataAction(object oData)
        {
            try
            {
                lock (syncRoot)
                {
                    string s = string.Empty;
                    byte[] curData = (byte[])oData;

                    log.Warn("DataAction_Recive:" + curData.Length);
                    RecordFirst44Data(curData);

                    if (ShouldLogging(curData))
                    {
                        log.Warn("DataAction_Recive:" + System.Text.Encoding.UTF8.GetString(curData));
                    }
                    else  if (communicateConfig.IsDebug)
                    {
                        s = System.Text.Encoding.UTF8.GetString(curData);
                        log.Warn("DataAction_Recive:" + s);
                    }

                    if (!registSuccess)
                    {
                        // Before registration the reply is matched as text: a marker found
                        // anywhere in the chunk is enough to mark the channel registered.
                        s = System.Text.Encoding.UTF8.GetString(curData);
                        try
                        {
                            // Waits at most 5 ms. On timeout the exception leaves this method's
                            // lock block and is logged by the outer catch, so this chunk is not
                            // queued.
                            rwl.UpgradeToWriterLock(5);

                            if (s.IndexOf(protocol.AuthactionTrue) >= 0 || s.IndexOf(protocol.MatchErrorCommand) >= 0 || s.IndexOf(protocol.PongCommand) >= 0)
                            {
                                this.registSuccess = true;
                            }
                        }
                        catch (Exception)
                        {
                            throw;
                        }
                        finally
                        {
                        //释放读取锁
                            if (rwl.IsReaderLockHeld)
                            {
                                rwl.ReleaseReaderLock();
                            }
                            else if (rwl.IsWriterLockHeld)
                            {
                                rwl.ReleaseWriterLock();
                            }
                        }

                        // An exact-length rejection resends registration and drops the chunk. A
                        // longer chunk that merely contains the rejection text also resends but
                        // carries on, so it may still be queued.
                        if (curData.Length == protocol.AuthactionFalseByte.Length)
                        {
                            // Substring(4) skips the first four characters of the decoded text
                            // before the case-insensitive comparison with the marker.
                            if (System.String.Compare(protocol.AuthactionFalse, System.Text.Encoding.UTF8.GetString(curData).Substring(4), StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                registSuccess = false;
                                new InvokeDelegate(SendAuthenticationCommandAgain).Invoke();
                                return;
                            }
                        }
                        else if (s.IndexOf(protocol.AuthactionFalse) >= 0)
                        {
                            registSuccess = false;
                            new InvokeDelegate(SendAuthenticationCommandAgain).Invoke();
                        }
                    }

                    // Runs whatever the registration state is, so a rejection received after a
                    // successful registration also clears registSuccess and triggers a resend.
                    if (curData.Length == protocol.AuthactionFalseByte.Length && System.String.Compare(protocol.AuthactionFalse, System.Text.Encoding.UTF8.GetString(curData).Substring(4), StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        registSuccess = false;
                        SendAuthenticationCommandAgain();
                        return;
                    }

                    if (curData.Length == 0)
                    {
                        return;
                    }
                    else if (curData.Length == protocol.AuthactionTrueByte.Length)
                    {
                        if (!registSuccess)
                        {
                            if (System.String.Compare(protocol.AuthactionTrue, System.Text.Encoding.UTF8.GetString(curData).Substring(4), StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                registSuccess = true;
                                return;
                            }
                        }
                    }
                    // Both branches set registSuccess and return, so an exact pong reply, which
                    // answers each heartbeat, is never queued as data.
                    if (curData.Length==protocol.PongCommandByte.Length)
                    {
                        if (!registSuccess)
                        {
                            if (ByteEqual(curData, protocol.PongCommandByte))
                            {
                                registSuccess = true;
                                return;
                            }
                        }
                        else
                        {
                            if (ByteEqual(curData, protocol.PongCommandByte))
                            {
                                registSuccess = true;
                                return;
                            }
                        }
                    }
                    if (communicateConfig.IsDebug)
                    {
                        log.Warn("DataAction_RecordMessageId begin");
                        RecordMessageId(curData);
                        RecordFirst44Data(curData); 
                        log.Warn("DataAction_RecordMessageId end");
                    }
                    // Only chunks that passed every check above reach the consumer thread; they
                    // may hold part of a frame or several frames.
                    dataPiple.Put(curData);
                    log.Warn("DataAction_datalength:" + dataPiple.count());

                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
                log.Error(ex.StackTrace);
                log.Error("at DataAction");
            }
        }

        /// <summary>
        /// Decides purely by length: a chunk is logged in full when its length equals the character
        /// or byte length of any of the auth and AUTH-head markers, so a business chunk of the same
        /// length is logged too.
        /// </summary>
        private bool ShouldLogging(byte[] data)
        {
            if (data.Length == protocol.AuthactionFalse.Length
                || data.Length == protocol.AuthactionFalseByte.Length 
                || data.Length == protocol.AuthactionTrue.Length 
                || data.Length == protocol.AuthactionTrueByte.Length 
                || data.Length == protocol.AUTHRegHead.Length
                || data.Length == protocol.AUTHReplyHead.Length)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Compares by length first, then byte by byte; it assumes neither array is null.
        /// </summary>
        private bool ByteEqual(byte[] source, byte[] dest)
        {
            int j = source.Length;
            if (source.Length != dest.Length)
            {
                return false;
            }
            for (int i = 0; i < j; i++)
            {
                if (source[i] != dest[i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Sends the request and the reply on a thread-pool thread, so the consumer thread can keep
        /// reassembling frames. Any failure is logged with the request text, and nothing is sent
        /// back for that request.
        /// </summary>
        private void BeginHttp(byte[] httpPackage)
        {
            if (communicateConfig.IsDebug)
            {
                log.Warn("dataPiple.count :" + dataPiple.count());
                log.Warn("Http:" + Encoding.UTF8.GetString(httpPackage));
            }

            // A new Packing with the current channel type is created for each request and captured
            // by the work item, so concurrent requests do not share a packer.
            Packing packObj = new Packing(this.curChannelType);
            ThreadPool.QueueUserWorkItem(obj=>{
                try
                {
                    // The message id is read before the request and written into the reply by
                    // PackBusinessData, so the relay can pair each response with its request.
                    byte[] messageId = packObj.GetMessageId(httpPackage);

                    if (communicateConfig.IsDebug)
                    {
                        log.Warn("发出Http请求MsgId：" + System.Text.Encoding.Default.GetString(messageId));
                    }
                    byte[] responseData = HttpResponse(httpPackage);
                    byte[] replyBuffer = packObj.PackBusinessData(responseData, messageId);
                    
                    if (communicateConfig.IsDebug)
                    {
                        log.Warn("返回Http请求MsgId：" + System.Text.Encoding.Default.GetString(messageId));
                    }
                    if (communicateConfig.IsDebug)
                    {
                        log.Warn("Send:" + System.Text.Encoding.UTF8.GetString(replyBuffer));
                    }
                    else
                    {
                        log.Warn("Send:" + replyBuffer.Length);
                    } 
                    this.socketClient.Send(replyBuffer);   
                }
                catch (Exception ex)
                {
                    log.Error(ex.Message + "\r\n" + System.Text.Encoding.UTF8.GetString(httpPackage));
                    log.Error(ex.StackTrace);
                }
            }, httpPackage);
        }

        /// <summary>
        /// Strips the first 44 bytes (4 + 4 + 36) and posts the rest to the local server at
        /// NativeHost, at the port kept current by WatchPort. For example, a 144-byte frame sends a
        /// 100-byte body.
        /// </summary>
        private byte[] HttpResponse(byte[] httpPackage)
        {
           
            // A frame shorter than 44 bytes gives a negative size here, and the exception reaches
            // the catch in BeginHttp.
            byte[] worker = new byte[httpPackage.Length - 4 - 4 - 36];
            
            Buffer.BlockCopy(httpPackage,44,worker, 0, worker.Length);

            THttp http = new THttp(this.curEntFlag);

            if (communicateConfig.IsDebug)
            {
                log.Warn("communicateConfig.DomainPort:" + communicateConfig.TPServer.Domain.Port);
            }
            byte[] responsePackage = null;

            try
            {
                responsePackage = http.Request(
                    new THttpConnectionInfo(
                            communicateConfig.TPServer.NativeHost,
                            Convert.ToInt32(communicateConfig.TPServer.Domain.Port),
                            communicateConfig.TPServer.NativeAppName,
                            communicateConfig.IsDebug
                        ),
                    new HttpRequestPackage()
                    {
                        Package = worker
                    },
                    THttp.Method.POST);
            }
            catch (Exception ex)
            {
                log.Error("HttpResponse Error:" + ex.Message);
                log.Error(ex.StackTrace);
            }
            // Null when the request failed; that null is what BeginHttp passes to
            // PackBusinessData.
            return responsePackage;
        }

        private void StartRequest()
        {
            this.newExecuteFlow = new Thread(new ParameterizedThreadStart(TransferData));   //创建新线程

            // Above-normal priority so that draining dataPiple keeps pace with the receive
            // callback.
            this.newExecuteFlow.Priority = ThreadPriority.AboveNormal;
            this.newExecuteFlow.IsBackground = true;
            this.newExecuteFlow.Start(null);
        }

        /// <summary>
        /// True when bytes 4 to 7 equal protocol.HttpHeaderByte. It needs at least 8 bytes; shorter
        /// input makes BlockCopy throw, which callers catch.
        /// </summary>
        private bool CheckBusiType(byte[] data)
        {
            byte[] busiFlag = new byte[4];
            Buffer.BlockCopy(data, 4, busiFlag, 0, 4);
            if (busiFlag[0] == protocol.HttpHeaderByte[0] && busiFlag[1] == protocol.HttpHeaderByte[1] &&
            busiFlag[2] == protocol.HttpHeaderByte[2] && busiFlag[3] == protocol.HttpHeaderByte[3])
            {
                log.Warn("busiFlag:" + System.Text.Encoding.UTF8.GetString(busiFlag));
                return true;
            }

            log.Warn("error busiFlag:" + System.Text.Encoding.UTF8.GetString(busiFlag));
            return false;
        }

        /// <summary>
        /// Consumer loop. It takes one chunk at a time, compares its declared length with its size,
        /// and dispatches. For example, a chunk of 144 bytes whose 4-byte prefix declares 140 is a
        /// complete frame; any other relation goes to LocatePackage to be split or completed.
        /// </summary>
        private void TransferData(object o)
        {
            try
            {
                while (true)
                {
                    try
                    {
                        if (dataPiple.count() > 0)
                        {
                            //第一个包应该是一个数据的完整的包，可能是粘包,拆包.
                            log.Warn("TransferData_dataPiple_count:" + dataPiple.count());

                            #region 递归处理processFirstPack                           
                            byte[] firstPackage = dataPiple.Get();
                            if (firstPackage == null || firstPackage.Length == 0)
                            {
                                string logTemplate = firstPackage == null ? "null 包" : firstPackage.Length.ToString();
                                log.Warn("TransferData_从piple中取出的包错误：" + logTemplate);
                            }
                            else
                            {
                                log.Warn("TransferData_curdatalength：" + firstPackage.Length);
                                log.Warn("TransferData_curdata：" + firstPackage.Length);
                                RecordFirst44Data(firstPackage);

                                int firstNodeLen = oPack.GetRequestLen(firstPackage);
                                // A chunk without the HTTP flag at offset 4 is only logged and
                                // then dropped, since it is not passed on to LocatePackage.
                                if (!CheckBusiType(firstPackage))
                                {
                                    log.Warn("TransferData_请求数据异常：" + firstNodeLen.ToString());
                                    RecordFirst44Data(firstPackage);
                                }
                                else if (firstNodeLen == (firstPackage.Length - 4))
                                {
                                    log.Warn("TransferData_数据长度：" + firstNodeLen.ToString() + "开始WhetherHttpRequest");
                                    if (!WhetherHttpRequest(firstPackage))
                                    {
                                        log.Warn("TransferData_不是http数据包");
                                        RecordFirst44Data(firstPackage);
                                        // A complete frame that is not HTTP reaches the
                                        // exact-length branch of LocatePackage, which logs it and
                                        // returns, so it is dropped as well.
                                        LocatePackage(firstNodeLen, firstPackage);
                                    }
                                    else
                                    {
                                        BeginHttp(firstPackage);
                                    }
                                }
                                else
                                {
                                    log.Warn("TransferData_请求数据长度：" + firstNodeLen.ToString());
                                    log.Warn("TransferData_Data长度：" + firstPackage.Length.ToString());
                                    RecordFirst44Data(firstPackage);
                                    LocatePackage(firstNodeLen, firstPackage);
                                }
                            }
                            #endregion
                        }
                        else
                        {
                            Thread.Sleep(1);
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Error(ex.Message);
                        log.Error(ex.StackTrace);
                        log.Error("at TransferData1");
                    }                    
                    // This 5 ms pause runs after every pass, busy or idle, which limits how fast
                    // frames are dispatched.
                    Thread.Sleep(5);
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
                log.Error(ex.StackTrace);
                log.Error("at TransferData_while");
            }
        }

        /// <summary>
        /// Debug aid: logs the message id only for chunks longer than 40 bytes that carry the HTTP
        /// flag.
        /// </summary>
        private void RecordMessageId(byte[] data)
        {
            if (data.Length > 40)
            {
                byte[] busiFlag = new byte[4];
                Buffer.BlockCopy(data, 4, busiFlag, 0, 4);
                if (busiFlag[0] == protocol.HttpHeaderByte[0] && busiFlag[1] == protocol.HttpHeaderByte[1] &&
                busiFlag[2] == protocol.HttpHeaderByte[2] && busiFlag[3] == protocol.HttpHeaderByte[3])
                {
                    byte[] messageId = oPack.GetMessageId(data);
                    log.Warn("ReciveMsgId:" + System.Text.Encoding.UTF8.GetString(messageId));
                }
                else
                {
                    log.Warn("currentPackage not the firt node");
                }
            }
        }

        /// <summary>
        /// Logs the first 44 bytes as decimal values. A chunk shorter than 44 bytes replaces data44
        /// and fails the length test, so nothing is logged for it. In debug mode any chunk over 12
        /// bytes is also logged as text.
        /// </summary>
        private void RecordFirst44Data(byte[] data)
        {
            byte[] data44 = new byte[44];
            if (data.Length < 44)
            {
                data44 = data;
            }
            else
            {
                Buffer.BlockCopy(data, 0, data44, 0, 44);
            }


            if (data44.Length >= 44)
            {
                StringBuilder sb = new StringBuilder();
                foreach (byte b in data44)
                {
                    sb.Append(b).Append("   ");
                }
                log.Warn("前44位是:" + sb.ToString());
            }

            if (communicateConfig.IsDebug && data.Length > 12)
            {
                log.Warn("当前包的内容是:" + System.Text.Encoding.UTF8.GetString(data));
            }
        }

        //Converts an integer value to a big-endian four-byte array.  
        private byte[] GetBytes(int i)
        {
            // BitConverter.GetBytes(int), which takes an integer as input, 
            //will return a byte array of length four. 
            byte[] int_bytes = BitConverter.GetBytes(i);

            // Reverse the array 
            byte[] ints = new byte[int_bytes.Length];
            // On a little-endian host this puts the most significant byte first; for example 300
            // becomes 00 00 01 2C.
            ints[0] = int_bytes[3];
            ints[1] = int_bytes[2];
            ints[2] = int_bytes[1];
            ints[3] = int_bytes[0];

            return ints;
        }

        /// <summary>
        /// Recursively turns one chunk into whole frames using the declared length firstNodeLen
        /// (payload bytes after the 4-byte prefix). There are three cases: the chunk is exactly one
        /// frame, the chunk is short and more is read from dataPiple, or the chunk is longer and
        /// the surplus is split off and processed again.
        /// </summary>
        private void LocatePackage(int firstNodeLen, byte[] curData)
        {
            MemoryStream ms = null;
            // Null, fewer than 4 bytes or a negative length ends the recursion; it is also how the
            // 1-byte buffer from a failed reassembly gets dropped.
            if (curData == null || curData.Length < 4 || firstNodeLen < 0)
            {
                log.Warn("包长度异常，丢掉：" + firstNodeLen.ToString());
                return;
            }
            if (firstNodeLen == (curData.Length - 4))
            {
                if (oPack.GetRequestLen(curData) == firstNodeLen)
                {
                    if (WhetherHttpRequest(curData))
                    {
                        BeginHttp(curData);
                        return;
                    }
                    else
                    {
                        log.Warn("不是http数据包");
                        RecordFirst44Data(curData);
                        return;
                    }
                }
                else
                {
                    // The given length fits the chunk but the chunk's own prefix disagrees. If the
                    // HTTP flag sits at offset 0, the chunk is treated as a frame without a prefix
                    // and a big-endian length is added. For example, 100 bytes become 104 bytes
                    // starting 00 00 00 64.
                    byte[] busiFlag = new byte[4];
                    Buffer.BlockCopy(curData, 0, busiFlag, 0, 4);
                    if (busiFlag[0] == protocol.HttpHeaderByte[0] && busiFlag[1] == protocol.HttpHeaderByte[1] &&
                    busiFlag[2] == protocol.HttpHeaderByte[2] && busiFlag[3] == protocol.HttpHeaderByte[3])
                    {
                        byte[] newBytes = new byte[curData.Length + 4];
                        Buffer.BlockCopy(GetBytes(curData.Length), 0, newBytes, 0, 4);
                        Buffer.BlockCopy(curData, 0, newBytes, 4, curData.Length);
                        if (WhetherHttpRequest(newBytes))
                        {
                            BeginHttp(newBytes);
                        }
                        else
                        {
                            log.Warn("不是http数据包");
                            RecordFirst44Data(curData);
                        }
                        newBytes = null;
                        curData = null;
                        return;
                    }
                    else
                    {
                        // Neither a prefixed nor an unprefixed HTTP frame: the chunk is discarded.
                        log.Warn("数据出现断包了，丢掉，从来");
                        return;
                    }
                }
            }
            else if (firstNodeLen > (curData.Length - 4))
            {
                // Short frame: curLen counts payload bytes gathered so far. For example, a
                // declared 200 with a 104-byte first chunk starts at curLen 100; a next chunk of
                // 100 bytes reaches 200 and the loop ends.
                int curLen = curData.Length - 4;
                int curPackLen = curData.Length - 4;

                ms = new MemoryStream();
                byte[] ee;
                try
                {
                    ms.Write(curData, 0, curData.Length);
                    int timeOut = 0;
                    log.Warn("不足一个包 总长度：" + firstNodeLen.ToString());
                    log.Warn("不足一个包 当前长度：" + curLen.ToString());
                    while (curLen < firstNodeLen)
                    {
                        byte[] remainData = dataPiple.Get();
                        if (remainData == null || remainData.Length == 0)
                        {
                        }
                        else
                        {
                            // A piece that carries its own HTTP flag starts a new frame. The
                            // partial frame collected so far is sent as it is, and the new piece
                            // is processed on its own.
                            if (remainData.Length >= 8 && CheckBusiType(remainData))
                            {
                                byte[] messageBuffer = ms.ToArray();
                                BeginHttp(messageBuffer);

                                int reLen = oPack.GetRequestLen(remainData);
                                LocatePackage(reLen, remainData);
                                return;
                            }

                            curPackLen = remainData.Length;
                            ms.Write(remainData, 0, curPackLen);
                            curLen = curLen + curPackLen;
                            timeOut = 0;
                        }
                        Thread.Sleep(10);
                        //超时约60秒
                        if (timeOut > 6000)
                        {
                            timeOut = 0;
                            byte[] messageBuffer = ms.ToArray();
                            BeginHttp(messageBuffer);
                            return;
                        }
                        log.Warn("不足一个包 当前长度：" + curLen.ToString());
                        timeOut++;
                    }
                    log.Warn("不足一个包 最后长度：" + curLen.ToString());
                    ee = ms.ToArray();
                }
                catch (Exception)
                {
                    ee = new byte[1];
                }
                finally
                {
                    ms.Close();
                    ms.Dispose();
                }
                // Runs again on the joined buffer. An exact fit goes through the first branch;
                // overshoot (for example 254 bytes for a declared 200) goes through the splitting
                // branch.
                LocatePackage(firstNodeLen, ee);
                return;
            }
            else
            {
                try
                {
                    log.Warn("occure the past package as inner ;need length:" + firstNodeLen);
                    log.Warn("occure the past package as inner ;current length (contain len):" + curData.Length);
                    // Long chunk: the first firstNodeLen + 4 bytes are one full frame, and the
                    // rest starts the next one. For example, 210 bytes with a declared 200 give a
                    // 204-byte frame and a 6-byte remainder.
                    byte[] firstBuffer = new byte[firstNodeLen + 4];
                    Buffer.BlockCopy(curData, 0, firstBuffer, 0, firstBuffer.Length);
                    if (WhetherHttpRequest(firstBuffer))
                    {
                        BeginHttp(firstBuffer);
                    }
                    else
                    {
                        log.Warn("不是http数据包");
                        RecordFirst44Data(curData);
                    }

                    byte[] remainBuffer = new byte[curData.Length - firstBuffer.Length];
                    Buffer.BlockCopy(curData, firstBuffer.Length, remainBuffer, 0, remainBuffer.Length);
                    log.Warn("remain data Info:");
                    RecordFirst44Data(remainBuffer);

                    int len = remainBuffer.Length;
                    byte[] outerBuffer;
                    // Fewer than 4 remaining bytes cannot hold a length prefix, so more pieces are
                    // read from dataPiple until at least 4 bytes are gathered; this wait has no
                    // time limit.
                    if (len < 4)
                    {
                        ms = new MemoryStream();
                        try
                        {
                            while (len < 4)
                            {
                                byte[] inBuffer = dataPiple.Get();
                                if (inBuffer == null || inBuffer.Length == 0)
                                {
                                    Thread.Sleep(10);
                                    continue;
                                }
                                byte[] twiceData = new byte[remainBuffer.Length + inBuffer.Length];
                                Buffer.BlockCopy(remainBuffer, 0, twiceData, 0, remainBuffer.Length);
                                Buffer.BlockCopy(inBuffer, 0, twiceData, remainBuffer.Length, inBuffer.Length);
                                len = len + inBuffer.Length;
                                ms.Write(twiceData, 0, twiceData.Length);
                                // The leftover bytes are merged only with the first new piece;
                                // after that remainBuffer is empty, so later pieces are appended
                                // alone.
                                remainBuffer = new byte[0];
                            }
                            outerBuffer = ms.ToArray();
                        }
                        catch (Exception ex)
                        {
                            outerBuffer = new byte[4];
                            throw ex;
                        }
                        finally
                        {
                            ms.Close();
                            ms.Dispose();
                        }
                    }
                    else
                    {
                        outerBuffer = remainBuffer;
                    }

                    // The next frame's declared length is read from the remainder, and the
                    // recursion repeats until no bytes are left over.
                    int r = oPack.GetRequestLen(outerBuffer);
                    LocatePackage(r, outerBuffer);
                }
                catch (Exception ex)
                {
                    log.Error("包内粘包异常：" + ex.Message);
                    log.Error("包内粘包异常：" + ex.StackTrace);
                }

            }
        }

        /// <summary>
        /// True when the buffer has at least 8 bytes and the HTTP flag at offset 4. On a false
        /// result it may also set registSuccess, if the buffer is an exact auth-true or pong reply
        /// while unregistered.
        /// </summary>
        private bool WhetherHttpRequest(byte[] data)
        {
            try
            {
                if (data.Length < 8) //入站请求的格式最小是8
                {
                    return false;
                }

                byte[] busiFlag = new byte[4];
                Buffer.BlockCopy(data, 4, busiFlag, 0, 4);
                log.Warn("busiFlag:" + System.Text.Encoding.UTF8.GetString(busiFlag));
                if (busiFlag[0] == protocol.HttpHeaderByte[0] && busiFlag[1] == protocol.HttpHeaderByte[1] &&
                busiFlag[2] == protocol.HttpHeaderByte[2] && busiFlag[3] == protocol.HttpHeaderByte[3])
                {
                    return true;
                }
                else
                {
                    if (data.Length == protocol.AuthactionTrueByte.Length)
                    {
                        if (!registSuccess)
                        {
                            if (System.String.Compare(protocol.AuthactionTrue, System.Text.Encoding.UTF8.GetString(data).Substring(4), StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                registSuccess = true;
                            }
                        }
                    }
                    if (data.Length == protocol.PongCommandByte.Length)
                    {
                        if (!registSuccess)
                        {
                            if (ByteEqual(data, protocol.PongCommandByte))
                            {
                                registSuccess = true;
                            }
                        }
                    }
                    return false;
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
                log.Error(ex.StackTrace);
            }
            return false;
        }

        #endregion
        #endregion
    
        #region 关闭通道
        /// <summary>
        /// Stops the channel threads and the socket; the static timer and shared configuration stay
        /// as they are for other instances.
        /// </summary>
        public void Close()
        {
            this.OnClose();
            this.CloseChannel();
        }

        private void OnClose()
        {
        }

        private void CloseChannel()
        {

            try
            {
                if (newExecuteFlow != null)
                {
                    // Each thread gets a short grace period before Abort: 1000 ms for the consumer
                    // and builder threads, 100 ms for the monitor.
                    this.newExecuteFlow.Join(1000);
                    this.newExecuteFlow.Abort();
                }
                if (this.channelThread != null)
                {
                    this.channelThread.Join(1000);
                    this.channelThread.Abort();
                }
                if (this.socketClient != null)
                {
                    // socketClient is disposed but keeps its reference, so Opened reports what the
                    // disposed client returns.
                    this.socketClient.Dispose();
                }
                if (this.monitorThread != null)
                {
                    this.monitorThread.Join(100);
                    this.monitorThread.Abort();
                }

                // The queue is disposed only when it still holds data.
                if (dataPiple != null && dataPiple.count() > 0)
                {
                    dataPiple.DisPose();
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
                log.Error(ex.StackTrace);
                log.Error("at CloseChannel");
            }
        }

        /// <summary>
        /// Invoke on this delegate runs SendAuthenticationCommandAgain synchronously on the calling
        /// thread.
        /// </summary>
        private delegate void InvokeDelegate();

        #endregion

        #region 通道当前属性信息
        /// <summary>
        /// Reports only whether the socket is connected; a connected channel may still be
        /// unregistered.
        /// </summary>
        public bool Opened()
        {
            if (this.socketClient != null)
            {
                return this.socketClient.Connected;
            }
            return false;
        }

        /// <summary>
        /// 刷新配置信息
        /// </summary>
        public void RefreshConfig()
        {
            ConfigManager.GetTplusServerInfo(ref communicateConfig);
        }
        #endregion
    }
}
