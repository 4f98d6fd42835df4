/*
 * Stand-in for libZenvobexBase2, the native library of the camera devices, which can't be had
 * here. It plays the cameras listed in the file that the variable ZENVOBEX_CAMERAS names, one a
 * line:
 *     ConnectionID,ModelName,SerialNumber,Version,VenderName,MacAddress,GEV|U3V
 * and reads update files written as plain text in place of the real .guf format:
 *     [Update]              starts an update
 *     Info.<Key>=<Value>    adds an entry to its Info
 *     Condition.<Key>=<Value> adds an entry to its Condition
 * The cameras are loaded once per process; an update changes a camera's version in this process
 * only. Lengths are those of the text alone, and value calls copy exactly that many bytes.
 */
#include <pthread.h>
#include <regex.h>
#include <stdbool.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define FIELD_SIZE 256
#define RESULT_OK 0
#define RESULT_ERROR 1
#define MAXIMUM_EXECUTION_TIMEOUT_MS 2000
#define DISCOVERY_DELAY_MS_AFTER_RESET 1000

enum { CONNECTION_ID, MODEL_NAME, SERIAL_NUMBER, VERSION, VENDER_NAME, MAC_ADDRESS, FIELD_COUNT };

static const char *const camera_keys[FIELD_COUNT] = {
    "ConnectionID", "ModelName", "SerialNumber", "Version", "VenderName", "MacAddress"};

typedef struct {
    char fields[FIELD_COUNT][FIELD_SIZE];
    int32_t type; /* CameraType: 0 GEV, 1 U3V */
} camera_t;

typedef struct {
    char *key;
    char *value;
} entry_t;

typedef struct {
    entry_t *items;
    uint16_t count;
} entries_t;

typedef struct {
    entries_t info;
    entries_t condition;
} update_t;

typedef struct {
    update_t *updates;
    uint16_t count;
} parser_t;

typedef struct {
    char connection_id[FIELD_SIZE];
    parser_t guf;
    char target_version[FIELD_SIZE];
} updator_t;

/* Guards the cameras and the found list, which every thread shares. */
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static bool cameras_loaded;
static camera_t *cameras;
static uint16_t camera_count;
/* What the last search found: a copy, so its indexes hold until the next search. */
static camera_t *found;
static uint16_t found_count;

static char *trim(char *text) {
    while (*text == ' ' || *text == '\t')
        text++;
    size_t length = strlen(text);
    while (length > 0 && strchr(" \t\r\n", text[length - 1]))
        text[--length] = '\0';
    return text;
}

static void copy_field(char *destination, const char *source) {
    snprintf(destination, FIELD_SIZE, "%s", source);
}

/* Called with the lock held. A line without all seven fields is passed over. */
static void load_cameras(void) {
    if (cameras_loaded)
        return;
    cameras_loaded = true;

    const char *path = getenv("ZENVOBEX_CAMERAS");
    FILE *file = path ? fopen(path, "r") : NULL;
    if (!file)
        return;

    char *line = NULL;
    size_t capacity = 0;
    while (getline(&line, &capacity, file) != -1) {
        camera_t camera;
        char *rest = line;
        int field = 0;
        for (; field <= FIELD_COUNT && rest; field++) {
            char *value = trim(strsep(&rest, ","));
            if (field < FIELD_COUNT)
                copy_field(camera.fields[field], value);
            else
                camera.type = strcmp(value, "U3V") == 0 ? 1 : 0;
        }
        if (field <= FIELD_COUNT)
            continue;
        cameras = realloc(cameras, sizeof(camera_t) * (camera_count + 1));
        cameras[camera_count++] = camera;
    }
    free(line);
    fclose(file);
}

/* Called with the lock held. */
static camera_t *find_camera(const char *connection_id) {
    load_cameras();
    for (uint16_t idx = 0; idx < camera_count; idx++) {
        if (strcmp(cameras[idx].fields[CONNECTION_ID], connection_id) == 0)
            return &cameras[idx];
    }
    return NULL;
}

static int find_key(const char *key) {
    for (int field = 0; field < FIELD_COUNT; field++) {
        if (strcmp(camera_keys[field], key) == 0)
            return field;
    }
    return -1;
}

void SearchCamera(uint32_t search_timeout_ms) {
    (void)search_timeout_ms;
    pthread_mutex_lock(&lock);
    load_cameras();
    found = realloc(found, sizeof(camera_t) * (camera_count ? camera_count : 1));
    if (camera_count)
        memcpy(found, cameras, sizeof(camera_t) * camera_count);
    found_count = camera_count;
    pthread_mutex_unlock(&lock);
}

uint16_t GetFoundCameraCounts(void) {
    pthread_mutex_lock(&lock);
    uint16_t counts = found_count;
    pthread_mutex_unlock(&lock);
    return counts;
}

uint16_t GetCameraInfoValueLength(uint16_t camera_idx, const char *key) {
    int field = find_key(key);
    pthread_mutex_lock(&lock);
    uint16_t length = camera_idx < found_count && field >= 0 ? strlen(found[camera_idx].fields[field]) : 0;
    pthread_mutex_unlock(&lock);
    return length;
}

