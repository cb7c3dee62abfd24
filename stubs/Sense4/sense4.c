/*
 * 替身: 代替 Sense4 加密狗及其库 (Sense4.dll), 供非 Windows 系统上运行 LORMELIN.PluginDog。
 * 两个加密狗保存在进程内存中, 通过 SENSE4_CONTEXT.dwIndex 找到; 只实现 Sense4Dog32 导入的函数,
 * 以及 Sense4Dog, DogHandle, DogWriter 发送的控制码与 exf 程序指令。
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

#define S4_SUCCESS                 0x00
#define S4_INVALID_PARAMETER       0x02
#define S4_INSUFFICIENT_BUFFER     0x11
#define S4_FILE_NOT_FOUND          0x6A82
#define S4_INSUFFICIENT_SECU_STATE 0x6982
#define S4_DIRECTORY_EXIST         0x6901
#define S4_FILE_EXIST              0x6A80
#define S4_INSUFFICIENT_SPACE      0x6A84
#define S4_OFFSET_BEYOND           0x6B00

#define S4_LED_UP                  0x04
#define S4_LED_DOWN                0x08
#define S4_LED_WINK                0x28
#define S4_GET_DEVICE_TYPE         0x25
#define S4_GET_SERIAL_NUMBER       0x26
#define S4_GET_DEVICE_USABLE_SPACE 0x29
#define S4_SET_DEVICE_ID           0x2A
#define S4_RESET_DEVICE            0x02
#define S4_DF_AVAILABLE_SPACE      0x31
#define S4_EF_INFO                 0x32
#define S4_SET_USB_MODE            0x41
#define S4_SET_HID_MODE            0x42
#define S4_GET_CUSTOMER_NAME       0x2B
#define S4_GET_MANUFACTURE_DATE    0x2C
#define S4_GET_CURRENT_TIME        0x2D

#define S4_LOCAL_DEVICE            0x00
#define S4_USER_PIN                0xA1
#define S4_DEV_PIN                 0xA2
#define S4_EXE_FILE                0x08
#define S4_DATA_FILE               0x09
#define S4_CREATE_NEW              0xA5
#define S4_CREATE_ROOT_DIR         0xAB

/* exf 程序 (DogHandle) 的指令 */
#define DOG_TYPE                   0xCC
#define CMD_READ_PAGE              0xC1
#define CMD_UPDATE_RW              0xC2
#define CMD_CHECK_RW               0xC3
#define CMD_CLEAR_RW               0xC4
#define PAGE_SIZE                  250
#define RW_LEN                     120
#define YES                        0x88
#define NO                         0xDB

#define DOG_COUNT                  2
#define MAX_FILES                  16
#define USABLE_SPACE               0x8000

static const uint8_t FACTORY_USER_PIN[8] = "12345678";
static const uint8_t FACTORY_DEV_PIN[24] = "123456781234567812345678";

#pragma pack(push, 1)
typedef struct
{
    int32_t dwIndex;
    int32_t dwVersion;
    int32_t hLock;
    uint8_t reserve[12];
    uint8_t bAtr[56];
    uint8_t bID[8];
    uint32_t dwAtrLen;
} SENSE4_CONTEXT;

typedef struct
{
    uint32_t dwS4OpenInfoSize;
    uint32_t dwShareMode;
} S4OPENINFO;

typedef struct
{
    uint16_t wYear;
    uint8_t byMonth;
    uint8_t byDay;
} S4_MANUFACTURE_DATE;

typedef struct
{
    int32_t tm_sec, tm_min, tm_hour, tm_mday, tm_mon, tm_year;
} S4_TIME;

typedef struct
{
    uint16_t EfID;
    uint16_t EfSize;
} EF_INFO;
#pragma pack(pop)

typedef struct
{
    uint16_t id;
    uint32_t type;
    uint16_t size;
    uint8_t *data;
} DOG_FILE;

typedef struct
{
    uint8_t serialNumber[8];
    uint8_t customerName[4];
    S4_MANUFACTURE_DATE date;
    int32_t version;
    uint8_t deviceID[8];
    uint8_t userPin[8];
    int hasRoot;
    uint32_t login;
    uint8_t rwData[RW_LEN];
    int fileCount;
    DOG_FILE files[MAX_FILES];
} DOG;

static DOG dogs[DOG_COUNT];
static int initialized;

