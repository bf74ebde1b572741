/* Stand-in for the vendor's Thai ID card library, for running the agent without a card reader.
 * Built as RDNIDLib.dll (the *RD and *DD calls) and, with -DZD, as ZDNIDLib.dll (the *ZD calls).
 * The device is the folder named by the environment variable RDNID_DEVICE: each sub-folder is an
 * attached reader, named as the reader, with its 16-byte ID in "rid" (32 hex digits) and, while a
 * card is inserted, a folder "card" holding "atext" (code page 874, '#'-separated, field 0 the ID
 * number), "photo.jpg" and "stext". It models no licence: the licence info answers -12 and the
 * licence update, standing for the licence server, always refuses with -15. Codes as in RDERROR.
 */
#include <dirent.h>
#include <limits.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

#define NID_SUCCESS 0
#define NID_INTERNAL_ERROR -1
#define NID_READER_NOT_FOUND -3
#define NID_GET_PHOTO_ERROR -5
#define NID_GET_TEXT_ERROR -6
#define NID_INIT_ERROR -10
#define NID_LICENSE_FILE_ERROR -12
#define NID_PARAMETER_ERROR -13
#define NID_INTERNET_ERROR -15
#define NID_CARD_NOT_FOUND -16

#define MAX_READERS 16
#define PHOTO_MAX 5120
#define TEXT_MAX 4096

/* The library's state; its address is the handle that getNIDLibHandleDD gives to attachLibZD. */
typedef struct
{
    int opened;
    char selected[MAX_READERS][256]; /* the reader names behind the handles 1..MAX_READERS */
} nidlib;

#ifndef ZD
static nidlib state, *lib = &state;
#else
static nidlib *lib;
#endif

/* Puts the folder of the reader behind a handle into path (its "card" folder when card is set). */
static int reader_dir(long handle, int card, char *path)
{
    struct stat st;
    const char *dev = getenv("RDNID_DEVICE");
    if (!lib || !lib->opened) return NID_INIT_ERROR;
    if (handle < 1 || handle > MAX_READERS || !lib->selected[handle - 1][0] || !dev) return NID_READER_NOT_FOUND;
    snprintf(path, PATH_MAX, "%s/%s", dev, lib->selected[handle - 1]);
    if (stat(path, &st) != 0) return NID_READER_NOT_FOUND;
    if (!card) return NID_SUCCESS;
    strcat(path, "/card");
    return stat(path, &st) == 0 ? NID_SUCCESS : NID_CARD_NOT_FOUND;
}

/* Reads at most size bytes of a file of the reader (of its card when card is set): the byte count,
   or a code; missing is the code for a file that is not there. */
static int read_file(long handle, int card, const char *name, char *buf, int size, int missing)
{
    char path[PATH_MAX], file[PATH_MAX + 64];
    FILE *f;
    int n = reader_dir(handle, card, path);
    if (n != NID_SUCCESS) return n;
    snprintf(file, sizeof file, "%s/%s", path, name);
    if (!(f = fopen(file, "rb"))) return missing;
    n = (int)fread(buf, 1, size, f);
    fclose(f);
    return n;
}

/* Reads a text file of the card as a zero-terminated string, without a trailing line break. */
static int read_text(long handle, const char *name, char *text)
{
    int n = read_file(handle, 1, name, text, TEXT_MAX - 1, NID_GET_TEXT_ERROR);
    if (n < 0) return n;
    while (n > 0 && (text[n - 1] == '\n' || text[n - 1] == '\r')) n--;
    text[n] = 0;
    return NID_SUCCESS;
}

#ifndef ZD

/* Copies the first fields '#'-separated fields of the card's A-text to out (all when fields < 0). */
static int atext_fields(long handle, int fields, char *out, int size)
{
    char text[TEXT_MAX];
    int i, err = read_text(handle, "atext", text);
    if (err != NID_SUCCESS) return err;
    for (i = 0; text[i]; i++)
        if (text[i] == '#' && --fields == 0) text[i] = 0;
    if (!out || (int)strlen(text) >= size) return NID_PARAMETER_ERROR;
    strcpy(out, text);
    return NID_SUCCESS;
}

static int is_reader(const struct dirent *d)
{
    return d->d_type == DT_DIR && d->d_name[0] != '.';
}

int openNIDLibRD(const char *licFile)
{
    memset(&state, 0, sizeof state);
    state.opened = 1;
    return NID_SUCCESS;
}

int closeNIDLibRD(void)
{
    state.opened = 0;
    return NID_SUCCESS;
}

int getNIDLibHandleDD(nidlib **handle)
{
    if (!state.opened) return NID_INIT_ERROR;
    *handle = &state;
    return NID_SUCCESS;
}

