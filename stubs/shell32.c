/*
 * Stand-in for shell32.dll's ShellExecuteEx, which this machine lacks. Built as libshell32.so
 * beside DependsNet.exe, where Mono finds it for [DllImport("shell32.dll")].
 * It prints the verb ("properties", "open") and the file it was asked for, and returns success.
 */
#include <stdio.h>

typedef struct
{
    unsigned int cbSize;
    unsigned int fMask;
    void *hwnd;
    const char *lpVerb;
    const char *lpFile;
} SHELLEXECUTEINFO;

int ShellExecuteEx(SHELLEXECUTEINFO *info)
{
    printf("ShellExecuteEx: %s \"%s\"\n", info->lpVerb, info->lpFile);
    fflush(stdout);
    return 1;
}
