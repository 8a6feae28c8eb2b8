using System;

namespace Logger.Common {
  public enum FilterOnType { Path = 0, Name = 1 }
  public enum FilterMatchType { ExactMatch = 0, Regex = 1 }
  public enum FilterInclusionType { Deny = 0, Allow = 1 }

  /// <summary>
  /// Decides whether the profiler instruments the methods that match it.
  /// </summary>
  public class Filter {
    private String name;
    private FilterOnType filterOnType;
    private FilterMatchType filterMatchType;
    private FilterInclusionType filterInclusionType;

    public Filter(String name, FilterOnType filterOnType, FilterMatchType filterMatchType, FilterInclusionType filterInclusionType) {
      this.name = name;
      this.filterOnType = filterOnType;
      this.filterMatchType = filterMatchType;
      this.filterInclusionType = filterInclusionType;
    }

    public String Name {
      get { return this.name; }
    }
    public FilterOnType FilterOnType {
      get { return this.filterOnType; }
    }
    public FilterMatchType FilterMatchType {
      get { return this.filterMatchType; }
    }
    public FilterInclusionType FilterInclusionType {
      get { return this.filterInclusionType; }
    }

    /// <summary>
    /// Gets the filter as the profiler reads it: name|on|match|inclusion, the enums as numbers.
    /// </summary>
    public String ProfilerFilterText {
      get { return this.name + "|" + (int)this.filterOnType + "|" + (int)this.filterMatchType + "|" + (int)this.filterInclusionType; }
    }

    public static Filter CreateFromProfilerFilterText(String text) {
      // The last three fields are the enums, so the name (a regex) may hold bars itself.
      String[] parts = text.Split('|');
      int n = parts.Length;
      return new Filter(String.Join("|", parts, 0, n - 3), (FilterOnType)int.Parse(parts[n - 3]), (FilterMatchType)int.Parse(parts[n - 2]), (FilterInclusionType)int.Parse(parts[n - 1]));
    }
  }
}
