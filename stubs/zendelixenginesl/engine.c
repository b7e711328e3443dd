/*
 * Stand-in for the app's native synth engine (libzendelixenginesl, FluidSynth and LAME behind a
 * P/Invoke API; see 002_Zendelix/src/Engine/AndroidEx/AndroidSequencer.cs). It is a renderer, so no
 * sound is made here: it keeps engine and MIDI-player handles, reads a MIDI file's length and tempo,
 * lets the play position (in quarter notes, as the app counts it) advance with time up to that
 * length or loop over it, and writes the output files of the PCM and MP3 calls (silence of the
 * song's length).
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

typedef struct {
    int sample_rate;
    int playing;
    int volumes[16];
    int programs[16];
    int banks[16];
    long notes_played;
} engine_t;

typedef struct {
    engine_t *engine;
    double duration;     /* quarter notes */
    double us_per_quarter;
    double position;     /* quarter notes, at start_clock */
    double start_clock;  /* seconds, when playing */
    int playing;
    int loop;            /* -1 forever, 0 once */
} midi_player_t;

static double now_seconds(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return ts.tv_sec + ts.tv_nsec / 1e9;
}

static uint32_t be32(const unsigned char *p) { return ((uint32_t)p[0] << 24) | ((uint32_t)p[1] << 16) | ((uint32_t)p[2] << 8) | p[3]; }
static uint16_t be16(const unsigned char *p) { return (uint16_t)((p[0] << 8) | p[1]); }

static uint32_t read_varlen(const unsigned char *p, const unsigned char *end, size_t *used)
{
    uint32_t value = 0;
    size_t n = 0;
    while (p + n < end) {
        unsigned char c = p[n++];
        value = (value << 7) | (c & 0x7f);
        if (!(c & 0x80))
            break;
    }
    *used = n;
    return value;
}

/* Length (the last event's tick over all tracks) and first tempo of a standard MIDI file. */
static void read_midi(const char *path, midi_player_t *player)
{
    player->duration = 0;
    player->us_per_quarter = 500000;
    FILE *f = fopen(path, "rb");
    if (!f)
        return;
    fseek(f, 0, SEEK_END);
    long size = ftell(f);
    fseek(f, 0, SEEK_SET);
    unsigned char *data = malloc(size > 0 ? size : 1);
    if (!data || fread(data, 1, size, f) != (size_t)size || size < 14 || memcmp(data, "MThd", 4) != 0) {
        free(data);
        fclose(f);
        return;
    }
    fclose(f);

    uint32_t header_len = be32(data + 4);
    uint16_t tracks = be16(data + 10);
    uint16_t division = be16(data + 12);
    if (division == 0 || (division & 0x8000))
        division = 480;
    unsigned char *p = data + 8 + header_len;
    unsigned char *end = data + size;
    uint32_t max_tick = 0;
    int tempo_found = 0;

    for (uint16_t t = 0; t < tracks && p + 8 <= end; t++) {
        if (memcmp(p, "MTrk", 4) != 0)
            break;
        uint32_t len = be32(p + 4);
        unsigned char *q = p + 8, *track_end = p + 8 + len;
        if (track_end > end)
            track_end = end;
        uint32_t tick = 0;
        unsigned char status = 0;
        while (q < track_end) {
            size_t used;
            tick += read_varlen(q, track_end, &used);
            q += used;
            if (q >= track_end)
                break;
            unsigned char c = *q;
            if (c == 0xff) {
                unsigned char type = q[1];
                q += 2;
                uint32_t mlen = read_varlen(q, track_end, &used);
                q += used;
                if (type == 0x51 && mlen == 3 && !tempo_found) {
                    player->us_per_quarter = (q[0] << 16) | (q[1] << 8) | q[2];
                    tempo_found = 1;
                }
                q += mlen;
            } else if (c == 0xf0 || c == 0xf7) {
                q++;
                uint32_t slen = read_varlen(q, track_end, &used);
                q += used + slen;
            } else {
                if (c & 0x80) {
                    status = c;
                    q++;
                }
                unsigned char kind = status & 0xf0;
                q += (kind == 0xc0 || kind == 0xd0) ? 1 : 2;
            }
            if (tick > max_tick)
                max_tick = tick;
        }
        p = track_end;
    }
    free(data);
    player->duration = (double)max_tick / division;
}

static double player_position(midi_player_t *player)
{
    double pos = player->position;
    if (player->playing)
        pos += (now_seconds() - player->start_clock) * 1e6 / player->us_per_quarter;
    if (player->loop != -1 && pos > player->duration)
        pos = player->duration;
    return pos;
}

