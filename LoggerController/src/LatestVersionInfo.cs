using System;
using System.Configuration;
using System.Xml;

namespace Logger.Controller {
  /// <summary>
  /// The newest released version, as the update site tells it.
  /// </summary>
  public class LatestVersionInfo {
    private Version version;
    private String updateUrl;

    public LatestVersionInfo(String version, String updateUrl) {
      this.version = new Version( version );
      this.updateUrl = updateUrl;
    }

    public Version Version {
      get { return this.version; }
    }
    public String UpdateUrl {
      get { return this.updateUrl; }
    }

    public bool IsUpdateNeeded(Version currentVersion) {
      return this.version > currentVersion;
    }

    public bool IsUpdateNeeded() {
      return this.IsUpdateNeeded( typeof(LatestVersionInfo).Assembly.GetName().Version );
    }

    /// <summary>
    /// Reads the version file at the appSetting LatestVersionUrl; a relative address is taken from
    /// the program's folder.
    /// </summary>
    public static LatestVersionInfo Find() {
      Uri address = new Uri( new Uri( AppDomain.CurrentDomain.BaseDirectory ), ConfigurationManager.AppSettings["LatestVersionUrl"] );
      XmlDocument document = new XmlDocument();
      document.Load( address.AbsoluteUri );
      return new LatestVersionInfo( document.SelectSingleNode( "/LatestVersion/Version" ).InnerText, document.SelectSingleNode( "/LatestVersion/UpdateUrl" ).InnerText );
    }
  }
}
