/* Stands in for the C and C++ runtime that Module's helpers bind to, which this host lacks:
   Module's strings are of 2-byte characters, and no native C++ exception is raised here. */
#include <stdint.h>
#include <stdlib.h>

void *new(uint32_t size) { return malloc(size); }

void delete(void *pointer) { free(pointer); }

uint16_t *wcscpy(uint16_t *to, const uint16_t *from)
{
    uint16_t *next = to;

    while ((*next++ = *from++) != 0);
    return to;
}

uint32_t wcslen(const uint16_t *text)
{
    uint32_t length = 0;

    while (text[length] != 0) length++;
    return length;
}

int __CxxExceptionFilter(void *exception, void *type, int flags, void *copy) { return 0; }

int __CxxDetectRethrow(void *exception) { return 0; }

int __CxxQueryExceptionSize(void) { return sizeof(void *); }

int __CxxRegisterExceptionObject(void *exception, void *storage)
{
    *(void **)storage = exception;
    return 1;
}

void __CxxUnregisterExceptionObject(void *storage, int rethrow) { *(void **)storage = 0; }
