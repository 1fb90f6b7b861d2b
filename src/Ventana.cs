/*
 * Lives in the notification area and registers three global hotkeys, Ctrl+Shift+A, B and C, which
 * act on whatever window is in the foreground: show its top-left position, fill its screen's
 * working area, or center it. Hotkeys are registered when the form loads and released when it
 * closes. WndProc routes each hotkey message to the matching action by its key and modifier
 * payload. The tray icon toggles the form's visibility.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Centrador
{
	public class Ventana : Form
	{
		/// <summary>
		/// Field order must stay left, top, right, bottom, because GetWindowRect fills it in that
		/// order.
		/// </summary>
		struct Rectángulo
		{
			public readonly int Izquierda;
			public readonly int Arriba;
			public readonly int Derecha;
			public readonly int Abajo;
		}
		/// <summary>
		/// Modifier flags passed to RegisterHotKey; they combine with OR, so Ctrl | Shift is 6.
		/// </summary>
		const int NoEsUnModificador = 0x0000;
		const int Alt = 0x0001;
		const int Ctrl = 0x0002;
		const int Shift = 0x0004;
		const int Win = 0x0008;

		int Modificador { get; }
		IntPtr Manejador { get; }
		int IdC { get; }
		int IdB { get; }
		int IdA { get; }

		int TeclaA { get; }
		int TeclaB { get; }
		int TeclaC { get; }

		const int IdDeMensajeDeAtajo = 0x0312;

		[DllImport("User32.dll")]
		private static extern bool SetForegroundWindow(IntPtr manejador);

		[DllImport("User32.dll")]
		private static extern bool MoveWindow(IntPtr manejador, int x, int y, int anchuraNueva, int alturaNueva, bool repintar);

		[DllImport("User32.dll")]
		private static extern bool GetWindowRect(IntPtr manejador, out Rectángulo rectángulo);

		[DllImport("User32.dll")]
		private static extern IntPtr GetForegroundWindow();

		[DllImport("User32.dll")]
		private static extern bool RegisterHotKey(IntPtr manejador, int id, int modificador, int tecla);

		[DllImport("User32.dll")]
		private static extern bool UnregisterHotKey(IntPtr manejador, int id);

		[DllImport("user32.dll")]
		private static extern bool ShowWindow(IntPtr manejador, int estadoDeLaVentana);

		System.ComponentModel.IContainer components;

		public Ventana()
		{
			InitializeComponent();
			ocultarButton.Click += (t, a) => Hide();
			salirButton.Click += (t, a) => Close();
			Load += (t, a) => Anclar();
			// Unregistering here pairs with the registration in Load, and disposing the icon takes
			// it out of the notification area when the app exits.
			FormClosing += (t, a) =>
			{
				Desanclar();
				ventanaNotifyIcon.Dispose();
			};

			ventanaNotifyIcon.Click += (t, a) =>
			{
				if (Visible)
				{
					Hide();
				}
				else
				{
					Show();
					SetForegroundWindow(Handle);
				}
			};

			// Reading Handle in the constructor creates the native window early, so the ids and
			// the later registrations all use this same handle.
			Manejador = Handle;
			Modificador = Ctrl | Shift;
			TeclaA = (int)Keys.A;
			TeclaB = (int)Keys.B;
			TeclaC = (int)Keys.C;
			// The three ids differ only by key, so they are distinct; Desanclar must pass exactly
			// these values.
			IdA = Modificador ^ TeclaA ^ (int)Manejador;
			IdB = Modificador ^ TeclaB ^ (int)Manejador;
			IdC = Modificador ^ TeclaC ^ (int)Manejador;
		}

		protected override void WndProc(ref Message mensaje)
		{
			// 0x0312 is WM_HOTKEY.
			if (mensaje.Msg.Equals(IdDeMensajeDeAtajo))
			{
				// LParam carries the virtual key in the high word and the modifiers in the low
				// word: 0x41 is A and 6 is Ctrl|Shift. The hotkey id is not checked.
				if (mensaje.LParam == (IntPtr)0x410006)
				{
					Ubicación();
				}
				if (mensaje.LParam == (IntPtr)0x420006)
				{
					Expandir();
				}
				if (mensaje.LParam == (IntPtr)0x430006)
				{
					Centrar();
				}

			}

			// Every message, hotkey or not, still gets default handling.
			base.WndProc(ref mensaje);
		}

		private void Ubicación()
		{
			var ventana = GetForegroundWindow();
			if (ventana.Equals(IntPtr.Zero))
			{
				return;
			}

			GetWindowRect(ventana, out var rectángulo);
			MessageBox.Show(string.Format("Ubicación X: {0} Y: {1}", rectángulo.Izquierda, rectángulo.Arriba));
		}

		private void Expandir()
		{
			var ventana = GetForegroundWindow();
			if (ventana.Equals(IntPtr.Zero))
			{
				return;
			}

			GetWindowRect(ventana, out var rectángulo);
			// The monitor is chosen from the window's top-left corner.
			var pantalla = Screen.FromPoint(new Point(rectángulo.Izquierda, rectángulo.Arriba));
			// Command 1 restores a minimized or maximized window so that MoveWindow can resize it.
			ShowWindow(ventana, 1);
			MoveWindow(ventana, pantalla.WorkingArea.X, pantalla.WorkingArea.Y, pantalla.WorkingArea.Width, pantalla.WorkingArea.Height, true);
			// After filling the working area, Centrar re-reads the size. It only shifts the window
			// if the window refused that size.
			Centrar();
		}
		

		private void Centrar()
		{
			var ventana = GetForegroundWindow();
			if (ventana.Equals(IntPtr.Zero))
			{
				return;
			}
			
			GetWindowRect(ventana, out var rectángulo);
			var tamañoOriginal = new Size
			{
				Width = rectángulo.Derecha - rectángulo.Izquierda,
				Height = rectángulo.Abajo - rectángulo.Arriba
			};
			var pantalla = Screen.FromPoint(new Point(rectángulo.Izquierda, rectángulo.Arriba));
			// For example, in a working area at X 0 with width 1920, a window 800 wide gets X = 0
			// + (1920 - 800) / 2 = 560. A window wider than the area gets a negative offset.
			var nuevaUbicación = new Point() {
				X = pantalla.WorkingArea.X + (pantalla.WorkingArea.Width - tamañoOriginal.Width) / 2,
				Y = pantalla.WorkingArea.Y + (pantalla.WorkingArea.Height - tamañoOriginal.Height) / 2
			};

			MoveWindow(ventana, nuevaUbicación.X, nuevaUbicación.Y,
							tamañoOriginal.Width, tamañoOriginal.Height, true);
			SetForegroundWindow(ventana);
		}

		private void Anclar()
		{
			RegisterHotKey(Manejador, IdA, Modificador, TeclaA);
			RegisterHotKey(Manejador, IdB, Modificador, TeclaB);
			RegisterHotKey(Manejador, IdC, Modificador, TeclaC);
		}

		private void Desanclar()
		{
			UnregisterHotKey(Manejador, IdA);
			UnregisterHotKey(Manejador, IdB);
			UnregisterHotKey(Manejador, IdC);
		}

		/// <summary>
		/// The components container owns the tray icon, which was created with it.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Código generado por el Diseñador de Windows Forms

		/// <summary>
		/// Método necesario para admitir el Diseñador. No se puede modificar
		/// el contenido del método con el editor de código.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Ventana));
			this.ventanaNotifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
			this.ocultarButton = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.salirButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// ventanaNotifyIcon
			// 
			this.ventanaNotifyIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("ventanaNotifyIcon.Icon")));
			this.ventanaNotifyIcon.Visible = true;
			// 
			// ocultarButton
			// 
			this.ocultarButton.Location = new System.Drawing.Point(46, 66);
			this.ocultarButton.Name = "ocultarButton";
			this.ocultarButton.Size = new System.Drawing.Size(75, 23);
			this.ocultarButton.TabIndex = 1;
			this.ocultarButton.Text = "Ocultar";
			this.ocultarButton.UseVisualStyleBackColor = true;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label1.Location = new System.Drawing.Point(11, 9);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(227, 42);
			this.label1.TabIndex = 2;
			this.label1.Text = "Centra cualquier ventana activa\r\nAtajo: Ctrl + Shift + C";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// salirButton
			// 
			this.salirButton.Location = new System.Drawing.Point(127, 66);
			this.salirButton.Name = "salirButton";
			this.salirButton.Size = new System.Drawing.Size(75, 23);
			this.salirButton.TabIndex = 3;
			this.salirButton.Text = "Salir";
			this.salirButton.UseVisualStyleBackColor = true;
			// 
			// Ventana
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(248, 111);
			this.ControlBox = false;
			this.Controls.Add(this.salirButton);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.ocultarButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "Ventana";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Rennelor Centra";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private NotifyIcon ventanaNotifyIcon;
		private Button ocultarButton;
		private Label label1;
		private Button salirButton;
	}
}
