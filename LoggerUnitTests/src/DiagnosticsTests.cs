/*
 * Checks that CodeTimerLogger writes a tab-separated totals line to CodeTimer.log in the
 * application data folder after 100 timings of one key.
 */
using System;
using System.IO;
using Logger.Core.Diagnostics;
using NUnit.Framework;

namespace Logger.UnitTests
{
	[TestFixture] public class DiagnosticsTests
	{
		/// <summary>
		/// The 100th timer writes the totals so far: average, count and key, split by tabs.
		/// </summary>
		[Test] public void WriteTimerTotals()
		{
			string folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
			Directory.CreateDirectory(folder);
			CodeTimerLogger logger = new CodeTimerLogger();
			for(int i = 0; i < 100; i++)
			{
				TimingInfo timer = logger.GetTimer("key");
				timer.Start();
				timer.Stop();
			}

			// FileShare.ReadWrite lets the file open while the logger may still hold it for
			// writing.
			using(StreamReader reader = new StreamReader(new FileStream(Path.Combine(folder, "CodeTimer.log"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
			{
				string[] fields = reader.ReadLine().Split('\t');
				Assert.AreEqual(3, fields.Length);
				TimeSpan.Parse(fields[0]);
				Assert.AreEqual("100", fields[1]);
				Assert.AreEqual("key", fields[2]);
			}
		}
	}
}
