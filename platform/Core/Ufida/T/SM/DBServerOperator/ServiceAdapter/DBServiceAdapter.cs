/*
 * Connects the DB config tool to the DB server agent over .NET Remoting TCP. On the agent's side,
 * DBServerHost.Start opens a server channel on the loopback address and publishes
 * DBOperatorService as a single-call object. On the client side, DBServiceAdapter builds a proxy
 * to that port and URI on the given host. Both sides read the port from the DBServerPort setting,
 * so they must agree on it.
 */
using System;
using System.Collections;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using Ufida.T.Platform;
using Ufida.T.SM.DBServerOperator.Interface;

namespace Ufida.T.SM.DBServerOperator.ServiceAdapter
{
    /// <summary>The DB config tool's client of the DB server agent on a host (035's DBOperatorService, published by DBServerHost).</summary>
    public class DBServiceAdapter
    {
        private readonly IDBServerOperator service;

        public DBServiceAdapter(string host)
        {
            lock (typeof(DBServiceAdapter))
            {
                // The type lock plus the null check keep concurrent constructors from registering
                // the client channel named "tcp" twice, which Remoting refuses with an exception.
                if (ChannelServices.GetChannel("tcp") == null) ChannelServices.RegisterChannel(new TcpClientChannel(), false);
            }
            // Only the part before a backslash is used as the host, so "server\SQLEXPRESS"
            // connects to "server".
            service = (IDBServerOperator)Activator.GetObject(typeof(IDBServerOperator), "tcp://" + host.Split('\\')[0] + ":" + DBServerHost.Port + "/" + DBServerHost.ObjectUri);
        }

        public string GetDataDirectory()
        {
            // The local machine name is passed as the caller's idNumber.
            return service.GetDataDirectory(Environment.MachineName);
        }

        public bool CheckNetConnection(string server)
        {
            return service.CheckNetWork(Environment.MachineName, server);
        }
    }

    /// <summary>Publishes the DB server agent over .NET Remoting: tcp://127.0.0.1:&lt;setting DBServerPort, 8099&gt;/DBOperatorService.</summary>
    public static class DBServerHost
    {
        public const string ObjectUri = "DBOperatorService";

        /// <summary>
        /// An absent setting gives 8099; a non-numeric value throws FormatException on every read.
        /// </summary>
        public static int Port { get { return int.Parse(Settings.Get("DBServerPort", "8099")); } }

        public static void Start()
        {
            ChannelServices.RegisterChannel(new TcpServerChannel(new Hashtable { { "name", "tcp-server" }, { "port", Port }, { "bindTo", "127.0.0.1" } }, null), false);
            RemotingConfiguration.RegisterWellKnownServiceType(new WellKnownServiceTypeEntry("Ufida.T.SM.DBServerOperator.Service.DBOperatorService",
                "Ufida.T.SM.DBServerOperator.Service", ObjectUri, WellKnownObjectMode.SingleCall));
        }
    }
}
