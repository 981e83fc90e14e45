/*
 * Stand-in for XMPPLib.dll, the native XMPP client library that XMPPService calls through
 * 018_XMPPService/src/XMPPLib.cs. The real library can't be had; this one talks to no server.
 * It keeps the account given to Init, a roster, the presence of the account and its contacts,
 * chats and messages in memory and answers from them:
 * - Init/Reconnect call back OnConnected with the account's JID (OnConnectionFailed for an empty
 *   password), Disconnect calls back OnDisconnected.
 * - Roster calls change the roster and call back presence notifications; a contact one subscribes
 *   to asks back for a subscription (OnSubscriptionRequest).
 * - PEP status changes call back a presence notification of the account.
 * - SendTextMessage to the account's own JID comes back through OnTextMessage, to anyone else it
 *   calls back a delivery receipt; receipts sent to the own JID come back as receipts.
 * - LoadChats can't hand a SAFEARRAY to Mono (Mono on Linux doesn't marshal one) and returns none.
 * Strings are UTF-16 where XMPPLib.cs says LPWStr; OnConnected gets an ANSI (UTF-8) string.
 */
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

typedef uint16_t wc;

typedef void (*cb_str)(const char *);
typedef void (*cb_w_i)(const wc *, int);
typedef void (*cb_w)(const wc *);
typedef void (*cb_text)(const wc *, const wc *, const wc *, const wc *, int64_t, int, int, int);
typedef void (*cb_file)(const wc *, const wc *, const wc *, const wc *, int, int64_t, int, const wc *);
typedef void (*cb_w_w_i)(const wc *, const wc *, int);
typedef void (*cb_w_w)(const wc *, const wc *);
typedef void (*cb_health)(const wc *, const wc *, const wc *, int);
typedef void (*cb_log)(int, const wc *);

static cb_str onConnected;
static cb_w_i onDisconnected, onChatState;
static cb_w onConnectionFailed;
static cb_text onText;
static cb_file onFile;
static cb_w_w_i onPresence;
static cb_w_w onSubscription, onRead, onDelivery;
static cb_health onHealth;
static cb_log onLogging;

/* one list type for roster (a=jid, b=name, n=subscription), presence (a=jid, v=message,
   n=state), chats (a=name, v=value) and messages (a=chat, b=id, v=message) */
typedef struct entry { wc *a, *b, *v; int n; struct entry *next; } entry;
static entry *roster, *presence, *chats, *messages;

enum { SUB_TO = 1, SUB_FROM = 2 };

static wc *server, *username, *password, *jid, *deviceName, *hardwareId, *workingFolder, *storeUser;
static int connected, ownState, autoState, phoneState, counter, cryptoRemoved;
static wc *ownMessage, *autoMessage;
static int64_t autoUntil, phoneUntil;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

static size_t wlen(const wc *s) { size_t n = 0; while (s && s[n]) n++; return n; }
static int weq(const wc *a, const wc *b) { size_t n = wlen(a); return n == wlen(b) && (n == 0 || !memcmp(a, b, n * sizeof(wc))); }
static wc *wdup(const wc *s) { size_t n = wlen(s); wc *d = malloc((n + 1) * sizeof(wc)); if (n) memcpy(d, s, n * sizeof(wc)); d[n] = 0; return d; }
static void wset(wc **dst, const wc *s) { free(*dst); *dst = s ? wdup(s) : NULL; }

/* a growing UTF-16 string */
typedef struct { wc *p; size_t n, cap; } buf;
static void put(buf *b, const wc *s, size_t n)
{
    if (b->n + n + 1 > b->cap) { b->cap = (b->n + n + 1) * 2; b->p = realloc(b->p, b->cap * sizeof(wc)); }
    if (n) memcpy(b->p + b->n, s, n * sizeof(wc));
    b->n += n; b->p[b->n] = 0;
}
static void puta(buf *b, const char *s) { while (*s) { wc c = (unsigned char)*s++; put(b, &c, 1); } }
static void putws(buf *b, const wc *s) { put(b, s, wlen(s)); }
static void putj(buf *b, const wc *s)   /* a JSON string */
{
    puta(b, "\"");
    for (size_t i = 0; i < wlen(s); i++) { if (s[i] == '"' || s[i] == '\\') puta(b, "\\"); put(b, s + i, 1); }
    puta(b, "\"");
}
static wc *widen(const char *s) { buf b = {0}; puta(&b, s); return b.p; }

