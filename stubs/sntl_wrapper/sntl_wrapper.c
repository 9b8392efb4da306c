/*
 * Stand-in for the native licence runtime library sntl_wrapper, a licence server's client library
 * that cannot be had here. It exports the one function that LicenseMgrWrapper imports and always
 * refuses: it returns a non-zero code and writes nothing, so no licence, trial or date passes it.
 */
#ifdef _WIN32
#define SNTL_EXPORT __declspec(dllexport)
#else
#define SNTL_EXPORT __attribute__((visibility("default")))
#endif

SNTL_EXPORT int sntl_wrapper_parse_license_file(const char *path, char *info, int size)
{
    (void)path;
    (void)info;
    (void)size;
    return 1;
}
