/*
 * Stand-in for the product's native WebKitGTK wrapper (libWebView-4.1.so), which is not in the first commit.
 * 021's Client.Controls.WebView P/Invokes these functions; each does its work through Debian's WebKitGTK 4.1.
 * The signatures follow WebView.cs: strings are UTF-8 C strings, bool is a 4-byte int, a string the managed
 * side receives as `string` is freed by it (so it is g_strdup'ed here), one returned as IntPtr is not.
 * The managed enums are ordinals: WebKitAuthenticationScheme counts from 0 (WebKit's from 1) and
 * WebKitWebsiteDataTypes names one bit by its position; both are mapped here.
 */
#include <stdlib.h>
#include <string.h>
#include <stdint.h>
#include <webkit2/webkit2.h>

typedef int (*authenticate_fn)(void *view, void *request, void *user_data);
typedef int (*decide_policy_fn)(void *view, void *decision, int type);
typedef void *(*decide_new_window_fn)(void *view, void *action, int type);
typedef int (*load_changed_fn)(void *view, int load_event, void *user_data);
typedef int (*load_failed_fn)(const char *failed_uri, const char *message);
typedef int (*context_menu_fn)(void *view, void *menu, void *hit_test_result, void *user_data);
typedef void (*script_message_fn)(void *content_manager, void *result);
typedef void (*download_started_fn)(void *context, void *download, void *user_data);
typedef void (*js_ready_fn)(void);
typedef void (*js_error_fn)(const char *error_message);
typedef void (*clear_finish_fn)(int success);
typedef void (*cookie_header_fn)(const char *header);

typedef struct {
    char *name;
    script_message_fn fn;
    gulong signal_id;
    struct webview *owner;
} message_handler;

typedef struct webview {
    WebKitWebView *view;
    WebKitWebContext *context;
    WebKitUserContentManager *content_manager;
    GCancellable *cancellable;
    gulong download_signal_id;
    char *last_result;
    gboolean logging;
    GHashTable *message_handlers;
    authenticate_fn authenticate;
    decide_policy_fn decide_policy;
    decide_new_window_fn decide_new_window;
    load_changed_fn load_changed;
    load_failed_fn load_failed;
    context_menu_fn context_menu;
    script_message_fn script_message;
    download_started_fn download_started;
    js_ready_fn js_ready;
    js_error_fn js_error;
    clear_finish_fn clear_finish;
    cookie_header_fn cookie_header;
} webview;

#define LOG(w, ...) do { if ((w)->logging) g_printerr("WebView: " __VA_ARGS__); } while (0)

/*
 * JavaScriptCore, which WebKit loads into this process, would install its own SIGSEGV handlers (for its VM traps and
 * WebAssembly's guard pages) in front of the .NET runtime's, which turns a managed NullReferenceException into
 * "stack smashing detected" and ends the program. Its polling traps and no WebAssembly fault handler keep the
 * runtime's handler in place; set as the library is loaded, before JavaScriptCore reads its options.
 */
__attribute__((constructor)) static void keep_runtime_signal_handlers(void)
{
    setenv("JSC_usePollingTraps", "1", 0);
    setenv("JSC_useWasmFaultSignalHandler", "0", 0);
}

static WebKitSettings *settings_of(webview *w)
{
    return webkit_web_view_get_settings(w->view);
}

/* Signals */

static gboolean on_authenticate(WebKitWebView *view, WebKitAuthenticationRequest *request, webview *w)
{
    LOG(w, "authenticate %s\n", webkit_authentication_request_get_host(request));
    return w->authenticate ? w->authenticate(view, request, NULL) != 0 : FALSE;
}

/* A handler that returns true has dealt with the navigation: it does not go ahead. */
static gboolean on_decide_policy(WebKitWebView *view, WebKitPolicyDecision *decision, WebKitPolicyDecisionType type, webview *w)
{
    if (!w->decide_policy)
        return FALSE;
    if (!w->decide_policy(view, decision, type))
        return FALSE;
    LOG(w, "policy decision %d ignored by its handler\n", type);
    webkit_policy_decision_ignore(decision);
    return TRUE;
}

