/* Stand-in for the product's native terminal library (libEmbeddedTerminal.so): only get_default_shell, which the
   core's TerminalHelper reads once for its DefaultShell. The user's login shell from the password database, else
   $SHELL, else /bin/sh. The string is malloc'ed: .NET frees a returned string with free(). */
#include <pwd.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

char *get_default_shell(void)
{
    struct passwd *pw = getpwuid(getuid());
    const char *shell = pw && pw->pw_shell && *pw->pw_shell ? pw->pw_shell : getenv("SHELL");
    return strdup(shell && *shell ? shell : "/bin/sh");
}