void *EngineInit(void *env, const char *sf, int sampleRate, int bufferSize, int buffers, int cores)
{
    engine_t *engine = calloc(1, sizeof(engine_t));
    engine->sample_rate = sampleRate > 0 ? sampleRate : 44100;
    for (int i = 0; i < 16; i++)
        engine->volumes[i] = 100;
    return engine;
}

void *EngineDelete(void *env, engine_t *engine)
{
    free(engine);
    return NULL;
}

void EnginePlay(void *env, engine_t *engine, int toggle) { if (engine) engine->playing = toggle; }
void EngineReset(void *env, engine_t *engine) { if (engine) engine->notes_played = 0; }
void EngineTurnOff(void *env, engine_t *engine) { if (engine) engine->playing = 0; }
void EngineProcess(engine_t *engine) { }
void EnginePlayBuffer(engine_t *engine, void *jniEnv, void *audioTrack) { }

void EngineSelectInstrument(engine_t *engine, int channel, int bankNumber, int instrument)
{
    if (engine && channel >= 0 && channel < 16) {
        engine->banks[channel] = bankNumber;
        engine->programs[channel] = instrument;
    }
}

void EngineChangeVolume(engine_t *engine, int channel, int volume)
{
    if (engine && channel >= 0 && channel < 16)
        engine->volumes[channel] = volume;
}

/* The last live note, as a listener would hear it (read by tests, as the activity manager's outside intents are). */
static int last_channel = -1, last_key = -1;
void EngineLastNote(int *channel, int *key) { *channel = last_channel; *key = last_key; }

void EngineNoteOn(engine_t *engine, int channel, int key, int velocity) { if (engine) { engine->notes_played++; last_channel = channel; last_key = key; } }
void EngineNoteOff(engine_t *engine, int channel, int key) { }
void EngineNoteOnOff(engine_t *engine, int channel, int key, int velocity, uint32_t dateOn, uint32_t dateOff) { if (engine) engine->notes_played++; }

void *EngineCreateMidiPlayer(engine_t *engine, const char *midi)
{
    midi_player_t *player = calloc(1, sizeof(midi_player_t));
    player->engine = engine;
    read_midi(midi, player);
    return player;
}

void EngineDeleteMidiPlayer(engine_t *engine, midi_player_t *player) { free(player); }

void MidiPlayerPlay(midi_player_t *player)
{
    if (!player || player->playing)
        return;
    player->start_clock = now_seconds();
    player->playing = 1;
}

void MidiPlayerStop(midi_player_t *player)
{
    if (!player)
        return;
    player->position = player_position(player);
    player->playing = 0;
}

void MidiPlayerSetLoop(midi_player_t *player, int loop) { if (player) { player->position = player_position(player); player->start_clock = now_seconds(); player->loop = loop; } }

void MidiPlayerSetTicks(midi_player_t *player, float time)
{
    if (!player)
        return;
    player->position = time;
    player->start_clock = now_seconds();
}

float MidiPlayerGetTicks(midi_player_t *player) { return player ? (float)player_position(player) : 0; }
float MidiPlayerGetDuration(midi_player_t *player) { return player ? (float)player->duration : 0; }

static double song_seconds(midi_player_t *player)
{
    return player->duration * player->us_per_quarter / 1e6;
}

/* 16-bit mono silence of the song's length at the engine's rate. */
void MidiPlayerGeneratePCM(midi_player_t *player, const char *output)
{
    FILE *f = fopen(output, "wb");
    if (!f)
        return;
    int rate = player && player->engine ? player->engine->sample_rate : 44100;
    long samples = player ? (long)(song_seconds(player) * rate) : 0;
    static const unsigned char zero[4096];
    long bytes = samples * 2;
    while (bytes > 0) {
        long n = bytes > (long)sizeof zero ? (long)sizeof zero : bytes;
        fwrite(zero, 1, n, f);
        bytes -= n;
    }
    fclose(f);
}

/* Silent MPEG-1 Layer III frames (128 kbit/s, 44.1 kHz) for as long as the PCM input lasts. */
void MidiPlayerEncodeMP3(midi_player_t *player, const char *input, const char *output)
{
    long pcm_bytes = 0;
    FILE *in = fopen(input, "rb");
    if (in) {
        fseek(in, 0, SEEK_END);
        pcm_bytes = ftell(in);
        fclose(in);
    }
    int rate = player && player->engine ? player->engine->sample_rate : 44100;
    double seconds = pcm_bytes / 2.0 / rate;
    long frames = (long)(seconds * 44100 / 1152) + 1;
    FILE *out = fopen(output, "wb");
    if (!out)
        return;
    unsigned char frame[417];
    memset(frame, 0, sizeof frame);
    frame[0] = 0xff; frame[1] = 0xfb; frame[2] = 0x90; frame[3] = 0xc4;
    for (long i = 0; i < frames; i++)
        fwrite(frame, 1, sizeof frame, out);
    fclose(out);
}
