/*
 * A read-only multiline text box that works as a command console, where input is only accepted on
 * the last line after the prompt. Key handlers use CanOperatable to keep edits after the prompt on
 * that line. Enter reads CommandLine, raises OnCommand, stores the command for recall with Up and
 * appends a fresh prompt line. All output is appended by moving the selection to the end of the
 * text and replacing it, so the caret always finishes at the end.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using Velriza.Debugger;


namespace Velriza.Debugger
{
	public delegate void OnCommandEventHandler(object sender, OnCommandEventArgs e);

	public class OnCommandEventArgs : EventArgs
	{
		private string m_Command;

		public OnCommandEventArgs(string Command)
		{
			m_Command = Command;
		}

		public OnCommandEventArgs()
		{
			m_Command = "";
		}

		public string Command
		{
			get { return m_Command; }
		}
	}

	public class Console : System.Windows.Forms.TextBox
	{
		private string m_Prompt;
		private string m_LastCommand;

		private System.ComponentModel.Container components = null;

		[Category("Action")]
		public event OnCommandEventHandler OnCommand;

		public Console()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region 组件设计器生成的代码
		private void InitializeComponent()
		{
			this.Name = "Console";

			base.Multiline = true;
			base.ReadOnly = true;

			m_Prompt = ">>";
			m_LastCommand = "";
		}
		#endregion

		private void Console_Load(object sender, System.EventArgs e)
		{
		}

		private bool CanOperatable()
		{
			return CanOperatable(base.SelectionStart);
		}

		private bool CanOperatable(int Position)
		{
			if (base.Lines.Length == 0) return false; // without data, nothing is editable
			// Text.Length - Position is the caret's distance from the end; adding the prompt
			// length must not exceed the last line's length. With last line ">>ab" (4) and prompt
			// 2, offsets 0 to 2 from the end pass, while offset 3 (inside the prompt) gives 5 > 4
			// and fails.
			return (((this.Text.Length - Position) + m_Prompt.Length) <= base.Lines[base.Lines.Length - 1].Length);
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			if (CanOperatable())
			{
				char c = e.KeyChar;
				// Accepted characters are written by replacing the selection and marked handled;
				// other characters, such as control keys, fall through to the base handler.
				if (Char.IsLetterOrDigit(c) || Char.IsPunctuation(c) || Char.IsSeparator(c) || Char.IsSymbol(c))
				{
					this.SelectedText = e.KeyChar.ToString();
					e.Handled = true;
				}
			}

			base.OnKeyPress (e);
		}

		protected override void OnKeyUp(KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter)
			{
				if (OnCommand != null)
				{
					// Read before AddNewLine, which would leave the last line holding only an
					// empty prompt.
					string cmd = this.CommandLine;
					OnCommand(this, new OnCommandEventArgs(cmd));
					// The recalled command is only updated when a handler is attached.
					m_LastCommand = cmd;
				}
				AddNewLine();
				e.Handled = true;
			}

			base.OnKeyUp (e);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (CanOperatable())
			{
				switch(e.KeyCode)
				{
					case Keys.Back:
						// Checks the position one back, so Backspace right after the prompt cannot
						// erase the prompt's last character.
						if (CanOperatable(base.SelectionStart - 1))
						{
							// Moves the caret back one and selects that character so the
							// assignment below removes it; a selection is removed as it stands.
							if (this.SelectionLength == 0)
							{
								base.SelectionStart --;
								this.SelectionLength = 1;
							}
							this.SelectedText = string.Empty;
						}
						break;

					case Keys.Delete:
						if (this.SelectionLength == 0) this.SelectionLength = 1;
						this.SelectedText = string.Empty;
						break;

					case Keys.Up:
						this.CommandLine = m_LastCommand;
						break;

					// Unlisted keys return before Handled is set; handled keys still reach
					// base.OnKeyDown below, with Handled already true.
					default:
						base.OnKeyDown(e);
						return;
				}
				e.Handled = true;
			}

			base.OnKeyDown (e);
		}

		/// <summary>
		/// Text of the last line after the prompt, so "&gt;&gt;dir" gives "dir"; empty if the last
		/// line is shorter than the prompt or does not start with it.
		/// </summary>
		public string CommandLine
		{
			get
			{
				if (this.Lines.Length == 0) return string.Empty; // without data, return
				string LastLine = this.Lines[this.Lines.Length - 1];
				if (LastLine.Length < m_Prompt.Length) return string.Empty; // length is too short
				if (string.Compare(LastLine, 0, m_Prompt, 0, m_Prompt.Length) != 0) return string.Empty; // not defined prompt
					
				return LastLine.Remove(0, m_Prompt.Length);
			}
			set
			{
				if (this.Lines.Length == 0) AddNewLine(value);

				string LastLine = this.Lines[this.Lines.Length - 1];
				if (LastLine.Length < m_Prompt.Length) AddNewLine(value);
				else
					if (string.Compare(LastLine, 0, m_Prompt, 0, m_Prompt.Length) != 0) AddNewLine(value);
					else
					{
						// Replacing from the last line break to the end rewrites the whole last
						// line, break included, with a new prompt and the given value.
						int idx = this.Text.LastIndexOf("\r\n");
						if (-1 == idx) AddNewLine(value);
						else
						{
							this.SelectionStart = idx;
							this.SelectionLength = this.Text.Length - idx;
							this.SelectedText = string.Format("\r\n{0}{1}", m_Prompt, value);
							this.SelectionStart = this.Text.Length;
						}
					}
			}
		}

		/// <summary>
		/// Collapses the selection at the end first, so the insert never overwrites selected text.
		/// </summary>
		private void AddNewLine(string CommandLine)
		{
			base.SelectionStart = this.Text.Length;
			base.SelectionLength = 0;
			base.SelectedText = string.Format("\r\n{0}{1}", m_Prompt, CommandLine);
			base.SelectionStart = this.Text.Length;
		}

		private void AddNewLine()
		{
			AddNewLine("");
		}

		/// <summary>
		/// Appends a line without a prompt.
		/// </summary>
		public void WriteLine(string s)
		{
			base.SelectionStart = this.Text.Length;
			base.SelectionLength = 0;
			base.SelectedText = string.Format("\r\n{0}", s);
			base.SelectionStart = this.Text.Length;
		}

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged (e);
			// Keeps the caret, which every append leaves at the end, in view.
			base.ScrollToCaret();
		}

		public string Prompt
		{
			get { return m_Prompt; }
			set { m_Prompt = value; }
		}

		/// <summary>
		/// Hides the inherited property inside this class; InitializeComponent sets the real base
		/// values.
		/// </summary>
		private bool Multiline
		{
			get { return true; }
		}

		private bool ReadOnly
		{
			get { return true; }
		}

		/// <summary>
		/// The setter keeps the text ending with the prompt: "" becomes "&gt;&gt;", "ok" becomes
		/// "ok\r\n&gt;&gt;", and text already ending in "&gt;&gt;" is kept as is.
		/// </summary>
		public override string Text
		{
			get
			{
				return base.Text;
			}
			set
			{
				if (value.EndsWith(m_Prompt))
					base.Text = value;
				else
					if (value.Length == 0)
						base.Text = m_Prompt;
					else
						base.Text = value + "\r\n" + m_Prompt;
			}
		}
	}
}