static GtkWidget *on_create(WebKitWebView *view, WebKitNavigationAction *action, webview *w)
{
    if (!w->decide_new_window)
        return NULL;
    return w->decide_new_window(view, action, webkit_navigation_action_get_navigation_type(action));
}

static void on_load_changed(WebKitWebView *view, WebKitLoadEvent load_event, webview *w)
{
    LOG(w, "load %d %s\n", load_event, webkit_web_view_get_uri(view));
    if (w->load_changed)
        w->load_changed(view, load_event, NULL);
}

static gboolean on_load_failed(WebKitWebView *view, WebKitLoadEvent load_event, const char *failing_uri, GError *error, webview *w)
{
    LOG(w, "load failed %s: %s\n", failing_uri, error->message);
    return w->load_failed ? w->load_failed(failing_uri, error->message) != 0 : FALSE;
}

static gboolean on_context_menu(WebKitWebView *view, WebKitContextMenu *menu, GdkEvent *event, WebKitHitTestResult *hit, webview *w)
{
    return w->context_menu ? w->context_menu(view, menu, hit, NULL) != 0 : FALSE;
}

static void on_download_started(WebKitWebContext *context, WebKitDownload *download, webview *w)
{
    if (webkit_download_get_web_view(download) != w->view)
        return;
    LOG(w, "download %s\n", webkit_uri_request_get_uri(webkit_download_get_request(download)));
    if (w->download_started)
        w->download_started(context, download, NULL);
}

/* A channel registered without its own handler goes to the view's script message callback. */
static void on_script_message(WebKitUserContentManager *manager, WebKitJavascriptResult *result, message_handler *h)
{
    script_message_fn fn = h->fn ? h->fn : h->owner->script_message;
    LOG(h->owner, "script message on %s\n", h->name);
    if (fn)
        fn(manager, result);
}

static void free_message_handler(gpointer data)
{
    message_handler *h = data;
    g_signal_handler_disconnect(h->owner->content_manager, h->signal_id);
    webkit_user_content_manager_unregister_script_message_handler(h->owner->content_manager, h->name);
    g_free(h->name);
    g_free(h);
}

/* Creation */

static webview *wrap(WebKitWebView *view)
{
    webview *w = g_new0(webview, 1);
    w->view = g_object_ref_sink(view);
    w->context = webkit_web_view_get_context(view);
    w->content_manager = webkit_web_view_get_user_content_manager(view);
    w->cancellable = g_cancellable_new();
    w->message_handlers = g_hash_table_new_full(g_str_hash, g_str_equal, NULL, free_message_handler);
    g_signal_connect(view, "authenticate", G_CALLBACK(on_authenticate), w);
    g_signal_connect(view, "decide-policy", G_CALLBACK(on_decide_policy), w);
    g_signal_connect(view, "create", G_CALLBACK(on_create), w);
    g_signal_connect(view, "load-changed", G_CALLBACK(on_load_changed), w);
    g_signal_connect(view, "load-failed", G_CALLBACK(on_load_failed), w);
    g_signal_connect(view, "context-menu", G_CALLBACK(on_context_menu), w);
    w->download_signal_id = g_signal_connect(w->context, "download-started", G_CALLBACK(on_download_started), w);
    return w;
}

void *webview_new(void)
{
    return wrap(WEBKIT_WEB_VIEW(webkit_web_view_new()));
}

/* A private view: its own context over an ephemeral data manager, so nothing it stores reaches the disk. */
void *webview_new_ephemeral(void)
{
    WebKitWebsiteDataManager *manager = webkit_website_data_manager_new_ephemeral();
    WebKitWebContext *context = webkit_web_context_new_with_website_data_manager(manager);
    webview *w = wrap(WEBKIT_WEB_VIEW(webkit_web_view_new_with_context(context)));
    g_object_unref(context);
    g_object_unref(manager);
    return w;
}

