/* Stand-in for the LiteBox native profiler library (libuboxnative.so), which hooks the Mono runtime on the
   device. This one profiles nothing: start_entry_block registers the INTERNAL_ methods of
   UboxNativeAndroidInternal with Mono, and they write a text log, litebox.log, in the report folder. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdio.h>
#include <string.h>

#define INTERNAL_CLASS "Braririx.test.autotest.UboxNativeAndroidInternal::"

typedef void (*add_internal_call_function)(const char *name, const void *method);
typedef char *(*string_to_utf8_function)(void *mono_string);
typedef void (*free_function)(void *memory);

static string_to_utf8_function s_string_to_utf8;
static free_function s_free;
static FILE *s_log;

static void on_start(void)
{
    if (s_log)
        fprintf(s_log, "OnStart\n");
}

static void on_update(int frame_index)
{
    if (s_log)
        fprintf(s_log, "OnUpdate %d\n", frame_index);
}

static void on_frame_end(int frame_index)
{
    if (s_log)
        fprintf(s_log, "OnFrameEnd %d\n", frame_index);
}

static void on_level_was_loaded(int level, void *level_name)
{
    char *name;
    if (!s_log)
        return;
    name = s_string_to_utf8(level_name);
    fprintf(s_log, "OnLevelWasLoaded %d %s\n", level, name);
    s_free(name);
}

static void start_mini_pref(int mode, void *report_output_path)
{
    char path[4096];
    char *folder = s_string_to_utf8(report_output_path);
    snprintf(path, sizeof path, "%s/litebox.log", folder);
    s_free(folder);
    s_log = fopen(path, "w");
    if (s_log)
        fprintf(s_log, "StartMiniPref mode 0x%X\n", mode);
}

static void stop_mini_pref(void)
{
    if (!s_log)
        return;
    fprintf(s_log, "StopMiniPref\n");
    fclose(s_log);
    s_log = NULL;
}

/* Copies the value of KEY= in the comma-separated config into value. */
static void read_config(const char *config, const char *key, char *value, size_t size)
{
    const char *found = strstr(config, key);
    size_t length = 0;
    if (found)
    {
        found += strlen(key);
        length = strcspn(found, ",");
        if (length >= size)
            length = size - 1;
        memcpy(value, found, length);
    }
    value[length] = '\0';
}

int start_entry_block(const char *config)
{
    char mode[32], mono_so_path[1024], snapshot_path[1024];
    add_internal_call_function add_internal_call = (add_internal_call_function)dlsym(RTLD_DEFAULT, "mono_add_internal_call");
    s_string_to_utf8 = (string_to_utf8_function)dlsym(RTLD_DEFAULT, "mono_string_to_utf8");
    s_free = (free_function)dlsym(RTLD_DEFAULT, "mono_free");
    if (!add_internal_call || !s_string_to_utf8 || !s_free)
        return -1;
    read_config(config, "MODE=", mode, sizeof mode);
    read_config(config, "MONOSOPATH=", mono_so_path, sizeof mono_so_path);
    read_config(config, "SNAPSHOT_PATH=", snapshot_path, sizeof snapshot_path);
    printf("uboxnative: mode %s, mono at %s, snapshots in %s\n", mode, mono_so_path, snapshot_path);
    fflush(stdout);
    add_internal_call(INTERNAL_CLASS "INTERNAL_OnStart", on_start);
    add_internal_call(INTERNAL_CLASS "INTERNAL_OnUpdate", on_update);
    add_internal_call(INTERNAL_CLASS "INTERNAL_OnFrameEnd", on_frame_end);
    add_internal_call(INTERNAL_CLASS "INTERNAL_OnLevelWasLoaded", on_level_was_loaded);
    add_internal_call(INTERNAL_CLASS "INTERNAL_StartMiniPref", start_mini_pref);
    add_internal_call(INTERNAL_CLASS "INTERNAL_StopMiniPref", stop_mini_pref);
    return 0;
}
