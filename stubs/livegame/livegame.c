// Stand-in for the native live-game SDK (libLiveGameSDK.so) and the claw machine behind it.
// Video: openVideo starts a thread that reports "connected", opens a 160x120 stream and sends
// a synthetic I420 frame every ~66 ms until closeVideo; swapChannel switches the pattern.
// Messages: gameproto_* talk to a simulated 5x5 claw machine running on its own thread
// (CONNECT, CONNECT_DEVICE, BOOKING, START_GAME, DOWN_CLAW, ... answered with *_ACK replies).
// livegame_standin_set tunes timings, prize position and per-command refusal codes for tests.
#define _POSIX_C_SOURCE 200809L
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

typedef void (*status_cb)(int channel, int status);
typedef void (*opened_cb)(int width, int height);
typedef void (*frame_cb)(void *data, int length);
typedef void (*changed_cb)(int channel);
typedef void (*message_cb)(const char *command, const char *data, int code);

enum { W = 160, H = 120, FRAME_LEN = W * H * 3 / 2, FRAME_MS = 66, TICK_MS = 20, REPLAY_MS = 10000 };

static pthread_once_t once = PTHREAD_ONCE_INIT;
static pthread_cond_t vcond, mcond;     // monotonic-clock conditions, set up in init_once

static void init_once(void)
{
    pthread_condattr_t a;
    pthread_condattr_init(&a);
    pthread_condattr_setclock(&a, CLOCK_MONOTONIC);
    pthread_cond_init(&vcond, &a);
    pthread_cond_init(&mcond, &a);
    pthread_condattr_destroy(&a);
}

static long long now_ms(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return ts.tv_sec * 1000LL + ts.tv_nsec / 1000000;
}

static void wait_ms(pthread_cond_t *cv, pthread_mutex_t *mu, int ms)
{
    long long t = now_ms() + ms;
    struct timespec ts = { (time_t)(t / 1000), (long)(t % 1000) * 1000000L };
    pthread_cond_timedwait(cv, mu, &ts);
}

// A worker thread runs while its generation matches the current one (bumped on stop).
static int alive(pthread_mutex_t *mu, const unsigned *cur, unsigned gen)
{
    pthread_mutex_lock(mu);
    int live = *cur == gen;
    pthread_mutex_unlock(mu);
    return live;
}

// Stop a worker thread: join it, or only detach it when called from that thread itself.
static void finish(pthread_t t)
{
    if (pthread_equal(t, pthread_self()))
        pthread_detach(t);
    else
        pthread_join(t, NULL);
}

/* ---- video ---- */

struct vargs { unsigned gen; int channel; status_cb status; opened_cb opened; frame_cb frame; };

static pthread_mutex_t vmu = PTHREAD_MUTEX_INITIALIZER;
static pthread_t vthread;
static int vrunning, vswap, vchannel;
static unsigned vgen;
static changed_cb vchanged;

static void fill_frame(unsigned char *buf, int channel, int n)
{
    for (int y = 0; y < H; y++)
        for (int x = 0; x < W; x++)
            buf[y * W + x] = (unsigned char)((x + y + n * 4 + channel * 64) & 255);
    memset(buf + W * H, (64 + channel * 40) & 255, W * H / 4);
    memset(buf + W * H * 5 / 4, (192 - channel * 40) & 255, W * H / 4);
}

static void *video_main(void *arg)
{
    struct vargs a = *(struct vargs *)arg;
    unsigned char *buf = malloc(FRAME_LEN);
    int ch = a.channel;
    free(arg);
    if (buf && a.status && alive(&vmu, &vgen, a.gen))
        a.status(ch, 1);
    if (buf && a.opened && alive(&vmu, &vgen, a.gen))
        a.opened(W, H);
    for (int n = 0; buf; n++) {
        changed_cb changed = NULL;
        pthread_mutex_lock(&vmu);
        int live = vgen == a.gen;
        if (live && vswap)
            ch = vchannel, changed = vchanged, vswap = 0;
        pthread_mutex_unlock(&vmu);
        if (!live)
            break;
        if (changed)
            changed(ch);
        fill_frame(buf, ch, n);
        if (a.frame && alive(&vmu, &vgen, a.gen))
            a.frame(buf, FRAME_LEN);
        pthread_mutex_lock(&vmu);
        if (vgen == a.gen)
            wait_ms(&vcond, &vmu, FRAME_MS);
        pthread_mutex_unlock(&vmu);
    }
    free(buf);
    return NULL;
}

void closeVideo(void)
{
    pthread_mutex_lock(&vmu);
    int running = vrunning;
    pthread_t t = vthread;
    vrunning = 0;
    vgen++;
    pthread_cond_broadcast(&vcond);
    pthread_mutex_unlock(&vmu);
    if (running)
        finish(t);
}

