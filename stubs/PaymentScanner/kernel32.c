/*
 * Stand-in for the two functions of Windows' kernel32.dll that the client's ScanLib imports
 * ([DllImport("kernel32")] LoadLibrary, GetProcAddress) to late-bind the payment scanner's DLL.
 * Built as libkernel32.so beside SmartBudget.exe, where Mono looks for "kernel32".
 *
 * LoadLibrary loads the library with dlopen; a bare name (no folder) is looked for first in the
 * program's folder, where this library lies beside SmartBudget.exe, as Windows' DLL search order
 * does, then where dlopen looks. GetProcAddress gives the export's address with dlsym.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdio.h>
#include <string.h>

void *LoadLibrary(const char *fileName)
{
    Dl_info self;
    const char *slash;
    char path[4096];
    void *module;

    if (fileName == NULL || *fileName == '\0')
        return NULL;
    if (strpbrk(fileName, "/\\") == NULL && dladdr((void *)LoadLibrary, &self) != 0
        && (slash = strrchr(self.dli_fname, '/')) != NULL) {
        snprintf(path, sizeof(path), "%.*s/%s", (int)(slash - self.dli_fname), self.dli_fname, fileName);
        if ((module = dlopen(path, RTLD_NOW | RTLD_LOCAL)) != NULL)
            return module;
    }
    return dlopen(fileName, RTLD_NOW | RTLD_LOCAL);
}

void *GetProcAddress(void *module, const char *procName)
{
    if (module == NULL || procName == NULL)
        return NULL;
    return dlsym(module, procName);
}
