/* Stand-in for the native BASS audio library (un4seen) that BassAudioStreamer P/Invokes: it keeps the state of
   the calls (init, streams, channel state, volume, error code) and plays nothing. */
#include <stdint.h>
#include <stddef.h>

#define MAX_STREAMS 64
#define ERROR_HANDLE 5
#define ERROR_INIT 8
#define ERROR_ALREADY 14

enum { STOPPED = 0, PLAYING = 1, PAUSED = 3 };

typedef void (*SYNCPROC)(int, int, int, void *);

static int initialized;
static int error_code;
static float volume = 1.0f;
static int streams[MAX_STREAMS]; /* 0 = free, else 1 + channel state */

static int result(int ok, int error)
{
    error_code = ok ? 0 : error;
    return ok;
}

static int *stream_at(int handle)
{
    if (handle < 1 || handle > MAX_STREAMS || !streams[handle - 1])
    {
        error_code = ERROR_HANDLE;
        return NULL;
    }
    error_code = 0;
    return &streams[handle - 1];
}

int BASS_Init(int device, int freq, int flags, void *hwnd, void *clsid)
{
    if (initialized)
        return result(0, ERROR_ALREADY);
    initialized = 1;
    return result(1, 0);
}

int BASS_SetConfig(int option, int value)
{
    return result(1, 0);
}

int BASS_Update(int length)
{
    return result(initialized, ERROR_INIT);
}

int BASS_StreamCreateURL(const char *url, int offset, int flags, void *proc, void *user)
{
    if (!initialized)
        return result(0, ERROR_INIT);
    for (int i = 0; i < MAX_STREAMS; i++)
    {
        if (!streams[i])
        {
            streams[i] = 1 + STOPPED;
            error_code = 0;
            return i + 1;
        }
    }
    return result(0, ERROR_HANDLE);
}

static int set_state(int handle, int state)
{
    int *stream = stream_at(handle);
    if (stream)
        *stream = 1 + state;
    return stream != NULL;
}

int BASS_ChannelPlay(int handle, int restart)
{
    return set_state(handle, PLAYING);
}

int BASS_ChannelStop(int handle)
{
    return set_state(handle, STOPPED);
}

int BASS_ChannelPause(int handle)
{
    int *stream = stream_at(handle);
    if (stream && *stream != 1 + PLAYING)
        return result(0, ERROR_ALREADY);
    return set_state(handle, PAUSED);
}

int BASS_ChannelIsActive(int handle)
{
    int *stream = stream_at(handle);
    return stream ? *stream - 1 : STOPPED;
}

void BASS_ChannelSetAttribute(int handle, int attrib, float value)
{
    stream_at(handle);
}

int BASS_ChannelSetSync(int handle, int type, int64_t param, SYNCPROC proc, void *user)
{
    return stream_at(handle) ? 1 : 0;
}

int BASS_SetVolume(float value)
{
    if (!initialized)
        return result(0, ERROR_INIT);
    volume = value;
    return result(1, 0);
}

float BASS_GetVolume(void)
{
    error_code = initialized ? 0 : ERROR_INIT;
    return initialized ? volume : -1.0f;
}

int BASS_StreamFree(int handle)
{
    int *stream = stream_at(handle);
    if (stream)
        *stream = 0;
    return stream != NULL;
}

int BASS_Free(void)
{
    if (!initialized)
        return result(0, ERROR_INIT);
    for (int i = 0; i < MAX_STREAMS; i++)
        streams[i] = 0;
    initialized = 0;
    return result(1, 0);
}

int BASS_ErrorGetCode(void)
{
    return error_code;
}
