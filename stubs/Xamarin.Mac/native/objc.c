/* Stand-in for macOS's Objective-C runtime (/usr/lib/libobjc.dylib), which Linux doesn't have. The bindings that
   send messages themselves through P/Invoke (Daldevel.Messaging, the Sparkle, MMTabBar and native-helper bindings)
   reach these entry points once NSApplication.Init has pointed libobjc here. No Objective-C object lives in this
   process, so each message goes to nil, and a message to nil answers nil (0), as the runtime itself does; a struct
   result stays as the caller left it. */
#include <stddef.h>

void *objc_msgSend(void) { return NULL; }

void *objc_msgSendSuper(void) { return NULL; }

void objc_msgSend_stret(void) { }

void objc_msgSendSuper_stret(void) { }

double objc_msgSend_fpret(void) { return 0; }

void *objc_getClass(const char *name) { (void)name; return NULL; }

void *sel_registerName(const char *name) { (void)name; return NULL; }
