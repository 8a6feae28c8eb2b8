/*
 * Exercises the recent-application list in Configurations and the About, Main and Alert forms. The
 * list tests expect the newest name first, an existing name moved to the front rather than
 * duplicated, at most ten names, and empty or null names ignored. The form tests use NUnitForms
 * testers, which find controls by name, to check control text and which toolbar controls are
 * enabled for each application type and before, during and after a run. The run test starts the
 * test application and polls the form's ControllerManager state, pumping messages with DoEvents
 * and failing after five seconds.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using Logger.Gui;
using NUnit.Extensions.Forms;
using NUnit.Framework;
using TestApplication;

namespace Logger.UnitTests
{
	[TestFixture] public class GuiTests
	{
		[Test] public void SetRecentlyUsedItems()
		{
			// Configurations is reached statically, so its list can still hold names from other
			// tests; clearing it first makes the counts below start from zero.
			Configurations.ClearRecentUsedApplicationList();
			Assert.AreEqual(0, Configurations.RecentApplicationList.Length);
			Configurations.SetRecentUsedApplication("test 1");
			Assert.AreEqual(1, Configurations.RecentApplicationList.Length);
			Assert.AreEqual("test 1", Configurations.RecentApplicationList[0]);
			// A new name is inserted at index 0 and earlier names shift down one place.
			Configurations.SetRecentUsedApplication("test 2");
			Assert.AreEqual(2, Configurations.RecentApplicationList.Length);
			Assert.AreEqual("test 2", Configurations.RecentApplicationList[0]);
			Assert.AreEqual("test 1", Configurations.RecentApplicationList[1]);
			// Re-adding a name already in the list moves it to the front instead of adding a
			// second copy, so the length stays 2 and the order becomes test 1, test 2.
			Configurations.SetRecentUsedApplication("test 1");
			Assert.AreEqual(2, Configurations.RecentApplicationList.Length);
			Assert.AreEqual("test 1", Configurations.RecentApplicationList[0]);
			Assert.AreEqual("test 2", Configurations.RecentApplicationList[1]);
		}

		[Test] public void OnlyAllowTenRecentUsedApplications()
		{
			Configurations.ClearRecentUsedApplicationList();
			// Adding "0" through "11" makes twelve names; with the cap of ten the two oldest, "0"
			// and "1", drop off, leaving "11" at index 0 down to "2" at index 9.
			for(int i = 0; i < 12; i++)
				Configurations.SetRecentUsedApplication(i.ToString());
			Assert.AreEqual(10, Configurations.RecentApplicationList.Length);
			Assert.AreEqual("11", Configurations.RecentApplicationList[0]);
			Assert.AreEqual("10", Configurations.RecentApplicationList[1]);
			Assert.AreEqual("9", Configurations.RecentApplicationList[2]);
			Assert.AreEqual("8", Configurations.RecentApplicationList[3]);
			Assert.AreEqual("7", Configurations.RecentApplicationList[4]);
			Assert.AreEqual("6", Configurations.RecentApplicationList[5]);
			Assert.AreEqual("5", Configurations.RecentApplicationList[6]);
			Assert.AreEqual("4", Configurations.RecentApplicationList[7]);
			Assert.AreEqual("3", Configurations.RecentApplicationList[8]);
			Assert.AreEqual("2", Configurations.RecentApplicationList[9]);
		}

		[Test] public void DoNotAddEmptyItems()
		{
			Configurations.ClearRecentUsedApplicationList();
			Configurations.SetRecentUsedApplication("test1");
			// Neither the empty string nor null is added, so only "test1" remains.
			Configurations.SetRecentUsedApplication("");
			Configurations.SetRecentUsedApplication(null);
			Assert.AreEqual(1, Configurations.RecentApplicationList.Length);
		}
	
		[Test] public void AboutFormValues()
		{
			About about = new About();
			about.Show();

			// Each tester looks up a control by its name on the given form, so renaming a control
			// on the form breaks these lookups.
			LabelTester versionLabel = new LabelTester("labelVersion", about);
			LabelTester copyrightLabel = new LabelTester("labelCopyright", about);
			LabelTester companyNameLabel = new LabelTester("labelCompanyName", about);
			TextBoxTester descriptionLabel = new TextBoxTester("textBoxDescription", about);

			// Only the start of the version label is compared, so the rest of the number can
			// change without breaking the test.
			Assert.AreEqual(true, versionLabel.Properties.Text.StartsWith("Version 1.0."));
			Assert.AreEqual("Copyright ©  2007", copyrightLabel.Properties.Text);
			Assert.AreEqual("software.example", companyNameLabel.Properties.Text);
			Assert.AreEqual("Logger is an application designed to allow monitering the method calls in any .Net application. This is sample code (non-production). It comes with no warranty or guarantee of any kind. In other words if it breaks your computer, makes you pull your hair out, or causes you harm of any kind I'm really sorry, but don’t come looking for me. On the other hand, if this code turns out to actually be helpful, please send an appropriate cash sum to the author.", descriptionLabel.Properties.Text);
			about.Close();
		}
		
		[Test] public void MainFormInitialValues()
		{
			Main main = new Main();

			ListBoxTester listBox = new ListBoxTester("listBox", main);
			ToolStripButtonTester runButton = new ToolStripButtonTester("runButton", main);
			ToolStripButtonTester autoScrollButton = new ToolStripButtonTester("autoScrollButton", main);
			ToolStripButtonTester saveButton = new ToolStripButtonTester("saveButton", main);
			ToolStripButtonTester optionsButton = new ToolStripButtonTester("optionsButton", main);
			ToolStripDropDownButtonTester applicationTypeDropDownButton = new ToolStripDropDownButtonTester("applicationTypeStripDropDownButton", main);
			ToolStripDropDownButtonTester applicationTypeDropDownButtonWindowsItem = new ToolStripDropDownButtonTester("applicationTypeStripDropDownButton_WindowsToolStripItem", main);
			ToolStripDropDownButtonTester applicationTypeDropDownButtonWebItem = new ToolStripDropDownButtonTester("applicationTypeStripDropDownButton_WebToolStripItem", main);
			ToolStripDropDownButtonTester applicationTypeDropDownButtonServiceItem = new ToolStripDropDownButtonTester("applicationTypeStripDropDownButton_ServiceToolStripItem", main);
			ToolStripComboBoxTester applicationComboBox = new ToolStripComboBoxTester("applicationComboBox", main);
			ToolStripButtonTester browseButton = new ToolStripButtonTester("browseButton", main);

			main.Show();

			// Before any run, the list box's current text is the quick start guide line.
			Assert.AreEqual("LOGGER QUICK START GUIDE.", listBox.Properties.Text);
			Assert.AreEqual(true, runButton.Properties.Enabled);
			Assert.AreEqual(true, autoScrollButton.Properties.Enabled);
			// Save is the only control checked here that starts disabled.
			Assert.AreEqual(false, saveButton.Properties.Enabled);
			Assert.AreEqual(true, optionsButton.Properties.Enabled);
			Assert.AreEqual(true, applicationTypeDropDownButton.Properties.Enabled);
			Assert.AreEqual(true, applicationComboBox.Properties.Enabled);
			Assert.AreEqual(true, browseButton.Properties.Enabled);
			main.Close();
		}

		[Test] public void ApplicationTypeDropDown()
		{
			Main main = new Main();
			ToolStripComboBoxTester applicationComboBox = new ToolStripComboBoxTester("applicationComboBox", main);
			ToolStripDropDownButtonTester applicationTypeDropDownButton = new ToolStripDropDownButtonTester("applicationTypeStripDropDownButton", main);
			ToolStripDropDownButtonTester applicationTypeDropDownButtonWindowsItem = new ToolStripDropDownButtonTester("applicationTypeStripDropDownButton_WindowsToolStripItem", main);
			ToolStripDropDownButtonTester applicationTypeDropDownButtonWebItem = new ToolStripDropDownButtonTester("applicationTypeStripDropDownButton_WebToolStripItem", main);
			ToolStripDropDownButtonTester applicationTypeDropDownButtonServiceItem = new ToolStripDropDownButtonTester("applicationTypeStripDropDownButton_ServiceToolStripItem", main);
			ToolStripButtonTester browseButton = new ToolStripButtonTester("browseButton", main);

			main.Show();
			// Choosing the Windows program type keeps the combo box editable as a DropDown and
			// leaves browsing enabled.
			applicationTypeDropDownButtonWindowsItem.Click();

			Assert.AreEqual(true, applicationComboBox.Properties.Enabled);
			Assert.AreEqual(true, browseButton.Properties.Enabled);
			Assert.AreEqual(ApplicationType.WindowsProgram, main.CurrentApplicationType);
			Assert.AreEqual(ComboBoxStyle.DropDown, applicationComboBox.Properties.DropDownStyle);

			// The web application type disables both the combo box and the browse button.
			applicationTypeDropDownButtonWebItem.Click();

			Assert.AreEqual(false, browseButton.Properties.Enabled);
			Assert.AreEqual(false, applicationComboBox.Properties.Enabled);
			Assert.AreEqual(ApplicationType.WebApplication, main.CurrentApplicationType);

			// The service type re-enables the combo box but switches it to DropDownList, so only
			// listed entries can be chosen, while browse stays disabled.
			applicationTypeDropDownButtonServiceItem.Click();

			Assert.AreEqual(false, browseButton.Properties.Enabled);
			Assert.AreEqual(true, applicationComboBox.Properties.Enabled);
			Assert.AreEqual(ApplicationType.WindowsService, main.CurrentApplicationType);
			Assert.AreEqual(ComboBoxStyle.DropDownList, applicationComboBox.Properties.DropDownStyle);
			main.Close();
		}
		
		[Test] public void StartAndStopATest()
		{
			Main main = new Main();

			ListBoxTester listBox = new ListBoxTester("listBox", main);
			ToolStripButtonTester runButton = new ToolStripButtonTester("runButton", main);
			ToolStripButtonTester autoScrollButton = new ToolStripButtonTester("autoScrollButton", main);
			ToolStripButtonTester saveButton = new ToolStripButtonTester("saveButton", main);
			ToolStripButtonTester optionsButton = new ToolStripButtonTester("optionsButton", main);
			ToolStripDropDownButtonTester applicationTypeDropDownButton = new ToolStripDropDownButtonTester("applicationTypeStripDropDownButton", main);
			ToolStripDropDownButtonTester applicationTypeDropDownButtonWindowsItem = new ToolStripDropDownButtonTester("applicationTypeStripDropDownButton_WindowsToolStripItem", main);
			ToolStripComboBoxTester applicationComboBox = new ToolStripComboBoxTester("applicationComboBox", main);
			ToolStripButtonTester browseButton = new ToolStripButtonTester("browseButton", main);

			main.Show();
			applicationTypeDropDownButtonWindowsItem.Click();
			// Points the combo box at the test application's assembly file before the run is
			// started.
			applicationComboBox.Properties.Text = Assembly.GetAssembly(typeof(TestApplication.Program)).Location;
			// The run button toggles: this click starts a run and the second click below stops it.
			runButton.Click();

			DateTime time = DateTime.Now;
			// Starting does not finish inside the click, so the loop pumps messages with DoEvents
			// until IsRunning turns true; Assert.Fail throws after five seconds, which ends the
			// loop.
			while(main.ControllerManager.CurrentState.IsRunning == false)
			{
				if((DateTime.Now-time).TotalSeconds > 5)
					Assert.Fail("Failed to start.");
				System.Windows.Forms.Application.DoEvents();
			}
			// One more DoEvents lets messages queued by the state change be handled before the
			// controls are inspected.
			System.Windows.Forms.Application.DoEvents();

			// While running, the list box text is empty and only the run and auto-scroll buttons
			// stay enabled.
			Assert.AreEqual("", listBox.Properties.Text);
			Assert.AreEqual(true, runButton.Properties.Enabled);
			Assert.AreEqual(true, autoScrollButton.Properties.Enabled);
			Assert.AreEqual(false, saveButton.Properties.Enabled);
			Assert.AreEqual(false, optionsButton.Properties.Enabled);
			Assert.AreEqual(false, applicationTypeDropDownButton.Properties.Enabled);
			Assert.AreEqual(false, applicationComboBox.Properties.Enabled);
			Assert.AreEqual(false, browseButton.Properties.Enabled);

			runButton.Click();

			time = DateTime.Now;
			// The same polling waits for IsRunning to turn false after the stop click.
			while(main.ControllerManager.CurrentState.IsRunning == true)
			{
				if((DateTime.Now-time).TotalSeconds > 5)
					Assert.Fail("Failed to stop.");
				System.Windows.Forms.Application.DoEvents();
			}
			System.Windows.Forms.Application.DoEvents();

			// After the run stops, save becomes enabled and the type, combo box, browse and
			// options controls are enabled again.
			Assert.AreEqual("", listBox.Properties.Text);
			Assert.AreEqual(true, runButton.Properties.Enabled);
			Assert.AreEqual(true, autoScrollButton.Properties.Enabled);
			Assert.AreEqual(true, saveButton.Properties.Enabled);
			Assert.AreEqual(true, optionsButton.Properties.Enabled);
			Assert.AreEqual(true, applicationTypeDropDownButton.Properties.Enabled);
			Assert.AreEqual(true, applicationComboBox.Properties.Enabled);
			Assert.AreEqual(true, browseButton.Properties.Enabled);
			main.Close();
		}
		
		[Test] public void AlertFormDisplayMessage()
		{
			// The first argument is shown in the message label and the second in the extended
			// message text box.
			Alert alert = new Alert("message", "extendedMessage");
			alert.Show();

			LabelTester messageLabel = new LabelTester("messageLabel", alert);
			TextBoxTester extendedMessageLabel = new TextBoxTester("extendedMessageTextBox", alert);

			Assert.AreEqual("message", messageLabel.Text);
			Assert.AreEqual("extendedMessage", extendedMessageLabel.Text);
			alert.Close();
		}
	}
}
