/*
 * The base form of every host window: a window that writes lines to the program's log.
 */
using System;
using System.Windows.Forms;

namespace ValdaRio.Forms
{
	public class FormBase : Form
	{
		/// <summary>
		/// Writes one formatted line, with the time in front, to standard output.
		/// </summary>
		public void Log(string format, params object[] args)
		{
			Console.WriteLine("{0:HH:mm:ss} {1}", DateTime.Now, string.Format(format, args));
		}
	}
}