void *webview_get_view(webview *w)
{
    return w->view;
}

void close_webview(webview *w)
{
    if (!w)
        return;
    g_cancellable_cancel(w->cancellable);
    g_hash_table_destroy(w->message_handlers);
    g_signal_handlers_disconnect_by_data(w->view, w);
    g_signal_handler_disconnect(w->context, w->download_signal_id);
    webkit_web_view_stop_loading(w->view);
    g_object_unref(w->view);
    g_object_unref(w->cancellable);
    g_free(w->last_result);
    g_free(w);
}

/* Loading and navigation */

void load_html(webview *w, const char *html)
{
    webkit_web_view_load_html(w->view, html, NULL);
}

void load_uri(webview *w, const char *uri)
{
    webkit_web_view_load_uri(w->view, uri);
}

const char *webview_get_uri(webview *w)
{
    return webkit_web_view_get_uri(w->view);
}

void webview_reload_page(webview *w, int bypass_cache)
{
    if (bypass_cache)
        webkit_web_view_reload_bypass_cache(w->view);
    else
        webkit_web_view_reload(w->view);
}

void webview_stop_loading(webview *w) { webkit_web_view_stop_loading(w->view); }
int webview_can_go_back(webview *w) { return webkit_web_view_can_go_back(w->view); }
int webview_can_go_forward(webview *w) { return webkit_web_view_can_go_forward(w->view); }
void webview_go_back(webview *w) { webkit_web_view_go_back(w->view); }
void webview_go_forward(webview *w) { webkit_web_view_go_forward(w->view); }

const char *webview_get_decision_uri(WebKitPolicyDecision *decision)
{
    if (WEBKIT_IS_NAVIGATION_POLICY_DECISION(decision))
        return webkit_uri_request_get_uri(webkit_navigation_action_get_request(
            webkit_navigation_policy_decision_get_navigation_action(WEBKIT_NAVIGATION_POLICY_DECISION(decision))));
    if (WEBKIT_IS_RESPONSE_POLICY_DECISION(decision))
        return webkit_uri_request_get_uri(webkit_response_policy_decision_get_request(WEBKIT_RESPONSE_POLICY_DECISION(decision)));
    return NULL;
}

const char *webview_get_navigation_action_request_uri(WebKitNavigationAction *action)
{
    return action ? webkit_uri_request_get_uri(webkit_navigation_action_get_request(action)) : NULL;
}

/* JavaScript: the result of the last evaluation is kept for get_evaluate_javascript_string. */

static char *value_to_string(JSCValue *value)
{
    if (jsc_value_is_undefined(value) || jsc_value_is_null(value))
        return g_strdup("");
    if (jsc_value_is_object(value))
        return jsc_value_to_json(value, 0);
    return jsc_value_to_string(value);
}

static void on_evaluated(GObject *source, GAsyncResult *res, gpointer data)
{
    GError *error = NULL;
    JSCValue *value = webkit_web_view_evaluate_javascript_finish(WEBKIT_WEB_VIEW(source), res, &error);
    webview *w = data;
    if (!value) {
        if (!g_error_matches(error, G_IO_ERROR, G_IO_ERROR_CANCELLED)) {
            LOG(w, "script failed: %s\n", error->message);
            if (w->js_error)
                w->js_error(error->message);
        }
        g_error_free(error);
        return;
    }
    g_free(w->last_result);
    w->last_result = value_to_string(value);
    g_object_unref(value);
    if (w->js_ready)
        w->js_ready();
}

void evaluate_javascript(webview *w, const char *script)
{
    webkit_web_view_evaluate_javascript(w->view, script, -1, NULL, NULL, w->cancellable, on_evaluated, w);
}

