using System;
using System.Collections.Generic;
using System.IO;

namespace Logger.Controller {
  /// <summary>
  /// The lines of one logging run, kept as one XML document.
  /// </summary>
  public class ResultList {
    private List<String> results = new List<String>();
    private bool listening;

    /// <summary>
    /// Gets the file the results are saved to unless the user picks another.
    /// </summary>
    public String FileName {
      get { return Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.Personal ), "LoggerResults.xml" ); }
    }

    public void StartListeningForResults() {
      lock( this.results ) {
        this.results.Add( "<data>" );
        this.listening = true;
      }
      MessageListener.LinesLogged += this.AddLines;
    }

    public void StopListeningForResults() {
      MessageListener.LinesLogged -= this.AddLines;
      lock( this.results ) {
        if( this.listening )
          this.results.Add( "</data>" );
        this.listening = false;
      }
    }

    public String[] GetRecentResults() {
      lock( this.results ) {
        return this.results.ToArray();
      }
    }

    public void SaveAs(String fileName) {
      File.WriteAllLines( fileName, this.GetRecentResults() );
    }

    private void AddLines(String[] lines) {
      lock( this.results ) {
        if( this.listening )
          this.results.AddRange( lines );
      }
    }
  }
}
