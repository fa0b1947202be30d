/*
 * Stand-in for BPKnlApi.dll, the payment scanner's ("АПС-Ридер") library that the client's
 * PaymentScanner loads with LoadLibrary/GetProcAddress (FormScannerInput). There is no scanner here:
 * the orders it "reads" are the <Doc> elements of a file that its settings name.
 *
 * Settings: BPKnlApi.ini in the library's folder (the folder ApiInit is given), a line
 * "Orders=<file>" (a relative name is taken from that folder; orders.xml when there is none).
 * Each read (GetXMLData) gives the next order of the file, as the scanner gives the XML of the sheet
 * put in it: <Doc DocId="1"><f1>number</f1>...<f35>...</f35></Doc>; after the last one the reader is
 * empty. ApiInit starts again from the first order.
 *
 * Text goes out as the runtime marshals "ANSI" strings (UTF-8 under Mono); the real count of a
 * string is its length in characters, the size a buffer needs is its length in bytes with the
 * terminating zero.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

#define RESULT_OK 0
#define RESULT_LIB_ERROR 1
#define RESULT_HARDWARE_ERROR 2
#define RESULT_SMALL_BUFFER 8
#define RESULT_SMALL_LENGTH 9

static const char *Version = "1.0.0";

/* The orders file and where each order lies in it */
static char *orders;
static size_t *starts;
static size_t *lengths;
static int count;
static int next;

static void FreeOrders(void)
{
    free(orders);
    free(starts);
    free(lengths);
    orders = NULL;
    starts = NULL;
    lengths = NULL;
    count = 0;
    next = 0;
}

static char *ReadFile(const char *name)
{
    FILE *file = fopen(name, "rb");
    char *text;
    long size;

    if (file == NULL)
        return NULL;
    if (fseek(file, 0, SEEK_END) != 0 || (size = ftell(file)) < 0 || fseek(file, 0, SEEK_SET) != 0) {
        fclose(file);
        return NULL;
    }
    text = malloc((size_t)size + 1);
    if (text != NULL && fread(text, 1, (size_t)size, file) != (size_t)size) {
        free(text);
        text = NULL;
    }
    if (text != NULL)
        text[size] = '\0';
    fclose(file);
    return text;
}

/* The name of the orders file from the settings in the folder: Orders=<file> */
static void OrdersFileName(const char *folder, char *name, size_t size)
{
    char path[4096];
    char line[4096];
    const char *file = "orders.xml";
    FILE *settings;

    snprintf(path, sizeof(path), "%s/BPKnlApi.ini", folder);
    settings = fopen(path, "r");
    if (settings != NULL) {
        while (fgets(line, sizeof(line), settings) != NULL) {
            line[strcspn(line, "\r\n")] = '\0';
            if (strncasecmp(line, "Orders=", 7) == 0 && line[7] != '\0') {
                file = line + 7;
                break;
            }
        }
        fclose(settings);
    }
    if (file[0] == '/')
        snprintf(name, size, "%s", file);
    else
        snprintf(name, size, "%s/%s", folder, file);
}

/* Characters of UTF-8 text, as the runtime counts them (a character beyond the BMP is two) */
static int CharCount(const char *text, size_t length)
{
    int chars = 0;
    for (size_t i = 0; i < length; i++) {
        unsigned char c = (unsigned char)text[i];
        if ((c & 0xC0) != 0x80)
            chars += c >= 0xF0 ? 2 : 1;
    }
    return chars;
}

/* Puts text into the caller's buffer: RESULT_SMALL_LENGTH and the size needed when it does not fit */
static int PutText(const char *text, size_t length, int bufSize, char *buffer, int *realCount)
{
    if (buffer == NULL || bufSize < 0 || (size_t)bufSize < length + 1) {
        *realCount = (int)length + 1;
        return RESULT_SMALL_LENGTH;
    }
    memcpy(buffer, text, length);
    buffer[length] = '\0';
    *realCount = CharCount(text, length);
    return RESULT_OK;
}

int64_t ApiInit(const char *path)
{
    char name[4096];
    const char *folder = path != NULL && *path != '\0' ? path : ".";
    char *at;

    FreeOrders();
    OrdersFileName(folder, name, sizeof(name));
    orders = ReadFile(name);
    if (orders == NULL)
        return RESULT_HARDWARE_ERROR;
    at = orders;
    while ((at = strstr(at, "<Doc")) != NULL) {
        char *end = strstr(at, "</Doc>");
        if (end == NULL)
            break;
        end += strlen("</Doc>");
        starts = realloc(starts, sizeof(size_t) * (size_t)(count + 1));
        lengths = realloc(lengths, sizeof(size_t) * (size_t)(count + 1));
        if (starts == NULL || lengths == NULL) {
            FreeOrders();
            return RESULT_LIB_ERROR;
        }
        starts[count] = (size_t)(at - orders);
        lengths[count] = (size_t)(end - at);
        count++;
        at = end;
    }
    return RESULT_OK;
}

void ApiDone(void)
{
    FreeOrders();
}

void HardwareBeep(int count)
{
    /* The scanner beeps; the stand-in has no device to beep with. */
    (void)count;
}

int GetVersion(int bufSize, char *buffer, int *realCount)
{
    return PutText(Version, strlen(Version), bufSize, buffer, realCount);
}

char *GetErrorStrS(int errCode)
{
    const char *text;
    switch (errCode) {
    case RESULT_OK:
        text = "Нет ошибок";
        break;
    case RESULT_LIB_ERROR:
        text = "Ошибка библиотеки";
        break;
    case RESULT_HARDWARE_ERROR:
        text = "Аппаратная ошибка: считыватель не готов (не прочитан файл платежных поручений из настроек BPKnlApi.ini)";
        break;
    case RESULT_SMALL_BUFFER:
        text = "Слишком маленький буфер";
        break;
    case RESULT_SMALL_LENGTH:
        text = "Слишком маленькая длина";
        break;
    default:
        text = "Неизвестная ошибка";
        break;
    }
    /* The runtime frees the string it is given back. */
    return strdup(text);
}

/* The XML of the order in the reader; it passes out of the reader once read. Empty reader: no data. */
int GetXMLData(int bufSize, char *buffer, int *realCount)
{
    int result;

    if (orders == NULL)
        return RESULT_HARDWARE_ERROR;
    if (next >= count) {
        if (buffer != NULL && bufSize > 0)
            buffer[0] = '\0';
        *realCount = 0;
        return RESULT_OK;
    }
    result = PutText(orders + starts[next], lengths[next], bufSize, buffer, realCount);
    if (result == RESULT_OK)
        next++;
    return result;
}

/* The data of the order in the reader, which passes out of it; with no buffer the order is just taken out. */
int GetApiData(int bufSize, char *buffer, int *realCount)
{
    int result;

    if (orders == NULL)
        return RESULT_HARDWARE_ERROR;
    if (next >= count || bufSize == 0) {
        if (next < count)
            next++;
        *realCount = 0;
        return RESULT_OK;
    }
    result = PutText(orders + starts[next], lengths[next], bufSize, buffer, realCount);
    if (result == RESULT_OK)
        next++;
    return result;
}