char *get_evaluate_javascript_string(webview *w)
{
    return g_strdup(w->last_result ? w->last_result : "");
}

/* The message a page posted, as a string (objects as JSON). */
char *get_js_result_message(WebKitJavascriptResult *result)
{
    return result ? value_to_string(webkit_javascript_result_get_js_value(result)) : NULL;
}

void webview_register_script_message_handler(webview *w, const char *name, script_message_fn fn)
{
    message_handler *h = g_hash_table_lookup(w->message_handlers, name);
    if (h) {
        h->fn = fn;
        return;
    }
    h = g_new0(message_handler, 1);
    h->name = g_strdup(name);
    h->fn = fn;
    h->owner = w;
    char *signal = g_strconcat("script-message-received::", name, NULL);
    h->signal_id = g_signal_connect(w->content_manager, signal, G_CALLBACK(on_script_message), h);
    g_free(signal);
    webkit_user_content_manager_register_script_message_handler(w->content_manager, name);
    g_hash_table_insert(w->message_handlers, h->name, h);
}

void webview_unregister_script_message_handler(webview *w, const char *name, script_message_fn fn)
{
    g_hash_table_remove(w->message_handlers, name);
}

void *webview_add_script(webview *w, const char *source, WebKitUserContentInjectedFrames frames,
                         WebKitUserScriptInjectionTime time, const char *const *allow_list, const char *const *block_list)
{
    WebKitUserScript *script = webkit_user_script_new(source, frames, time, allow_list, block_list);
    webkit_user_content_manager_add_script(w->content_manager, script);
    return script; /* keeps its reference: the managed side holds it for webview_remove_script */
}

void webview_remove_script(webview *w, WebKitUserScript *script)
{
    if (script)
        webkit_user_content_manager_remove_script(w->content_manager, script);
}

void webview_remove_all_scripts(webview *w)
{
    webkit_user_content_manager_remove_all_scripts(w->content_manager);
}

/* Callbacks */

int set_callback_authenticate(webview *w, authenticate_fn fn) { w->authenticate = fn; return TRUE; }
int set_callback_decide_policy(webview *w, decide_policy_fn fn) { w->decide_policy = fn; return TRUE; }
int set_callback_decide_new_window_policy(webview *w, decide_new_window_fn fn) { w->decide_new_window = fn; return TRUE; }
int set_callback_load_changed(webview *w, load_changed_fn fn) { w->load_changed = fn; return TRUE; }
int set_callback_load_failed(webview *w, load_failed_fn fn) { w->load_failed = fn; return TRUE; }
int set_callback_menu(webview *w, context_menu_fn fn) { w->context_menu = fn; return TRUE; }
int set_callback_js_ready(webview *w, js_ready_fn fn) { w->js_ready = fn; return TRUE; }
int set_callback_js_error(webview *w, js_error_fn fn) { w->js_error = fn; return TRUE; }
int set_callback_clear_data_manager_finish(webview *w, clear_finish_fn fn) { w->clear_finish = fn; return TRUE; }
int set_callback_get_cookie(webview *w, cookie_header_fn fn) { w->cookie_header = fn; return TRUE; }
int set_callback_script_message_received(webview *w, script_message_fn fn) { w->script_message = fn; return TRUE; }
int set_callback_download_started(webview *w, download_started_fn fn) { w->download_started = fn; return TRUE; }

/* The wrapper's own trace of the view's events, on stderr. */
int set_enable_logging(webview *w, int enable)
{
    w->logging = enable;
    return TRUE;
}

/* Authentication */

WebKitCredential *webkit_create_credential(const char *username, const char *password, WebKitCredentialPersistence persistence)
{
    return webkit_credential_new(username, password, persistence);
}

void webkit_authenticate_request(WebKitAuthenticationRequest *request, WebKitCredential *credential)
{
    webkit_authentication_request_authenticate(request, credential);
}

