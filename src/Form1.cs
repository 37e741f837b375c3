/*
 * A Windows Forms debugger for Leppy XML scripts. Form1_Load creates the Leppy builder and
 * subscribes to its load, analysis, object-creation, method-call and instruction events, each of
 * which appends a timestamped line to the Output tab. Opening a file loads it into the builder,
 * and each document the builder analyses is added to the outline tree. The resources pane lists
 * each document's named instances and shows the selected one in a PropertyGrid. The Debug console
 * sends each typed line through a chain of regexes to the XPath, attribute, expression and help
 * handlers. Builder stays null until the form has loaded.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;
using System.IO;
using Caldarix.Leppy;
using Caldarix.Leppy.Expression;
using System.Xml;
using System.Text.RegularExpressions;
namespace Velriza.Debugger
{
	/// <summary>
	/// Main window and entry point; it owns the builder, the processor and every pane, and all of
	/// its event handlers run on the UI thread.
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.StatusBar statusBar1;
		private System.Windows.Forms.Panel panel2;
		private DockPanel dpOutput;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.TextBox tbOutput;
		private System.Windows.Forms.TabPage tabPage2;
		private System.Windows.Forms.Splitter splitter4;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Windows.Forms.Splitter splitter3;
		private DockPanel dockPanel2;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.Panel panel4;
		private System.Windows.Forms.PropertyGrid PropertyEditor;
		private System.Windows.Forms.Splitter splitter5;
		private System.Windows.Forms.TreeView tvObjects;
		private System.Windows.Forms.ComboBox cbDocuments;
		private System.Windows.Forms.Splitter splitter2;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.TreeView tvOutline;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.Panel panel5;
		private System.Windows.Forms.RichTextBox tbCode;
		private Console console1;
		private System.Windows.Forms.ContextMenu contextMenu1;
		/// <summary>
		/// Created in Form1_Load and handed to Builder.Processor before any script is loaded.
		/// </summary>
		private IProcessor Processor=null;
		private System.Windows.Forms.Timer timer1;
		private System.Windows.Forms.MenuItem miSaveOutput;
		private System.Windows.Forms.MenuItem miClearOutput;
		private System.Windows.Forms.ContextMenu contextMenu2;
		private System.Windows.Forms.MenuItem miClearDebug;
		private System.Windows.Forms.MenuItem miSaveDebug;
		private System.Windows.Forms.SaveFileDialog saveFileDialog1;
		private System.Windows.Forms.ContextMenu contextMenu3;
		private System.Windows.Forms.MenuItem miRefresh;
		private System.Windows.Forms.MenuItem miOutline;
		private System.Windows.Forms.MenuItem miResource;
		private System.Windows.Forms.MenuItem miOutput;
		private DockPanel dpResource;
		private DockPanel dpOutline;
		private System.Windows.Forms.MenuItem menuItem6;
		private System.Windows.Forms.MenuItem menuItem7;
		private System.Windows.Forms.MenuItem miSaveOutput2;
		private System.Windows.Forms.MenuItem miSaveDebug2;
		private System.Windows.Forms.MenuItem miClearOutput2;
		private System.Windows.Forms.MenuItem miClearDebug2;
		private System.Windows.Forms.MenuItem menuItem8;
		private System.Windows.Forms.MenuItem menuItem10;
		private System.Windows.Forms.MenuItem menuItem11;
		private System.Windows.Forms.MenuItem menuItem12;
		private System.Windows.Forms.MenuItem menuItem13;
		private System.Windows.Forms.MenuItem menuItem14;
		private System.Windows.Forms.MenuItem menuItem9;
		private System.ComponentModel.IContainer components;
		Regex cmd_XPath_Query=new Regex(@"^\s*document\(\""([A-Za-z0-9_]+)\""\)(\/.*)",RegexOptions.Compiled|RegexOptions.Singleline);
		/// <summary>
		/// Group 1 is the rest of the line after exec, so "exec add(1,1)" yields "add(1,1)", and a
		/// bare "exec" yields an empty string.
		/// </summary>
		Regex cmd_Exec_cmd=new Regex(@"^\s*exec\s*(.*)",RegexOptions.Compiled|RegexOptions.Singleline);
		/// <summary>
		/// Needs whitespace between help and cmd, so a plain "help" falls through to cmd_Help;
		/// "help cmd add" yields "add" in group 1.
		/// </summary>
		Regex cmd_Help_cmd=new Regex(@"^\s*help\s+cmd\s*(.*)",RegexOptions.Compiled|RegexOptions.Singleline);
		Regex cmd_Help=new Regex(@"^\s*help\s*$",RegexOptions.Compiled|RegexOptions.Singleline);
		/// <summary>
		/// Attribute-read command. This pattern has no ^ anchor and is tried first in
		/// console1_OnCommand. For document("test").MainForm.Controls.Count, group 1 is test, group
		/// 2 is MainForm and group 3 is ".Controls.Count". Member segments after the instance allow
		/// only letters and digits.
		/// </summary>
		Regex cmd_get_attr=new Regex(@"document\(\""([A-Za-z0-9_]+)\""\)\.([A-Za-z0-9_]+)((\.[A-Za-z0-9]+)+)",RegexOptions.Compiled | RegexOptions.Singleline);
		/// <summary>
		/// Null until Form1_Load runs; the console handlers test it before every use.
		/// </summary>
		private Caldarix.Leppy.IUIBuilder Builder=null;

		public Form1()
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();
		}

		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Designer pattern: managed components are released only on an explicit Dispose, not
			// on finalization.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows 窗体设计器生成的代码
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Form1));
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.menuItem6 = new System.Windows.Forms.MenuItem();
			this.menuItem7 = new System.Windows.Forms.MenuItem();
			this.miSaveOutput2 = new System.Windows.Forms.MenuItem();
			this.miSaveDebug2 = new System.Windows.Forms.MenuItem();
			this.miClearOutput2 = new System.Windows.Forms.MenuItem();
			this.miClearDebug2 = new System.Windows.Forms.MenuItem();
			this.menuItem8 = new System.Windows.Forms.MenuItem();
			this.menuItem9 = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.miOutline = new System.Windows.Forms.MenuItem();
			this.miResource = new System.Windows.Forms.MenuItem();
			this.miOutput = new System.Windows.Forms.MenuItem();
			this.menuItem10 = new System.Windows.Forms.MenuItem();
			this.menuItem11 = new System.Windows.Forms.MenuItem();
			this.menuItem12 = new System.Windows.Forms.MenuItem();
			this.menuItem13 = new System.Windows.Forms.MenuItem();
			this.menuItem14 = new System.Windows.Forms.MenuItem();
			this.statusBar1 = new System.Windows.Forms.StatusBar();
			this.dpOutput = new Velriza.Debugger.DockPanel();
			this.panel2 = new System.Windows.Forms.Panel();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.tbOutput = new System.Windows.Forms.TextBox();
			this.contextMenu1 = new System.Windows.Forms.ContextMenu();
			this.miClearOutput = new System.Windows.Forms.MenuItem();
			this.miSaveOutput = new System.Windows.Forms.MenuItem();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.console1 = new Velriza.Debugger.Console();
			this.contextMenu2 = new System.Windows.Forms.ContextMenu();
			this.miClearDebug = new System.Windows.Forms.MenuItem();
			this.miSaveDebug = new System.Windows.Forms.MenuItem();
			this.splitter4 = new System.Windows.Forms.Splitter();
			this.splitter3 = new System.Windows.Forms.Splitter();
			this.dockPanel2 = new Velriza.Debugger.DockPanel();
			this.panel3 = new System.Windows.Forms.Panel();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.dpResource = new Velriza.Debugger.DockPanel();
			this.panel4 = new System.Windows.Forms.Panel();
			this.PropertyEditor = new System.Windows.Forms.PropertyGrid();
			this.splitter5 = new System.Windows.Forms.Splitter();
			this.tvObjects = new System.Windows.Forms.TreeView();
			this.contextMenu3 = new System.Windows.Forms.ContextMenu();
			this.miRefresh = new System.Windows.Forms.MenuItem();
			this.cbDocuments = new System.Windows.Forms.ComboBox();
			this.splitter2 = new System.Windows.Forms.Splitter();
			this.dpOutline = new Velriza.Debugger.DockPanel();
			this.panel1 = new System.Windows.Forms.Panel();
			this.tvOutline = new System.Windows.Forms.TreeView();
			this.panel5 = new System.Windows.Forms.Panel();
			this.tbCode = new System.Windows.Forms.RichTextBox();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
			this.dpOutput.SuspendLayout();
			this.panel2.SuspendLayout();
			this.tabControl1.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.tabPage2.SuspendLayout();
			this.dockPanel2.SuspendLayout();
			this.dpResource.SuspendLayout();
			this.panel4.SuspendLayout();
			this.dpOutline.SuspendLayout();
			this.panel1.SuspendLayout();
			this.panel5.SuspendLayout();
			this.SuspendLayout();
			// 
			// openFileDialog1
			// 
			this.openFileDialog1.Filter = "Leppy 脚本文件(*.xml)|*.xml";
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuItem1,
																					  this.menuItem6,
																					  this.menuItem5,
																					  this.menuItem10});
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 0;
			this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuItem2,
																					  this.menuItem3,
																					  this.menuItem4});
			this.menuItem1.Text = "&File";
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 0;
			this.menuItem2.Text = "&Open";
			this.menuItem2.Click += new System.EventHandler(this.LoadXML);
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 1;
			this.menuItem3.Text = "-";
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 2;
			this.menuItem4.Text = "&Exit";
			this.menuItem4.Click += new System.EventHandler(this.menuItem4_Click);
			// 
			// menuItem6
			// 
			this.menuItem6.Index = 1;
			this.menuItem6.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuItem7,
																					  this.miSaveOutput2,
																					  this.miSaveDebug2,
																					  this.miClearOutput2,
																					  this.miClearDebug2,
																					  this.menuItem8,
																					  this.menuItem9});
			this.menuItem6.Text = "&Edit";
			// 
			// menuItem7
			// 
			this.menuItem7.Index = 0;
			this.menuItem7.Shortcut = System.Windows.Forms.Shortcut.F5;
			this.menuItem7.Text = "&Refresh";
			this.menuItem7.Click += new System.EventHandler(this.miRefresh_Click);
			// 
			// miSaveOutput2
			// 
			this.miSaveOutput2.Index = 1;
			this.miSaveOutput2.Text = "Save Output";
			this.miSaveOutput2.Click += new System.EventHandler(this.SaveTextBox);
			// 
			// miSaveDebug2
			// 
			this.miSaveDebug2.Index = 2;
			this.miSaveDebug2.Text = "Save Debug Console";
			this.miSaveDebug2.Click += new System.EventHandler(this.SaveTextBox);
			// 
			// miClearOutput2
			// 
			this.miClearOutput2.Index = 3;
			this.miClearOutput2.Text = "Clear Output";
			this.miClearOutput2.Click += new System.EventHandler(this.ClearTextbox);
			// 
			// miClearDebug2
			// 
			this.miClearDebug2.Index = 4;
			this.miClearDebug2.Text = "Clear Debug Console";
			this.miClearDebug2.Click += new System.EventHandler(this.ClearTextbox);
			// 
			// menuItem8
			// 
			this.menuItem8.Index = 5;
			this.menuItem8.Text = "-";
			this.menuItem8.Visible = false;
			// 
			// menuItem9
			// 
			this.menuItem9.Index = 6;
			this.menuItem9.Text = "Options";
			this.menuItem9.Visible = false;
			this.menuItem9.Click += new System.EventHandler(this.menuItem9_Click);
			// 
			// menuItem5
			// 
			this.menuItem5.Index = 2;
			this.menuItem5.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.miOutline,
																					  this.miResource,
																					  this.miOutput});
			this.menuItem5.Text = "&View";
			// 
			// miOutline
			// 
			this.miOutline.Checked = true;
			this.miOutline.Index = 0;
			this.miOutline.Text = "&Tree Outline";
			this.miOutline.Click += new System.EventHandler(this.miOutline_Click);
			// 
			// miResource
			// 
			this.miResource.Checked = true;
			this.miResource.Index = 1;
			this.miResource.Text = "&Resources";
			this.miResource.Click += new System.EventHandler(this.miResource_Click);
			// 
			// miOutput
			// 
			this.miOutput.Checked = true;
			this.miOutput.Index = 2;
			this.miOutput.Text = "&Debug Output";
			this.miOutput.Click += new System.EventHandler(this.miOutput_Click);
			// 
			// menuItem10
			// 
			this.menuItem10.Index = 3;
			this.menuItem10.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.menuItem11,
																					   this.menuItem12,
																					   this.menuItem13,
																					   this.menuItem14});
			this.menuItem10.Text = "&Help";
			// 
			// menuItem11
			// 
			this.menuItem11.Index = 0;
			this.menuItem11.Text = "Leppy &Document";
			// 
			// menuItem12
			// 
			this.menuItem12.Index = 1;
			this.menuItem12.Text = "Leppy Tutorial";
			// 
			// menuItem13
			// 
			this.menuItem13.Index = 2;
			this.menuItem13.Text = "-";
			// 
			// menuItem14
			// 
			this.menuItem14.Index = 3;
			this.menuItem14.Text = "&About";
			this.menuItem14.Click += new System.EventHandler(this.ShowAbout);
			// 
			// statusBar1
			// 
			this.statusBar1.Location = new System.Drawing.Point(0, 539);
			this.statusBar1.Name = "statusBar1";
			this.statusBar1.Size = new System.Drawing.Size(688, 22);
			this.statusBar1.TabIndex = 7;
			this.statusBar1.Text = "statusBar1";
			// 
			// dpOutput
			// 
			this.dpOutput.Caption = "Output";
			this.dpOutput.Controls.Add(this.panel2);
			this.dpOutput.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.dpOutput.FocusedColorFrom = System.Drawing.Color.RoyalBlue;
			this.dpOutput.FocusedColorTo = System.Drawing.Color.SkyBlue;
			this.dpOutput.Location = new System.Drawing.Point(0, 379);
			this.dpOutput.Name = "dpOutput";
			this.dpOutput.Outline = System.Drawing.Color.Gray;
			this.dpOutput.Size = new System.Drawing.Size(688, 160);
			this.dpOutput.TabIndex = 10;
			this.dpOutput.Text = "Output";
			this.dpOutput.OnCloseClick += new System.EventHandler(this.miOutput_Click);
			// 
			// panel2
			// 
			this.panel2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.panel2.Controls.Add(this.tabControl1);
			this.panel2.Location = new System.Drawing.Point(0, 20);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(688, 140);
			this.panel2.TabIndex = 0;
			// 
			// tabControl1
			// 
			this.tabControl1.Appearance = System.Windows.Forms.TabAppearance.FlatButtons;
			this.tabControl1.Controls.Add(this.tabPage1);
			this.tabControl1.Controls.Add(this.tabPage2);
			this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControl1.Location = new System.Drawing.Point(0, 0);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(688, 140);
			this.tabControl1.TabIndex = 15;
			this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
			// 
			// tabPage1
			// 
			this.tabPage1.Controls.Add(this.tbOutput);
			this.tabPage1.Location = new System.Drawing.Point(4, 24);
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.Size = new System.Drawing.Size(680, 112);
			this.tabPage1.TabIndex = 0;
			this.tabPage1.Text = "Output";
			// 
			// tbOutput
			// 
			this.tbOutput.BackColor = System.Drawing.Color.Black;
			this.tbOutput.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.tbOutput.ContextMenu = this.contextMenu1;
			this.tbOutput.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tbOutput.Font = new System.Drawing.Font("Courier New", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.tbOutput.ForeColor = System.Drawing.Color.Gainsboro;
			this.tbOutput.Location = new System.Drawing.Point(0, 0);
			this.tbOutput.Multiline = true;
			this.tbOutput.Name = "tbOutput";
			this.tbOutput.ReadOnly = true;
			this.tbOutput.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.tbOutput.Size = new System.Drawing.Size(680, 112);
			this.tbOutput.TabIndex = 0;
			this.tbOutput.Text = "";
			// 
			// contextMenu1
			// 
			this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.miClearOutput,
																						 this.miSaveOutput});
			this.contextMenu1.Popup += new System.EventHandler(this.contextMenu1_Popup);
			// 
			// miClearOutput
			// 
			this.miClearOutput.Index = 0;
			this.miClearOutput.Text = "&Clear";
			this.miClearOutput.Click += new System.EventHandler(this.ClearTextbox);
			// 
			// miSaveOutput
			// 
			this.miSaveOutput.Index = 1;
			this.miSaveOutput.Text = "&Save as";
			this.miSaveOutput.Click += new System.EventHandler(this.SaveTextBox);
			// 
			// tabPage2
			// 
			this.tabPage2.Controls.Add(this.console1);
			this.tabPage2.Location = new System.Drawing.Point(4, 24);
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.Size = new System.Drawing.Size(680, 112);
			this.tabPage2.TabIndex = 1;
			this.tabPage2.Text = "Debug";
			this.tabPage2.Visible = false;
			// 
			// console1
			// 
			this.console1.BackColor = System.Drawing.Color.Black;
			this.console1.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.console1.CommandLine = "";
			this.console1.ContextMenu = this.contextMenu2;
			this.console1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.console1.Font = new System.Drawing.Font("Courier New", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.console1.ForeColor = System.Drawing.Color.Gainsboro;
			this.console1.Location = new System.Drawing.Point(0, 0);
			this.console1.Multiline = true;
			this.console1.Name = "console1";
			this.console1.Prompt = ">>";
			this.console1.ReadOnly = true;
			this.console1.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.console1.Size = new System.Drawing.Size(680, 112);
			this.console1.TabIndex = 0;
			this.console1.Text = "Please input help to get help\r\n>>";
			this.console1.OnCommand += new Velriza.Debugger.OnCommandEventHandler(this.console1_OnCommand);
			// 
			// contextMenu2
			// 
			this.contextMenu2.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.miClearDebug,
																						 this.miSaveDebug});
			// 
			// miClearDebug
			// 
			this.miClearDebug.Index = 0;
			this.miClearDebug.Text = "&Clear";
			this.miClearDebug.Click += new System.EventHandler(this.ClearTextbox);
			// 
			// miSaveDebug
			// 
			this.miSaveDebug.Index = 1;
			this.miSaveDebug.Text = "&Save as";
			this.miSaveDebug.Click += new System.EventHandler(this.SaveTextBox);
			// 
			// splitter4
			// 
			this.splitter4.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.splitter4.Location = new System.Drawing.Point(0, 376);
			this.splitter4.Name = "splitter4";
			this.splitter4.Size = new System.Drawing.Size(688, 3);
			this.splitter4.TabIndex = 16;
			this.splitter4.TabStop = false;
			// 
			// splitter3
			// 
			this.splitter3.Dock = System.Windows.Forms.DockStyle.Right;
			this.splitter3.Location = new System.Drawing.Point(509, 0);
			this.splitter3.Name = "splitter3";
			this.splitter3.Size = new System.Drawing.Size(3, 264);
			this.splitter3.TabIndex = 20;
			this.splitter3.TabStop = false;
			// 
			// dockPanel2
			// 
			this.dockPanel2.Caption = "Resources";
			this.dockPanel2.Controls.Add(this.panel3);
			this.dockPanel2.Dock = System.Windows.Forms.DockStyle.Right;
			this.dockPanel2.FocusedColorFrom = System.Drawing.Color.RoyalBlue;
			this.dockPanel2.FocusedColorTo = System.Drawing.Color.Violet;
			this.dockPanel2.Location = new System.Drawing.Point(512, 0);
			this.dockPanel2.Name = "dockPanel2";
			this.dockPanel2.Outline = System.Drawing.Color.Gray;
			this.dockPanel2.Size = new System.Drawing.Size(176, 264);
			this.dockPanel2.TabIndex = 19;
			this.dockPanel2.Text = "Resources";
			// 
			// panel3
			// 
			this.panel3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.panel3.Location = new System.Drawing.Point(0, 20);
			this.panel3.Name = "panel3";
			this.panel3.Size = new System.Drawing.Size(152, 407);
			this.panel3.TabIndex = 0;
			// 
			// imageList1
			// 
			this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.DimGray;
			// 
			// splitter1
			// 
			this.splitter1.Dock = System.Windows.Forms.DockStyle.Right;
			this.splitter1.Location = new System.Drawing.Point(509, 0);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(3, 376);
			this.splitter1.TabIndex = 28;
			this.splitter1.TabStop = false;
			// 
			// dpResource
			// 
			this.dpResource.Caption = "Resources";
			this.dpResource.Controls.Add(this.panel4);
			this.dpResource.Dock = System.Windows.Forms.DockStyle.Right;
			this.dpResource.FocusedColorFrom = System.Drawing.Color.RoyalBlue;
			this.dpResource.FocusedColorTo = System.Drawing.Color.SkyBlue;
			this.dpResource.Location = new System.Drawing.Point(512, 0);
			this.dpResource.Name = "dpResource";
			this.dpResource.Outline = System.Drawing.Color.Gray;
			this.dpResource.Size = new System.Drawing.Size(176, 376);
			this.dpResource.TabIndex = 27;
			this.dpResource.Text = "Resources";
			this.dpResource.OnCloseClick += new System.EventHandler(this.miResource_Click);
			// 
			// panel4
			// 
			this.panel4.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.panel4.Controls.Add(this.PropertyEditor);
			this.panel4.Controls.Add(this.splitter5);
			this.panel4.Controls.Add(this.tvObjects);
			this.panel4.Controls.Add(this.cbDocuments);
			this.panel4.Location = new System.Drawing.Point(0, 20);
			this.panel4.Name = "panel4";
			this.panel4.Size = new System.Drawing.Size(176, 355);
			this.panel4.TabIndex = 0;
			// 
			// PropertyEditor
			// 
			this.PropertyEditor.CommandsVisibleIfAvailable = true;
			this.PropertyEditor.Dock = System.Windows.Forms.DockStyle.Fill;
			this.PropertyEditor.LargeButtons = false;
			this.PropertyEditor.LineColor = System.Drawing.SystemColors.ScrollBar;
			this.PropertyEditor.Location = new System.Drawing.Point(0, 120);
			this.PropertyEditor.Name = "PropertyEditor";
			this.PropertyEditor.Size = new System.Drawing.Size(176, 235);
			this.PropertyEditor.TabIndex = 3;
			this.PropertyEditor.Text = "propertyGrid1";
			this.PropertyEditor.ViewBackColor = System.Drawing.SystemColors.Window;
			this.PropertyEditor.ViewForeColor = System.Drawing.SystemColors.WindowText;
			// 
			// splitter5
			// 
			this.splitter5.Dock = System.Windows.Forms.DockStyle.Top;
			this.splitter5.Location = new System.Drawing.Point(0, 117);
			this.splitter5.Name = "splitter5";
			this.splitter5.Size = new System.Drawing.Size(176, 3);
			this.splitter5.TabIndex = 2;
			this.splitter5.TabStop = false;
			// 
			// tvObjects
			// 
			this.tvObjects.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.tvObjects.ContextMenu = this.contextMenu3;
			this.tvObjects.Dock = System.Windows.Forms.DockStyle.Top;
			this.tvObjects.ImageIndex = -1;
			this.tvObjects.Location = new System.Drawing.Point(0, 20);
			this.tvObjects.Name = "tvObjects";
			this.tvObjects.SelectedImageIndex = -1;
			this.tvObjects.Size = new System.Drawing.Size(176, 97);
			this.tvObjects.TabIndex = 1;
			this.tvObjects.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvObjects_AfterSelect);
			// 
			// contextMenu3
			// 
			this.contextMenu3.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.miRefresh});
			// 
			// miRefresh
			// 
			this.miRefresh.Index = 0;
			this.miRefresh.Text = "&Refresh";
			this.miRefresh.Click += new System.EventHandler(this.miRefresh_Click);
			// 
			// cbDocuments
			// 
			this.cbDocuments.ContextMenu = this.contextMenu3;
			this.cbDocuments.Dock = System.Windows.Forms.DockStyle.Top;
			this.cbDocuments.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbDocuments.Location = new System.Drawing.Point(0, 0);
			this.cbDocuments.Name = "cbDocuments";
			this.cbDocuments.Size = new System.Drawing.Size(176, 20);
			this.cbDocuments.TabIndex = 0;
			this.cbDocuments.SelectedValueChanged += new System.EventHandler(this.cbDocuments_SelectedValueChanged);
			this.cbDocuments.SelectedIndexChanged += new System.EventHandler(this.cbDocuments_SelectedIndexChanged);
			this.cbDocuments.SelectionChangeCommitted += new System.EventHandler(this.cbDocuments_SelectedValueChanged);
			// 
			// splitter2
			// 
			this.splitter2.Location = new System.Drawing.Point(120, 0);
			this.splitter2.Name = "splitter2";
			this.splitter2.Size = new System.Drawing.Size(3, 376);
			this.splitter2.TabIndex = 30;
			this.splitter2.TabStop = false;
			// 
			// dpOutline
			// 
			this.dpOutline.Caption = "Tree Outline";
			this.dpOutline.Controls.Add(this.panel1);
			this.dpOutline.Dock = System.Windows.Forms.DockStyle.Left;
			this.dpOutline.FocusedColorFrom = System.Drawing.Color.RoyalBlue;
			this.dpOutline.FocusedColorTo = System.Drawing.Color.SkyBlue;
			this.dpOutline.Location = new System.Drawing.Point(0, 0);
			this.dpOutline.Name = "dpOutline";
			this.dpOutline.Outline = System.Drawing.Color.Gray;
			this.dpOutline.Size = new System.Drawing.Size(120, 376);
			this.dpOutline.TabIndex = 29;
			this.dpOutline.Text = "Tree Outline";
			this.dpOutline.OnCloseClick += new System.EventHandler(this.miOutline_Click);
			// 
			// panel1
			// 
			this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.panel1.Controls.Add(this.tvOutline);
			this.panel1.Location = new System.Drawing.Point(0, 20);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(120, 352);
			this.panel1.TabIndex = 0;
			// 
			// tvOutline
			// 
			this.tvOutline.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.tvOutline.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tvOutline.ImageIndex = -1;
			this.tvOutline.Location = new System.Drawing.Point(0, 0);
			this.tvOutline.Name = "tvOutline";
			this.tvOutline.SelectedImageIndex = -1;
			this.tvOutline.Size = new System.Drawing.Size(120, 352);
			this.tvOutline.TabIndex = 0;
			this.tvOutline.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvOutline_AfterSelect);
			// 
			// panel5
			// 
			this.panel5.Controls.Add(this.tbCode);
			this.panel5.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel5.Location = new System.Drawing.Point(123, 0);
			this.panel5.Name = "panel5";
			this.panel5.Size = new System.Drawing.Size(386, 376);
			this.panel5.TabIndex = 31;
			// 
			// tbCode
			// 
			this.tbCode.BackColor = System.Drawing.SystemColors.Control;
			this.tbCode.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.tbCode.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tbCode.Location = new System.Drawing.Point(0, 0);
			this.tbCode.Name = "tbCode";
			this.tbCode.ReadOnly = true;
			this.tbCode.Size = new System.Drawing.Size(386, 376);
			this.tbCode.TabIndex = 22;
			this.tbCode.Text = "";
			this.tbCode.TextChanged += new System.EventHandler(this.tbCode_TextChanged);
			// 
			// saveFileDialog1
			// 
			this.saveFileDialog1.Filter = "Text File(*.txt)|*.txt";
			// 
			// Form1
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(688, 561);
			this.Controls.Add(this.panel5);
			this.Controls.Add(this.splitter2);
			this.Controls.Add(this.dpOutline);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.dpResource);
			this.Controls.Add(this.splitter4);
			this.Controls.Add(this.dpOutput);
			this.Controls.Add(this.statusBar1);
			this.Menu = this.mainMenu1;
			this.Name = "Form1";
			this.Text = "Leppy Script Debugger";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.Load += new System.EventHandler(this.Form1_Load);
			this.dpOutput.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.tabControl1.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			this.tabPage2.ResumeLayout(false);
			this.dockPanel2.ResumeLayout(false);
			this.dpResource.ResumeLayout(false);
			this.panel4.ResumeLayout(false);
			this.dpOutline.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.panel5.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// 应用程序的主入口点。
		/// </summary>
		[STAThread]
		static void Main() 
		{
			// [STAThread] on Main gives the UI thread the single-threaded apartment that WinForms
			// dialogs such as OpenFileDialog require.
			Application.Run(new Form1());
		}

		private void Form1_Load(object sender, System.EventArgs e)
		{
			// Builder is set up in Load rather than in the constructor, so it is ready before any
			// menu or console command can run. Every event subscribed here only logs, except
			// OnBeforeAnalysisDocument, which also fills the outline tree.
			Builder=Caldarix.Leppy.Leppy.NewBuilder();
			Processor=new DefaultProcessor();
			Builder.Processor=Processor;
			Builder.OnBeforeAnalysisDocument+=new BeforeAnalysisDocumentEvent(Builder_OnBeforeAnalysisDocument);
			Builder.OnAfterAnalysisDocument+=new AfterAnalysisDocumentEvent(Builder_OnAfterAnalysisDocument);
			Builder.OnObjectCreate+=new ObjectCreateEvent(Builder_OnObjectCreate);			
			Builder.OnCallMethod+=new CallMethodEvent(Builder_OnCallMethod);			
			Builder.OnBeforeExecuteInstruction+=new ExecuteInstructionEvent(Builder_ExecuteInstruction);		
			Builder.OnAfterLoadAssembly+=new AfterLoadAssemblyEvent(Builder_OnAfterLoadAssembly);			
			Builder.OnBeforeLoadAssembly+=new BeforeLoadAssemblyEvent(Builder_OnBeforeLoadAssembly);			
			Builder.OnLoadDocument+=new LoadDocumentEvent(Builder_OnLoadDocument);			
		}

		private void AddOutput(string s)
		{
			// Putting a zero-length selection at the end and then assigning SelectedText appends
			// without rebuilding the whole text, and it works on a ReadOnly box. A line reads like
			// "[14:03:22] Finished" followed by CRLF.
			tbOutput.SelectionStart=tbOutput.Text.Length;
			tbOutput.SelectionLength=0;
			tbOutput.SelectedText=String.Format("[{0}] {1}\r\n",System.DateTime.Now.ToLongTimeString(),s);
		}

		private void Builder_OnBeforeAnalysisDocument(object sender,BeforeAnalysisDocumentEventArgs e)
		{
			AddOutput(string.Format("Analysing document {0} ...",e.DocName));
			// This hook is the only place the outline gets entries. Each analysed document,
			// including any the script pulls in, becomes its own root node.
			LoadXML(e.Document,e.DocName);
		}

		private void Builder_OnAfterLoadAssembly(object sender, AfterLoadAssemblyEventArgs e)
		{
			AddOutput(string.Format("Assembly {0} has been loaded",e.Namespace));
		}

		private void Builder_OnBeforeLoadAssembly(object sender, BeforeLoadAssemblyEventArgs e)
		{
			AddOutput(string.Format("Loading assembly {0} from {1}.....",e.Namespace,e.URL));
		}

		private void Builder_ExecuteInstruction(object sender, ExecuteInstructionEventArgs e)
		{
			AddOutput(string.Format("Executing instruction {0}",e.Instruction.Name));
		}

		private void Builder_OnCallMethod(object sender, CallMethodEventArgs e)
		{
			// Reads e.MethodNode.ParentNode.Name, so the method node's parent appears in the log.
			AddOutput(String.Format("Executing internal method {0} in {1}",e.MethodName,e.MethodNode.ParentNode.Name));
		}

		private void Builder_OnObjectCreate(object sender, ObjectCreateEventArgs e)
		{
			AddOutput(string.Format("Creating object {0}",e.Instance.GetType().Name));
		}

		private void Builder_OnAfterAnalysisDocument(object sender,AfterAnalysisDocumentEventArgs e)
		{
			AddOutput(string.Format("{0} analysed.",e.Document.Name));
		}

		private void Builder_OnLoadDocument(object sender, LoadDocumentEventArgs e)
		{
			AddOutput(String.Format("Loading document {0}...",e.FileName));
		}


		private void tabControl1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Keeps the dock panel caption in step with the active tab, either "Output" or
			// "Debug".
			dpOutput.Caption=(sender as TabControl).SelectedTab.Text;
		}

		/// <summary>
		/// Recursive depth-first copy of the element tree. Text, whitespace and comment nodes are
		/// skipped at entry, so PreserveWhitespace in the loader adds no outline entries. Each tree
		/// node's Tag holds its XmlNode for tvOutline_AfterSelect.
		/// </summary>
		private void ShowXml(TreeNode treeParent, XmlNode xmlParent)
		{
			if (xmlParent.NodeType != XmlNodeType.Element)
				return;
 
			TreeNode tn = new TreeNode(xmlParent.Name, -1, -1);
			tn.Tag = xmlParent; 
			treeParent.Nodes.Add(tn);

			foreach (XmlNode xnChild in xmlParent)
				ShowXml(tn, xnChild);
		}

		private void LoadXML(XmlDocument doc, string DocName)
		{
			// The root node for the document name gets a null Tag, so selecting it leaves the code
			// view unchanged.
			TreeNode tn = new TreeNode(DocName, -1, -1);
			tn.Tag = null; 
			ShowXml(tn, doc.DocumentElement);
			tvOutline.Nodes.Add(tn);
		}

		/// <summary>
		/// File &gt; Open handler. It shares the name of the overload above but has the
		/// event-handler signature.
		/// </summary>
		private void LoadXML(object sender, System.EventArgs e)
		{
			if (openFileDialog1.ShowDialog()==DialogResult.Cancel)
				return;

			XmlDocument doc=new XmlDocument();
			// Whitespace is kept so the OuterXml shown in tbCode keeps the file's layout.
			doc.PreserveWhitespace=true;
			// A null XmlResolver stops the loader from fetching external DTDs or entities that the
			// file references.
			doc.XmlResolver=null;
			try
			{
				doc.Load(openFileDialog1.FileName);	
				// The outline is cleared only after a successful load; a file that fails to load is
				// reported and the documents already loaded are kept.
				tvOutline.Nodes.Clear();
			}
			catch(Exception ex)
			{
				AddOutput("Error on loading document, message:"+ex.Message);
				return;
			}			
			// Order matters here. The builder is cleared and the log emptied before Load, and Load
			// raises the analysis events that rebuild the outline and write fresh log lines.
			Builder.Clear();
			tbOutput.Text="";
			// The document is registered under the name LexLib.ExtractFileName returns for the
			// chosen path, and that name is the one the console commands use.
			Builder.Load(doc,null,LexLib.ExtractFileName(openFileDialog1.FileName));
			AddOutput("Finished");
			RefreshDocuments();
		}

		/// <summary>
		/// Rebuilds the document combo box from Builder.Documents and reloads the instance tree.
		/// The combo's Tag works as a busy flag: while it is 1, a nested call only clears the items
		/// and returns.
		/// </summary>
		private void RefreshDocuments()
		{
			cbDocuments.Items.Clear();
			if (object.Equals(cbDocuments.Tag,1))
				return;
			cbDocuments.Tag=1;
			foreach(string s in Builder.Documents.Keys)
			{
				cbDocuments.Items.Add(s);
			}

			tvObjects.Nodes.Clear();
			// The first document's objects are loaded here only when the combo holds more than two
			// entries; with one or two, the tree is cleared.
			if (cbDocuments.Items.Count>2)
			{
				cbDocuments.SelectedIndex=0;
				LoadObjects(cbDocuments.Items[0] as string);
			}
			else
			{
				cbDocuments.Text="";
				tvObjects.Nodes.Clear();
			}
			
			// Selecting index 0 sets the combo's text to the first document name.
			if (cbDocuments.Items.Count!=0)
				cbDocuments.SelectedIndex=0;

			// Resetting the tag to 0 allows the next rebuild.
			cbDocuments.Tag=0;
		}

		
		/// <summary>
		/// Lists the named instances of one document in tvObjects. The label right-aligns the key
		/// to width 10, so key "btn" with a Button gives "       btn:Button ". A null entry gets
		/// the type text "Null".
		/// </summary>
		private void LoadObjects(string DocName)
		{
			// A name the builder does not hold, or an entry that is not a DocumentWrapper, leaves
			// the tree empty.
			DocumentWrapper doc=Builder.Documents[DocName] as DocumentWrapper;
			tvObjects.Nodes.Clear();
			if (doc==null)
				return;
			TreeNode n;
			object o;
			foreach(string ss in doc.Keys)
			{
				o=doc[ss];
				if (o!=null)
					n=new TreeNode(String.Format("{0,10}:{1} ",ss,o.GetType().Name),-1,-1);
				else
					n=new TreeNode(String.Format("{0,10}:Null ",ss),-1,-1);
				// The Tag keeps the instance itself so the PropertyGrid can edit it live.
				n.Tag=o;
				tvObjects.Nodes.Add(n);
			}
		}

		private void tvOutline_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			if (tvOutline.SelectedNode.Tag==null)
				return;
			// Every non-root outline node holds an XmlNode (see ShowXml), so the cast yields a
			// node here.
			XmlNode o= tvOutline.SelectedNode.Tag as XmlNode;
			tbCode.Text=o.OuterXml;
		}

		/// <summary>
		/// A null node or a null Tag both clear the PropertyGrid rather than leaving the old object
		/// shown.
		/// </summary>
		private void tvObjects_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			TreeNode n=tvObjects.SelectedNode;
			if (n==null)
			{
				PropertyEditor.SelectedObject=null;
				return;
			}
			object obj=n.Tag;
			if (obj==null)
			{
				PropertyEditor.SelectedObject=null;
				return;
			}
			PropertyEditor.SelectedObject=obj;
		}

		/// <summary>
		/// Wired to both SelectedValueChanged and SelectionChangeCommitted, so one user pick can
		/// reload the tree twice. An empty text skips the reload.
		/// </summary>
		private void cbDocuments_SelectedValueChanged(object sender, System.EventArgs e)
		{
			if (cbDocuments.Text.Length!=0)
				LoadObjects(cbDocuments.Text);
		}

		private void menuItem4_Click(object sender, System.EventArgs e)
		{
			base.Close();			
		}

		private void XPath_Query(string DocName,string XPath)
		{
			if (Builder==null)
			{
				console1.WriteLine(string.Format("No leppy file has opened, Failed to query XPath \"{1}\" in document {0}",DocName,XPath));
				return;
			}
			DocumentWrapper doc=Builder.Documents[DocName] as DocumentWrapper;
			if (doc==null)
			{
				console1.WriteLine(string.Format("Document \"{0}\" is not existing.",DocName));
				return;
			}
			try
			{
				// The document's namespace manager lets prefixed names in the XPath resolve. Only
				// the first match is used.
				XmlNode n=doc.Document.SelectSingleNode(XPath,doc.NamespaceManager);
				if (n==null)
				{
					console1.WriteLine(string.Format("Node specified by \"{0}\" is not existing.",XPath));
					return;
				}					
				
				// XmlNode.Value is null for elements, so querying an element prints "Result:" with
				// nothing after it. Attributes and text nodes print their content.
				console1.WriteLine("Result:" + n.Value);
			}
			catch(Exception ex)
			{
				console1.WriteLine("Exception raised while querying, message:"+ex.Message);
			}
		}

		private void Exec_Cmd(string cmd)
		{
			if (Builder==null)
			{
				console1.WriteLine("No leppy file has opened, unable to execute command:"+cmd);
				return;
			}
			try
			{
				// The text after "exec" goes to Builder.Evaluate unchanged. Parse and runtime
				// errors both end up in the catch below.
				ValueObject o=Builder.Evaluate(cmd);
				console1.WriteLine("Result:" + o.ToString());
			}
			catch(Exception ex)
			{
				console1.WriteLine("Error on executing command, message:" + ex.Message);
			}
		}

		private void help_cmd(string cmd)
		{
			if (Builder==null)
			{
				console1.WriteLine("No leppy file has opened, unable to execute command:"+cmd);
				return;
			}
			// An empty or blank argument lists every key in Builder.Expression.Functions, each
			// followed by ", ", including the last one.
			if (cmd.Trim().Length==0)
			{//列出所有函数名字
				System.Text.StringBuilder sb=new System.Text.StringBuilder();
				sb.Append("All commands:");
				foreach(string s in Builder.Expression.Functions.Keys)
				{
					sb.AppendFormat("{0}, ",s);
				}
				console1.WriteLine(sb.ToString());
			}
			else
			{
				// The lookup uses the trimmed name as given, so "help cmd  add " finds "add". A
				// missing key, or a value that is not an IFunction, prints the not-found message.
				IFunction f=Builder.Expression.Functions[cmd.Trim()] as IFunction;
				if (f==null)
				{
					console1.WriteLine("No such command has found!");
				}
				else
				{
					console1.WriteLine(string.Format("Operands:{0}\r\nDescriptions:{1}",f.Operands,f.Description));
				}
			}
		}
		
		private void help()
		{
			console1.WriteLine("Debugger Help \r\n"+
				"XPath Query             document(\"Document's Name\")/XPath Expression\r\n"+
				"Read Attribute          document(\"Document's Name\").Instance.Property\r\n"+
				"    e.g. document(\"test\").MainForm.Controls.Count\r\n"+
				"Execute expression      exec expression\r\n"+
				"    e.g. exec add(1,1)\r\n"+
				"Function help           help cmd [function]\r\n"+
				"Close current document\t close\r\n"+
				"Refresh the documents\t refresh\r\n"+
				"Press up to uses the last command");
		}
		private void Get_Attr(string doc,string obj,string member)
		{
			// Drops the leading dot captured by cmd_get_attr, so ".Controls.Count" becomes
			// "Controls.Count" before it goes to Invoker.getAttribute.
			string s=member.Remove(0,1);
			if (Builder==null)
				console1.WriteLine("No leppy file has opened.");
			else
			{
				DocumentWrapper d=Builder.Documents[doc] as DocumentWrapper;
				if (d==null)
					console1.WriteLine("No such document.");
				else
				{
					// The instance is looked up by the name written right after document(...).
					object o=d[obj];
					if (o==null)
						console1.WriteLine("No such instance.");
					else
					{
						object r=Invoker.getAttribute(o,s,true);
						if (r==null)
							console1.WriteLine("Result:null");
						else
							console1.WriteLine("Result:"+r.ToString());
					}
				}
			}
		}
		/// <summary>
		/// Empties the builder and the document list. The outline tree and the log are left as they
		/// are.
		/// </summary>
		private void CloseInstance()
		{
			Builder.Clear();
			RefreshDocuments();
		}
		/// <summary>
		/// Checks patterns in a fixed order, and the first match wins. Attribute read comes first,
		/// then XPath, exec, help cmd and help, and finally case-insensitive exact "close" and
		/// "refresh". Because the attribute pattern is not anchored, any line containing
		/// document("x").a.b goes to Get_Attr.
		/// </summary>
		private void console1_OnCommand(object Sender, OnCommandEventArgs e)
		{
			string cmd=e.Command.Trim();
			
			Match mt=cmd_get_attr.Match(cmd);
			if (mt.Success)
			{
				Get_Attr(mt.Groups[1].Value,mt.Groups[2].Value,mt.Groups[3].Value); 
				return;
			}
			mt=cmd_XPath_Query.Match(cmd);
			if(mt.Success)
			{
				XPath_Query(mt.Groups[1].Value,mt.Groups[2].Value);
				return;
			}
			mt=cmd_Exec_cmd.Match(cmd);
			if(mt.Success)
			{
				Exec_Cmd(mt.Groups[1].Value);
				return;
			}
			mt=cmd_Help_cmd.Match(cmd);
			if(mt.Success)
			{
				help_cmd(mt.Groups[1].Value);
				return;
			}
			mt=cmd_Help.Match(cmd);
			if(mt.Success)
			{				
				help();
				return;
			}
			
			if (String.Compare(cmd,"close",true)==0)
			{
				CloseInstance();
				return;
			}
			if (String.Compare(cmd,"refresh",true)==0)
			{
				RefreshDocuments();
				return;
			}
			console1.WriteLine("Unknown command, input \"help\" to get the online help");
		}


		private void contextMenu1_Popup(object sender, System.EventArgs e)
		{
		
		}

		/// <summary>
		/// Shared by the Edit menu and both context menus. The sender's identity picks the box to
		/// clear, so one handler serves four items.
		/// </summary>
		private void ClearTextbox(object sender, System.EventArgs e)
		{
			if (sender==miClearOutput || sender==miClearOutput2)
				tbOutput.Text="";
			if (sender==miClearDebug || sender==miClearDebug2)
				console1.Text="";
		}

		private void SaveTextBox(object sender, System.EventArgs e)
		{
			if (saveFileDialog1.ShowDialog()==DialogResult.Cancel)
				return;
			
			// The file is truncated rather than appended to (false), and the text is written in
			// the system's ANSI code page (Encoding.Default). The finally block closes the writer
			// even if a write throws.
			StreamWriter sw=new StreamWriter(saveFileDialog1.FileName,false,Encoding.Default);
			try
			{
				// Only the two output items save tbOutput; any other sender saves the debug
				// console.
				if (sender==miSaveOutput || sender==miSaveOutput2)
					sw.Write(tbOutput.Text);
				else
					sw.Write(console1.Text);
			}
			finally
			{
				sw.Close();
			}
			sw=null;
		}

		private void cbDocuments_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			
		}

		private void miRefresh_Click(object sender, System.EventArgs e)
		{
			RefreshDocuments();				
		}

		/// <summary>
		/// Also wired to the dock panel's close button. Closing the panel therefore unchecks the
		/// menu item too, and the two stay in step.
		/// </summary>
		private void miOutline_Click(object sender, System.EventArgs e)
		{
			miOutline.Checked=!miOutline.Checked;
			dpOutline.Visible=miOutline.Checked;
		}

		private void miResource_Click(object sender, System.EventArgs e)
		{
			miResource.Checked=!miResource.Checked;
			dpResource.Visible=miResource.Checked;
		}

		private void miOutput_Click(object sender, System.EventArgs e)
		{
			miOutput.Checked=!miOutput.Checked;
			dpOutput.Visible=miOutput.Checked;
		}

		private void menuItem9_Click(object sender, System.EventArgs e)
		{
			// The Options item is hidden in the designer, so this dialog opens only if the item is
			// made visible.
			Options opt=new Options();
			opt.ShowDialog();
			opt.Dispose();
			opt=null;
		}

		private void tbCode_TextChanged(object sender, System.EventArgs e)
		{
		
		}

		private void ShowAbout(object sender, System.EventArgs e)
		{
			AboutForm about=new AboutForm();
			about.ShowDialog();
			about.Dispose();
			about=null;
		}
	}
}