static char *utf8(const wc *s)
{
    char *o = malloc(wlen(s) * 3 + 1), *q = o;
    for (size_t i = 0; i < wlen(s); i++) {
        uint32_t c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000) { c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00); }
        if (c < 0x80) *q++ = c;
        else if (c < 0x800) { *q++ = 0xC0 | c >> 6; *q++ = 0x80 | (c & 63); }
        else if (c < 0x10000) { *q++ = 0xE0 | c >> 12; *q++ = 0x80 | (c >> 6 & 63); *q++ = 0x80 | (c & 63); }
        else { *q++ = 0xF0 | c >> 18; *q++ = 0x80 | (c >> 12 & 63); *q++ = 0x80 | (c >> 6 & 63); *q++ = 0x80 | (c & 63); }
    }
    *q = 0;
    return o;
}

/* hands a string out by the caller's buffer: false and the size needed when it doesn't fit */
static char copyOut(const wc *s, wc **out, int *capacity)
{
    int need = (int)wlen(s) + 1;
    if (*capacity < need) { *capacity = need; return 0; }
    if (need > 1) memcpy(*out, s, (need - 1) * sizeof(wc));
    (*out)[need - 1] = 0;
    return 1;
}
static char copyOutFree(wc *s, wc **out, int *capacity) { char r = copyOut(s, out, capacity); free(s); return r; }

static entry *find(entry *list, const wc *a, const wc *b)
{
    for (; list; list = list->next)
        if (weq(list->a, a) && (!b || weq(list->b, b))) return list;
    return NULL;
}
static entry *add(entry **list, const wc *a, const wc *b)
{
    entry *e = find(*list, a, b);
    if (!e) { e = calloc(1, sizeof(entry)); e->a = wdup(a); e->b = b ? wdup(b) : NULL; e->next = *list; *list = e; }
    return e;
}
static void removeEntry(entry **list, const wc *a, const wc *b)
{
    for (entry **p = list; *p; p = &(*p)->next)
        if (weq((*p)->a, a) && (!b || weq((*p)->b, b))) { entry *e = *p; *p = e->next; free(e->a); free(e->b); free(e->v); free(e); return; }
}
static void clear(entry **list) { while (*list) removeEntry(list, (*list)->a, (*list)->b); }

static void logLine(const char *text)
{
    if (!onLogging) return;
    wc *w = widen(text);
    onLogging(3, w);
    free(w);
}

/* ********* callbacks ********* */
void SetCallbackOnConnected(cb_str f) { onConnected = f; }
void SetCallbackOnDisconnected(cb_w_i f) { onDisconnected = f; }
void SetCallbackOnConnectionFailed(cb_w f) { onConnectionFailed = f; }
void SetCallbackOnTextMessage(cb_text f) { onText = f; }
void SetCallbackOnFileMessage(cb_file f) { onFile = f; }
void SetCallbackOnPresenceNotification(cb_w_w_i f) { onPresence = f; }
void SetCallbackOnChatStateNotification(cb_w_i f) { onChatState = f; }
void SetCallbackOnSubscriptionRequest(cb_w_w f) { onSubscription = f; }
void SetCallbackOnReadReceipt(cb_w_w f) { onRead = f; }
void SetCallbackOnDeliveryReceipt(cb_w_w f) { onDelivery = f; }
void SetCallbackOnHealthStatus(cb_health f) { onHealth = f; }
void SetCallbackOnLogging(cb_log f) { onLogging = f; }

/* ********* init/exit, administration ********* */
static void connectAccount(void)
{
    if (wlen(password) == 0) {
        connected = 0;
        wc *reason = widen("not-authorized");
        if (onConnectionFailed) onConnectionFailed(reason);
        free(reason);
        return;
    }
    connected = 1;
    char *j = utf8(jid);
    logLine("connected");
    if (onConnected) onConnected(j);
    free(j);
}

void Init(const wc *srv, const wc *user, const wc *pwd, int port, const wc *device, const wc *hardware, const wc *folder)
{
    pthread_mutex_lock(&lock);
    wset(&server, srv); wset(&username, user); wset(&password, pwd);
    wset(&deviceName, device); wset(&hardwareId, hardware); wset(&workingFolder, folder);
    cryptoRemoved = 0;
    buf b = {0}; putws(&b, user); puta(&b, "@"); putws(&b, srv);
    free(jid); jid = b.p;
    pthread_mutex_unlock(&lock);
    connectAccount();
}

void Reconnect(void) { if (jid) connectAccount(); }

void Disconnect(void)
{
    int was = connected;
    connected = 0;
    wc *reason = widen("logout");
    if (was && onDisconnected) onDisconnected(reason, 0);
    free(reason);
}

void Exit(void)
{
    Disconnect();
    pthread_mutex_lock(&lock);
    clear(&roster); clear(&presence); clear(&chats); clear(&messages);
    wset(&jid, NULL); wset(&password, NULL); wset(&storeUser, NULL);
    pthread_mutex_unlock(&lock);
}

void InitStore(const wc *user) { pthread_mutex_lock(&lock); wset(&storeUser, user); pthread_mutex_unlock(&lock); }