int32_t GetCameraInfoValue(uint16_t camera_idx, const char *key, char *value) {
    int field = find_key(key);
    int32_t result = RESULT_ERROR;
    pthread_mutex_lock(&lock);
    if (camera_idx < found_count && field >= 0) {
        const char *text = found[camera_idx].fields[field];
        memcpy(value, text, strlen(text));
        result = RESULT_OK;
    }
    pthread_mutex_unlock(&lock);
    return result;
}

int32_t GetCameraType(uint16_t camera_idx, int32_t *type) {
    int32_t result = RESULT_ERROR;
    pthread_mutex_lock(&lock);
    if (camera_idx < found_count) {
        *type = found[camera_idx].type;
        result = RESULT_OK;
    }
    pthread_mutex_unlock(&lock);
    return result;
}

static void add_entry(entries_t *entries, const char *key, const char *value) {
    entries->items = realloc(entries->items, sizeof(entry_t) * (entries->count + 1));
    entries->items[entries->count].key = strdup(key);
    entries->items[entries->count].value = strdup(value);
    entries->count++;
}

/* A missing file gives no updates; lines outside an update and other lines are passed over. */
static void parse_guf(const char *path, parser_t *parser) {
    memset(parser, 0, sizeof(*parser));
    FILE *file = fopen(path, "r");
    if (!file)
        return;

    char *line = NULL;
    size_t capacity = 0;
    while (getline(&line, &capacity, file) != -1) {
        char *text = trim(line);
        if (strcmp(text, "[Update]") == 0) {
            parser->updates = realloc(parser->updates, sizeof(update_t) * (parser->count + 1));
            memset(&parser->updates[parser->count++], 0, sizeof(update_t));
            continue;
        }
        char *equal = strchr(text, '=');
        if (parser->count == 0 || !equal)
            continue;
        *equal = '\0';
        update_t *update = &parser->updates[parser->count - 1];
        if (strncmp(text, "Info.", 5) == 0)
            add_entry(&update->info, text + 5, equal + 1);
        else if (strncmp(text, "Condition.", 10) == 0)
            add_entry(&update->condition, text + 10, equal + 1);
    }
    free(line);
    fclose(file);
}

static void free_entries(entries_t *entries) {
    for (uint16_t idx = 0; idx < entries->count; idx++) {
        free(entries->items[idx].key);
        free(entries->items[idx].value);
    }
    free(entries->items);
}

static void free_guf(parser_t *parser) {
    for (uint16_t idx = 0; idx < parser->count; idx++) {
        free_entries(&parser->updates[idx].info);
        free_entries(&parser->updates[idx].condition);
    }
    free(parser->updates);
}

static const char *find_entry(const entries_t *entries, const char *key) {
    for (uint16_t idx = 0; idx < entries->count; idx++) {
        if (strcmp(entries->items[idx].key, key) == 0)
            return entries->items[idx].value;
    }
    return NULL;
}

void *GufFileParser(const char *gufpath) {
    parser_t *parser = malloc(sizeof(parser_t));
    parse_guf(gufpath, parser);
    return parser;
}

int32_t DeleteParser(void *p) {
    free_guf(p);
    free(p);
    return RESULT_OK;
}

uint16_t GetUpdateCounts(void *p) {
    return ((parser_t *)p)->count;
}

static const entries_t *get_entries(void *p, uint16_t update_idx, bool condition) {
    parser_t *parser = p;
    if (update_idx >= parser->count)
        return NULL;
    return condition ? &parser->updates[update_idx].condition : &parser->updates[update_idx].info;
}

static const char *get_entry_text(void *p, uint16_t update_idx, uint16_t entry_idx, bool condition, bool value) {
    const entries_t *entries = get_entries(p, update_idx, condition);
    if (!entries || entry_idx >= entries->count)
        return NULL;
    return value ? entries->items[entry_idx].value : entries->items[entry_idx].key;
}

static uint16_t entry_length(void *p, uint16_t update_idx, uint16_t entry_idx, bool condition, bool value) {
    const char *text = get_entry_text(p, update_idx, entry_idx, condition, value);
    return text ? strlen(text) : 0;
}

static int32_t copy_entry(void *p, uint16_t update_idx, uint16_t entry_idx, bool condition, bool value, char *out) {
    const char *text = get_entry_text(p, update_idx, entry_idx, condition, value);
    if (!text)
        return RESULT_ERROR;
    memcpy(out, text, strlen(text));
    return RESULT_OK;
}

uint16_t GetInfoEntryCounts(void *p, uint16_t update_idx) {
    const entries_t *entries = get_entries(p, update_idx, false);
    return entries ? entries->count : 0;
}

uint16_t GetInfoEntryKeyLength(void *p, uint16_t update_idx, uint16_t entry_idx) {
    return entry_length(p, update_idx, entry_idx, false, false);
}

