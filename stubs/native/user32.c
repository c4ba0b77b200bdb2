/* Stand-in for the few user32.dll calls the program makes (ConnectEngine.cs, FrmMain.cs,
 * frmLicenseKeys.cs, Charting/Component1/DrawingControl.cs), for running under Mono on Linux.
 * There are no native Win32 windows here: device notifications are accepted (a non-zero handle,
 * the program scans devices itself), no other instance's window is ever found, and messages to
 * native window handles (WM_SETREDRAW, LVM_SETCOLUMNW, WM_COPYDATA) are not delivered (0). */
#include <stdint.h>

static intptr_t next_notify = 0x4000;

void *RegisterDeviceNotification(void *recipient, void *filter, int flags)
{
	(void)recipient; (void)filter; (void)flags;
	return (void *)__atomic_add_fetch(&next_notify, 1, __ATOMIC_SEQ_CST);
}

int UnregisterDeviceNotification(void *handle)
{
	return handle != 0;
}

intptr_t SendMessage(void *hwnd, int msg, intptr_t wparam, intptr_t lparam)
{
	(void)hwnd; (void)msg; (void)wparam; (void)lparam;
	return 0;
}

intptr_t SendMessageW(void *hwnd, int msg, intptr_t wparam, intptr_t lparam)
{
	return SendMessage(hwnd, msg, wparam, lparam);
}

void *FindWindow(const char *cls, const char *title)
{
	(void)cls; (void)title;
	return 0;
}

int GetWindow(int hwnd, int cmd) { (void)hwnd; (void)cmd; return 0; }
int OpenIcon(int hwnd) { (void)hwnd; return 0; }
int SetForegroundWindow(int hwnd) { (void)hwnd; return 0; }
