/*
 * Stand-in for init.dll, the native system that drives the GPU prediction module: a device, not
 * rebuilt here. It exports the three functions that minebex.App imports. InitializeSystem succeeds
 * and, when the environment variable MINEBEX_INIT_STATUS holds a SystemStatus number (2 for
 * PREDICTION_DISCONNECT, 3 for GPU_ERROR), reports it through the registered callback.
 */
#include <stdlib.h>

#ifdef _WIN32
#define INIT_EXPORT __declspec(dllexport)
#else
#define INIT_EXPORT __attribute__((visibility("default")))
#endif

typedef void (*SystemCallback)(int status);

static SystemCallback s_callback;

INIT_EXPORT void RegisterCallback(SystemCallback callback)
{
    s_callback = callback;
}

/* Returns a 4-byte BOOL, as the default marshalling of the C# bool expects. */
INIT_EXPORT int InitializeSystem(void)
{
    const char *status = getenv("MINEBEX_INIT_STATUS");
    if (status != NULL && s_callback != NULL)
    {
        s_callback(atoi(status));
    }
    return 1;
}

INIT_EXPORT int FinalizeSystem(void)
{
    return 1;
}