static void Init(void)
{
    if (initialized) { return; }
    initialized = 1;
    for (int i = 0; i < DOG_COUNT; i++)
    {
        DOG *dog = &dogs[i];
        const uint8_t serialNumber[8] = { 0x53, 0x34, 0x20, 0x26, 0x05, 0x18, 0x00, (uint8_t)(0x01 + i) };
        memcpy(dog->serialNumber, serialNumber, 8);
        memcpy(dog->customerName, "LMLN", 4);
        dog->date.wYear = 2026;
        dog->date.byMonth = 5;
        dog->date.byDay = (uint8_t)(18 + i);
        dog->version = 0x00020301;
        memcpy(dog->userPin, FACTORY_USER_PIN, 8);
    }
}

static DOG *Find(SENSE4_CONTEXT *ctx)
{
    Init();
    if (ctx == NULL || ctx->dwIndex < 0 || ctx->dwIndex >= DOG_COUNT) { return NULL; }
    return &dogs[ctx->dwIndex];
}

static DOG_FILE *FindFile(DOG *dog, uint16_t id)
{
    for (int i = 0; i < dog->fileCount; i++)
    {
        if (dog->files[i].id == id) { return &dog->files[i]; }
    }
    return NULL;
}

/* 4位16进制文件ID */
static int ParseFileID(const char *text, uint16_t *id)
{
    char buffer[5] = { 0 };
    char *end;
    if (text == NULL || strlen(text) < 4) { return 0; }
    memcpy(buffer, text, 4);
    *id = (uint16_t)strtoul(buffer, &end, 16);
    return *end == '\0';
}

static uint16_t FreeSpace(DOG *dog)
{
    uint32_t used = 0;
    for (int i = 0; i < dog->fileCount; i++) { used += dog->files[i].size; }
    return (uint16_t)(USABLE_SPACE - used);
}

static void FillContext(SENSE4_CONTEXT *ctx, int index)
{
    ctx->dwIndex = index;
    ctx->dwVersion = dogs[index].version;
    ctx->hLock = index + 1;
    memcpy(ctx->bID, dogs[index].deviceID, 8);
}

static uint32_t Reply(const void *value, uint32_t size, uint8_t *out, uint32_t outLen, uint32_t *returned)
{
    if (out == NULL || outLen < size) { return S4_INSUFFICIENT_BUFFER; }
    memcpy(out, value, size);
    if (returned != NULL) { *returned = size; }
    return S4_SUCCESS;
}

uint32_t S4Enum(SENSE4_CONTEXT *list, uint32_t *size)
{
    uint32_t needed = DOG_COUNT * sizeof(SENSE4_CONTEXT);
    Init();
    if (size == NULL) { return S4_INVALID_PARAMETER; }
    if (list == NULL || *size < needed)
    {
        *size = needed;
        return S4_INSUFFICIENT_BUFFER;
    }
    memset(list, 0, needed);
    for (int i = 0; i < DOG_COUNT; i++) { FillContext(&list[i], i); }
    *size = needed;
    return S4_SUCCESS;
}

uint32_t S4Open(SENSE4_CONTEXT *ctx)
{
    if (Find(ctx) == NULL) { return S4_INVALID_PARAMETER; }
    FillContext(ctx, ctx->dwIndex);
    return S4_SUCCESS;
}

uint32_t S4OpenEx(SENSE4_CONTEXT *ctx, S4OPENINFO *openInfo)
{
    return openInfo == NULL ? S4_INVALID_PARAMETER : S4Open(ctx);
}

uint32_t S4Close(SENSE4_CONTEXT *ctx)
{
    DOG *dog = Find(ctx);
    if (dog == NULL) { return S4_INVALID_PARAMETER; }
    dog->login = 0;
    return S4_SUCCESS;
}

