/*
 * Unit tests for the logger's controller layer. They check the manager's idle state, the order of
 * its StateChanged messages, and the rule that a controller must be set before Start. They also
 * check a full start, log and stop run through a mock controller, the round trip of filter text,
 * and version comparison. The event handlers run synchronously inside Start and Stop, since each
 * test checks its event count right after those calls return.
 */
using System;
using Logger.Controller;
using Logger.Controller.ApplicationControllers;
using Logger.Common;
using NUnit.Framework;
using TestApplication;
using System.IO;

namespace Logger.UnitTests
{
	[TestFixture]
	public class ControllerTests
	{
		[Test]
		public void CheckStateAfterInitializing()
		{
			ControllerManager manager = new ControllerManager();

			// A new manager reports idle, not running and not short, and has no result until a run
			// has finished.
			Assert.AreEqual("Logger Ready.", manager.CurrentState.Message);
			Assert.AreEqual(false, manager.CurrentState.IsRunning);
			Assert.AreEqual(false, manager.CurrentState.IsShortProcess);
			Assert.AreEqual(null, manager.CurrentResult);
		}

		[Test]
		public void ListenForStateChange()
		{
			ControllerManager manager = new ControllerManager();
			int stateChangeCount = 0;
			// Each event is checked against its position in the expected sequence, and the default
			// branch fails the test if any extra event is raised.
			manager.StateChanged += delegate(object sender, EventArgs e)
			{
				stateChangeCount++;
				switch (stateChangeCount)
				{
					case 1:
						Assert.AreEqual("Stopping...", manager.CurrentState.Message);
						break;
					case 2:
						Assert.AreEqual("Logging Stopped.", manager.CurrentState.Message);
						break;
					default:
						throw new Exception("ControllerManager.StateChanged called to many times.");
				}
			};

			// Stop on a manager that was never started still raises both stopping events.
			manager.Stop();
			Assert.AreEqual(2, stateChangeCount);
			Assert.AreEqual("Logging Stopped.", manager.CurrentState.Message);
			Assert.AreEqual(false, manager.CurrentState.IsRunning);
			Assert.AreEqual(false, manager.CurrentState.IsShortProcess);
		}

		[Test]
		public void SetCurrentController()
		{
			ControllerManager manager = new ControllerManager();
			WindowsApplicationController controller =
				new WindowsApplicationController(@"test path", "test arguments", null, null);

			manager.CurrentController = controller;
			Assert.AreEqual(controller, manager.CurrentController);
			Assert.AreEqual("test path", controller.Path);
			Assert.AreEqual("test arguments", controller.Arguments);
		}

		[Test]
		[ExpectedException(typeof(LoggerException), ExpectedMessage = "The CurrentController must be set before starting profiling.")]
		public void SetCurrentControllerBeforeStarting()
		{
			// Start with no CurrentController throws LoggerException, so no state events are
			// raised before that check.
			new ControllerManager().Start();
		}
		
		[Test]
		public void GetResults()
		{
			ControllerManager manager = new ControllerManager();
			// The mock's empty Start and Stop overrides let this test drive only the manager's own
			// sequence of states.
			manager.CurrentController = new MockController();

			int stateChangeCount = 0;
			manager.StateChanged += delegate(object sender, EventArgs e)
			{
				stateChangeCount++;
				switch (stateChangeCount)
				{
					case 1:
						Assert.AreEqual("Starting...", manager.CurrentState.Message);
						break;
					case 2:
						Assert.AreEqual("Logging...", manager.CurrentState.Message);
						break;
					case 3:
						Assert.AreEqual("Stopping...", manager.CurrentState.Message);
						break;
					case 4:
						Assert.AreEqual("Logging Stopped.", manager.CurrentState.Message);
						break;
					default:
						throw new Exception("ControllerManager.StateChanged called to many times.");
				}
			};

			manager.Start();
			// A separately created MessageListener logs one line between Start and Stop, and that
			// line ends up in the manager's result.
			new MessageListener().LogMessage("this is a test" + Environment.NewLine);
			manager.Stop();

			Assert.AreEqual(4, stateChangeCount);
			Assert.AreEqual("Logging Stopped.", manager.CurrentState.Message);

			Assert.AreEqual(true, manager.CurrentResult != null);
			// The three entries are the opening tag, the logged line and the closing tag; only the
			// first and last entries are checked here.
			Assert.AreEqual(3, manager.CurrentResult.GetRecentResults().Length);
			Assert.AreEqual("<data>", manager.CurrentResult.GetRecentResults()[0]);
			Assert.AreEqual("</data>", manager.CurrentResult.GetRecentResults()[2]);
		}