/* The attached readers as one ';'-joined string; the count, or -3 when there is none. */
int getReaderListRD(char *list, int size)
{
    const char *dev = getenv("RDNID_DEVICE");
    struct dirent **names;
    int i, n, count = 0, len = 0;
    if (!state.opened) return NID_INIT_ERROR;
    if (!list || size < 1) return NID_PARAMETER_ERROR;
    list[0] = 0;
    n = dev ? scandir(dev, &names, is_reader, alphasort) : -1;
    for (i = 0; i < n; i++)
    {
        int l = (int)strlen(names[i]->d_name);
        if (len + l + 2 <= size)
        {
            if (count++) list[len++] = ';';
            memcpy(list + len, names[i]->d_name, l + 1);
            len += l;
        }
        free(names[i]);
    }
    if (n >= 0) free(names);
    return count > 0 ? count : NID_READER_NOT_FOUND;
}

/* A handle 1..MAX_READERS for an attached reader; one reader keeps its handle until deselected. */
long selectReaderRD(const char *name)
{
    char path[PATH_MAX];
    struct stat st;
    const char *dev = getenv("RDNID_DEVICE");
    int i, slot = -1;
    if (!state.opened) return NID_INIT_ERROR;
    if (!name || !name[0] || strlen(name) >= sizeof state.selected[0]) return NID_PARAMETER_ERROR;
    snprintf(path, sizeof path, "%s/%s", dev ? dev : "", name);
    if (!dev || strchr(name, '/') || stat(path, &st) != 0 || !S_ISDIR(st.st_mode)) return NID_READER_NOT_FOUND;
    for (i = MAX_READERS - 1; i >= 0; i--)
    {
        if (strcmp(state.selected[i], name) == 0) return i + 1;
        if (!state.selected[i][0]) slot = i;
    }
    if (slot < 0) return NID_INTERNAL_ERROR;
    strcpy(state.selected[slot], name);
    return slot + 1;
}

int deselectReaderRD(long handle)
{
    if (!state.opened) return NID_INIT_ERROR;
    if (handle < 1 || handle > MAX_READERS || !state.selected[handle - 1][0]) return NID_READER_NOT_FOUND;
    state.selected[handle - 1][0] = 0;
    return NID_SUCCESS;
}

int connectCardRD(long handle)
{
    char path[PATH_MAX];
    return reader_dir(handle, 1, path);
}

int disconnectCardRD(long handle)
{
    char path[PATH_MAX];
    return reader_dir(handle, 0, path);
}

int getNIDNumberRD(long handle, char *number)
{
    return atext_fields(handle, 1, number, 30);
}

int getNIDTextRD(long handle, char *text, int size)
{
    return atext_fields(handle, 23, text, size);
}

int getATextDD(long handle, char *text, int size)
{
    return atext_fields(handle, -1, text, size);
}

int getNIDPhotoRD(long handle, char *photo, int *size)
{
    char buf[PHOTO_MAX + 1];
    int n = read_file(handle, 1, "photo.jpg", buf, sizeof buf, NID_GET_PHOTO_ERROR);
    if (n < 0) return n;
    if (n > PHOTO_MAX) return NID_GET_PHOTO_ERROR;
    memcpy(photo, buf, n);
    *size = n;
    return NID_SUCCESS;
}

int getRidDD(long handle, unsigned char *rid)
{
    char hex[33];
    int i, n = read_file(handle, 0, "rid", hex, 32, NID_INTERNAL_ERROR);
    if (n < 0) return n;
    hex[n] = 0;
    for (i = 0; i < 16; i++)
        if (sscanf(hex + 2 * i, "%2hhx", &rid[i]) != 1) return NID_INTERNAL_ERROR;
    return NID_SUCCESS;
}

int getSoftwareInfoRD(char *info)
{
    if (!state.opened) return NID_INIT_ERROR;
    strcpy(info, "RDNIDLib stand-in (simulated reader device)");
    return NID_SUCCESS;
}

int getLicenseInfoRD(char *info)
{
    if (!state.opened) return NID_INIT_ERROR;
    info[0] = 0;
    return NID_LICENSE_FILE_ERROR;
}

/* Stands for the licence server, which this stand-in never reaches. */
int updateLicenseFileRD(const char *licFile)
{
    return NID_INTERNET_ERROR;
}

#else

int attachLibZD(nidlib *handle)
{
    if (!handle) return NID_PARAMETER_ERROR;
    lib = handle;
    return NID_SUCCESS;
}

int getSoftwareInfoZD(char *info)
{
    strcpy(info, "ZDNIDLib stand-in (simulated reader device)");
    return NID_SUCCESS;
}

/* The card's S-text; request names what is asked and is not looked at. */
int getSTextZD(long handle, const char *request, char *text)
{
    char buf[TEXT_MAX];
    int err = read_text(handle, "stext", buf);
    if (err != NID_SUCCESS) return err;
    if (strlen(buf) >= 1024) return NID_PARAMETER_ERROR;
    strcpy(text, buf);
    return NID_SUCCESS;
}

#endif