uint32_t S4Control(SENSE4_CONTEXT *ctx, uint32_t ctlCode, uint8_t *in, uint32_t inLen, uint8_t *out, uint32_t outLen, uint32_t *returned)
{
    DOG *dog = Find(ctx);
    if (dog == NULL) { return S4_INVALID_PARAMETER; }
    if (returned != NULL) { *returned = 0; }
    switch (ctlCode)
    {
        case S4_LED_UP:
        case S4_LED_DOWN:
        case S4_LED_WINK:
        case S4_SET_USB_MODE:
        case S4_SET_HID_MODE:
            return S4_SUCCESS;
        case S4_RESET_DEVICE:
            dog->login = 0;
            return S4_SUCCESS;
        case S4_GET_DEVICE_TYPE:
        {
            uint8_t type = S4_LOCAL_DEVICE;
            return Reply(&type, 1, out, outLen, returned);
        }
        case S4_GET_SERIAL_NUMBER:
            return Reply(dog->serialNumber, 8, out, outLen, returned);
        case S4_GET_CUSTOMER_NAME:
            return Reply(dog->customerName, 4, out, outLen, returned);
        case S4_GET_DEVICE_USABLE_SPACE:
        {
            uint16_t space = USABLE_SPACE;
            return Reply(&space, 2, out, outLen, returned);
        }
        case S4_DF_AVAILABLE_SPACE:
        {
            uint16_t space = FreeSpace(dog);
            return Reply(&space, 2, out, outLen, returned);
        }
        case S4_SET_DEVICE_ID:
            if (dog->login != S4_DEV_PIN) { return S4_INSUFFICIENT_SECU_STATE; }
            if (in == NULL || inLen < 8) { return S4_INVALID_PARAMETER; }
            memcpy(dog->deviceID, in, 8);
            return S4_SUCCESS;
        case S4_GET_MANUFACTURE_DATE:
            return Reply(&dog->date, sizeof(dog->date), out, outLen, returned);
        case S4_GET_CURRENT_TIME:
        {
            time_t now = time(NULL);
            struct tm local;
            localtime_r(&now, &local);
            S4_TIME value = { local.tm_sec, local.tm_min, local.tm_hour, local.tm_mday, local.tm_mon, local.tm_year };
            return Reply(&value, sizeof(value), out, outLen, returned);
        }
        case S4_EF_INFO:
        {
            char text[5] = { 0 };
            uint16_t id;
            DOG_FILE *file;
            if (in == NULL || inLen < 4) { return S4_INVALID_PARAMETER; }
            memcpy(text, in, 4);
            if (!ParseFileID(text, &id)) { return S4_INVALID_PARAMETER; }
            file = dog->hasRoot ? FindFile(dog, id) : NULL;
            if (file == NULL) { return S4_FILE_NOT_FOUND; }
            EF_INFO info = { file->id, file->size };
            return Reply(&info, sizeof(info), out, outLen, returned);
        }
        default:
            return S4_INVALID_PARAMETER;
    }
}

uint32_t S4CreateDir(SENSE4_CONTEXT *ctx, const char *dirID, uint32_t dirSize, uint32_t flags)
{
    DOG *dog = Find(ctx);
    if (dog == NULL || flags != S4_CREATE_ROOT_DIR) { return S4_INVALID_PARAMETER; }
    if (dog->hasRoot) { return S4_DIRECTORY_EXIST; }
    dog->hasRoot = 1;
    memset(dog->rwData, 0, RW_LEN);
    return S4_SUCCESS;
}

uint32_t S4ChangeDir(SENSE4_CONTEXT *ctx, const char *path)
{
    DOG *dog = Find(ctx);
    if (dog == NULL || path == NULL) { return S4_INVALID_PARAMETER; }
    return dog->hasRoot && strcmp(path, "\\") == 0 ? S4_SUCCESS : S4_FILE_NOT_FOUND;
}

uint32_t S4EraseDir(SENSE4_CONTEXT *ctx, const char *dirID)
{
    DOG *dog = Find(ctx);
    if (dog == NULL) { return S4_INVALID_PARAMETER; }
    if (dog->login != S4_DEV_PIN) { return S4_INSUFFICIENT_SECU_STATE; }
    if (!dog->hasRoot) { return S4_FILE_NOT_FOUND; }
    for (int i = 0; i < dog->fileCount; i++) { free(dog->files[i].data); }
    dog->fileCount = 0;
    dog->hasRoot = 0;
    memset(dog->rwData, 0, RW_LEN);
    memcpy(dog->userPin, FACTORY_USER_PIN, 8);
    return S4_SUCCESS;
}

uint32_t S4VerifyPin(SENSE4_CONTEXT *ctx, const uint8_t *pin, uint32_t pinLen, uint32_t pinType)
{
    DOG *dog = Find(ctx);
    if (dog == NULL || pin == NULL) { return S4_INVALID_PARAMETER; }
    if ((pinType == S4_USER_PIN && pinLen == 8 && memcmp(pin, dog->userPin, 8) == 0)
        || (pinType == S4_DEV_PIN && pinLen == 24 && memcmp(pin, FACTORY_DEV_PIN, 24) == 0))
    {
        dog->login = pinType;
        return S4_SUCCESS;
    }
    return S4_INSUFFICIENT_SECU_STATE;
}

