/*
 * Runs the test application through a ControllerManager with a WindowsApplicationController,
 * collects the profiler's log records, saves them as XML and checks the order of method events.
 * The flow deletes any old results file, starts, polls GetRecentResults until 49 lines arrive,
 * stops, saves, loads the file and compares each record's signature and event type by sequence
 * number. Stop must come before SaveAs so the closing line is present and the saved file loads as
 * XML.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Security.Principal;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Logger.Controller;
using Logger.Controller.ApplicationControllers;
using NUnit.Framework;
using TestApplication;

namespace Logger.UnitTests
{
	[TestFixture] public class ProfilerLogTests
	{
		/// <summary>
		/// LOG_FILE is handed to the controller and RESULTS_FILE receives the saved results; both
		/// are relative to the working directory.
		/// </summary>
		private const string LOG_FILE = "temp.log";
		private const string RESULTS_FILE = "temp.xml";

		[Test] public void CheckResults()
		{
			// Removing an earlier results file ensures the Load below reads this run's output and
			// not a leftover.
			if(System.IO.File.Exists(RESULTS_FILE))
				System.IO.File.Delete(RESULTS_FILE);

			ControllerManager manager = new ControllerManager();
			manager.CurrentController = new WindowsApplicationController(Assembly.GetAssembly(typeof(TestApplication.Program)).Location, "", null, LOG_FILE);
			manager.Start();

			DateTime time = DateTime.Now;
			// The 49 lines are one opening data line plus the 48 log records checked below; the
			// closing line only arrives with Stop.
			while(manager.CurrentResult.GetRecentResults().Length < 49)
			{
				// After four seconds this assertion fails while fewer than 49 lines have arrived,
				// throwing out of the loop with the actual count in its report.
				if((DateTime.Now-time).TotalSeconds > 4)
					Assert.AreEqual(49, manager.CurrentResult.GetRecentResults().Length, "Failed to receive all results.");
				// The short sleep keeps the loop from spinning, and DoEvents lets queued window
				// messages be handled between checks.
				System.Threading.Thread.Sleep(10);
				System.Windows.Forms.Application.DoEvents();
			}

			manager.Stop();	
			manager.CurrentResult.SaveAs(RESULTS_FILE);

			XmlDocument document = new XmlDocument();
			document.Load(RESULTS_FILE);

			// After Stop the closing data line is added: 1 opening line plus 48 records plus 1
			// closing line gives 50.
			Assert.AreEqual(50, manager.CurrentResult.GetRecentResults().Length, "Failed to receive all results.");
			CheckLogInfo(document, 0, "TestApplication.Program.Main(String[]) void [static]", "ENTER");
			CheckLogInfo(document, 1, "TestApplication.Program.SimpleSmallHeaderTest() void [static]", "ENTER");
			CheckLogInfo(document, 2, "TestApplication.Program.SimpleSmallHeaderTest() void [static]", "RET");
			CheckLogInfo(document, 3, "TestApplication.Program.SimpleFatHeaderTest() String [static]", "ENTER");
			CheckLogInfo(document, 4, "TestApplication.Program.SimpleFatHeaderTest() String [static]", "RET");
			CheckLogInfo(document, 5, "TestApplication.Program.SimpleTryCatchTest() void [static]", "ENTER");
			// This method has no RET: its THROW is followed by RETHROW and then the next method's
			// ENTER.
			CheckLogInfo(document, 6, "TestApplication.Program.SimpleTryCatchTest() void [static]", "THROW");
			CheckLogInfo(document, 7, "TestApplication.Program.SimpleTryCatchTest() void [static]", "RETHROW");
			CheckLogInfo(document, 8, "TestApplication.Program.ComplexTryCatchTest() void [static]", "ENTER");
			CheckLogInfo(document, 9, "TestApplication.Program.ComplexTryCatchTest() void [static]", "THROW");
			CheckLogInfo(document, 10, "TestApplication.Program.ComplexTryCatchTest() void [static]", "RET");
			CheckLogInfo(document, 11, "TestApplication.Program.MultipleFormatTryCatchTest() void [static]", "ENTER");
			CheckLogInfo(document, 12, "TestApplication.Program.MultipleFormatTryCatchTest() void [static]", "THROW");
			CheckLogInfo(document, 13, "TestApplication.Program.MultipleFormatTryCatchTest() void [static]", "RET");
			CheckLogInfo(document, 14, "TestApplication.Program.ConvertedTryCatchTest() void [static]", "ENTER");
			CheckLogInfo(document, 15, "TestApplication.Program.ConvertedTryCatchTest() void [static]", "THROW");
			// Two THROW events are expected in a row before this method's RET.
			CheckLogInfo(document, 16, "TestApplication.Program.ConvertedTryCatchTest() void [static]", "THROW");
			CheckLogInfo(document, 17, "TestApplication.Program.ConvertedTryCatchTest() void [static]", "RET");
			CheckLogInfo(document, 18, "TestApplication.Program.SmallHeaderThatWillBecomeAFatHeader() void [static]", "ENTER");
			CheckLogInfo(document, 19, "TestApplication.Program.SmallHeaderThatWillBecomeAFatHeader() void [static]", "RET");
			// Signatures name primitives as int32, bool and float64, write String and Object
			// briefly, give other types in full, show arrays as [], [][], [,] and [,,], and end
			// with the return type and [static].
			CheckLogInfo(document, 20, "TestApplication.Program.SimpleArray(String[], System.Decimal) void [static]", "ENTER");
			CheckLogInfo(document, 21, "TestApplication.Program.SimpleArray(String[], System.Decimal) void [static]", "RET");
			CheckLogInfo(document, 22, "TestApplication.Program.ArrayOfArrays(int32[][], String) void [static]", "ENTER");
			CheckLogInfo(document, 23, "TestApplication.Program.ArrayOfArrays(int32[][], String) void [static]", "RET");
			CheckLogInfo(document, 24, "TestApplication.Program.MultiArray(int32[,], String[,,], bool, int32) int32 [static]", "ENTER");
			CheckLogInfo(document, 25, "TestApplication.Program.MultiArray(int32[,], String[,,], bool, int32) int32 [static]", "RET");
			// Generic types appear with a backtick arity and their type arguments in angle
			// brackets.
			CheckLogInfo(document, 26, "TestApplication.Program.GenericList(System.Collections.Generic.List`1<System.Guid>, Object) void [static]", "ENTER");
			CheckLogInfo(document, 27, "TestApplication.Program.GenericList(System.Collections.Generic.List`1<System.Guid>, Object) void [static]", "RET");
			CheckLogInfo(document, 28, "TestApplication.Program.GenericDictionary(System.Collections.Generic.Dictionary`2<String, int32>, int32, System.DateTime) System.Collections.Generic.Dictionary`2<System.DateTime, float64> [static]", "ENTER");
			CheckLogInfo(document, 29, "TestApplication.Program.GenericDictionary(System.Collections.Generic.Dictionary`2<String, int32>, int32, System.DateTime) System.Collections.Generic.Dictionary`2<System.DateTime, float64> [static]", "RET");
			// A generic method's own type parameters appear as T0 and T1.
			CheckLogInfo(document, 30, "TestApplication.Program.GenericReturn<T0, T1>(T0) T1 [static]", "ENTER");
			CheckLogInfo(document, 31, "TestApplication.Program.GenericReturn<T0, T1>(T0) T1 [static]", "RET");
			CheckLogInfo(document, 32, "TestApplication.Program.Delegate(System.EventHandler, String) String [static]", "ENTER");
			CheckLogInfo(document, 33, "TestApplication.Program.Delegate(System.EventHandler, String) String [static]", "RET");
			CheckLogInfo(document, 34, "TestApplication.Program.CallWithParams(int32, String[]) void [static]", "ENTER");
			CheckLogInfo(document, 35, "TestApplication.Program.CallWithParams(int32, String[]) void [static]", "RET");
			CheckLogInfo(document, 36, "TestApplication.Program.Switch(int32) void [static]", "ENTER");
			CheckLogInfo(document, 37, "TestApplication.Program.Switch(int32) void [static]", "RET");
			// SimpleThrow ends on THROW with no RET, and the next record enters OptionalThrow.
			CheckLogInfo(document, 38, "TestApplication.Program.SimpleThrow() void [static]", "ENTER");
			CheckLogInfo(document, 39, "TestApplication.Program.SimpleThrow() void [static]", "THROW");
			CheckLogInfo(document, 40, "TestApplication.Program.OptionalThrow(bool) void [static]", "ENTER");
			CheckLogInfo(document, 41, "TestApplication.Program.OptionalThrow(bool) void [static]", "RET");
			CheckLogInfo(document, 42, "TestApplication.Program.MultipleReturns(bool) String [static]", "ENTER");
			CheckLogInfo(document, 43, "TestApplication.Program.MultipleReturns(bool) String [static]", "RET");
			CheckLogInfo(document, 44, "TestApplication.Program.ConvertBranches(bool) void [static]", "ENTER");
			CheckLogInfo(document, 45, "TestApplication.Program.ConvertBranches(bool) void [static]", "RET");
			CheckLogInfo(document, 46, "TestApplication.Program.NestedConvertedReverseBranches(int32, bool) void [static]", "ENTER");
			CheckLogInfo(document, 47, "TestApplication.Program.NestedConvertedReverseBranches(int32, bool) void [static]", "THROW");
		}

		private void CheckLogInfo(XmlDocument xml, int index, string functionName, string eventType)
		{
			// Looks up the log element under the data root whose seq child equals index plus one,
			// because seq starts at 1; index 0 gives /data/log[seq=1].
			XmlNode node = xml.SelectSingleNode(string.Format("/data/log[seq={0}]", index+1));
			// Checking for null first gives a message naming the index instead of a
			// NullReferenceException on the next line.
			Assert.AreEqual(false, node == null, "Node not found at index " + index);
			// The sig child holds the method signature and the typ child the event type.
			Assert.AreEqual(functionName, node.SelectSingleNode("sig").InnerText);
			Assert.AreEqual(eventType, node.SelectSingleNode("typ").InnerText);
		}
	}
}
