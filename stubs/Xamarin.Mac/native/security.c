/* Stand-in for macOS's keychain (the Security framework's generic-password calls, and CoreFoundation's CFRelease of
   the items they hand out), which Linux doesn't have: the program's keychain and credential services reach these entry
   points once NSApplication.Init has pointed the two frameworks here. The items are kept on this machine in the desktop
   keyring (the secret service, through libsecret, as the Linux program keeps its secrets), one secret per service and
   account, its label the item's comment. Where no keyring runs (no desktop session), nothing is found and nothing is
   added. */
#include <dlfcn.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#define errSecItemNotFound (-25300)
#define errSecDuplicateItem (-25299)
#define errSecNotAvailable (-25291)
#define AccountTag 0x61636374u /* 'acct' */
#define CommentTag 0x69636d74u /* 'icmt' */

/* libsecret's and GLib's types, as their headers lay them out. */
typedef struct { const char *name; int type; } SecretSchemaAttribute;
typedef struct { const char *name; int flags; SecretSchemaAttribute attributes[32]; int reserved; void *reserved1[7]; } SecretSchema;
typedef struct GList { void *data; struct GList *next, *prev; } GList;

static const SecretSchema schema = { "Keychain.GenericPassword", 0, { { "service", 0 }, { "account", 0 } } };

/* SecKeychainAttribute and SecKeychainAttributeList. */
typedef struct { uint32_t tag; uint32_t length; void *data; } Attribute;
typedef struct { uint32_t count; Attribute *attr; } AttributeList;

/* A SecKeychainItemRef: the item's service, account and comment. */
typedef struct { char *service, *account, *comment; } Item;

static struct
{
	int loaded;
	void *(*search)(const SecretSchema *, int, void *, void **, ...);
	int (*store)(const SecretSchema *, const char *, const char *, void *, void *, void **, ...);
	int (*clear)(const SecretSchema *, void *, void **, ...);
	void *(*attributes)(void *);
	char *(*label)(void *);
	void *(*retrieve)(void *, void *, void **);
	void *(*value_new)(const char *, long, const char *);
	const char *(*value_get)(void *, size_t *);
	void (*value_unref)(void *);
	void *(*lookup)(void *, const void *);
	void (*hash_unref)(void *);
	void (*list_free_full)(GList *, void (*)(void *));
	void (*object_unref)(void *);
	void (*error_free)(void *);
	void (*g_free)(void *);
} lib;

static int load(void)
{
	if (lib.loaded)
		return lib.loaded > 0;
	void *secret = dlopen("libsecret-1.so.0", RTLD_NOW), *glib = dlopen("libglib-2.0.so.0", RTLD_NOW), *gobject = dlopen("libgobject-2.0.so.0", RTLD_NOW);
	lib.loaded = -1;
	if (!secret || !glib || !gobject)
		return 0;
	*(void **)&lib.search = dlsym(secret, "secret_password_search_sync");
	*(void **)&lib.store = dlsym(secret, "secret_password_store_binary_sync");
	*(void **)&lib.clear = dlsym(secret, "secret_password_clear_sync");
	*(void **)&lib.attributes = dlsym(secret, "secret_retrievable_get_attributes");
	*(void **)&lib.label = dlsym(secret, "secret_retrievable_get_label");
	*(void **)&lib.retrieve = dlsym(secret, "secret_retrievable_retrieve_secret_sync");
	*(void **)&lib.value_new = dlsym(secret, "secret_value_new");
	*(void **)&lib.value_get = dlsym(secret, "secret_value_get");
	*(void **)&lib.value_unref = dlsym(secret, "secret_value_unref");
	*(void **)&lib.lookup = dlsym(glib, "g_hash_table_lookup");
	*(void **)&lib.hash_unref = dlsym(glib, "g_hash_table_unref");
	*(void **)&lib.list_free_full = dlsym(glib, "g_list_free_full");
	*(void **)&lib.error_free = dlsym(glib, "g_error_free");
	*(void **)&lib.g_free = dlsym(glib, "g_free");
	*(void **)&lib.object_unref = dlsym(gobject, "g_object_unref");
	if (lib.search && lib.store && lib.clear && lib.attributes && lib.label && lib.retrieve && lib.value_new && lib.value_get
		&& lib.value_unref && lib.lookup && lib.hash_unref && lib.list_free_full && lib.error_free && lib.g_free && lib.object_unref)
		lib.loaded = 1;
	return lib.loaded > 0;
}

static char *copy(const char *data, size_t length)
{
	char *s = malloc(length + 1);
	memcpy(s, data ? data : "", data ? length : 0);
	s[data ? length : 0] = 0;
	return s;
}

static void drop(void **error)
{
	if (*error)
		lib.error_free(*error);
	*error = NULL;
}

