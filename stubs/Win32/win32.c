/* Stand-in for the Win32 calls that PinToTaskbar makes (LoadLibrary, LoadString, FreeLibrary),
   built with gcc for Mono on Linux. It knows one module, Shell32.dll, whose string table holds
   the captions of the taskbar pin and unpin verbs. */
#include <string.h>
#include <strings.h>

static const char shell32[] = "Shell32.dll";

void *LoadLibrary(const char *fileName)
{
    return fileName != NULL && strcasecmp(fileName, shell32) == 0 ? (void *)shell32 : NULL;
}

int LoadString(void *instance, unsigned int id, char *buffer, int bufferMax)
{
    const char *text = id == 0x150a ? "Pin to Tas&kbar" : id == 0x150b ? "Unpin from Tas&kbar" : NULL;
    if (instance != shell32 || text == NULL || buffer == NULL || bufferMax <= 0)
    {
        return 0;
    }
    int length = (int)strlen(text) < bufferMax - 1 ? (int)strlen(text) : bufferMax - 1;
    memcpy(buffer, text, length);
    buffer[length] = '\0';
    return length;
}

int FreeLibrary(void *instance)
{
    return 1;
}
