/*
 * Stand-in for the two functions of Windows' kernel32.dll that the client's ScanLib imports
 * ([DllImport("kernel32")] LoadLibrary, GetProcAddress) to late-bind the payment scanner's DLL.
 * Built as libkernel32.so beside SmartBudget.exe, where Mono looks for "kernel32".
 *
 * LoadLibrary loads the library with dlopen; a bare name (no folder) is looked for first in the
 * program's folder, where this library lies beside SmartBudget.exe, as Windows' DLL search order
 * does, then where dlopen looks. GetProcAddress is declared in the client as returning
 * an int, as a 32-bit process has it; an address above 2 GB would not survive that, so for such an
 * export it hands out the address of a small jump to the export, placed below 2 GB (x86-64).
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <sys/mman.h>
#include <unistd.h>

/* A jump: movabs rax, <export>; jmp rax (12 bytes, in a slot of 16). */
#define SLOT_SIZE 16

struct page {
    unsigned char *base;
    size_t used;
};

static struct page current;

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

#if defined(__x86_64__)
/* The jump to the export in low memory: the same jump again for an export asked before. */
static void *LowJump(void *target)
{
    size_t pageSize = (size_t)sysconf(_SC_PAGESIZE);
    unsigned char *slot;

    if (current.base != NULL) {
        for (size_t offset = 0; offset < current.used; offset += SLOT_SIZE) {
            void *known;
            memcpy(&known, current.base + offset + 2, sizeof(known));
            if (known == target)
                return current.base + offset;
        }
    }
    if (current.base == NULL || current.used + SLOT_SIZE > pageSize) {
        void *page = mmap(NULL, pageSize, PROT_READ | PROT_WRITE, MAP_PRIVATE | MAP_ANONYMOUS | MAP_32BIT, -1, 0);
        if (page == MAP_FAILED)
            return NULL;
        current.base = page;
        current.used = 0;
    }
    if (mprotect(current.base, pageSize, PROT_READ | PROT_WRITE) != 0)
        return NULL;
    slot = current.base + current.used;
    slot[0] = 0x48;
    slot[1] = 0xB8;
    memcpy(slot + 2, &target, sizeof(target));
    slot[10] = 0xFF;
    slot[11] = 0xE0;
    memset(slot + 12, 0xCC, SLOT_SIZE - 12);
    current.used += SLOT_SIZE;
    if (mprotect(current.base, pageSize, PROT_READ | PROT_EXEC) != 0)
        return NULL;
    return slot;
}
#endif

int GetProcAddress(void *module, const char *procName)
{
    void *address;

    if (module == NULL || procName == NULL)
        return 0;
    address = dlsym(module, procName);
    if (address == NULL)
        return 0;
#if defined(__x86_64__)
    if ((uintptr_t)address > INT32_MAX)
        address = LowJump(address);
#endif
    return (int)(intptr_t)address;
}