/* The first item of the service (and of the account, when one is given): its account and comment, and its data. */
static Item *find(const char *service, const char *account, void **value)
{
	void *error = NULL;
	GList *found = account
		? lib.search(&schema, 1 << 2 | 1 << 3, NULL, &error, "service", service, "account", account, NULL)
		: lib.search(&schema, 1 << 2 | 1 << 3, NULL, &error, "service", service, NULL);
	drop(&error);
	if (!found)
		return NULL;

	Item *item = NULL;
	void *secret = lib.retrieve(found->data, NULL, &error);
	drop(&error);
	if (secret)
	{
		void *attributes = lib.attributes(found->data);
		const char *name = lib.lookup(attributes, "account");
		char *label = lib.label(found->data);
		item = malloc(sizeof(Item));
		item->service = copy(service, strlen(service));
		item->account = copy(name, name ? strlen(name) : 0);
		item->comment = copy(label, label ? strlen(label) : 0);
		lib.g_free(label);
		lib.hash_unref(attributes);
		*value = secret;
	}

	lib.list_free_full(found, lib.object_unref);
	return item;
}

static int store(const Item *item, const char *data, size_t length)
{
	void *error = NULL, *value = lib.value_new(data ? data : "", (long)length, "application/octet-stream");
	int stored = lib.store(&schema, "default", item->comment, value, NULL, &error, "service", item->service, "account", item->account, NULL);
	drop(&error);
	lib.value_unref(value);
	return stored ? 0 : errSecNotAvailable;
}

static void release(Item *item)
{
	free(item->service);
	free(item->account);
	free(item->comment);
	free(item);
}

int SecKeychainFindGenericPassword(void *keychain, uint32_t serviceLength, const char *service, uint32_t accountLength, const char *account,
	uint32_t *passwordLength, void **passwordData, void **itemRef)
{
	(void)keychain;
	if (!load())
		return errSecItemNotFound;

	char *s = copy(service, serviceLength), *a = accountLength ? copy(account, accountLength) : NULL;
	void *value = NULL;
	Item *item = find(s, a, &value);
	free(s);
	free(a);
	if (!item)
		return errSecItemNotFound;

	size_t length = 0;
	const char *data = lib.value_get(value, &length);
	if (passwordLength)
		*passwordLength = (uint32_t)length;
	if (passwordData)
		*passwordData = copy(data, length);
	lib.value_unref(value);
	if (itemRef)
		*itemRef = item;
	else
		release(item);
	return 0;
}

int SecKeychainAddGenericPassword(void *keychain, uint32_t serviceLength, const char *service, uint32_t accountLength, const char *account,
	uint32_t passwordLength, const char *passwordData, void **itemRef)
{
	(void)keychain;
	if (!load())
		return errSecNotAvailable;

	Item added = { copy(service, serviceLength), copy(account, accountLength), copy(service, serviceLength) };
	void *value = NULL;
	Item *existing = find(added.service, added.account, &value);
	int status = errSecDuplicateItem;
	if (existing)
	{
		lib.value_unref(value);
		release(existing);
	}
	else
	{
		status = store(&added, passwordData, passwordLength);
	}

	if (status == 0 && itemRef)
	{
		*itemRef = malloc(sizeof(Item));
		*(Item *)*itemRef = added;
		return 0;
	}

	free(added.service);
	free(added.account);
	free(added.comment);
	return status;
}

/* The attributes asked for (account, comment) are copied into the list; FreeContent frees them. */
int SecKeychainItemCopyContent(Item *item, void *itemClass, AttributeList *attrList, uint32_t *length, void **outData)
{
	(void)itemClass;
	(void)length;
	(void)outData;
	for (uint32_t i = 0; attrList && i < attrList->count; i++)
	{
		Attribute *attr = &attrList->attr[i];
		const char *value = attr->tag == AccountTag ? item->account : attr->tag == CommentTag ? item->comment : NULL;
		attr->length = value ? (uint32_t)strlen(value) : 0;
		attr->data = value ? copy(value, attr->length) : NULL;
	}

	return 0;
}

/* A comment given replaces the item's, and the data its data when given. */
int SecKeychainItemModifyAttributesAndData(Item *item, const AttributeList *attrList, uint32_t length, const char *data)
{
	if (!load())
		return errSecNotAvailable;

	void *value = NULL;
	Item *stored = find(item->service, item->account, &value);
	if (!stored)
		return errSecItemNotFound;

	release(stored);
	for (uint32_t i = 0; attrList && i < attrList->count; i++)
	{
		if (attrList->attr[i].tag == CommentTag)
		{
			free(item->comment);
			item->comment = copy(attrList->attr[i].data, attrList->attr[i].length);
		}
	}

	size_t current = 0;
	const char *kept = lib.value_get(value, &current);
	int status = data ? store(item, data, length) : store(item, kept, current);
	lib.value_unref(value);
	return status;
}

int SecKeychainItemFreeContent(AttributeList *attrList, void *data)
{
	for (uint32_t i = 0; attrList && i < attrList->count; i++)
	{
		free(attrList->attr[i].data);
		attrList->attr[i].data = NULL;
	}

	free(data);
	return 0;
}

int SecKeychainItemDelete(Item *item)
{
	if (!load())
		return errSecNotAvailable;

	void *error = NULL;
	int cleared = lib.clear(&schema, NULL, &error, "service", item->service, "account", item->account, NULL);
	drop(&error);
	return cleared ? 0 : errSecItemNotFound;
}

/* The only CoreFoundation objects handed out here are the keychain's items. */
void CFRelease(void *cf)
{
	if (cf)
		release(cf);
}
