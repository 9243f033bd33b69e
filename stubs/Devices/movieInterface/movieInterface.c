/*
 * Stands in for the native "movieInterface" plugin of the FPV camera view (FPVController's DllImports):
 * an RTSP client and video decoder that hands its frames to a Unity texture, and a video recorder.
 *
 * Stream: no network is used. A stream is there when the host names it in the environment variable
 * MOVIEINTERFACE_STREAM, the URL exactly as the code opens it (rtsp://192.168.100.1/cam1/mpeg4); any
 * other URL, or none named, is refused as an unreachable camera. Its frames are generated: 640x480
 * RGB24 rows at 30 frames a second, pixel (x, y) of frame n (1 = the first decoded) is
 * ((x + 2n) mod 256, (y + n) mod 256, n mod 256): a gradient moving left and up, the frame count in blue.
 *
 * Texture: SetTextureFromUnity takes the texture's native handle, which the engine stand-in makes the
 * file descriptor of the texture's memory (raw rows); the render event (GetRenderEventFunc, run by
 * GL.IssuePluginEvent) writes the last decoded frame into it.
 *
 * Recording: startRecording opens fpv_<n>.ppm in the folder named by MOVIEINTERFACE_RECORDINGS, each
 * writeRecording appends the last decoded frame to it as a binary PPM image (its time since the last
 * frame in a "# dt=" comment), endRecording closes it and answers the number of frames written. With no
 * folder named, the frames are only counted.
 *
 * Build: gcc -shared -fPIC -O2 -o libmovieInterface.so movieInterface.c -lpthread (stubs/Stubs.csproj does it).
 */
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <time.h>
#include <unistd.h>

#define WIDTH 640
#define HEIGHT 480
#define FRAME_BYTES (WIDTH * HEIGHT * 3)
#define FRAME_NS (1000000000LL / 30)

static pthread_mutex_t g_lock = PTHREAD_MUTEX_INITIALIZER;
static int g_open = 0;
static uint32_t g_frameCount = 0;
static long long g_nextFrameNs = 0;
static unsigned char g_frame[FRAME_BYTES];
static intptr_t g_texture = -1;
static int g_recording = 0;
static FILE *g_recordFile = NULL;
static int g_recordedFrames = 0;
static int g_recordingIndex = 0;

static long long nowNs(void)
{
	struct timespec t;
	clock_gettime(CLOCK_MONOTONIC, &t);
	return (long long)t.tv_sec * 1000000000LL + t.tv_nsec;
}

/* 0 = opened; -1 = not an rtsp:// URL; -2 = no such stream (camera not there). */
int openStream(const char *streamPath)
{
	const char *available = getenv("MOVIEINTERFACE_STREAM");
	if (streamPath == NULL || strncmp(streamPath, "rtsp://", 7) != 0)
		return -1;
	if (available == NULL || strcmp(available, streamPath) != 0)
		return -2;
	pthread_mutex_lock(&g_lock);
	g_open = 1;
	g_frameCount = 0;
	g_nextFrameNs = nowNs();
	memset(g_frame, 0, sizeof g_frame);
	pthread_mutex_unlock(&g_lock);
	return 0;
}

/* 0 = a frame was decoded; 1 = the next frame is not due yet; -1 = no stream open. */
int decodeFrame(void)
{
	int state;
	pthread_mutex_lock(&g_lock);
	if (!g_open)
		state = -1;
	else if (nowNs() < g_nextFrameNs)
		state = 1;
	else
	{
		uint32_t n = ++g_frameCount;
		unsigned char *p = g_frame;
		for (int y = 0; y < HEIGHT; y++)
			for (int x = 0; x < WIDTH; x++)
			{
				*p++ = (unsigned char)(x + 2 * n);
				*p++ = (unsigned char)(y + n);
				*p++ = (unsigned char)n;
			}
		g_nextFrameNs += FRAME_NS;
		state = 0;
	}
	pthread_mutex_unlock(&g_lock);
	return state;
}

/* Bytes of one RGB24 frame, 0 with no stream open. */
int getPictureSize(void)
{
	return g_open ? FRAME_BYTES : 0;
}

int getWidth(void)
{
	return g_open ? WIDTH : 0;
}

int getHeight(void)
{
	return g_open ? HEIGHT : 0;
}

/* Copies the last decoded frame (getPictureSize bytes). */
void getFrame(unsigned char *pData)
{
	pthread_mutex_lock(&g_lock);
	if (g_open && pData != NULL)
		memcpy(pData, g_frame, FRAME_BYTES);
	pthread_mutex_unlock(&g_lock);
}

/* 0 = closed; -1 = no stream was open. */
int closeStream(void)
{
	int state;
	pthread_mutex_lock(&g_lock);
	state = g_open ? 0 : -1;
	g_open = 0;
	pthread_mutex_unlock(&g_lock);
	return state;
}

void SetTextureFromUnity(void *texturePtr)
{
	pthread_mutex_lock(&g_lock);
	g_texture = (intptr_t)texturePtr;
	pthread_mutex_unlock(&g_lock);
}

/* The render event: the last decoded frame into the texture's memory, as much as it holds. */
static void OnRenderEvent(int eventID)
{
	struct stat st;
	(void)eventID;
	pthread_mutex_lock(&g_lock);
	if (g_open && g_texture >= 0 && fstat((int)g_texture, &st) == 0)
	{
		size_t size = st.st_size < FRAME_BYTES ? (size_t)st.st_size : FRAME_BYTES;
		if (pwrite((int)g_texture, g_frame, size, 0) < 0)
			perror("movieInterface: texture write");
	}
	pthread_mutex_unlock(&g_lock);
}

void *GetRenderEventFunc(void)
{
	return (void *)OnRenderEvent;
}

/* 0 = recording; -1 = no stream open, already recording, or the file cannot be made. */
int startRecording(void)
{
	const char *folder = getenv("MOVIEINTERFACE_RECORDINGS");
	int state = 0;
	pthread_mutex_lock(&g_lock);
	if (!g_open || g_recording)
		state = -1;
	else if (folder != NULL)
	{
		char path[4096];
		snprintf(path, sizeof path, "%s/fpv_%d.ppm", folder, ++g_recordingIndex);
		g_recordFile = fopen(path, "wb");
		if (g_recordFile == NULL)
			state = -1;
	}
	if (state == 0)
	{
		g_recording = 1;
		g_recordedFrames = 0;
	}
	pthread_mutex_unlock(&g_lock);
	return state;
}

/* 0 = the last decoded frame written; -1 = not recording or the write failed. */
int writeRecording(float deltaTime)
{
	int state = 0;
	pthread_mutex_lock(&g_lock);
	if (!g_recording)
		state = -1;
	else if (g_recordFile != NULL)
	{
		if (fprintf(g_recordFile, "P6\n# dt=%.4f\n%d %d\n255\n", deltaTime, WIDTH, HEIGHT) < 0
			|| fwrite(g_frame, 1, FRAME_BYTES, g_recordFile) != FRAME_BYTES)
			state = -1;
	}
	if (state == 0)
		g_recordedFrames++;
	pthread_mutex_unlock(&g_lock);
	return state;
}

/* The number of frames recorded; -1 = not recording. */
int endRecording(void)
{
	int frames;
	pthread_mutex_lock(&g_lock);
	frames = g_recording ? g_recordedFrames : -1;
	if (g_recordFile != NULL)
		fclose(g_recordFile);
	g_recordFile = NULL;
	g_recording = 0;
	pthread_mutex_unlock(&g_lock);
	return frames;
}