/* ********* messaging ********* */
char SendTextMessage(const wc *recipient, const wc *text, const wc *subject, char secure, wc **messageId, int messageIdCapacity, int64_t *senttime)
{
    if (!connected) return 0;
    char id[64];
    pthread_mutex_lock(&lock);
    snprintf(id, sizeof id, "sa%ld-%d", (long)time(NULL), ++counter);
    pthread_mutex_unlock(&lock);
    wc *wid = widen(id);
    *senttime = time(NULL);
    if (!copyOut(wid, messageId, &messageIdCapacity)) { free(wid); return 0; }
    if (weq(recipient, jid)) { if (onText) onText(wid, recipient, text, subject, *senttime, 0, secure, 0); }
    else if (onDelivery) onDelivery(recipient, wid);
    free(wid);
    return 1;
}

static void notifyPresence(const wc *from, const wc *message, int state)
{
    pthread_mutex_lock(&lock);
    entry *e = add(&presence, from, NULL);
    e->n = state; wset(&e->v, message);
    pthread_mutex_unlock(&lock);
    if (onPresence) onPresence(from, message, state);
}

void SetGlobalPEPStatus(int state, const wc *message) { ownState = state; wset(&ownMessage, message); notifyPresence(jid, message, state); }
void SetAutoPEPStatus(int state, const wc *message, int64_t validUntil) { autoState = state; autoUntil = validUntil; wset(&autoMessage, message); notifyPresence(jid, message, state); }
void SetPhonePEPStatus(int state, int64_t validUntil) { phoneState = state; phoneUntil = validUntil; notifyPresence(jid, ownMessage, ownState); }

char GetPEPStatus(const wc *user, int *state, wc **message, int *messageCapacity, int *aState, wc **aMessage, int *aMessageCapacity, int64_t *aUntil, int *pState, int64_t *pUntil)
{
    pthread_mutex_lock(&lock);
    int own = weq(user, jid);
    entry *e = find(presence, user, NULL);
    *state = own ? ownState : e ? e->n : 0;
    wc *m = wdup(own ? ownMessage : e ? e->v : NULL), *am = wdup(own ? autoMessage : NULL);
    *aState = own ? autoState : 0; *aUntil = own ? autoUntil : 0;
    *pState = own ? phoneState : 0; *pUntil = own ? phoneUntil : 0;
    pthread_mutex_unlock(&lock);
    char fits = copyOut(m, message, messageCapacity);
    fits = copyOut(am, aMessage, aMessageCapacity) && fits;
    free(m); free(am);
    return fits;
}

void SetChatState(int state) { logLine(state ? "chat state active" : "chat state inactive"); }

void AckSubscriptionRequest(const wc *user, char ack)
{
    pthread_mutex_lock(&lock);
    entry *e = add(&roster, user, NULL);
    e->n = ack ? e->n | SUB_FROM : e->n & ~SUB_FROM;
    entry *p = find(presence, user, NULL);
    int state = p ? p->n : 0;
    pthread_mutex_unlock(&lock);
    if (ack && onPresence) onPresence(user, NULL, state);
}

char ReadOwnDeviceInfo(wc **info, int *capacity)
{
    buf b = {0};
    puta(&b, "{\"Local\":{\"Id\":"); putj(&b, hardwareId); puta(&b, ",\"Name\":"); putj(&b, deviceName); puta(&b, "},\"Others\":[]}");
    return copyOutFree(b.p, info, capacity);
}

char ReadDeviceInfo(const wc *user, wc **info, int *capacity)
{
    if (weq(user, jid)) return ReadOwnDeviceInfo(info, capacity);
    buf b = {0};
    puta(&b, "{\"Local\":null,\"Others\":[]}");
    return copyOutFree(b.p, info, capacity);
}

int QueryMessages(int64_t lastQueryTime) { return (int)time(NULL); }

void SendReadReceipt(const wc *messageId, const wc *recipient) { if (weq(recipient, jid) && onRead) onRead(recipient, messageId); }
void SendDeliveryReceipt(const wc *messageId, const wc *recipient) { if (weq(recipient, jid) && onDelivery) onDelivery(recipient, messageId); }

void RemoveDevice(const wc *deviceId) { logLine("no other device to remove"); }
void ReKeyDevice(const wc *user, const wc *deviceId) { logLine("rekey device"); }

void RescanAndRepairEncryption(void)
{
    wc *reason = widen("rescan"), *error = widen(""), *type = widen("encryption");
    if (onHealth) onHealth(reason, error, type, 0);
    free(reason); free(error); free(type);
}

/* ********* contact history ********* */
void LoadChats(void **dataArray) { *dataArray = NULL; }

