/*
 * An empty 292 by 266 Options window, since its designer code adds no controls.
 */
using System;
using System.Windows.Forms;

namespace Velriza.Debugger
{
	public class Options : System.Windows.Forms.Form
	{
		public Options()
		{
			InitializeComponent();
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			// 
			// Options
			// 
			this.ClientSize = new System.Drawing.Size(292, 266);
			this.Name = "Options";
			this.Text = "Options";
		}
		#endregion
	}
}
