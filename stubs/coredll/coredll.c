/*
 * Stand-in for the phone's system library coredll.dll, built as libcoredll.so beside the .exe.
 * It answers the calls that ApplicationEx and Smartphone make at run time by passing each on to
 * Mono's own Windows Forms message queue (the internal class System.Windows.Forms.XplatUI), so
 * the program's own message loop gets the real messages. Only those calls are here.
 */
#include <stdint.h>
#include <string.h>
#include <mono/metadata/appdomain.h>
#include <mono/metadata/assembly.h>
#include <mono/metadata/class.h>
#include <mono/metadata/exception.h>
#include <mono/metadata/image.h>
#include <mono/metadata/object.h>

#define WM_QUIT 0x0012
#define WM_ENTERIDLE 0x0121
#define PM_REMOVE 1

/* The program's SystemMessage. */
typedef struct {
	void *hwnd;
	int32_t message;
	intptr_t wParam;
	intptr_t lParam;
	uint32_t time;
	int32_t x, y;
} SystemMessage;

/* Mono's System.Windows.Forms.MSG: the same fields and an object reference. */
typedef struct {
	SystemMessage m;
	void *refobject;
} MSG;

static MonoMethod *startLoop, *getMessage, *peekMessage, *translateMessage, *dispatchMessage,
	*postQuitMessage, *grabInfo, *currentThread, *currentMWFThread, *setContext;
static MonoClass *applicationContext;

/* Whether the thread has an ApplicationContext: Mono fires its Windows Forms timers only then. */
static __thread int hasContext;

/* A message that PeekMessage took without PM_REMOVE, for the thread's next call. */
static __thread int pending;
static __thread SystemMessage pendingMessage;

static void init(void)
{
	MonoClass *xplatUI, *thread, *mwfThread;
	MonoImage *forms;
	if (startLoop)
		return;
	forms = mono_image_loaded("System.Windows.Forms");
	xplatUI = mono_class_from_name(forms, "System.Windows.Forms", "XplatUI");
	mwfThread = mono_class_from_name(forms, "System.Windows.Forms", "Application/MWFThread");
	applicationContext = mono_class_from_name(forms, "System.Windows.Forms", "ApplicationContext");
	currentMWFThread = mono_class_get_method_from_name(mwfThread, "get_Current", 0);
	setContext = mono_class_get_method_from_name(mwfThread, "set_Context", 1);
	thread = mono_class_from_name(mono_get_corlib(), "System.Threading", "Thread");
	currentThread = mono_class_get_method_from_name(thread, "get_CurrentThread", 0);
	getMessage = mono_class_get_method_from_name(xplatUI, "GetMessage", 5);
	peekMessage = mono_class_get_method_from_name(xplatUI, "PeekMessage", 6);
	translateMessage = mono_class_get_method_from_name(xplatUI, "TranslateMessage", 1);
	dispatchMessage = mono_class_get_method_from_name(xplatUI, "DispatchMessage", 1);
	postQuitMessage = mono_class_get_method_from_name(xplatUI, "PostQuitMessage", 1);
	grabInfo = mono_class_get_method_from_name(xplatUI, "GrabInfo", 3);
	startLoop = mono_class_get_method_from_name(xplatUI, "StartLoop", 1);
}

/* A managed exception is raised again in the caller. */
static MonoObject *invoke(MonoMethod *method, void *object, void **args)
{
	MonoObject *exception = NULL;
	MonoObject *result = mono_runtime_invoke(method, object, args, &exception);
	if (exception)
		mono_raise_exception((MonoException *)exception);
	return result;
}

/* The calling thread's queue, from Thread.CurrentThread (mono_thread_current aborts here);
 * the thread first gets an ApplicationContext with no main form, so its timers tick in GetMessage. */
static MonoObject *queue(void)
{
	void *args[1];
	init();
	if (!hasContext) {
		args[0] = mono_object_new(mono_domain_get(), applicationContext);
		mono_runtime_object_init(args[0]);
		invoke(setContext, invoke(currentMWFThread, NULL, NULL), args);
		hasContext = 1;
	}
	args[0] = invoke(currentThread, NULL, NULL);
	return invoke(startLoop, NULL, args);
}

/* Returns 0 for WM_QUIT; idle wake-ups are passed over, so it blocks until a message comes. */
int GetMessageW(SystemMessage *msg, void *hWnd, int min, int max)
{
	MSG m;
	int result;
	if (pending) {
		pending = 0;
		*msg = pendingMessage;
		return msg->message != WM_QUIT;
	}
	do {
		void *args[5] = { queue(), &m, &hWnd, &min, &max };
		memset(&m, 0, sizeof m);
		result = *(MonoBoolean *)mono_object_unbox(invoke(getMessage, NULL, args));
	} while (result && m.m.message == WM_ENTERIDLE && m.m.hwnd == NULL);
	*msg = m.m;
	return result;
}

/* Mono's PeekMessage needs PM_REMOVE: without it the message is kept for the next call. */
int PeekMessage(SystemMessage *msg, void *hWnd, int min, int max, unsigned flags)
{
	if (!pending) {
		MSG m;
		unsigned remove = PM_REMOVE;
		void *args[6] = { queue(), &m, &hWnd, &min, &max, &remove };
		memset(&m, 0, sizeof m);
		if (!*(MonoBoolean *)mono_object_unbox(invoke(peekMessage, NULL, args)) && m.m.message != WM_QUIT)
			return 0;
		if (m.m.message == WM_ENTERIDLE && m.m.hwnd == NULL)
			return 0;
		pendingMessage = m.m;
		pending = 1;
	}
	*msg = pendingMessage;
	if (flags & PM_REMOVE)
		pending = 0;
	return 1;
}

int TranslateMessage(SystemMessage *msg)
{
	MSG m = { *msg, NULL };
	void *args[1] = { &m };
	init();
	return *(MonoBoolean *)mono_object_unbox(invoke(translateMessage, NULL, args));
}

int DispatchMessage(SystemMessage *msg)
{
	MSG m = { *msg, NULL };
	void *args[1] = { &m };
	init();
	return (int)*(intptr_t *)mono_object_unbox(invoke(dispatchMessage, NULL, args));
}

void PostQuitMessage(int exitCode)
{
	void *args[1] = { &exitCode };
	init();
	invoke(postQuitMessage, NULL, args);
}

/* The window that holds the capture. */
void *GetCapture(void)
{
	void *handle = NULL;
	MonoBoolean confined;
	int32_t area[4];
	void *args[3] = { &handle, &confined, area };
	init();
	invoke(grabInfo, NULL, args);
	return handle;
}
