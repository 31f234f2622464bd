using System;
using System.Windows.Forms;

namespace ProximityPaint
{
	static class Program
	{
		/// <summary>
		/// The paint program: Form1 connects to the proximity server and waits for its presences
		/// while it is made.
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new Form1());
		}
	}
}