char LoadChat(const wc *chatName, wc **data, int *capacity)
{
    pthread_mutex_lock(&lock);
    entry *e = find(chats, chatName, NULL);
    wc *v = wdup(e ? e->v : NULL);
    pthread_mutex_unlock(&lock);
    return copyOutFree(v, data, capacity);
}

void StoreChat(const wc *chatName, const wc *value) { pthread_mutex_lock(&lock); wset(&add(&chats, chatName, NULL)->v, value); pthread_mutex_unlock(&lock); }

void StoreMessage(const wc *chatName, const wc *messageId, const wc *message)
{
    pthread_mutex_lock(&lock);
    wset(&add(&messages, chatName, messageId)->v, message);
    pthread_mutex_unlock(&lock);
}

/* stores a message under the "MessageId" it holds */
void UpdateMessage(const wc *chatName, const wc *value)
{
    wc key[] = { '"', 'M', 'e', 's', 's', 'a', 'g', 'e', 'I', 'd', '"', ':', '"' };
    size_t n = wlen(value), k = sizeof key / sizeof key[0];
    for (size_t i = 0; i + k <= n; i++) {
        if (memcmp(value + i, key, sizeof key)) continue;
        size_t end = i + k;
        while (end < n && value[end] != '"') end++;
        buf id = {0};
        put(&id, value + i + k, end - i - k);
        StoreMessage(chatName, id.p, value);
        free(id.p);
        return;
    }
}

void DeleteMessage(const wc *chatName, const wc *messageId) { pthread_mutex_lock(&lock); removeEntry(&messages, chatName, messageId); pthread_mutex_unlock(&lock); }

/* a contact of the roster has one, until RemoveCryptoContext (a new Init makes new ones) */
char HasCryptoContext(const wc *user) { pthread_mutex_lock(&lock); char r = !cryptoRemoved && find(roster, user, NULL) != NULL; pthread_mutex_unlock(&lock); return r; }

void RemoveCryptoContext(void) { cryptoRemoved = 1; logLine("crypto context removed"); }

/* ********* roster ********* */
void AddToRoster(const wc *user, const wc *name)
{
    pthread_mutex_lock(&lock);
    wset(&add(&roster, user, NULL)->v, name);
    entry *p = find(presence, user, NULL);
    int state = p ? p->n : 0;
    pthread_mutex_unlock(&lock);
    if (onPresence) onPresence(user, NULL, state);
}

void SubscribeToRoster(const wc *user, const wc *name)
{
    pthread_mutex_lock(&lock);
    entry *e = add(&roster, user, NULL);
    e->n |= SUB_TO;
    if (wlen(name)) wset(&e->v, name);
    pthread_mutex_unlock(&lock);
    if (onSubscription) onSubscription(user, name);     /* the contact asks back */
}

static void changeSubscription(const wc *user, int clear)
{
    pthread_mutex_lock(&lock);
    entry *e = find(roster, user, NULL);
    if (e) e->n &= ~clear;
    pthread_mutex_unlock(&lock);
}
void UnsubscribeFromRoster(const wc *user, const wc *message) { changeSubscription(user, SUB_TO); }
void CancelSubscription(const wc *user, const wc *message) { changeSubscription(user, SUB_FROM); }
void RemoveFromRoster(const wc *user) { pthread_mutex_lock(&lock); removeEntry(&roster, user, NULL); pthread_mutex_unlock(&lock); }

static void putItem(buf *b, entry *e)
{
    puta(b, "{\"Jid\":"); putj(b, e->a); puta(b, ",\"Name\":"); putj(b, e->v);
    char n[32]; snprintf(n, sizeof n, ",\"Subscription\":%d}", e->n); puta(b, n);
}

char GetRosterItem(const wc *user, wc **data, int *capacity)
{
    buf b = {0};
    pthread_mutex_lock(&lock);
    entry *e = find(roster, user, NULL);
    if (e) putItem(&b, e); else puta(&b, "");
    pthread_mutex_unlock(&lock);
    return copyOutFree(b.p, data, capacity);
}

char GetRosterList(wc **data, int *capacity)
{
    buf b = {0};
    puta(&b, "[");
    pthread_mutex_lock(&lock);
    for (entry *e = roster; e; e = e->next) { putj(&b, e->a); if (e->next) puta(&b, ","); }
    pthread_mutex_unlock(&lock);
    puta(&b, "]");
    return copyOutFree(b.p, data, capacity);
}

/* ********* message history ********* */
char LoadMessage(const wc *chatName, const wc *messageId, wc **data, int *capacity)
{
    pthread_mutex_lock(&lock);
    entry *e = find(messages, chatName, messageId);
    wc *v = wdup(e ? e->v : NULL);
    pthread_mutex_unlock(&lock);
    return copyOutFree(v, data, capacity);
}