int webkit_authentication_is_retry(WebKitAuthenticationRequest *request)
{
    return webkit_authentication_request_is_retry(request);
}

int get_webKit_authentication_request_authentication_scheme(WebKitAuthenticationRequest *request)
{
    WebKitAuthenticationScheme scheme = webkit_authentication_request_get_scheme(request);
    if (scheme >= WEBKIT_AUTHENTICATION_SCHEME_DEFAULT && scheme <= WEBKIT_AUTHENTICATION_SCHEME_SERVER_TRUST_EVALUATION_REQUESTED)
        return scheme - WEBKIT_AUTHENTICATION_SCHEME_DEFAULT;
    return 8; /* WEBKIT_AUTHENTICATION_SCHEME_UNKNOWN */
}

/* Cookies, proxy and website data */

int set_cookies_save_path(webview *w, const char *path)
{
    char *file = g_build_filename(path, "cookies.sqlite", NULL);
    webkit_cookie_manager_set_persistent_storage(webkit_web_context_get_cookie_manager(w->context), file,
                                                 WEBKIT_COOKIE_PERSISTENT_STORAGE_SQLITE);
    g_free(file);
    return TRUE;
}

static void on_cookies(GObject *source, GAsyncResult *res, gpointer data)
{
    GError *error = NULL;
    GList *cookies = webkit_cookie_manager_get_cookies_finish(WEBKIT_COOKIE_MANAGER(source), res, &error);
    webview *w = data;
    if (error) {
        g_error_free(error);
        return;
    }
    GString *header = g_string_new(NULL);
    for (GList *l = cookies; l; l = l->next) {
        if (header->len)
            g_string_append(header, "; ");
        g_string_append_printf(header, "%s=%s", soup_cookie_get_name(l->data), soup_cookie_get_value(l->data));
    }
    g_list_free_full(cookies, (GDestroyNotify)soup_cookie_free);
    if (w->cookie_header)
        w->cookie_header(header->str);
    g_string_free(header, TRUE);
}

/* The cookies for the URI arrive later, as one header, through the cookie callback. */
char *webview_get_cookies(webview *w, const char *url)
{
    webkit_cookie_manager_get_cookies(webkit_web_context_get_cookie_manager(w->context), url, w->cancellable, on_cookies, w);
    return NULL;
}

void set_proxy(webview *w, const char *proxy_uri, const char *const *ignore_hosts, WebKitNetworkProxyMode mode)
{
    WebKitNetworkProxySettings *settings = NULL;
    if (mode == WEBKIT_NETWORK_PROXY_MODE_CUSTOM)
        settings = webkit_network_proxy_settings_new(proxy_uri, ignore_hosts);
    webkit_website_data_manager_set_network_proxy_settings(webkit_web_context_get_website_data_manager(w->context), mode, settings);
    if (settings)
        webkit_network_proxy_settings_free(settings);
}

static void on_cleared(GObject *source, GAsyncResult *res, gpointer data)
{
    GError *error = NULL;
    gboolean ok = webkit_website_data_manager_clear_finish(WEBKIT_WEBSITE_DATA_MANAGER(source), res, &error);
    if (error) {
        gboolean cancelled = g_error_matches(error, G_IO_ERROR, G_IO_ERROR_CANCELLED);
        g_error_free(error);
        if (cancelled)
            return;
    }
    webview *w = data;
    if (w->clear_finish)
        w->clear_finish(ok);
}

/* types: the position of one WebKitWebsiteDataTypes bit, the last position meaning all; timespan: .NET ticks. */
void webview_website_data_manager_clear(webview *w, int type, int64_t timespan_ticks)
{
    WebKitWebsiteDataTypes types = type >= 14 ? WEBKIT_WEBSITE_DATA_ALL : (WebKitWebsiteDataTypes)(1 << type);
    webkit_website_data_manager_clear(webkit_web_context_get_website_data_manager(w->context), types,
                                      timespan_ticks / 10, w->cancellable, on_cleared, w);
}