int32_t GetInfoEntryKey(void *p, uint16_t update_idx, uint16_t entry_idx, char *value) {
    return copy_entry(p, update_idx, entry_idx, false, false, value);
}

uint16_t GetInfoEntryValueLength(void *p, uint16_t update_idx, uint16_t entry_idx) {
    return entry_length(p, update_idx, entry_idx, false, true);
}

int32_t GetInfoEntryValue(void *p, uint16_t update_idx, uint16_t entry_idx, char *value) {
    return copy_entry(p, update_idx, entry_idx, false, true, value);
}

uint16_t GetConditionCounts(void *p, uint16_t update_idx) {
    const entries_t *entries = get_entries(p, update_idx, true);
    return entries ? entries->count : 0;
}

uint16_t GetConditionKeyLength(void *p, uint16_t update_idx, uint16_t entry_idx) {
    return entry_length(p, update_idx, entry_idx, true, false);
}

int32_t GetConditionKey(void *p, uint16_t update_idx, uint16_t entry_idx, char *value) {
    return copy_entry(p, update_idx, entry_idx, true, false, value);
}

uint16_t GetConditionValueLength(void *p, uint16_t update_idx, uint16_t entry_idx) {
    return entry_length(p, update_idx, entry_idx, true, true);
}

int32_t GetConditionValue(void *p, uint16_t update_idx, uint16_t entry_idx, char *value) {
    return copy_entry(p, update_idx, entry_idx, true, true, value);
}

/* A condition is a regular expression over the whole value; an absent or empty one fits any. */
static bool condition_matches(const update_t *update, const char *key, const char *value) {
    const char *pattern = find_entry(&update->condition, key);
    if (!pattern || !*pattern)
        return true;

    size_t size = strlen(pattern) + 5;
    char *whole = malloc(size);
    snprintf(whole, size, "^(%s)$", pattern);
    regex_t regex;
    bool matches = false;
    if (regcomp(&regex, whole, REG_EXTENDED | REG_NOSUB) == 0) {
        matches = regexec(&regex, value, 0, NULL, 0) == 0;
        regfree(&regex);
    }
    free(whole);
    return matches;
}

/* Called with the lock held. */
static const update_t *fitting_update(const updator_t *updator, const camera_t *camera) {
    for (uint16_t idx = 0; idx < updator->guf.count; idx++) {
        const update_t *update = &updator->guf.updates[idx];
        if (condition_matches(update, "DeviceVendorName", camera->fields[VENDER_NAME])
            && condition_matches(update, "DeviceModelName", camera->fields[MODEL_NAME])
            && condition_matches(update, "DeviceVersion", camera->fields[VERSION]))
            return update;
    }
    return NULL;
}

void *GenICamFwupdate(const char *connectionId, const char *gufpath) {
    updator_t *updator = calloc(1, sizeof(updator_t));
    copy_field(updator->connection_id, connectionId);
    parse_guf(gufpath, &updator->guf);
    return updator;
}

void DeleteUpdator(void *p) {
    free_guf(&((updator_t *)p)->guf);
    free(p);
}

bool IsUpdatable(void *p) {
    pthread_mutex_lock(&lock);
    camera_t *camera = find_camera(((updator_t *)p)->connection_id);
    bool updatable = camera && fitting_update(p, camera);
    pthread_mutex_unlock(&lock);
    return updatable;
}

int32_t GetMaximumExecutionTimeoutMs(void *p) {
    (void)p;
    return MAXIMUM_EXECUTION_TIMEOUT_MS;
}

/* Writes the fitting update: the camera takes the update's Info Version. */
bool Update(void *p) {
    updator_t *updator = p;
    pthread_mutex_lock(&lock);
    camera_t *camera = find_camera(updator->connection_id);
    const update_t *update = camera ? fitting_update(updator, camera) : NULL;
    const char *version = update ? find_entry(&update->info, "Version") : NULL;
    if (version) {
        copy_field(updator->target_version, version);
        copy_field(camera->fields[VERSION], version);
    }
    pthread_mutex_unlock(&lock);
    return version != NULL;
}

static bool camera_is_there(void *p) {
    pthread_mutex_lock(&lock);
    bool there = find_camera(((updator_t *)p)->connection_id) != NULL;
    pthread_mutex_unlock(&lock);
    return there;
}

bool DeviceReset(void *p) {
    return camera_is_there(p);
}

int32_t GetDiscoveryDelayMsAfterReset(void *p) {
    (void)p;
    return DISCOVERY_DELAY_MS_AFTER_RESET;
}

bool IsBootDone(void *p) {
    return camera_is_there(p);
}

bool IsSucceed(void *p) {
    updator_t *updator = p;
    pthread_mutex_lock(&lock);
    camera_t *camera = find_camera(updator->connection_id);
    bool succeed = camera && updator->target_version[0]
        && strcmp(camera->fields[VERSION], updator->target_version) == 0;
    pthread_mutex_unlock(&lock);
    return succeed;
}
