/* Stand-in for the Windows kernel32 loader calls that TEFd.cs imports (LoadLibrary, GetProcAddress,
 * FreeLibrary), on dlopen/dlsym/dlclose. Mono hands the names over as UTF-8 char*. Not the real
 * kernel32. */
#include <dlfcn.h>
#include <stdint.h>
#include <stdio.h>

void *LoadLibrary(const char *nome)
{
    void *h = dlopen(nome, RTLD_NOW | RTLD_LOCAL);
    if (!h)
        fprintf(stderr, "kernel32 stand-in: LoadLibrary(%s): %s\n", nome ? nome : "(null)", dlerror());
    return h;
}

void *GetProcAddress(void *h, const char *nome)
{
    return h && nome ? dlsym(h, nome) : NULL;
}

/* Windows answers nonzero on success; TEFd also calls it with a null handle before the first load. */
intptr_t FreeLibrary(void *h)
{
    return h && dlclose(h) == 0;
}
