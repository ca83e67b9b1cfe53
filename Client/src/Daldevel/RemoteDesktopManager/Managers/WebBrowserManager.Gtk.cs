using System.Linq;
using System.Text.Json;
using Daldevel.RemoteDesktopManager.Business;
using WebView = Client.Controls.WebView;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The GTK (WebKitGTK) web pages' session settings and auto-fill, as static extension members of the core
    /// WebBrowserManager. The auto-fill talks to the page through the "autoFillListener" message handler: the
    /// field finder (every frame) reports each login field it finds (USERNAME_FOUND, PASSWORD_FOUND, DOMAIN_FOUND,
    /// OTP_FOUND, CUSTOM_FIELD_n_FOUND); the page answers through window.top.autoFill (setUsername, setPassword,
    /// setDomain, setOTP, setCustomFieldN, submit), which reports SUBMIT_READY once every field found is filled and
    /// SUBMITED once the form is sent.
    /// </summary>
    internal static class WebBrowserManagerGtk
    {
        extension(WebBrowserManager)
        {
            /// <summary>
            /// Whether the page runs in a private (ephemeral) session.
            /// </summary>
            public static bool GetPrivateSessionMode(IWebConnection webConnection) => webConnection?.PrivateSession ?? false;

            /// <summary>
            /// The entry's manual proxy when it names one, else the application's default proxy.
            /// </summary>
            public static void SetProxy(WebView webView, Connection connection)
            {
                var webConnection = connection?.AsWebConnection();
                if (webConnection is { MozillaProxyType: MozillaNetworkProxyType.ManualProxyConfiguration } && !string.IsNullOrEmpty(webConnection.ProxyUrl))
                {
                    webView.SetProxy(webConnection.ProxyPort > 0 ? $"{webConnection.ProxyUrl}:{webConnection.ProxyPort}" : webConnection.ProxyUrl);
                }
                else if (OptionManager.Options.DefaultProxy != null)
                {
                    webView.SetProxy(OptionManager.Options.DefaultProxy);
                }
            }

            /// <summary>
            /// Looks for the login fields again in the loaded page (each one found is reported and filled); nothing
            /// more once the form was submitted.
            /// </summary>
            public static void FillAutoLogin(ConnectionEngine engine, WebView webView, IWebConnection webConnection, Connection connection, bool alreadySubmitted)
            {
                if (webView == null || webConnection == null || alreadySubmitted)
                {
                    return;
                }

                webView.ExecuteJavaScript("window.autoFillFindFields && window.autoFillFindFields()");
            }

            /// <summary>
            /// The top frame's window.autoFill over the entry's control ids (an id or a name).
            /// </summary>
            public static string PrepareAutoFillScript(ConnectionEngine engine, IWebConnection webConnection, Connection connection)
            {
                var custom = (webConnection.CustomAutoFillHtmlItems ?? []).Select(item => Js(item.HtmlControlID));
                return "(function(){" +
                    "var ids={username:" + Js(webConnection.UserNameControlId) + ",password:" + Js(webConnection.PasswordControlId) +
                    ",domain:" + Js(webConnection.DomainControlId) + ",otp:" + Js(webConnection.OTPControlId) +
                    ",submit:" + Js(webConnection.SubmitControlId) + ",custom:[" + string.Join(",", custom) + "]};" +
                    "var filled={},readySent=false;" +
                    "function post(m){window.webkit.messageHandlers.autoFillListener.postMessage(m);}" +
                    "function docs(){var l=[document];for(var i=0;i<window.frames.length;i++){try{l.push(window.frames[i].document);}catch(e){}}return l;}" +
                    "function field(id){if(!id){return null;}var d=docs();for(var i=0;i<d.length;i++){var e=d[i].getElementById(id)||d[i].getElementsByName(id)[0];if(e){return e;}}return null;}" +
                    "function ready(){var w=[ids.username,ids.password,ids.domain,ids.otp].concat(ids.custom).filter(function(id){return field(id);});" +
                    "if(!readySent&&w.every(function(id){return filled[id];})){readySent=true;post('SUBMIT_READY');}}" +
                    "function set(id,v){var e=field(id);if(!e||v===null){return;}e.focus();e.value=v;" +
                    "e.dispatchEvent(new Event('input',{bubbles:true}));e.dispatchEvent(new Event('change',{bubbles:true}));filled[id]=true;ready();}" +
                    "var a={ids:ids,setUsername:function(v){set(ids.username,v);},setPassword:function(v){set(ids.password,v);}," +
                    "setDomain:function(v){set(ids.domain,v);},setOTP:function(v){set(ids.otp,v);}," +
                    "submit:function(){var s=field(ids.submit),p=field(ids.password);if(s){s.click();}else if(p&&p.form){p.form.submit();}else{return;}post('SUBMITED');}};" +
                    "ids.custom.forEach(function(id,i){a['setCustomField'+i]=function(v){set(id,v);};});" +
                    "window.autoFill=a;})();";
            }

            /// <summary>
            /// Reports the login fields of its frame that the top frame's window.autoFill names, once the document is
            /// loaded and again on each window.autoFillFindFields call.
            /// </summary>
            public static string FieldFinderScript =>
                "(function(){" +
                "function post(m){window.webkit.messageHandlers.autoFillListener.postMessage(m);}" +
                "function has(id){return id&&(document.getElementById(id)||document.getElementsByName(id)[0]);}" +
                "function find(){var a=window.top.autoFill;if(!a){return;}var ids=a.ids;" +
                "if(has(ids.username)){post('USERNAME_FOUND');}if(has(ids.password)){post('PASSWORD_FOUND');}" +
                "if(has(ids.domain)){post('DOMAIN_FOUND');}if(has(ids.otp)){post('OTP_FOUND');}" +
                "ids.custom.forEach(function(id,i){if(has(id)){post('CUSTOM_FIELD_'+i+'_FOUND');}});}" +
                "window.autoFillFindFields=function(){try{find();}catch(e){post('ERROR: '+e);}};" +
                "document.addEventListener('DOMContentLoaded',window.autoFillFindFields);})();";
        }

        /// <summary>The value as a JavaScript string literal (null when there is none).</summary>
        private static string Js(string value) => string.IsNullOrEmpty(value) ? "null" : JsonSerializer.Serialize(value);
    }
}
