/*
 * A static sample program whose methods cover the shapes the instrumentation must rewrite: tiny
 * and fat headers, nested try/catch/finally, rethrow, arrays of several ranks, generics, params,
 * switch, several exits and branches that lengthen. Main calls each once with fixed arguments and
 * catches the exceptions that escape, except the last one.
 */
using System;
using System.Collections.Generic;

namespace TestApplication {
  /// <summary>
  /// The sample program the tests profile: each method exercises what its name says, and Main
  /// calls them in the order the tests expect their calls.
  /// </summary>
  public static class Program {
    public static void Main(String[] args) {
      SimpleSmallHeaderTest();
      SimpleFatHeaderTest();
      try {
        // The method rethrows, so its exception reaches Main and is caught here.
        SimpleTryCatchTest();
      } catch( InvalidOperationException ) {
      }
      ComplexTryCatchTest();
      MultipleFormatTryCatchTest();
      ConvertedTryCatchTest();
      SmallHeaderThatWillBecomeAFatHeader();
      SimpleArray( new String[] { "a" }, 1.5m );
      ArrayOfArrays( new int[][] { new int[] { 1 } }, "b" );
      MultiArray( new int[1, 1], new String[1, 1, 1], true, 2 );
      GenericList( new List<Guid>(), null );
      GenericDictionary( new Dictionary<String, int>(), 1, DateTime.Now );
      // Type arguments are explicit because T1 cannot be inferred from the argument.
      GenericReturn<int, String>( 1 );
      Delegate( null, "c" );
      CallWithParams( 1, "d", "e" );
      Switch( 2 );
      try {
        SimpleThrow();
      } catch( InvalidOperationException ) {
      }
      OptionalThrow( false );
      MultipleReturns( true );
      ConvertBranches( true );
      // Its exception is left unhandled, so Main never returns.
      NestedConvertedReverseBranches( 3, true );
    }

    public static void SimpleSmallHeaderTest() {
      GC.KeepAlive( "small" );
    }

    public static String SimpleFatHeaderTest() {
      // The local variables need a fat header, since tiny headers allow none.
      String text = "fat";
      for( int i = 0; i < 3; i++ )
        text += i;
      return text;
    }

    public static void SimpleTryCatchTest() {
      try {
        throw new InvalidOperationException( "simple" );
      } catch( InvalidOperationException ) {
        // Produces a rethrow instruction, logged as RETHROW.
        throw;
      }
    }

    public static void ComplexTryCatchTest() {
      int value = 0;
      try {
        try {
          value = 1;
          // value goes to 1, the finally makes it 2, and the catch adds "complex".Length, 7, for
          // 9.
          throw new ArgumentException( "complex" );
        } finally {
          value++;
        }
      } catch( ArgumentException e ) {
        value += e.Message.Length;
      }
      GC.KeepAlive( value );
    }

    public static void MultipleFormatTryCatchTest() {
      try {
        // FormatException does not derive from ArgumentException, so the second handler takes it
        // and the catch-all is never reached.
        throw new FormatException( "format" );
      } catch( ArgumentException ) {
      } catch( FormatException ) {
      } catch {
      }
    }

    public static void ConvertedTryCatchTest() {
      try {
        try {
          throw new InvalidOperationException( "inner" );
        } catch( InvalidOperationException e ) {
          // The outer handler catches the new exception, so the method returns normally.
          throw new ApplicationException( "outer", e );
        }
      } catch( ApplicationException ) {
      }
    }

    public static void SmallHeaderThatWillBecomeAFatHeader() {
      // A tiny header allows under 64 bytes of code. The inserted calls push this body past that.
      GC.KeepAlive( String.Concat( "a", "b", "c", "d" ) );
      GC.KeepAlive( String.Concat( "e", "f" ) );
    }

    public static void SimpleArray(String[] values, Decimal amount) {
      GC.KeepAlive( values[0] + amount );
    }

    public static void ArrayOfArrays(int[][] values, String name) {
      GC.KeepAlive( name + values[0][0] );
    }

    public static int MultiArray(int[,] grid, String[,,] cube, bool useGrid, int offset) {
      // Main passes true and offset 2, so the result is 0 + 2 = 2.
      return useGrid ? grid[0, 0] + offset : cube.Length;
    }

    public static void GenericList(List<Guid> list, Object item) {
      list.Add( Guid.NewGuid() );
    }

    public static Dictionary<DateTime, double> GenericDictionary(Dictionary<String, int> counts, int count, DateTime time) {
      Dictionary<DateTime, double> result = new Dictionary<DateTime, double>();
      // Main passes count 1 and an empty dictionary, so 1.0 is stored under the time.
      result[time] = count + counts.Count;
      return result;
    }

    public static T1 GenericReturn<T0, T1>(T0 value) {
      return default(T1);
    }

    public static String Delegate(EventHandler handler, String text) {
      if( handler != null )
        handler( null, EventArgs.Empty );
      return text;
    }

    public static void CallWithParams(int index, params String[] values) {
      // Main passes index 1 with "d" and "e", so "e" is kept.
      GC.KeepAlive( values[index] );
    }

    public static void Switch(int value) {
      String text;
      switch( value ) {
        case 0: text = "zero"; break;
        case 1: text = "one"; break;
        case 2: text = "two"; break;
        // Main passes 2, so text becomes "two".
        default: text = "many"; break;
      }
      GC.KeepAlive( text );
    }

    public static void SimpleThrow() {
      throw new InvalidOperationException( "simple throw" );
    }

    public static void OptionalThrow(bool throwIt) {
      if( throwIt )
        throw new InvalidOperationException( "optional throw" );
    }

    public static String MultipleReturns(bool first) {
      // Main passes true, so the first return is taken.
      if( first )
        return "first";
      return "second";
    }

    /// <summary>
    /// The short branch over the block goes out of range once the throws inside it grow.
    /// </summary>
    public static void ConvertBranches(bool grow) {
      // The text goes "abcd", "abcdefg" (7 chars), "abcdefghij" (10), so neither throw ever runs;
      // they only lengthen the code.
      if( grow ) {
        String text = String.Concat( "a", "b", "c", "d" );
        text = String.Concat( text, "e", "f", "g" );
        if( text.Length > 100 )
          throw new InvalidOperationException( text );
        text = String.Concat( text, "h", "i", "j" );
        if( text.Length > 200 )
          throw new InvalidOperationException( text );
        GC.KeepAlive( text );
      }
    }

    /// <summary>
    /// The backward short branches of both loops go out of range once the throws inside grow.
    /// </summary>
    public static void NestedConvertedReverseBranches(int count, bool throwAtEnd) {
      for( int i = 0; i < count; i++ ) {
        for( int j = 0; j < count; j++ ) {
          String text = String.Concat( "a", i.ToString(), "b", j.ToString() );
          // For count 3 the limit is 127, and texts like "a2b2" have 4 chars, so this throw never
          // runs.
          if( text.Length > 100 + count * count * count )
            throw new InvalidOperationException( text );
          // For count 3 this throws on the ninth pass, where i and j are both 2.
          if( throwAtEnd && i == count - 1 && j == count - 1 )
            throw new InvalidOperationException( "nested" );
        }
      }
    }
  }
}