		[Test]
		public void CreateAFilter()
		{
			Filter filter1 = new Filter("a", FilterOnType.Name, FilterMatchType.ExactMatch, FilterInclusionType.Allow);
			Filter filter2 = new Filter("b", FilterOnType.Path, FilterMatchType.Regex, FilterInclusionType.Deny);

			Filter resultFilter1 = Filter.CreateFromProfilerFilterText(filter1.ProfilerFilterText);
			Filter resultFilter2 = Filter.CreateFromProfilerFilterText(filter2.ProfilerFilterText);

			// The text is the name followed by three pipe-separated codes: the field, the match
			// type and the inclusion type. Name is 1 and Path is 0, ExactMatch is 0 and Regex is
			// 1, and Allow is 1 and Deny is 0.
			Assert.AreEqual("a|1|0|1", filter1.ProfilerFilterText);
			Assert.AreEqual("b|0|1|0", filter2.ProfilerFilterText);

			Assert.AreEqual("a", resultFilter1.Name);
			Assert.AreEqual(FilterOnType.Name, resultFilter1.FilterOnType);
			Assert.AreEqual(FilterMatchType.ExactMatch, resultFilter1.FilterMatchType);
			Assert.AreEqual(FilterInclusionType.Allow, resultFilter1.FilterInclusionType);

			Assert.AreEqual("b", resultFilter2.Name);
			Assert.AreEqual(FilterOnType.Path, resultFilter2.FilterOnType);
			Assert.AreEqual(FilterMatchType.Regex, resultFilter2.FilterMatchType);
			Assert.AreEqual(FilterInclusionType.Deny, resultFilter2.FilterInclusionType);
		}

		[Test]
		public void CheckTheCurrentVersion()
		{
			// These expected values tie the test to whatever data Find reads.
			LatestVersionInfo info = LatestVersionInfo.Find();
			Assert.AreEqual(1, info.Version.Major);
			Assert.AreEqual(0, info.Version.Minor);
			Assert.AreEqual("http://software.example", info.UpdateUrl);
		}

		[Test]
		public void DeterminIfAnUpdateIsNeeded()
		{
            LatestVersionInfo info = new LatestVersionInfo("2.0.0.0", "");
			// An update is needed only when the given version is lower than the latest one; an
			// equal or higher version returns false.
			Assert.AreEqual(true, info.IsUpdateNeeded(new Version("1.99999.99999.99999")));
			Assert.AreEqual(false, info.IsUpdateNeeded(new Version("2.0.0.0")));
			Assert.AreEqual(false, info.IsUpdateNeeded(new Version("2.0.0.1")));
			Assert.AreEqual(false, info.IsUpdateNeeded(new Version("99999.99999.99999.99999")));

			// The overload without an argument returns true here and false against Find's result.
			// So the version it compares lies below this one and at or above the found one.
			Assert.AreEqual(true, info.IsUpdateNeeded());

			info = LatestVersionInfo.Find();
			Assert.AreEqual(false, info.IsUpdateNeeded());
		}
	}

	/// <summary>
	/// A minimal controller that passes nulls to the base class and does nothing on start or stop.
	/// </summary>
	public class MockController : ControllerBase
	{
		public MockController()
			: base(null, null)
		{}

		protected override void Start(ControllerManager manager)
		{}
		protected override void Stop(ControllerManager manager)
		{}
	}
}
