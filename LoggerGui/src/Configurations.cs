/*
 * Keeps the recent-program list, the start arguments and the filters in user-scoped settings,
 * saving after each change. Filters are stored as their profiler text and parsed back on every
 * read, so each read of Filters builds new Filter objects.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using Logger.Common;

namespace Logger.Gui {
  /// <summary>
  /// The user's choices, kept between runs of the program as user settings.
  /// </summary>
  public static class Configurations {
    private const int MaximumRecentApplications = 10;
    private static Settings settings = new Settings();

    /// <summary>
    /// Gets the programs run last, the newest first.
    /// </summary>
    public static String[] RecentApplicationList {
      // A setting that was never saved reads as null, so an empty array is returned instead.
      get { return settings.RecentApplications ?? new String[0]; }
    }

    public static void SetRecentUsedApplication(String application) {
      if( String.IsNullOrEmpty( application ) )
        return;
      List<String> list = new List<String>( RecentApplicationList );
      // Remove and then Insert move a repeated path to the front instead of listing it twice.
      // Matching is case-sensitive.
      list.Remove( application );
      list.Insert( 0, application );
      // Example: with 10 entries plus a new one, Count is 11 and RemoveRange(10, 1) drops the
      // oldest.
      if( list.Count > MaximumRecentApplications )
        list.RemoveRange( MaximumRecentApplications, list.Count - MaximumRecentApplications );
      settings.RecentApplications = list.ToArray();
      settings.Save();
    }

    public static void ClearRecentUsedApplicationList() {
      settings.RecentApplications = new String[0];
      settings.Save();
    }

    /// <summary>
    /// Gets or sets the arguments the program is started with.
    /// </summary>
    public static String Arguments {
      get { return settings.Arguments ?? ""; }
      set {
        settings.Arguments = value;
        settings.Save();
      }
    }

    public static Filter[] Filters {
      get {
        List<Filter> filters = new List<Filter>();
        // Names that contain bars survive the round trip, because CreateFromProfilerFilterText
        // takes the three enums from the end.
        foreach( String text in settings.Filters ?? new String[0] )
          filters.Add( Filter.CreateFromProfilerFilterText( text ) );
        return filters.ToArray();
      }
      set {
        List<String> texts = new List<String>();
        foreach( Filter filter in value )
          texts.Add( filter.ProfilerFilterText );
        settings.Filters = texts.ToArray();
        settings.Save();
      }
    }

    private class Settings : ApplicationSettingsBase {
      [UserScopedSetting]
      public String[] RecentApplications {
        get { return (String[])this["RecentApplications"]; }
        set { this["RecentApplications"] = value; }
      }
      [UserScopedSetting]
      public String Arguments {
        get { return (String)this["Arguments"]; }
        set { this["Arguments"] = value; }
      }
      [UserScopedSetting]
      public String[] Filters {
        get { return (String[])this["Filters"]; }
        set { this["Filters"] = value; }
      }
    }
  }
}