/* Find */

void *webview_search_start(webview *w, const char *text, int case_sensitive, int forward, int wrap,
                           int word_start, int camel_case_word_start)
{
    guint32 options = WEBKIT_FIND_OPTIONS_NONE;
    if (!case_sensitive) options |= WEBKIT_FIND_OPTIONS_CASE_INSENSITIVE;
    if (!forward) options |= WEBKIT_FIND_OPTIONS_BACKWARDS;
    if (wrap) options |= WEBKIT_FIND_OPTIONS_WRAP_AROUND;
    if (word_start) options |= WEBKIT_FIND_OPTIONS_AT_WORD_STARTS;
    if (camel_case_word_start) options |= WEBKIT_FIND_OPTIONS_TREAT_MEDIAL_CAPITAL_AS_WORD_START;
    WebKitFindController *controller = webkit_web_view_get_find_controller(w->view);
    webkit_find_controller_search(controller, text, options, G_MAXUINT);
    return controller;
}

void webview_search_finish(WebKitFindController *controller) { webkit_find_controller_search_finish(controller); }
void webview_search_next(WebKitFindController *controller) { webkit_find_controller_search_next(controller); }
void webview_search_previous(WebKitFindController *controller) { webkit_find_controller_search_previous(controller); }

/* Printing and the inspector */

int webview_print_operation_run_dialog(webview *w, GtkWindow *parent)
{
    WebKitPrintOperation *operation = webkit_print_operation_new(w->view);
    WebKitPrintOperationResponse response = webkit_print_operation_run_dialog(operation, parent);
    g_object_unref(operation);
    return response;
}

void webview_show_inspector(webview *w)
{
    webkit_settings_set_enable_developer_extras(settings_of(w), TRUE);
    webkit_web_inspector_show(webkit_web_view_get_inspector(w->view));
}

/* Settings */

int webview_get_allow_file_access_from_file_urls(webview *w) { return webkit_settings_get_allow_file_access_from_file_urls(settings_of(w)); }
void webview_set_allow_file_access_from_file_urls(webview *w, int allowed) { webkit_settings_set_allow_file_access_from_file_urls(settings_of(w), allowed); }
int webview_get_allow_universal_access_from_file_urls(webview *w) { return webkit_settings_get_allow_universal_access_from_file_urls(settings_of(w)); }
void webview_set_allow_universal_access_from_file_urls(webview *w, int allowed) { webkit_settings_set_allow_universal_access_from_file_urls(settings_of(w), allowed); }
int webview_get_enable_write_console_messages_to_stdout(webview *w) { return webkit_settings_get_enable_write_console_messages_to_stdout(settings_of(w)); }
void webview_set_enable_write_console_messages_to_stdout(webview *w, int enabled) { webkit_settings_set_enable_write_console_messages_to_stdout(settings_of(w), enabled); }
int webview_get_hardware_acceleration_policy(webview *w) { return webkit_settings_get_hardware_acceleration_policy(settings_of(w)); }
void webview_set_hardware_acceleration_policy(webview *w, int policy) { webkit_settings_set_hardware_acceleration_policy(settings_of(w), policy); }
int webview_get_enable_developer_extras(webview *w) { return webkit_settings_get_enable_developer_extras(settings_of(w)); }
void webview_set_enable_developer_extras(webview *w, int enabled) { webkit_settings_set_enable_developer_extras(settings_of(w), enabled); }
int webview_get_cache_model(webview *w) { return webkit_web_context_get_cache_model(w->context); }
void webview_set_cache_model(webview *w, int model) { webkit_web_context_set_cache_model(w->context, model); }
double webview_get_zoom_level(webview *w) { return webkit_web_view_get_zoom_level(w->view); }
void webview_set_zoom_level(webview *w, double level) { webkit_web_view_set_zoom_level(w->view, level); }
