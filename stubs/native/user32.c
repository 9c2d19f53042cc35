/* Stand-in for the few user32.dll functions the program imports (device notifications, the
   previous-instance switch, list-view header messages). No device messages come on this host:
   registering hands back a handle that unregistering accepts; the rest do nothing. */
#include <stdint.h>

static int notification_handle;

void *RegisterDeviceNotification(void *recipient, void *filter, int flags)
{
    (void)recipient; (void)filter; (void)flags;
    return &notification_handle;
}
void *RegisterDeviceNotificationW(void *r, void *f, int fl) { return RegisterDeviceNotification(r, f, fl); }
void *RegisterDeviceNotificationA(void *r, void *f, int fl) { return RegisterDeviceNotification(r, f, fl); }

int UnregisterDeviceNotification(void *handle) { return handle == &notification_handle; }

int FindWindowA(const char *class_name, const char *window_name) { (void)class_name; (void)window_name; return 0; }
int OpenIcon(int hwnd) { (void)hwnd; return 0; }
int GetWindow(int hwnd, int cmd) { (void)hwnd; (void)cmd; return 0; }
int SetForegroundWindow(int hwnd) { (void)hwnd; return 0; }

intptr_t SendMessageW(void *hwnd, int msg, intptr_t wp, intptr_t lp)
{
    (void)hwnd; (void)msg; (void)wp; (void)lp;
    return 0;
}
