/*
 * Defines the row types an entry overview shows: labeled values, links, keywords, spacers,
 * passwords and tables. Static factories on the base row build action buttons whose URL comes from
 * ProtocolHandlerManager and whose icon is raw SVG; the conditional factories return null when an
 * action is not allowed. Row and table constructors pass their buttons through TrimNullAction,
 * which drops those nulls. Password rows and password table cells store the value encrypted with a
 * given password, plus a new GUID id.
 */
using System;
using System.Linq;
using System.Security;
using System.Text.Encodings.Web;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class SubConnectionOverview
    {
        public OverviewRow[] AdditionalSubRows;
        public OverviewRow[] ConnectionSubRows;
        public OverviewRow[] GeneralSubRows;
        public string Image;

        // Watch out : property route
        public string SubTitle;
        public string Title;
    }

    public class OverviewRow
    {
        /// <summary>
        /// Built on each read: the send icon colored with the default blue (31, 133, 235),
        /// converted to hex.
        /// </summary>
        public static string DaldevelSendSvg
        {
            get
            {
                return ImageResources.GetSvgRaw(SvgNames.Send, ImagePaletteManager.ToHexColor(Color.FromArgb(31, 133, 235), false), "");
            }
        }

        public string ClassName;
        public string Icon;
        public string Label;

        public string Value;

        /// <summary>
        /// Url and SVGData are both computed here, so the button carries a finished link and icon
        /// markup; LinkMessage stays null.
        /// </summary>
        public static ActionButton CreateButton(string svgName, ProtocolHandlerExecuteAction action, string id = null)
        {
            return new ActionButton
            {
                Action = action,
                Url = ProtocolHandlerManager.GenerateUriExecuteAction(action, id),
                SVGData = ImageResources.GetSvgRaw(svgName, HtmlExportManager.ActionButtonColor),
            };
        }

        /// <summary>
        /// Returns null when copying is not allowed; row constructors later drop such nulls through
        /// TrimNullAction.
        /// </summary>
        public static ActionButton CreateCopyButton(bool allowCopy, ProtocolHandlerExecuteAction action = ProtocolHandlerExecuteAction.Copy)
        {
            return allowCopy
                ? CreateButton(SvgNames.Copy2, action)
                : null;
        }

        public static ActionButton CreateRevealItemButton(bool allowReveal, ProtocolHandlerExecuteAction action = ProtocolHandlerExecuteAction.RevealItem, string id = null)
        {
            return allowReveal
                ? CreateButton(SvgNames.Visibility, action, id)
                : null;
        }

        /// <summary>
        /// Three checks can suppress the button, and any one returns null: the caller flag, the
        /// global policy, and the data source settings of the engine that
        /// EngineCurrencyManager.EngineOrDefault gives for the connection.
        /// </summary>
        public static ActionButton CreateSendButton(bool allowDaldevelSend, Connection connection,
            string propertyName = "", string listId = "", string pamAccountId = "")
        {
            if (!allowDaldevelSend || PolicyManager.Policy.DisableSendMessageInDashboard || EngineCurrencyManager.EngineOrDefault(connection).DataSourceSettings.DisableSendMessageInDashboard)
            {
                return null;
            }

            // Unlike CreateButton, Action keeps its default value, and LinkMessage holds the
            // localized send caption.
            return new ActionButton
            {
                Url = ProtocolHandlerManager.GenerateDaldevelSendUri(connection, propertyName, listId, pamAccountId),
                LinkMessage = UIResources.mnuSendViaMessage,
                SVGData = DaldevelSendSvg
            };
        }

        public static ActionButton CreateUrlButton(string svgName, string url)
        {
            return new ActionButton()
            {
                Url = url,
                SVGData = ImageResources.GetSvgRaw(svgName, HtmlExportManager.ActionButtonColor),
            };
        }

        /// <summary>
        /// Null or empty input gives an empty array, never null; otherwise null entries are removed
        /// and order is kept. Example: [copy, null, reveal] becomes [copy, reveal].
        /// </summary>
        protected static ActionButton[] TrimNullAction(ActionButton[] actionButtons)
        {
            return actionButtons == null || actionButtons.Length == 0
                ? Array.Empty<ActionButton>()
                : actionButtons.Where(actionButton => actionButton != null).ToArray();
        }
    }

    public class OverviewRowHref : OverviewRow
    {
        public OverviewRowHref(string className, string label, string value, ActionButton[] actionButtons = null, string href = null, string buttonSvg = null)
        {
            ClassName = className;
            Label = label;
            Value = value;
            ActionButtons = TrimNullAction(actionButtons);
            Href = href;
            ButtonSvg = buttonSvg;
        }

        /// <summary>
        /// Parameterless form for object initializers; ActionButtons then stays null, not empty.
        /// </summary>
        public OverviewRowHref()
        {
        }

        public ActionButton[] ActionButtons { get; set; }

        public string ButtonSvg { get; set; }

        public string Href { get; set; }
    }

    public class OverviewRowKeyword : OverviewRow
    {
        public string[] Keywords;
    }

    public class OverviewRowPassword : OverviewRow
    {
        public bool AllowRevealPassword;

        public string EncryptedData;
        public string ID;

        /// <summary>
        /// The value is HTML-encoded before encryption, so decrypting yields the encoded text. Each
        /// call makes a new ID, so two rows with the same value still get distinct ids.
        /// </summary>
        public OverviewRowPassword(string label, string value, SecureString password, bool allowReveal, params ActionButton[] actionButtons)
        {
            ClassName = "Password";
            Label = label;
            Value = value;
            ID = Guid.NewGuid().ToString();
            EncryptedData = UnsafeEncryptionUtils.GibberishAesEncrypt(Value.HtmlEncode(), password.FromSecureString());
            AllowRevealPassword = allowReveal;
            ActionButtons = TrimNullAction(actionButtons);
        }

        public ActionButton[] ActionButtons { get; set; }
    }

    public class OverviewRowSpace : OverviewRow
    {
        /// <summary>
        /// A spacer row is marked only by the fixed Value text "Space"; Label and ClassName stay
        /// null.
        /// </summary>
        public OverviewRowSpace()
        {
            Value = "Space";
        }
    }

    public class OverviewTable : OverviewRow
    {
        public class Entry
        {
            public Entry(string value, bool bold = false)
            {
                Value = value;
                Bold = bold;
            }

            /// <summary>
            /// With no buttons the entry stays blank and IsPassword false. With any buttons, even
            /// all null, it becomes a password cell and the nulls are removed, leaving an empty
            /// array in that case.
            /// </summary>
            public Entry(ActionButton[] actionButtons = null)
            {
                if (actionButtons == null || actionButtons.Length == 0)
                {
                    return;
                }

                IsPassword = true;
                ActionButtons = TrimNullAction(actionButtons);
            }

            /// <summary>
            /// Encrypts the same way as OverviewRowPassword: HTML-encoded value, a new GUID id, and
            /// nulls trimmed from the buttons.
            /// </summary>
            public Entry(string value, SecureString password, bool allowReveal, ActionButton[] actionButtons = null)
            {
                Value = value;
                IsPassword = true;
                ID = Guid.NewGuid().ToString();
                EncryptedData = UnsafeEncryptionUtils.GibberishAesEncrypt(Value.HtmlEncode(), password.FromSecureString());
                AllowRevealPassword = allowReveal;
                ActionButtons = TrimNullAction(actionButtons);
            }

            public ActionButton[] ActionButtons { get; set; }

            public bool AllowRevealPassword { get; set; }
            public bool Bold { get; set; }
            public string EncryptedData { get; set; }
            /// <summary>
            /// False for both null and empty Value, so a button-only entry reports no value.
            /// </summary>
            public bool HasValue => !string.IsNullOrEmpty(Value);

            public string ID { get; set; }
            public bool IsPassword { get; set; }
            public string Value { get; set; }
        }

        public string[] Headers { get; set; }
        /// <summary>
        /// Jagged: each inner array holds the entries of one table row.
        /// </summary>
        public Entry[][] Rows { get; set; }
    }
}
