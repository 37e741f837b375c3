/*
 * Exercises the debugger's main window with xUnit, giving each test its own shown Form1 that is
 * disposed afterwards. Helpers find controls by name, pick menu entries by position and call
 * protected key, mouse and click handlers through reflection, so the console and dock panes react
 * as if to real input. Dialogs are answered by a timer that is armed before the click which opens
 * them. Parallel runs are switched off so that Application.OpenForms holds the forms of one test
 * only.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Velriza.Debugger.Tests
{
	/// <summary>
	/// Drives Form1 as its user does: menu items, dialogs, the console's keys.
	/// </summary>
	public class FormTests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance for every test, so each test starts with its own window and
		/// no document loaded.
		/// </summary>
		private Form1 m_Form;

		public FormTests()
		{
			m_Form = new Form1();
			m_Form.Show();
			// Pumping pending messages after Show lets the form create its handles and finish
			// loading before any test reads its controls.
			Application.DoEvents();
		}

		public void Dispose()
		{
			m_Form.Dispose();
		}

		private T Find<T>(string Name) where T : Control
		{
			return (T)m_Form.Controls.Find(Name, true)[0];
		}

		private MenuItem Menu(int Index, int Item)
		{
			// Index picks the top-level menu and Item an entry in it, so Menu(0, 0) opens a
			// script; moving an entry breaks every test that reaches it by position.
			return m_Form.Menu.MenuItems[Index].MenuItems[Item];
		}

		/// <summary>
		/// Answers the dialog that the next call opens: types FileName into its focused box, if
		/// given, and clicks its accept button.
		/// </summary>
		private static void Answer(string FileName)
		{
			// A WinForms timer ticks on the UI thread's message loop, which the dialog's modal
			// loop keeps pumping, so the tick fires inside the dialog.
			Timer t = new Timer();
			t.Interval = 300;
			t.Tick += delegate
			{
				// The timer is stopped first so it acts only once; left running, it would keep
				// clicking the accept button of whichever form is newest, the main window
				// included.
				t.Stop();
				Form dialog = Application.OpenForms[Application.OpenForms.Count - 1];
				if (FileName != null)
					dialog.ActiveControl.Text = FileName;
				dialog.AcceptButton.PerformClick();
			};
			t.Start();
		}

		private void Open(string FileName)
		{
			// Answer is armed before the click because PerformClick returns only after the modal
			// dialog has closed.
			Answer(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", FileName));
			Menu(0, 0).PerformClick();
		}

		private static void Raise(Control Target, string Method, EventArgs e)
		{
			// The handlers are protected, so they are looked up by name on the runtime type and
			// run without any real input message.
			Target.GetType().GetMethod(Method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Target, new object[] { e });
		}

		private static void Key(Console Target, Keys Key)
		{
			Raise(Target, "OnKeyDown", new KeyEventArgs(Key));
			Raise(Target, "OnKeyUp", new KeyEventArgs(Key));
		}

		private static void Type(Console Target, string Text)
		{
			foreach (char c in Text)
				Raise(Target, "OnKeyPress", new KeyPressEventArgs(c));
		}

		/// <summary>
		/// Types the command at the end of the console, runs it with Enter and returns what it
		/// printed, up to the next prompt.
		/// </summary>
		private string Command(string Text)
		{
			Console console = Find<Console>("console1");
			console.SelectionStart = console.Text.Length;
			Type(console, Text);
			// The start is taken after typing and before Enter, so the slice holds only what Enter
			// printed. For "exec add(1,1)" the slice ends in "Result:2\r\n>>", and cutting at the
			// last prompt and trimming leaves "Result:2".
			int start = console.Text.Length;
			Key(console, Keys.Enter);
			string s = console.Text.Substring(start);
			return s.Substring(0, s.LastIndexOf("\r\n>>")).Trim();
		}

		private static string[] Texts(TreeNodeCollection Nodes)
		{
			string[] s = new string[Nodes.Count];
			for (int i = 0; i < Nodes.Count; i++)
				s[i] = Nodes[i].Text.Trim();
			return s;
		}

		[Fact]
		public void OpenAnalysesScriptAndItsIncludes()
		{
			Open("test.xml");
			string[] lines = Find<TextBox>("tbOutput").Text.Trim().Split('\n');
			// The included document is analysed whole, where its include stands, before the test
			// document creates its own objects and runs its instructions.
			string[] events = {
				"Analysing document test ...",
				"Loading assembly System.Windows.Forms from System.Windows.Forms.....",
				"Assembly System.Windows.Forms has been loaded",
				"Loading document " + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "other.xml") + "...",
				"Analysing document other ...",
				"Creating object Label",
				"other analysed.",
				"Creating object Form",
				"Creating object Button",
				"Executing instruction call",
				"Executing internal method init in object",
				"Executing instruction set",
				"test analysed.",
				"Finished" };
			Assert.Equal(events.Length, lines.Length);
			for (int i = 0; i < events.Length; i++)
				Assert.EndsWith("] " + events[i], lines[i].TrimEnd());
			Assert.Equal(new string[] { "test", "other" }, Texts(Find<TreeView>("tvOutline").Nodes));
			ComboBox documents = Find<ComboBox>("cbDocuments");
			Assert.Equal(new object[] { "test", "other" }, new ArrayList(documents.Items).ToArray());
			// The objects tree starts on the first document and lists its objects as "id:class".
			Assert.Equal(new string[] { "MainForm:Form", "OkButton:Button" }, Texts(Find<TreeView>("tvObjects").Nodes));

			Open("broken.xml");
			Assert.Contains("] Error on loading document, message:", Find<TextBox>("tbOutput").Text);
			// A failed load logs the error and keeps the two documents that were loaded before it.
			Assert.Equal(2, documents.Items.Count);
		}

		[Fact]
		public void SelectingOutlineElementShowsItsXml()
		{
			Open("test.xml");
			TreeView outline = Find<TreeView>("tvOutline");
			// Nodes[1] is the other document, and its Label element lies two levels below it;
			// selecting that element puts its XML in the code box.
			outline.SelectedNode = outline.Nodes[1].Nodes[0].Nodes[0];
			Assert.Equal("<object id=\"Label1\" class=\"Label\" Text=\"Other\" />", Find<RichTextBox>("tbCode").Text);
		}

		[Fact]
		public void ChoosingDocumentListsItsObjectsAndSelectingOneShowsProperties()
		{
			Open("test.xml");
			Find<ComboBox>("cbDocuments").SelectedIndex = 1;
			TreeView objects = Find<TreeView>("tvObjects");
			Assert.Equal(new string[] { "Label1:Label" }, Texts(objects.Nodes));
			objects.SelectedNode = objects.Nodes[0];
			// The property grid holds the live instance the script created, with its Text set from
			// the element's attribute.
			Label label = (Label)Find<PropertyGrid>("PropertyEditor").SelectedObject;
			Assert.Equal("Other", label.Text);
		}

		[Fact]
		public void RefreshRebuildsDocumentList()
		{
			Open("test.xml");
			ComboBox documents = Find<ComboBox>("cbDocuments");
			// The list is emptied by hand before each of the three refresh routes, so only the
			// refresh itself can bring both entries back.
			documents.Items.Clear();
			Menu(1, 0).PerformClick();
			Assert.Equal(2, documents.Items.Count);
			documents.Items.Clear();
			documents.ContextMenu.MenuItems[0].PerformClick();
			Assert.Equal(2, documents.Items.Count);
			documents.Items.Clear();
			Assert.Equal("", Command("refresh"));
			Assert.Equal(2, documents.Items.Count);
		}

		[Fact]
		public void ConsoleQueriesXPath()
		{
			Open("test.xml");
			Assert.Equal("Result:MainForm", Command("document(\"test\")/leppy/object/@id"));
			Assert.Equal("Result:prefixed", Command("document(\"test\")/leppy/object/ui:note/@text"));
			Assert.Equal("Document \"nosuch\" is not existing.", Command("document(\"nosuch\")/leppy"));
			Assert.Equal("Node specified by \"/leppy/nothing\" is not existing.", Command("document(\"test\")/leppy/nothing"));
		}

		[Fact]
		public void ConsoleReadsMembers()
		{
			Open("test.xml");
			Assert.Equal("Result:1", Command("document(\"test\").MainForm.Controls.Count"));
			// The lowercase "text" still finds Text, so member names match regardless of case.
			Assert.Equal("Result:Hello world", Command("document(\"test\").MainForm.text"));
			Assert.Equal("No such document.", Command("document(\"nosuch\").MainForm.Text"));
			Assert.Equal("No such instance.", Command("document(\"test\").Nobody.Text"));
			// An unknown id gives an error, but an unknown member along the path yields null.
			Assert.Equal("Result:null", Command("document(\"test\").MainForm.Nothing.Text"));
		}

		[Fact]
		public void ConsoleExecutesExpressions()
		{
			Assert.Equal("Result:2", Command("exec add(1,1)"));
			Assert.Equal("Result:a5", Command("exec concat('a', add(2,3))"));
			Assert.Equal("Result:2.5", Command("exec div(5, 2)"));
			Assert.Equal("Error on executing command, message:Unknown function nosuch", Command("exec nosuch(1)"));
			Assert.Equal("Error on executing command, message:Function add takes 2 operands, 3 given", Command("exec add(1,2,3)"));
			Assert.Equal("Error on executing command, message:Syntax error: unexpected end of expression", Command("exec add(1"));
			// Positions count from the start of the expression after "exec ", so in "add(1,)" 'a'
			// is at 0 and ')' is at 6.
			Assert.Equal("Error on executing command, message:Syntax error: unexpected ')' at position 6", Command("exec add(1,)"));
		}

		[Fact]
		public void ConsoleHelpCloseAndUnknown()
		{
			Assert.StartsWith("Debugger Help", Command("help"));
			Assert.Equal("All commands:add, sub, mul, div, concat,", Command("help cmd"));
			Assert.Equal("Operands:2\r\nDescriptions:Adds two numbers", Command("help cmd add"));
			Assert.Equal("No such command has found!", Command("help cmd nosuch"));
			Assert.Equal("Unknown command, input \"help\" to get the online help", Command("foo"));
			Open("test.xml");
			// close unloads every document: the list empties and a later member query finds no
			// document.
			Assert.Equal("", Command("close"));
			Assert.Empty(Find<ComboBox>("cbDocuments").Items);
			Assert.Equal("No such document.", Command("document(\"test\").MainForm.Text"));
		}

		[Fact]
		public void ConsoleEditsOnlyTheCommandLine()
		{
			Console console = Find<Console>("console1");
			console.SelectionStart = console.Text.Length;
			Key(console, Keys.Back);
			// Backspace on an empty command line leaves the banner and the prompt untouched.
			Assert.Equal("Please input help to get help\r\n>>", console.Text);
			Type(console, "exec add(1,23");
			// Backspace drops the "3". The selection below covers "1,", and deleting it leaves
			// "exec add(2". Delete then removes the "2", and typing "1,5)" gives "exec add(1,5)".
			Key(console, Keys.Back);
			console.Select(console.Text.Length - 3, 2);
			Key(console, Keys.Back);
			console.SelectionStart = console.Text.Length - 1;
			Key(console, Keys.Delete);
			Type(console, "1,5)");
			Assert.Equal("exec add(1,5)", console.CommandLine);
			// With the caret inside the banner, typing and deleting change neither the banner nor
			// the command, which still evaluates to 6.
			console.SelectionStart = 3;
			Type(console, "x");
			Key(console, Keys.Back);
			Key(console, Keys.Delete);
			Assert.StartsWith("Please input help", console.Text);
			Key(console, Keys.Enter);
			Assert.EndsWith("Result:6\r\n>>", console.Text);
			console.SelectionStart = console.Text.Length;
			Key(console, Keys.Up);
			Assert.Equal("exec add(1,5)", console.CommandLine);
			// A console that has no text yet takes a key without failing.
			Type(new Console(), "a");
		}

		[Fact]
		public void SaveWritesTheBoxText()
		{
			Open("test.xml");
			Command("help");
			TextBox output = Find<TextBox>("tbOutput");
			Console console = Find<Console>("console1");
			// Menu(1, 1) and the output box's second context entry save the output; Menu(1, 2) and
			// the console's second context entry save the console.
			MenuItem[] items = { Menu(1, 1), output.ContextMenu.MenuItems[1], Menu(1, 2), console.ContextMenu.MenuItems[1] };
			TextBox[] boxes = { output, output, console, console };
			for (int i = 0; i < items.Length; i++)
			{
				string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + ".txt");
				Answer(file);
				items[i].PerformClick();
				Assert.Equal(boxes[i].Text, File.ReadAllText(file));
				File.Delete(file);
			}
		}

		[Fact]
		public void ClearEmptiesTheBox()
		{
			TextBox output = Find<TextBox>("tbOutput");
			Console console = Find<Console>("console1");
			MenuItem[] items = { Menu(1, 3), output.ContextMenu.MenuItems[0], Menu(1, 4), console.ContextMenu.MenuItems[0] };
			TextBox[] boxes = { output, output, console, console };
			string[] cleared = { "", "", ">>", ">>" };
			for (int i = 0; i < items.Length; i++)
			{
				Open("test.xml");
				Command("help");
				items[i].PerformClick();
				Assert.Equal(cleared[i], boxes[i].Text);
			}
		}

		[Fact]
		public void ViewTogglesPanesAndCloseButtonsHideThem()
		{
			string[] panes = { "dpOutline", "dpResource", "dpOutput" };
			for (int i = 0; i < panes.Length; i++)
			{
				DockPanel pane = Find<DockPanel>(panes[i]);
				MenuItem item = Menu(2, i);
				item.PerformClick();
				Assert.False(pane.Visible || item.Checked);
				item.PerformClick();
				Assert.True(pane.Visible && item.Checked);

				Assert.False(pane.Focused);
				// The first click on the caption's close button moves focus into the pane, the
				// second closes it.
				Cursor.Position = pane.PointToScreen(new Point(pane.Width - 10, 8));
				// OnClick carries no position, so the real cursor is placed over the close button
				// beforehand.
				Raise(pane, "OnClick", EventArgs.Empty);
				Application.DoEvents();
				Assert.True(pane.Focused);
				// The bevel drawn while the mouse is over the close button survives a repaint.
				Raise(pane, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, 0, 0, 0));
				Bitmap shot = new Bitmap(pane.Width, pane.Height);
				pane.DrawToBitmap(shot, new Rectangle(0, 0, pane.Width, pane.Height));
				// A pixel 20 px from the right edge and 12 px down must be white after the
				// repaint.
				Assert.Equal(Color.White.ToArgb(), shot.GetPixel(pane.Width - 20, 12).ToArgb());
				Raise(pane, "OnClick", EventArgs.Empty);
				Assert.False(pane.Visible || item.Checked);
			}
		}

		[Fact]
		public void SwitchingTabsNamesTheOutputPane()
		{
			TabControl tabs = Find<TabControl>("tabControl1");
			tabs.SelectedIndex = 1;
			Assert.Equal("Debug", Find<DockPanel>("dpOutput").Caption);
			tabs.SelectedIndex = 0;
			Assert.Equal("Output", Find<DockPanel>("dpOutput").Caption);
		}

		[Fact]
		public void AboutShowsTheDialogAndExitCloses()
		{
			string shown = null;
			Timer t = new Timer();
			t.Interval = 200;
			// This 200 ms tick runs inside the About dialog's modal loop, before Answer's 300 ms
			// tick closes the dialog, and records the type of the newest form.
			t.Tick += delegate { t.Stop(); shown = Application.OpenForms[Application.OpenForms.Count - 1].GetType().Name; };
			t.Start();
			Answer(null);
			Menu(3, 3).PerformClick();
			Assert.Equal("AboutForm", shown);
			Menu(0, 2).PerformClick();
			Assert.True(m_Form.IsDisposed);
		}
	}
}
