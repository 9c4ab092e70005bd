/*
 * Stand-in for the Windows COM runtime's class registration and activation (ole32.dll), which
 * this Linux machine lacks. Mono loads it as "ole32.dll" (found through LD_LIBRARY_PATH) when
 * Activator.CreateInstance makes an instance of a COM type. A server records its object for a
 * CLSID with CoRegisterClassObject, and CoCreateInstance hands that object out.
 *
 * A CLSID that nobody recorded gets a new, empty object that answers QueryInterface for IUnknown
 * alone, where Windows would fail with REGDB_E_CLASSNOTREG: Mono aborts the whole process when
 * activation fails inside Activator.CreateInstance, while a cast of the empty object to the
 * wanted interface throws InvalidCastException, which callers catch as they would the failure.
 * The empty object is new for each call, since Mono caches its wrappers by pointer, and is never
 * freed, since Mono may still release it after its wrapper is gone.
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

typedef int32_t HRESULT;
typedef uint32_t DWORD;
typedef uint32_t ULONG;

typedef struct
{
    uint32_t Data1;
    uint16_t Data2;
    uint16_t Data3;
    uint8_t Data4[8];
} GUID;

typedef struct IUnknown IUnknown;

typedef struct
{
    HRESULT (*QueryInterface)(IUnknown *self, const GUID *iid, void **ppv);
    ULONG (*AddRef)(IUnknown *self);
    ULONG (*Release)(IUnknown *self);
} IUnknownVtbl;

struct IUnknown
{
    const IUnknownVtbl *lpVtbl;
};

#define S_OK ((HRESULT)0)
#define E_NOINTERFACE ((HRESULT)0x80004002)
#define E_INVALIDARG ((HRESULT)0x80070057)
#define E_OUTOFMEMORY ((HRESULT)0x8007000E)

#define MAX_RECORDS 16

static const GUID IID_IUnknown = { 0x00000000, 0x0000, 0x0000, { 0xC0, 0, 0, 0, 0, 0, 0, 0x46 } };

/* One recorded class object; cookie 0 marks a free slot. */
typedef struct
{
    GUID clsid;
    IUnknown *obj;
    DWORD cookie;
} Record;

static Record records[MAX_RECORDS];
static DWORD lastCookie = 0;

static HRESULT EmptyQueryInterface(IUnknown *self, const GUID *iid, void **ppv)
{
    if (memcmp(iid, &IID_IUnknown, sizeof(GUID)) == 0)
    {
        *ppv = self;
        return S_OK;
    }

    *ppv = NULL;
    return E_NOINTERFACE;
}

static ULONG EmptyAddRef(IUnknown *self)
{
    return 1;
}

static ULONG EmptyRelease(IUnknown *self)
{
    return 1;
}

static const IUnknownVtbl emptyVtbl = { EmptyQueryInterface, EmptyAddRef, EmptyRelease };

HRESULT CoRegisterClassObject(const GUID *clsid, IUnknown *obj, DWORD ctx, DWORD flags, DWORD *cookie)
{
    for (int i = 0; i < MAX_RECORDS; i++)
    {
        if (records[i].cookie == 0)
        {
            obj->lpVtbl->AddRef(obj);
            records[i].clsid = *clsid;
            records[i].obj = obj;
            records[i].cookie = ++lastCookie;
            *cookie = records[i].cookie;
            return S_OK;
        }
    }

    return E_OUTOFMEMORY;
}

HRESULT CoRevokeClassObject(DWORD cookie)
{
    for (int i = 0; i < MAX_RECORDS; i++)
    {
        if (cookie != 0 && records[i].cookie == cookie)
        {
            IUnknown *obj = records[i].obj;
            memset(&records[i], 0, sizeof(Record));
            obj->lpVtbl->Release(obj);
            return S_OK;
        }
    }

    return E_INVALIDARG;
}

HRESULT CoCreateInstance(const GUID *clsid, IUnknown *outer, DWORD ctx, const GUID *iid, void **ppv)
{
    for (int i = 0; i < MAX_RECORDS; i++)
    {
        if (records[i].cookie != 0 && memcmp(&records[i].clsid, clsid, sizeof(GUID)) == 0)
        {
            return records[i].obj->lpVtbl->QueryInterface(records[i].obj, iid, ppv);
        }
    }

    IUnknown *empty = malloc(sizeof(IUnknown));
    empty->lpVtbl = &emptyVtbl;
    return EmptyQueryInterface(empty, iid, ppv);
}
