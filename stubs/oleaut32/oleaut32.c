/*
 * Stands in for the running object table of Windows' oleaut32.dll (RegisterActiveObject,
 * GetActiveObject, RevokeActiveObject) for 012's ROT class: a table of active objects by CLSID
 * within this process. Objects are held by their IUnknown (AddRef on register, Release on revoke).
 */
#include <stdint.h>
#include <string.h>

typedef struct { uint32_t d1; uint16_t d2, d3; uint8_t d4[8]; } GUID;
typedef struct IUnknown IUnknown;
typedef struct
{
    int32_t (*QueryInterface)(IUnknown *self, const GUID *iid, void **object);
    uint32_t (*AddRef)(IUnknown *self);
    uint32_t (*Release)(IUnknown *self);
} IUnknownVtbl;
struct IUnknown { IUnknownVtbl *lpVtbl; };

#define S_OK 0
#define E_INVALIDARG 0x80070057u
#define E_OUTOFMEMORY 0x8007000Eu
#define MK_E_UNAVAILABLE 0x800401E3u
#define ENTRIES 64

static struct { GUID clsid; IUnknown *object; } table[ENTRIES];

uint32_t RegisterActiveObject(IUnknown *object, const GUID *clsid, uint32_t flags, uint32_t *registration)
{
    for (uint32_t i = 0; i < ENTRIES; i++)
    {
        if (table[i].object == 0)
        {
            object->lpVtbl->AddRef(object);
            table[i].object = object;
            table[i].clsid = *clsid;
            *registration = i + 1;
            return S_OK;
        }
    }
    return E_OUTOFMEMORY;
}

uint32_t GetActiveObject(const GUID *clsid, void *reserved, IUnknown **object)
{
    *object = 0;
    for (int i = 0; i < ENTRIES; i++)
    {
        if (table[i].object != 0 && memcmp(&table[i].clsid, clsid, sizeof(GUID)) == 0)
        {
            table[i].object->lpVtbl->AddRef(table[i].object);
            *object = table[i].object;
            return S_OK;
        }
    }
    return MK_E_UNAVAILABLE;
}

uint32_t RevokeActiveObject(uint32_t registration, void *reserved)
{
    if (registration == 0 || registration > ENTRIES || table[registration - 1].object == 0)
        return E_INVALIDARG;
    table[registration - 1].object->lpVtbl->Release(table[registration - 1].object);
    table[registration - 1].object = 0;
    return S_OK;
}