void openVideo(const char *rtmpServer, const char *id, int channel, status_cb status, opened_cb opened, frame_cb frame)
{
    struct vargs *a = malloc(sizeof *a);
    (void)rtmpServer, (void)id;
    pthread_once(&once, init_once);
    closeVideo();
    if (!a)
        return;
    pthread_mutex_lock(&vmu);
    if (vrunning)
        pthread_detach(vthread);        // raced with another openVideo: let that thread go
    *a = (struct vargs){ ++vgen, channel, status, opened, frame };
    vswap = 0;
    vrunning = pthread_create(&vthread, NULL, video_main, a) == 0;
    if (!vrunning)
        free(a);
    pthread_mutex_unlock(&vmu);
}

void swapChannel(int channel, changed_cb changed)
{
    pthread_mutex_lock(&vmu);
    if (vrunning)
        vchannel = channel, vchanged = changed, vswap = 1;
    pthread_mutex_unlock(&vmu);
}

/* ---- claw machine ---- */

enum { S_READY_WAIT, S_READY_SECS, S_PLAY_SECS, S_VIEWERS, S_PRIZE_X, S_PRIZE_Y,
       C_CONNECT, C_DEVICE, C_BOOKING, C_CANCEL, C_CANCEL_READY, C_DELAY, C_START, C_DOWN, NCFG };
enum { IDLE, BOOKED, READY, PLAYING, GRABBING, RESULT };   // GRABBING = result pending

// Settings, then the refusal code of each command (0 = accept); val is the live value.
static struct { const char *name; int def, val; } cfg[NCFG] = {
    { "ready_wait_ms", 1000, 1000 }, { "ready_seconds", 10, 10 }, { "play_seconds", 30, 30 },
    { "viewers", 3, 3 }, { "prize_x", 2, 2 }, { "prize_y", 2, 2 },
    { "CONNECT", 0, 0 }, { "CONNECT_DEVICE", 0, 0 }, { "BOOKING", 0, 0 }, { "CANCEL_BOOKING", 0, 0 },
    { "CANCEL_READY_START_GAME", 0, 0 }, { "DELAY_READY_START_GAME", 0, 0 },
    { "START_GAME", 0, 0 }, { "DOWN_CLAW", 0, 0 },
};

struct msg { struct msg *next; char cmd[]; };
struct reply { char cmd[64]; char data[32]; int code; };

static pthread_mutex_t mu = PTHREAD_MUTEX_INITIALIZER;
static pthread_t mthread;
static int mrunning;
static unsigned mgen;
static message_cb mcb;
static struct msg *qhead, *qtail;
static int connected, device, state, clawx, clawy;
static long long due;                   // the one timer of the current state, 0 = none

static void put(struct reply *o, int *n, const char *cmd, const char *suffix, int code, const char *data)
{
    snprintf(o[*n].cmd, sizeof o[*n].cmd, "%s%s", cmd, suffix);
    snprintf(o[*n].data, sizeof o[*n].data, "%s", data);
    o[(*n)++].code = code;
}

static void stats(struct reply *o, int *n)
{
    char d[32];
    snprintf(d, sizeof d, "%d|%d|%s|0", cfg[S_VIEWERS].val, state == BOOKED || state == READY,
             state == IDLE ? "True" : "False");
    put(o, n, "DEVICE_STATISTICS_ACK", "", 0, d);
}

static void tick(struct reply *o, int *n)
{
    long long t = now_ms();
    char d[16];
    if (!due || t < due)
        return;
    due = 0;
    if (state == BOOKED) {
        state = READY;
        due = t + cfg[S_READY_SECS].val * 1000LL + 2000;
        snprintf(d, sizeof d, "%d", cfg[S_READY_SECS].val);
        put(o, n, "READY_START_GAME_ACK", "", 0, d);
    } else if (state == GRABBING) {
        state = RESULT;
        due = t + REPLAY_MS;
        put(o, n, "WIN_PRIZE_ACK", "", clawx == cfg[S_PRIZE_X].val && clawy == cfg[S_PRIZE_Y].val ? 0 : 1, "");
        stats(o, n);
    } else {
        state = IDLE;                   // seat or replay window expired: dropped silently
    }
}

