/*
 * Stand-in for Windows' User32.dll, which Mono lacks: the seven functions that Ventana
 * imports, done over Xlib on the real windows of the X display.
 */
#include <X11/Xlib.h>
#include <X11/keysym.h>
#include <pthread.h>

typedef struct
{
	int Izquierda, Arriba, Derecha, Abajo;
} Rectángulo;

typedef struct
{
	long Manejador;
	int Id, Modificador, Tecla, Código;
	unsigned int Máscara;
} Atajo;

#define Máximo 16

static Display *pantalla;
static Window raíz;
static Atom átomoDePublicación;
static Atajo atajos[Máximo];
static int (*manejadorAnterior)(Display *, XErrorEvent *);

// Errors on this connection are ignored; the rest go to the handler that was there before.
static int ManejarError(Display *conexión, XErrorEvent *error)
{
	return conexión == pantalla ? 0 : manejadorAnterior(conexión, error);
}

// Turns each grabbed key into WM_HOTKEY, posted the way Mono's X11 driver reads it.
static void *Escuchar(void *nada)
{
	XEvent evento;
	for (;;)
	{
		XNextEvent(pantalla, &evento);
		if (evento.type != KeyPress)
		{
			continue;
		}
		unsigned int estado = evento.xkey.state & (ShiftMask | ControlMask | Mod1Mask | Mod4Mask);
		for (int i = 0; i < Máximo; i++)
		{
			Atajo *atajo = &atajos[i];
			if (atajo->Manejador && atajo->Código == (int)evento.xkey.keycode && atajo->Máscara == estado)
			{
				XEvent mensaje = { 0 };
				mensaje.xclient.type = ClientMessage;
				mensaje.xclient.window = atajo->Manejador;
				mensaje.xclient.message_type = átomoDePublicación;
				mensaje.xclient.format = 32;
				mensaje.xclient.data.l[0] = atajo->Manejador;
				mensaje.xclient.data.l[1] = 0x0312;
				mensaje.xclient.data.l[2] = atajo->Id;
				mensaje.xclient.data.l[3] = (atajo->Tecla << 16) | atajo->Modificador;
				XSendEvent(pantalla, atajo->Manejador, False, 0, &mensaje);
				XFlush(pantalla);
			}
		}
	}
	return NULL;
}

static Display *Abrir(void)
{
	if (!pantalla)
	{
		pthread_t hilo;
		XInitThreads();
		pantalla = XOpenDisplay(NULL);
		raíz = DefaultRootWindow(pantalla);
		átomoDePublicación = XInternAtom(pantalla, "_SWF_PostMessageAtom", False);
		manejadorAnterior = XSetErrorHandler(ManejarError);
		pthread_create(&hilo, NULL, Escuchar, NULL);
	}
	return pantalla;
}

// The child of the root window that holds the given window.
static Window Superior(Window ventana)
{
	Window raízDeÁrbol, padre, *hijos;
	unsigned int cuántos;
	while (ventana && ventana != raíz && XQueryTree(Abrir(), ventana, &raízDeÁrbol, &padre, &hijos, &cuántos))
	{
		XFree(hijos);
		if (padre == raíz)
		{
			return ventana;
		}
		ventana = padre;
	}
	return 0;
}

int RegisterHotKey(long manejador, int id, int modificador, int tecla)
{
	for (int i = 0; i < Máximo; i++)
	{
		Atajo *atajo = &atajos[i];
		if (!atajo->Manejador)
		{
			atajo->Id = id;
			atajo->Modificador = modificador;
			atajo->Tecla = tecla;
			atajo->Código = XKeysymToKeycode(Abrir(), XK_a + tecla - 'A');
			atajo->Máscara = (modificador & 1 ? Mod1Mask : 0) | (modificador & 2 ? ControlMask : 0)
				| (modificador & 4 ? ShiftMask : 0) | (modificador & 8 ? Mod4Mask : 0);
			XGrabKey(pantalla, atajo->Código, atajo->Máscara, raíz, False, GrabModeAsync, GrabModeAsync);
			XFlush(pantalla);
			atajo->Manejador = manejador;
			return 1;
		}
	}
	return 0;
}

int UnregisterHotKey(long manejador, int id)
{
	for (int i = 0; i < Máximo; i++)
	{
		Atajo *atajo = &atajos[i];
		if (atajo->Manejador == manejador && atajo->Id == id)
		{
			atajo->Manejador = 0;
			XUngrabKey(Abrir(), atajo->Código, atajo->Máscara, raíz);
			XFlush(pantalla);
			return 1;
		}
	}
	return 0;
}

long GetForegroundWindow(void)
{
	Window foco;
	int reversión;
	XGetInputFocus(Abrir(), &foco, &reversión);
	return foco == PointerRoot ? 0 : Superior(foco);
}

// The outer rectangle on the root window, border included, as Windows counts it.
int GetWindowRect(long manejador, Rectángulo *rectángulo)
{
	Window raízDeÁrbol;
	int x, y;
	unsigned int anchura, altura, borde, profundidad;
	if (!XGetGeometry(Abrir(), manejador, &raízDeÁrbol, &x, &y, &anchura, &altura, &borde, &profundidad))
	{
		return 0;
	}
	rectángulo->Izquierda = x;
	rectángulo->Arriba = y;
	rectángulo->Derecha = x + anchura + 2 * borde;
	rectángulo->Abajo = y + altura + 2 * borde;
	return 1;
}

int MoveWindow(long manejador, int x, int y, int anchuraNueva, int alturaNueva, int repintar)
{
	Window raízDeÁrbol;
	int viejaX, viejaY;
	unsigned int anchura, altura, borde, profundidad;
	if (!XGetGeometry(Abrir(), manejador, &raízDeÁrbol, &viejaX, &viejaY, &anchura, &altura, &borde, &profundidad))
	{
		return 0;
	}
	XMoveResizeWindow(pantalla, manejador, x, y, anchuraNueva - 2 * borde, alturaNueva - 2 * borde);
	XSync(pantalla, False);
	return 1;
}

int ShowWindow(long manejador, int estadoDeLaVentana)
{
	XMapWindow(Abrir(), manejador);
	XSync(pantalla, False);
	return 1;
}

int SetForegroundWindow(long manejador)
{
	Window ventana = Superior(manejador);
	XRaiseWindow(Abrir(), ventana);
	XSetInputFocus(pantalla, ventana, RevertToParent, CurrentTime);
	XSync(pantalla, False);
	return 1;
}
