/*
 * Checks that LogInfo wraps its text in a log element holding a sequence number, a time and the
 * creating thread's managed id.
 */
using System.Threading;
using Logger.Core;
using NUnit.Framework;

namespace Logger.UnitTests
{
	[TestFixture] public class CoreTests
	{
		[Test] public void CreateALogInfo()
		{
			// The expected seq values 1 and 2 hold only if these are the first LogInfo objects
			// created in the test process.
			LogInfo info = new LogInfo("test");
			Assert.AreEqual(true, info.FormattedCallInfo.StartsWith("<log>test<seq>1</seq><time>00:00:00.0"), info.FormattedCallInfo);
			Assert.AreEqual(true, info.FormattedCallInfo.EndsWith(string.Format("</time><thrd>{0}</thrd></log>", Thread.CurrentThread.ManagedThreadId)), info.FormattedCallInfo);

			LogInfo info2 = new LogInfo("test2");
			Assert.AreEqual(true, info2.FormattedCallInfo.StartsWith("<log>test2<seq>2</seq><time>00:00:00.0"), info2.FormattedCallInfo);
			Assert.AreEqual(true, info2.FormattedCallInfo.EndsWith(string.Format("</time><thrd>{0}</thrd></log>", Thread.CurrentThread.ManagedThreadId)), info2.FormattedCallInfo);
		}
	}
}
