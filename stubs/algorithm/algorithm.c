/*
 * Stand-in for algorithm.dll, the maker's native licence library, which cannot be had. It exports
 * the two entry points the program declares:
 *   GetIdentify: writes into key a 32-character printable identity computed from data.
 *   Encryption:  checks a typed key; this stand-in always refuses (returns 0), so no key passes.
 * The caller passes no length, so data is read as a NUL-terminated string.
 * Build for Windows with Debian's mingw-w64, for example (x86_64; i686-w64-mingw32-gcc for x86):
 *   x86_64-w64-mingw32-gcc -shared -O2 -Wl,--kill-at -o algorithm.dll algorithm.c
 * and put algorithm.dll beside Program.exe.
 */
#ifdef _WIN32
#define EXPORT __declspec(dllexport)
#define CALL __stdcall
#else
#define EXPORT
#define CALL
#endif

EXPORT void CALL GetIdentify(const unsigned char *data, unsigned char *key)
{
    static const char digits[] = "0123456789ABCDEF";
    unsigned long long low = 14695981039346656037ULL;
    unsigned long long high = 1099511628211ULL;
    int i;

    /* Two FNV-1a style hashes of the text give 128 bits, written as 32 hex digits. */
    for (; *data != 0; data++) {
        low = (low ^ *data) * 1099511628211ULL;
        high = (high ^ *data) * 14029467366897019727ULL;
    }
    for (i = 0; i < 16; i++) {
        key[i] = (unsigned char)digits[(low >> (60 - 4 * i)) & 15];
        key[16 + i] = (unsigned char)digits[(high >> (60 - 4 * i)) & 15];
    }
}

EXPORT unsigned char CALL Encryption(const unsigned char *text, const unsigned char *key)
{
    (void)text;
    (void)key;
    return 0;
}
