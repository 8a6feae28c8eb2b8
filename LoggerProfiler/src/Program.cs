/*
 * Reads filters and an optional signature log path from environment variables, then loads the
 * target program through Load. Load rewrites each method body the filters allow with Mono.Cecil so
 * it calls Logger.Core.Logger.Log on entry and before every ret, throw and rethrow, then loads the
 * result from memory. An AssemblyResolve handler sends dependencies found beside the program
 * through the same Load, so they are instrumented too. The loaded dictionary ensures each file is
 * rewritten at most once. Finally the entry point runs with the remaining arguments, and an
 * exception from it gives exit code 1.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security;
using System.Text.RegularExpressions;
using Logger.Common;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Mono.Cecil.Rocks;

namespace Logger.Profiler {
  /// <summary>
  /// Runs a program with a call to Logger.Core.Logger.Log at each method's entry, return and
  /// throw: LoggerProfiler.exe program [arguments...].
  /// </summary>
  public static class Program {
    /// <summary>
    /// Indexed by Cecil's MetadataType, which follows the metadata element type codes: void is 1,
    /// Int32 is 8 and String is 14. Slot 0 has no type.
    /// </summary>
    private static readonly String[] primitiveNames = { null, "void", "bool", "char", "int8", "uint8", "int16", "uint16", "int32", "uint32", "int64", "uint64", "float32", "float64", "String" };
    private static List<Filter> filters = new List<Filter>();
    private static StreamWriter signatureLog;
    private static Dictionary<String, Assembly> loaded = new Dictionary<String, Assembly>();

    public static int Main(String[] args) {
      // Each non-empty line is one filter, with either CRLF or LF between lines.
      String filterText = Environment.GetEnvironmentVariable( "BeaconProfilerFilters" );
      if( filterText != null ) {
        foreach( String line in filterText.Split( new String[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries ) )
          filters.Add( Filter.CreateFromProfilerFilterText( line ) );
      }
      String logFile = Environment.GetEnvironmentVariable( "BeaconProfilerLog" );
      if( !String.IsNullOrEmpty( logFile ) ) {
        signatureLog = new StreamWriter( logFile );
        // Each signature reaches the file as soon as it is written.
        signatureLog.AutoFlush = true;
      }

      // args[0] must be present. The full path makes the key in loaded and the resolver's folder
      // independent of the current directory.
      String program = Path.GetFullPath( args[0] );
      AppDomain.CurrentDomain.AssemblyResolve += delegate(Object sender, ResolveEventArgs e) {
        // Only the simple name is kept, so a request for "Foo, Version=..." looks for Foo.dll,
        // then Foo.exe, in the program's folder. Null lets the load fail as usual.
        String name = Path.Combine( Path.GetDirectoryName( program ), new AssemblyName( e.Name ).Name );
        foreach( String file in new String[] { name + ".dll", name + ".exe" } ) {
          if( File.Exists( file ) )
            return Load( file );
        }
        return null;
      };

      MethodInfo entryPoint = Load( program ).EntryPoint;
      String[] programArgs = new String[args.Length - 1];
      Array.Copy( args, 1, programArgs, 0, programArgs.Length );
      try {
        // A parameterless entry point gets null. Main(String[]) gets the remaining arguments
        // wrapped as its single argument.
        entryPoint.Invoke( null, entryPoint.GetParameters().Length == 0 ? null : new Object[] { programArgs } );
      } catch( TargetInvocationException e ) {
        // LoggerCore's queue sends what was logged before the process ends.
        Console.Error.WriteLine( e.InnerException );
        // The wrapper hides the program's own exception, so the inner one is printed.
        return 1;
      }
      return 0;
    }

    /// <summary>
    /// Instruments the assembly file and loads it from memory, once per file.
    /// </summary>
    private static Assembly Load(String file) {
      // AssemblyResolve may fire on any thread, so the check and the insertion share one lock.
      lock( loaded ) {
        if( !loaded.ContainsKey( file ) ) {
          DefaultAssemblyResolver resolver = new DefaultAssemblyResolver();
          // Lets Cecil resolve types that the file references from assemblies beside it.
          resolver.AddSearchDirectory( Path.GetDirectoryName( file ) );
          ReaderParameters parameters = new ReaderParameters();
          parameters.AssemblyResolver = resolver;
          using( ModuleDefinition module = ModuleDefinition.ReadModule( file, parameters ) ) {
            // Importing gives the inserted calls a reference valid inside this module.
            MethodReference log = module.ImportReference( typeof(Logger.Core.Logger).GetMethod( "Log" ) );
            // GetTypes also walks nested types. Abstract and extern methods have no body and are
            // skipped.
            foreach( TypeDefinition type in module.GetTypes() ) {
              foreach( MethodDefinition method in type.Methods ) {
                // The name tested is the type's full name, a dot and the method name, e.g.
                // TestApplication.Program.GenericList.
                if( method.HasBody && IsAllowed( file, type.FullName + "." + method.Name ) )
                  Instrument( method, log );
              }
            }
            MemoryStream stream = new MemoryStream();
            module.Write( stream );
            // Loading the rewritten bytes, not the file, is what makes the instrumented code run.
            loaded[file] = Assembly.Load( stream.ToArray() );
          }
        }
        return loaded[file];
      }
    }

    /// <summary>
    /// The first filter that matches decides; a method that none matches is instrumented.
    /// </summary>
    private static bool IsAllowed(String path, String name) {
      foreach( Filter filter in filters ) {
        String text = filter.FilterOnType == FilterOnType.Path ? path : name;
        // A Regex matches anywhere unless anchored: \.Generic(List|Dictionary)$ matches
        // TestApplication.Program.GenericDictionary. ExactMatch compares the whole text,
        // case-sensitively.
        bool matches = filter.FilterMatchType == FilterMatchType.Regex ? Regex.IsMatch( text, filter.Name ) : text == filter.Name;
        if( matches )
          return filter.FilterInclusionType == FilterInclusionType.Allow;
      }
      // With no filters, every method is instrumented.
      return true;
    }

    private static void Instrument(MethodDefinition method, MethodReference log) {
      String signature = Signature( method );
      if( signatureLog != null )
        signatureLog.WriteLine( signature );

      Mono.Cecil.Cil.MethodBody body = method.Body;
      // Long branch forms keep the inserted instructions from pushing a short branch out of range.
      // OptimizeMacros shrinks them back where they fit.
      body.SimplifyMacros();
      ILProcessor il = body.GetILProcessor();
      // Exits are gathered first because the next loop inserts into the collection.
      List<Instruction> exits = new List<Instruction>();
      foreach( Instruction instruction in body.Instructions ) {
        if( instruction.OpCode == OpCodes.Ret || instruction.OpCode == OpCodes.Throw || instruction.OpCode == OpCodes.Rethrow )
          exits.Add( instruction );
      }
      foreach( Instruction exit in exits ) {
        // The exit itself becomes the first instruction of the call, so branches and exception
        // blocks that start or end on it keep the call with it.
        String type = exit.OpCode == OpCodes.Ret ? "RET" : exit.OpCode == OpCodes.Throw ? "THROW" : "RETHROW";
        // The three inserts go right after the exit in reverse order. That yields exit, ldnull,
        // call Log, copy of the exit opcode. The exit then turns into ldstr, so Log receives the
        // text and null before the real ret or throw.
        il.InsertAfter( exit, il.Create( exit.OpCode ) );
        il.InsertAfter( exit, il.Create( OpCodes.Call, log ) );
        il.InsertAfter( exit, il.Create( OpCodes.Ldnull ) );
        exit.OpCode = OpCodes.Ldstr;
        exit.Operand = LogText( signature, type );
      }
      // Inserted before the first instruction, so a branch back to it does not log again.
      Instruction first = body.Instructions[0];
      // Each InsertBefore goes ahead of the same first instruction, so the order stays ldstr,
      // ldnull, call.
      il.InsertBefore( first, il.Create( OpCodes.Ldstr, LogText( signature, "ENTER" ) ) );
      il.InsertBefore( first, il.Create( OpCodes.Ldnull ) );
      il.InsertBefore( first, il.Create( OpCodes.Call, log ) );
      body.OptimizeMacros();
    }

    private static String LogText(String signature, String type) {
      // Escape turns angle brackets into entities, so the text holds "GenericReturn&lt;T0,
      // T1&gt;(T0) T1 [static]" and can't break the sig and typ tags.
      return "<sig>" + SecurityElement.Escape( signature ) + "</sig><typ>" + type + "</typ>";
    }

    private static String Signature(MethodDefinition method) {
      // GenericReturn<T0, T1>(T0 value) gives "TestApplication.Program.GenericReturn<T0, T1>(T0)
      // T1 [static]". The return type is always appended, even void.
      String text = method.DeclaringType.FullName + "." + method.Name;
      if( method.HasGenericParameters ) {
        List<String> names = new List<String>();
        foreach( GenericParameter parameter in method.GenericParameters )
          names.Add( TypeName( parameter ) );
        text += "<" + String.Join( ", ", names.ToArray() ) + ">";
      }
      List<String> parameters = new List<String>();
      foreach( ParameterDefinition parameter in method.Parameters )
        parameters.Add( TypeName( parameter.ParameterType ) );
      text += "(" + String.Join( ", ", parameters.ToArray() ) + ") " + TypeName( method.ReturnType );
      return method.IsStatic ? text + " [static]" : text;
    }

    private static String TypeName(TypeReference type) {
      // Generic parameters are named only by position, so source names never appear.
      if( type is GenericParameter )
        return "T" + ((GenericParameter)type).Position;
      if( type is ArrayType ) {
        ArrayType array = (ArrayType)type;
        // Rank 1 gives "[]" and int[,] gives "int32[,]".
        return TypeName( array.ElementType ) + "[" + new String( ',', array.Rank - 1 ) + "]";
      }
      if( type is ByReferenceType )
        return TypeName( ((ByReferenceType)type).ElementType ) + "&";
      if( type is GenericInstanceType ) {
        GenericInstanceType generic = (GenericInstanceType)type;
        List<String> arguments = new List<String>();
        foreach( TypeReference argument in generic.GenericArguments )
          arguments.Add( TypeName( argument ) );
        // List<Guid> gives "System.Collections.Generic.List`1<System.Guid>", since Guid is past
        // the table and falls back to its full name.
        return generic.ElementType.FullName + "<" + String.Join( ", ", arguments.ToArray() ) + ">";
      }
      // Decimal and other value types lie outside the table and keep their full name, such as
      // System.Decimal.
      int index = (int)type.MetadataType;
      if( index < primitiveNames.Length && primitiveNames[index] != null )
        return primitiveNames[index];
      return type.MetadataType == MetadataType.Object ? "Object" : type.FullName;
    }
  }
}