static void handle(const char *cmd, struct reply *o, int *n)
{
    int c, code = 80050;
    char d[16] = "";
    if (strcmp(cmd, "QUIT") == 0) {
        device = 0, state = IDLE, due = 0;
        return;
    }
    for (c = C_CONNECT; c < NCFG && strcmp(cmd, cfg[c].name) != 0; c++)
        ;
    if (c == NCFG)
        return;                         // SYNC_TIME, HEARTBEAT, ...: no reply
    if (cfg[c].val) {
        put(o, n, cmd, "_ACK", cfg[c].val, "");
        return;
    }
    if (c == C_CONNECT)
        connected = 1, code = 0;
    else if (c == C_DEVICE && connected)
        device = 1, code = 0;
    else if (c == C_BOOKING && device && state != IDLE)
        code = 50001;
    else if (c == C_BOOKING && device)
        state = BOOKED, due = now_ms() + cfg[S_READY_WAIT].val, code = 0;
    else if (c == C_CANCEL && (state == BOOKED || state == READY))
        state = IDLE, due = 0, code = 0;
    else if (c == C_CANCEL_READY && state == READY)
        state = IDLE, due = 0, code = 0;
    else if (c == C_DELAY && (state == READY || state == RESULT))
        due += 30000, code = 0, strcpy(d, "30");
    else if (c == C_START && (state == READY || state == RESULT)) {  // RESULT = replay window open
        state = PLAYING, due = 0, clawx = clawy = 0, code = 0;
        snprintf(d, sizeof d, "%d", cfg[S_PLAY_SECS].val);
    } else if (c == C_DOWN && state == PLAYING)
        state = GRABBING, due = now_ms() + 1000, code = 0;
    put(o, n, cmd, "_ACK", code, d);
    if (code == 0 && (c == C_DEVICE || c == C_BOOKING || c == C_CANCEL || c == C_START))
        stats(o, n);
}

// Machine thread: handle due timers and one queued message per round, reply after unlocking.
static void *machine_main(void *arg)
{
    unsigned gen = (unsigned)(uintptr_t)arg;
    struct reply out[4];
    for (;;) {
        int n = 0;
        pthread_mutex_lock(&mu);
        if (!qhead && mgen == gen)
            wait_ms(&mcond, &mu, TICK_MS);
        if (mgen != gen) {
            pthread_mutex_unlock(&mu);
            return NULL;
        }
        tick(out, &n);
        struct msg *m = qhead;
        if (m && !(qhead = m->next))
            qtail = NULL;
        if (m)
            handle(m->cmd, out, &n);
        message_cb cb = mcb;
        pthread_mutex_unlock(&mu);
        free(m);
        for (int i = 0; i < n && cb && alive(&mu, &mgen, gen); i++)
            cb(out[i].cmd, out[i].data, out[i].code);
    }
}

void gameproto_init(message_cb received)
{
    pthread_once(&once, init_once);
    pthread_mutex_lock(&mu);
    mcb = received;
    if (!mrunning)
        mrunning = pthread_create(&mthread, NULL, machine_main, (void *)(uintptr_t)++mgen) == 0;
    pthread_mutex_unlock(&mu);
}

void gameproto_uninit(void)
{
    pthread_mutex_lock(&mu);
    int running = mrunning;
    pthread_t t = mthread;
    mrunning = 0, mgen++, mcb = NULL;
    for (struct msg *m; (m = qhead); free(m))
        qhead = m->next;
    qtail = NULL;
    connected = device = clawx = clawy = 0, state = IDLE, due = 0;
    pthread_cond_broadcast(&mcond);
    pthread_mutex_unlock(&mu);
    if (running)
        finish(t);
}

// Only the command is queued: no handler needs the data (deviceNo|userId, token|playId|NAME, ...).
void gameproto_sendmessage(const char *command, const char *data, int code, const char *version)
{
    size_t len = strlen(command ? command : "") + 1;
    struct msg *m = malloc(sizeof *m + len);
    (void)data, (void)code, (void)version;
    if (!m)
        return;
    m->next = NULL;
    memcpy(m->cmd, command ? command : "", len);
    pthread_mutex_lock(&mu);
    if (mrunning) {
        *(qtail ? &qtail->next : &qhead) = m;
        qtail = m;
        pthread_cond_signal(&mcond);
    } else {
        free(m);                        // not initialised: nobody would answer
    }
    pthread_mutex_unlock(&mu);
}

static int clamp4(int v)
{
    return v < 0 ? 0 : v > 4 ? 4 : v;
}

// 0 Up, 1 Down, 2 Left, 3 Right, 4 UpLeft, 5 UpRight, 6 DownLeft, 7 DownRight; others ignored.
void gameproto_sendcontrol(int ctrl, const char *param)
{
    static const int dx[] = { 0, 0, -1, 1, -1, 1, -1, 1 }, dy[] = { 1, -1, 0, 0, 1, 1, -1, -1 };
    (void)param;
    pthread_mutex_lock(&mu);
    if (state == PLAYING && ctrl >= 0 && ctrl < 8)
        clawx = clamp4(clawx + dx[ctrl]), clawy = clamp4(clawy + dy[ctrl]);
    pthread_mutex_unlock(&mu);
}

// Settings and refusals by name (unknown names ignored); "reset" restores every default.
void livegame_standin_set(const char *name, int value)
{
    pthread_mutex_lock(&mu);
    for (int i = 0; i < NCFG && name; i++)
        if (strcmp(name, "reset") == 0)
            cfg[i].val = cfg[i].def;
        else if (strcmp(name, cfg[i].name) == 0)
            cfg[i].val = value;
    pthread_mutex_unlock(&mu);
}
