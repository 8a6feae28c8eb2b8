using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using Logger.Common;

namespace Logger.Controller {
  /// <summary>
  /// Receives the lines a profiled program sends and hands them to every listening ResultList.
  /// </summary>
  public class MessageListener : MarshalByRefObject, IMessageLogger {
    internal static event Action<String[]> LinesLogged;
    private static int port;
    private static Object locker = new Object();

    /// <summary>
    /// Gets the port the listener is served on; it is served on first use, once per process.
    /// </summary>
    public static int Port {
      get {
        lock( locker ) {
          if( port == 0 ) {
            Hashtable properties = new Hashtable();
            properties["port"] = 0;
            properties["bindTo"] = "127.0.0.1";
            TcpChannel channel = new TcpChannel( properties, null, null );
            ChannelServices.RegisterChannel( channel, false );
            RemotingConfiguration.RegisterWellKnownServiceType( typeof(MessageListener), "MessageManager.rem", WellKnownObjectMode.Singleton );
            port = new Uri( ((ChannelDataStore)channel.ChannelData).ChannelUris[0] ).Port;
          }
          return port;
        }
      }
    }

    public void LogMessage(String log) {
      List<String> lines = new List<String>( log.Split( new String[] { "\r\n", "\n" }, StringSplitOptions.None ) );
      if( lines[lines.Count - 1].Length == 0 )
        lines.RemoveAt( lines.Count - 1 );
      Action<String[]> handler = LinesLogged;
      if( handler != null )
        handler( lines.ToArray() );
    }

    /// <summary>
    /// The served singleton lives as long as the process.
    /// </summary>
    public override Object InitializeLifetimeService() {
      return null;
    }
  }
}