uint32_t S4ChangePin(SENSE4_CONTEXT *ctx, const uint8_t *oldPin, uint32_t oldPinLen, const uint8_t *newPin, uint32_t newPinLen, uint32_t pinType)
{
    DOG *dog = Find(ctx);
    if (dog == NULL || oldPin == NULL || newPin == NULL || pinType != S4_USER_PIN || oldPinLen != 8 || newPinLen != 8) { return S4_INVALID_PARAMETER; }
    if (memcmp(oldPin, dog->userPin, 8) != 0) { return S4_INSUFFICIENT_SECU_STATE; }
    memcpy(dog->userPin, newPin, 8);
    return S4_SUCCESS;
}

uint32_t S4WriteFile(SENSE4_CONTEXT *ctx, const char *fileID, uint32_t offset, const uint8_t *buffer, uint32_t bufferSize, uint32_t fileSize, uint32_t *bytesWritten, uint32_t flags, uint32_t fileType)
{
    DOG *dog = Find(ctx);
    uint16_t id;
    DOG_FILE *file;
    if (dog == NULL || flags != S4_CREATE_NEW || !ParseFileID(fileID, &id) || (buffer == NULL && bufferSize > 0)) { return S4_INVALID_PARAMETER; }
    if (dog->login != S4_DEV_PIN) { return S4_INSUFFICIENT_SECU_STATE; }
    if (!dog->hasRoot) { return S4_FILE_NOT_FOUND; }
    if (FindFile(dog, id) != NULL) { return S4_FILE_EXIST; }
    if (fileSize > FreeSpace(dog) || dog->fileCount == MAX_FILES) { return S4_INSUFFICIENT_SPACE; }
    if (offset + bufferSize > fileSize) { return S4_OFFSET_BEYOND; }
    file = &dog->files[dog->fileCount++];
    file->id = id;
    file->type = fileType;
    file->size = (uint16_t)fileSize;
    file->data = calloc(fileSize > 0 ? fileSize : 1, 1);
    if (bufferSize > 0) { memcpy(file->data + offset, buffer, bufferSize); }
    if (bytesWritten != NULL) { *bytesWritten = bufferSize; }
    return S4_SUCCESS;
}

uint32_t S4Execute(SENSE4_CONTEXT *ctx, const char *fileID, const uint8_t *in, uint32_t inLen, uint8_t *out, uint32_t outLen, uint32_t *returned)
{
    DOG *dog = Find(ctx);
    uint16_t id;
    DOG_FILE *program;
    uint8_t answer = NO;
    if (dog == NULL || !ParseFileID(fileID, &id) || in == NULL) { return S4_INVALID_PARAMETER; }
    if (dog->login == 0) { return S4_INSUFFICIENT_SECU_STATE; }
    program = dog->hasRoot ? FindFile(dog, id) : NULL;
    if (program == NULL || program->type != S4_EXE_FILE) { return S4_FILE_NOT_FOUND; }
    if (inLen < 2 || in[0] != DOG_TYPE) { return S4_INVALID_PARAMETER; }
    switch (in[1])
    {
        case CMD_READ_PAGE:
        {
            DOG_FILE *file;
            uint32_t offset, length;
            if (inLen < 6) { return S4_INVALID_PARAMETER; }
            file = FindFile(dog, (uint16_t)(in[2] | in[3] << 8));
            if (file == NULL || file->type != S4_DATA_FILE) { return S4_FILE_NOT_FOUND; }
            offset = in[4] * PAGE_SIZE;
            length = in[5];
            if (offset + length > file->size) { return S4_OFFSET_BEYOND; }
            return Reply(file->data + offset, length, out, outLen, returned);
        }
        case CMD_UPDATE_RW:
            if (inLen < 2 + RW_LEN * 2) { return S4_INVALID_PARAMETER; }
            if (memcmp(in + 2, dog->rwData, RW_LEN) == 0)
            {
                memcpy(dog->rwData, in + 2 + RW_LEN, RW_LEN);
                answer = YES;
            }
            break;
        case CMD_CHECK_RW:
            if (inLen < 2 + RW_LEN) { return S4_INVALID_PARAMETER; }
            answer = memcmp(in + 2, dog->rwData, RW_LEN) == 0 ? YES : NO;
            break;
        case CMD_CLEAR_RW:
            if (inLen < 2 + RW_LEN) { return S4_INVALID_PARAMETER; }
            if (memcmp(in + 2, dog->rwData, RW_LEN) == 0)
            {
                memset(dog->rwData, 0, RW_LEN);
                answer = YES;
            }
            break;
        default:
            return S4_INVALID_PARAMETER;
    }
    return Reply(&answer, 1, out, outLen, returned);
}
