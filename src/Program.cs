/*
 * Starts the Windows Forms app, running a Ventana form until it closes.
 */
using System;
using System.Windows.Forms;

namespace Centrador
{
	static class Program
	{
		/// <summary>
		/// Windows Forms requires a single-threaded apartment for its COM-based features.
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.Run(new Ventana());
		}
	}
}
