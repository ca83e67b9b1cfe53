/*
 * Holds one authentication prompt passed to the Interactive event, together with the answer the
 * handler gives. The handler reads the prompt fields, then calls one of the SetResponse,
 * SetResponseEmpty, SetResponseCancelConnection or SetIgnored methods. responseType records which
 * of these ran last, and Response, ResponseLength, IsIgnored and IsCancel are all derived from it.
 */
using System;

namespace Daldevel.Protocols
{
    public class Interactive
    {
        /// <summary>
        /// BANNER is -1, with every bit set, and ECHO_OFF is 0, with none set. These two are whole
        /// values rather than single bits, and ECHO_OFF is just ECHO_ON being absent.
        /// </summary>
        [Flags]
        public enum Type : int
        {
            BANNER = -1,
            ECHO_OFF = 0,
            ECHO_ON = 1,
            OPTIONAL = 2,
            ON_TERMINAL = 4
        }

        /// <summary>
        /// Has the same bit values as Type, without its two non-bit members.
        /// </summary>
        [Flags]
        private enum Flag : int
        {
            ECHO_ON = 1,
            OPTIONAL = 2,
            ON_TERMINAL = 4
        }

        /// <summary>
        /// Keys of the answers a session asks for by prompt.
        /// </summary>
        internal enum Message
        {
            AUTH_PIN = Daldevel.Protocols.StringId.PIN,
        }

        /// <summary>
        /// Ignored is 0, so a new prompt counts as ignored until a setter runs.
        /// </summary>
        internal enum ResponseType
        {
            Ignored = 0,
            Normal,
            Crypted,
            CancelConnection,
            Empty,
        }

        public string? Banner { get; internal set; }
        public string? Host { get; internal set; }
        public string? Instruction { get; internal set; }

        public bool IsCancel
        {
            get
            {
                // Example: with no answer set, a required prompt that is not on the terminal
                // counts as a cancel, while an optional or terminal prompt does not. An explicit
                // cancel always counts, and any given answer, even an empty one, never does.
                return responseType switch
                {
                    ResponseType.Ignored => !IsOptional && !IsAuthOnTerminal,
                    ResponseType.CancelConnection => true,
                    _ => false,
                };
            }
        }

        public bool IsHideResponse { get; internal set; }

        public bool IsIgnored => responseType == ResponseType.Ignored;

        public bool IsOptional { get; internal set; }

        public bool IsAuthOnTerminal { get; internal set; }

        public int JumpIndex { get; internal set; }

        public string Name { get; internal set; }

        public string Prompt { get; internal set; }

        public int RawId { get; internal set; }

        public object? Response
        {
            get
            {
                // Gives a string for a plain answer, a SecretString for a protected one, and null
                // otherwise.
                return responseType switch
                {
                    ResponseType.Normal => responseText,
                    ResponseType.Crypted => responseCrypted,
                    _ => null,
                };
            }
        }

        public int ResponseLength
        {
            get
            {
                // Zero for an empty, ignored or cancelled answer.
                return responseType switch
                {
                    ResponseType.Normal => responseText.Length,
                    ResponseType.Crypted => responseCrypted.Length,
                    _ => 0
                };
            }
        }

        public int StringId { get; internal set; }

        // Method

        public void SetLocalizedPrompt(string? prompt)
        {
            // Stored in localizedPrompt; Prompt itself is not changed.
            localizedPrompt = prompt;
        }

        public void SetResponse(string? response)
        {
            // Null or empty becomes Empty, not Ignored, so it never counts as a cancel, and
            // Response then returns null.
            if (string.IsNullOrEmpty(response))
            {
                responseType = ResponseType.Empty;
                return;
            }

            responseType = ResponseType.Normal;
            responseText = response;
        }

        public void SetResponse(SecretString response)
        {
            // A null or zero-length secret also becomes Empty rather than Crypted.
            if (response == null || response.Length == 0)
            {
                responseType = ResponseType.Empty;
                return;
            }

            responseType = ResponseType.Crypted;
            responseCrypted = response;
        }

        public void SetResponseEmpty()
        {
            responseType = ResponseType.Empty;
        }

        public void SetResponseCancelConnection()
        {
            responseType = ResponseType.CancelConnection;
        }

        public void SetIgnored()
        {
            responseType = ResponseType.Ignored;
        }

        // Field

        internal string? responseText;
        internal SecretString? responseCrypted;
        internal ResponseType responseType;
        internal string? localizedPrompt;
    }
}
