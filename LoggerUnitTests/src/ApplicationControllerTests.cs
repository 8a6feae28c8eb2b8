using System;
using System.Diagnostics;
using System.Reflection;
using Logger.Common;
using Logger.Controller;
using Logger.Controller.ApplicationControllers;
using NUnit.Framework;

namespace Logger.UnitTests
{
	[TestFixture] public class ApplicationControllerTests
	{
		/// <summary>
		/// The first filter that matches decides: the Allow filter keeps GenericList in, and the
		/// Deny Regex filter, whose pattern holds a bar, keeps GenericDictionary out. Every other
		/// method still logs.
		/// </summary>
		[Test] public void FiltersReachTheProfiler()
		{
			Filter[] filters = new Filter[] {
				new Filter("TestApplication.Program.GenericList", FilterOnType.Name, FilterMatchType.ExactMatch, FilterInclusionType.Allow),
				new Filter(@"\.Generic(List|Dictionary)$", FilterOnType.Name, FilterMatchType.Regex, FilterInclusionType.Deny) };
			ControllerManager manager = new ControllerManager();
			manager.CurrentController = new WindowsApplicationController(Assembly.GetAssembly(typeof(TestApplication.Program)).Location, "", filters, null);
			manager.Start();

			// The opening "<data>" and 46 entries: the 48 of CheckResults less GenericDictionary's two.
			DateTime time = DateTime.Now;
			while(manager.CurrentResult.GetRecentResults().Length < 47 && (DateTime.Now-time).TotalSeconds < 4)
				System.Threading.Thread.Sleep(10);
			// The program ends by itself once its lines are sent.
			Process process = (Process)typeof(WindowsApplicationController).GetField("process", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manager.CurrentController);
			Assert.AreEqual(true, process.WaitForExit(4000), "The program did not end.");
			manager.Stop();

			string results = string.Join("\n", manager.CurrentResult.GetRecentResults());
			Assert.AreEqual(48, manager.CurrentResult.GetRecentResults().Length, results);
			Assert.AreEqual(true, results.Contains("Program.GenericList("));
			Assert.AreEqual(false, results.Contains("Program.GenericDictionary("));
			Assert.AreEqual(true, results.Contains("Program.GenericReturn&lt;T0, T1&gt;(T0) T1 [static]</sig><typ>RET"));
		}

		/// <summary>
		/// A program or service that is not there fails the start and leaves the manager stopped.
		/// </summary>
		[Test] public void StartAMissingTarget()
		{
			StartAndFail(new WindowsApplicationController("missing.exe", "", null, null), "missing.exe");
			StartAndFail(new WindowsServiceController("LoggerMissingService", null, null), "LoggerMissingService");
		}

		private void StartAndFail(ControllerBase controller, string name)
		{
			ControllerManager manager = new ControllerManager();
			manager.CurrentController = controller;
			try
			{
				manager.Start();
				Assert.Fail("Started " + name);
			}
			catch(LoggerException e)
			{
				Assert.AreEqual(true, e.Message.Contains(name), e.Message);
			}
			Assert.AreEqual("Logging Stopped.", manager.CurrentState.Message);
		}
	}
}
