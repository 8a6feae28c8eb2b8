/*
 * Tests that a ResultList records messages sent through a MessageListener only between
 * StartListeningForResults and StopListeningForResults, framing them with opening and closing data
 * lines and saving them one per line.
 */
using System;
using System.IO;
using Logger.Controller;
using Logger.Controller.ApplicationControllers;
using NUnit.Framework;
using TestApplication;

namespace Logger.UnitTests
{
	[TestFixture] public class ResultsTests
	{
		[Test] public void GetResults()
		{
			ResultList list = new ResultList();
			Assert.AreEqual(0, list.GetRecentResults().Length);

			MessageListener listener = new MessageListener();
			// Sent before listening starts, this message is not recorded.
			listener.LogMessage("test1" + Environment.NewLine);
			Assert.AreEqual(0, list.GetRecentResults().Length);
			
			// Starting adds the opening data line as entry 0; the trailing newline of later
			// messages is not kept.
			list.StartListeningForResults();

			listener.LogMessage("test2" + Environment.NewLine);
			Assert.AreEqual(2, list.GetRecentResults().Length);
			Assert.AreEqual("<data>", list.GetRecentResults()[0]);
			Assert.AreEqual("test2", list.GetRecentResults()[1]);

			// Stopping appends the closing data line, and messages sent afterwards are ignored.
			list.StopListeningForResults();
			Assert.AreEqual(3, list.GetRecentResults().Length);
			Assert.AreEqual("<data>", list.GetRecentResults()[0]);
			Assert.AreEqual("test2", list.GetRecentResults()[1]);
			Assert.AreEqual("</data>", list.GetRecentResults()[2]);

			listener.LogMessage("test3" + Environment.NewLine);
			Assert.AreEqual(3, list.GetRecentResults().Length);
			Assert.AreEqual("<data>", list.GetRecentResults()[0]);
			Assert.AreEqual("test2", list.GetRecentResults()[1]);
			Assert.AreEqual("</data>", list.GetRecentResults()[2]);
		}

		[Test] public void SaveResults()
		{
			string message = "<l>data</l>";
			MessageListener listener = new MessageListener();
			ResultList list = new ResultList();
			// The file name is the list's FileName plus .temp; the file is deleted at the end.
			string fileName = list.FileName + ".temp";
			list.StartListeningForResults();
			listener.LogMessage(message + Environment.NewLine);
			list.StopListeningForResults();
			list.SaveAs(fileName);

			Assert.AreEqual(true, File.Exists(fileName));
			using(StreamReader reader = new StreamReader(fileName))
			{
				Assert.AreEqual("<data>", reader.ReadLine());
				Assert.AreEqual(message, reader.ReadLine());
				Assert.AreEqual("</data>", reader.ReadLine());
				// Nothing follows the closing line in the saved file.
				Assert.AreEqual(true, reader.EndOfStream);
			}
			File.Delete(fileName);
		}
	}
}
