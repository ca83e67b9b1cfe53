using System.Text.Json;
using Daldevel.RemoteDesktopManager.Business;
using WebView = WebKit.WebView;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The auto-login of the embedded (WebKit) web pages: the entry's user name, password and domain go into the
    /// page's login form, found by the control ids the entry names, else by the page's first password field and
    /// the text field before it.
    /// </summary>
    internal static class WebBrowserManagerAutoLogin
    {
        extension(WebBrowserManager)
        {
            /// <summary>
            /// True when the page has a password field and it was filled. The form is submitted once, when the
            /// entry asks for it and it was not submitted already; submitted tells whether it has been.
            /// </summary>
            public static bool FillAutoLogin(WebView webView, IWebConnection connection, bool alreadySubmitted, out bool submitted)
            {
                submitted = alreadySubmitted;
                if (webView == null || connection == null)
                {
                    return false;
                }

                bool submit = connection.AutoSubmit && !alreadySubmitted;
                string script = "(function(){" +
                    "function byId(id){return id?(document.getElementById(id)||document.getElementsByName(id)[0]):null;}" +
                    "function set(e,v){if(e&&v!==null&&v!==''){e.focus();e.value=v;e.dispatchEvent(new Event('input',{bubbles:true}));e.dispatchEvent(new Event('change',{bubbles:true}));}}" +
                    "var p=byId(" + Js(connection.PasswordControlId) + ")||document.querySelector('input[type=\"password\"]');" +
                    "if(!p){return 'false';}" +
                    "var u=byId(" + Js(connection.UserNameControlId) + ");" +
                    "if(!u){var f=document.querySelectorAll('input[type=\"text\"],input[type=\"email\"],input:not([type])');for(var i=0;i<f.length;i++){if(f[i].compareDocumentPosition(p)&4){u=f[i];}}}" +
                    "set(u," + Js(connection.WebBrowserUserName) + ");" +
                    "set(byId(" + Js(connection.DomainControlId) + ")," + Js(connection.WebBrowserDomain) + ");" +
                    "set(p," + Js(connection.WebBrowserPassword) + ");" +
                    "if(" + (submit ? "true" : "false") + "){var s=byId(" + Js(connection.SubmitControlId) + ");if(s){s.click();}else if(p.form){p.form.submit();}}" +
                    "return 'true';})()";

                bool filled = webView.WindowScriptObject.EvaluateWebScript(script)?.ToString() == "true";
                if (filled && submit)
                {
                    submitted = true;
                }

                return filled;
            }

            /// <summary>True when the page has the input named by the control id (as an id, else as a name).</summary>
            public static bool HtmlInputExists(string controlId, WebKit.WebFrame frame)
            {
                string script = "(function(){var e=document.getElementById(" + Js(controlId) + ")||document.getElementsByName(" + Js(controlId) + ")[0];" +
                    "return e&&e.tagName=='INPUT'?'true':'false';})()";
                return frame?.WebView?.WindowScriptObject.EvaluateWebScript(script)?.ToString() == "true";
            }
        }

        /// <summary>The value as a JavaScript string literal (null when there is none).</summary>
        private static string Js(string value) => value == null ? "null" : JsonSerializer.Serialize(value);
    }
}
