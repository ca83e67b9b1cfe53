/*
 * Runs the client side of an SSH-2 connection over a stream the caller supplies. It covers the
 * banner exchange, algorithm negotiation and key exchange, packet framing with encryption, MAC and
 * optional zlib compression, user authentication, and multiplexed channels. ConnectAsync sends the
 * banner and runs the first KexAsync, AuthenticateUserAsync then drives the userauth service, and
 * StartProcessLoop starts a loop that decrypts each incoming packet and dispatches it to the
 * transport, global-request and channel handlers. Outgoing packets from any thread go through
 * EncryptAsync, whose two semaphores serialize use of the shared rawOutput buffer, cipher state
 * and sequence number. Channels are Stream subclasses whose local id is their index in a shared
 * list, fed through async queues, with flow-control windows tracked in both directions.
 */
namespace Daldevel.Protocols.Core {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Security.Authentication;
    using System.Security.Cryptography;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Threading.Tasks;
    using ICSharpCode.SharpZipLib.Zip.Compression;
    using Org.BouncyCastle.Asn1;
    using Org.BouncyCastle.Asn1.X9;
    using Org.BouncyCastle.Crypto.Agreement;
    using Org.BouncyCastle.Crypto.Generators;
    using Org.BouncyCastle.Crypto.Parameters;
    using Org.BouncyCastle.Math;
    using Org.BouncyCastle.Math.EC;
    using Org.BouncyCastle.Pqc.Crypto.NtruPrime;
    using Org.BouncyCastle.Security;
    using AsymmetricCipherKeyPair = Org.BouncyCastle.Crypto.AsymmetricCipherKeyPair;
    using KeyGenerationParameters = Org.BouncyCastle.Crypto.KeyGenerationParameters;
    using ECPoint = Org.BouncyCastle.Math.EC.ECPoint;

    internal partial class Ssh {
        /// <summary>
        /// Message number ranges by protocol layer. DecryptPacketAsync uses SSH_MSG_USERAUTH_MIN as
        /// the limit: only packets below it may arrive before the first keys are in place.
        /// </summary>
        public const int SSH_MSG_TRANSPORT_MIN = 1;
        public const int SSH_MSG_TRANSPORT_MAX = 49;
        public const int SSH_MSG_USERAUTH_MIN = 50;
        public const int SSH_MSG_USERAUTH_MAX = 79;
        public const int SSH_MSG_USERAUTH_PER_METHOD_MIN = 60;
        public const int SSH_MSG_CONNECTION_MIN = 80;
        public const int SSH_MSG_CONNECTION_MAX = 127;
        public const int SSH_MSG_RESERVED_MIN = 128;
        public const int SSH_MSG_RESERVED_MAX = 191;
        public const int SSH_MSG_LOCAL_MIN = 192;
        public const int SSH_MSG_LOCAL_MAX = 255;
        public const int SSH_MSG_MIN = 1;
        public const int SSH_MSG_MAX = 255;
        /// <summary>
        /// Transport-layer messages that DispatchPacketAsync handles at any time, apart from
        /// SERVICE_ACCEPT, which is awaited directly by AuthenticateUserAsync.
        /// </summary>
        public const int SSH_MSG_DISCONNECT = 1;
        public const int SSH_MSG_IGNORE = 2;
        public const int SSH_MSG_UNIMPLEMENTED = 3;
        public const int SSH_MSG_DEBUG = 4;
        public const int SSH_MSG_SERVICE_REQUEST = 5;
        public const int SSH_MSG_SERVICE_ACCEPT = 6;
        public const int SSH_MSG_EXT_INFO = 7;
        public const int SSH_MSG_KEXINIT = 20;
        public const int SSH_MSG_NEWKEYS = 21;
        /// <summary>
        /// Key exchange messages reuse the numbers 30 to 34. A 30 or 31 means DH init/reply, old
        /// group-exchange request/group, or ECDH init/reply depending on the negotiated kex, so
        /// each kex routine waits for the exact number it expects rather than going through
        /// DispatchPacketAsync.
        /// </summary>
        public const int SSH_MSG_KEXDH_INIT = 30;
        public const int SSH_MSG_KEXDH_REPLY = 31;
        public const int SSH_MSG_KEX_DH_GEX_REQUEST_OLD = 30;
        public const int SSH_MSG_KEX_DH_GEX_GROUP = 31;
        public const int SSH_MSG_KEX_DH_GEX_INIT = 32;
        public const int SSH_MSG_KEX_DH_GEX_REPLY = 33;
        public const int SSH_MSG_KEX_DH_GEX_REQUEST = 34;
        public const int SSH_MSG_KEX_ECDH_INIT = 30;
        public const int SSH_MSG_KEX_ECDH_REPLY = 31;
        public const int SSH_MSG_USERAUTH_REQUEST = 50;
        public const int SSH_MSG_USERAUTH_FAILURE = 51;
        public const int SSH_MSG_USERAUTH_SUCCESS = 52;
        public const int SSH_MSG_USERAUTH_BANNER = 53;
        /// <summary>
        /// Numbers from 60 up are specific to a method. 60 is PK_OK, PASSWD_CHANGEREQ, INFO_REQUEST
        /// or GSSAPI_RESPONSE depending on the method in progress. DispatchPacketAsync has no case
        /// for them, so each Try method waits for its own reply numbers.
        /// </summary>
        public const int SSH_MSG_USERAUTH_PK_OK = 60;
        public const int SSH_MSG_USERAUTH_PASSWD_CHANGEREQ = 60;
        public const int SSH_MSG_USERAUTH_INFO_REQUEST = 60;
        public const int SSH_MSG_USERAUTH_INFO_RESPONSE = 61;
        public const int SSH_MSG_USERAUTH_GSSAPI_RESPONSE = 60;
        public const int SSH_MSG_USERAUTH_GSSAPI_TOKEN = 61;
        public const int SSH_MSG_USERAUTH_GSSAPI_EXCHANGE_COMPLETE = 63;
        public const int SSH_MSG_USERAUTH_GSSAPI_ERROR = 64;
        public const int SSH_MSG_USERAUTH_GSSAPI_ERRTOK = 65;
        public const int SSH_MSG_USERAUTH_GSSAPI_MIC = 66;
        /// <summary>
        /// Connection-layer messages, routed by DispatchPacketAsync to the global-request and
        /// Channel* parse methods.
        /// </summary>
        public const int SSH_MSG_GLOBAL_REQUEST = 80;
        public const int SSH_MSG_REQUEST_SUCCESS = 81;
        public const int SSH_MSG_REQUEST_FAILURE = 82;
        public const int SSH_MSG_CHANNEL_OPEN = 90;
        public const int SSH_MSG_CHANNEL_OPEN_CONFIRMATION = 91;
        public const int SSH_MSG_CHANNEL_OPEN_FAILURE = 92;
        public const int SSH_MSG_CHANNEL_WINDOW_ADJUST = 93;
        public const int SSH_MSG_CHANNEL_DATA = 94;
        public const int SSH_MSG_CHANNEL_EXTENDED_DATA = 95;
        public const int SSH_MSG_CHANNEL_EOF = 96;
        public const int SSH_MSG_CHANNEL_CLOSE = 97;
        public const int SSH_MSG_CHANNEL_REQUEST = 98;
        public const int SSH_MSG_CHANNEL_SUCCESS = 99;
        public const int SSH_MSG_CHANNEL_FAILURE = 100;
        /// <summary>
        /// Disconnect reason codes. RequestDisconnectAsync sends them and ParseDisconnect turns
        /// received ones into log text.
        /// </summary>
        public const int SSH_DISCONNECT_HOST_NOT_ALLOWED_TO_CONNECT = 1;
        public const int SSH_DISCONNECT_PROTOCOL_ERROR = 2;
        public const int SSH_DISCONNECT_KEY_EXCHANGE_FAILED = 3;
        public const int SSH_DISCONNECT_HOST_AUTHENTICATION_FAILED = 4;
        /// <summary>
        /// Shares the value 4 with HOST_AUTHENTICATION_FAILED, so the switch in ParseDisconnect can
        /// list only one of the two names as a case label.
        /// </summary>
        public const int SSH_DISCONNECT_RESERVED = 4;
        public const int SSH_DISCONNECT_MAC_ERROR = 5;
        public const int SSH_DISCONNECT_COMPRESSION_ERROR = 6;
        public const int SSH_DISCONNECT_SERVICE_NOT_AVAILABLE = 7;
        public const int SSH_DISCONNECT_PROTOCOL_VERSION_NOT_SUPPORTED = 8;
        public const int SSH_DISCONNECT_HOST_KEY_NOT_VERIFIABLE = 9;
        public const int SSH_DISCONNECT_CONNECTION_LOST = 10;
        public const int SSH_DISCONNECT_BY_APPLICATION = 11;
        public const int SSH_DISCONNECT_TOO_MANY_CONNECTIONS = 12;
        public const int SSH_DISCONNECT_AUTH_CANCELLED_BY_USER = 13;
        public const int SSH_DISCONNECT_NO_MORE_AUTH_METHODS_AVAILABLE = 14;
        public const int SSH_DISCONNECT_ILLEGAL_USER_NAME = 15;
        /// <summary>
        /// Reason codes for CHANNEL_OPEN_FAILURE. ParseOpenChannelAsync sends UNKNOWN_CHANNEL_TYPE
        /// for open requests it does not recognise.
        /// </summary>
        public const int SSH_OPEN_ADMINISTRATIVELY_PROHIBITED = 1;
        public const int SSH_OPEN_CONNECT_FAILED = 2;
        public const int SSH_OPEN_UNKNOWN_CHANNEL_TYPE = 3;
        public const int SSH_OPEN_RESOURCE_SHORTAGE = 4;
        public const int SSH_EXTENDED_DATA_STDERR = 1;
        /// <summary>
        /// Becomes V_C. ConnectAsync sends it followed by CR LF, and every exchange hash includes
        /// it without the line ending, so changing it changes H and every derived key.
        /// </summary>
        public const String clientBanner = "SSH-2.0-Daldevel1.0";
        /// <summary>
        /// Also used as the method name of the first userauth request, and CreateAlgoLists rejects
        /// it as an algorithm list value.
        /// </summary>
        public const String k_none = "none";
        public const String k_ssh_userauth = "ssh-userauth";
        public const String k_ssh_connection = "ssh-connection";
        public const String k_publickey = "publickey";
        public const String k_password = "password";
        public const String k_hostbased = "hostbased";
        public const String k_keyboard_interactive = "keyboard-interactive";
        public const String k_gssapi_with_mic = "gssapi-with-mic";
        public const String k_session = "session";
        public const String k_x11 = "x11";
        public const String k_forwarded_tcpip = "forwarded-tcpip";
        public const String k_direct_tcpip = "direct-tcpip";
        public const String k_tcpip_forward = "tcpip-forward";
        public const String k_cancel_tcpip_forward = "cancel-tcpip-forward";
        public const String k_auth_agent_req_openssh_com = "auth-agent-req@openssh.com";
        public const String k_auth_agent_openssh_com = "auth-agent@openssh.com";
        public const String k_pty_req = "pty-req";
        public const String k_x11_req = "x11-req";
        public const String k_env = "env";
        public const String k_shell = "shell";
        public const String k_exec = "exec";
        public const String k_subsystem = "subsystem";
        public const String k_window_change = "window-change";
        public const String k_xon_xoff = "xon-xoff";
        public const String k_break = "break";
        public const String k_signal = "signal";
        public const String k_exit_status = "exit-status";
        public const String k_exit_signal = "exit-signal";
        public const String k_ABRT = "ABRT";
        public const String k_ALRM = "ALRM";
        public const String k_FPE = "FPE";
        public const String k_HUP = "HUP";
        public const String k_ILL = "ILL";
        public const String k_INT = "INT";
        public const String k_KILL = "KILL";
        public const String k_PIPE = "PIPE";
        public const String k_QUIT = "QUIT";
        public const String k_SEGV = "SEGV";
        public const String k_TERM = "TERM";
        public const String k_USR1 = "USR1";
        public const String k_USR2 = "USR2";

        /// <summary>
        /// Key exchange method names. Each one has a branch in KexAsync that picks the hash and the
        /// exchange routine.
        /// </summary>
        public const String k_diffie_hellman_group1_sha1 = "diffie-hellman-group1-sha1";
        public const String k_diffie_hellman_group14_sha1 = "diffie-hellman-group14-sha1";
        public const String k_diffie_hellman_group14_sha256 = "diffie-hellman-group14-sha256";
        public const String k_diffie_hellman_group16_sha512 = "diffie-hellman-group16-sha512";
        public const String k_diffie_hellman_group18_sha512 = "diffie-hellman-group18-sha512";
        public const String k_diffie_hellman_group_exchange_sha1 = "diffie-hellman-group-exchange-sha1";
        public const String k_diffie_hellman_group_exchange_sha256 = "diffie-hellman-group-exchange-sha256";
        public const String k_ecdh_sha2_nistp256 = "ecdh-sha2-nistp256";
        public const String k_ecdh_sha2_nistp384 = "ecdh-sha2-nistp384";
        public const String k_ecdh_sha2_nistp521 = "ecdh-sha2-nistp521";
        public const String k_curve25519_sha256 = "curve25519-sha256";
        public const String k_curve25519_sha256_libssh_org = "curve25519-sha256@libssh.org";
        public const String k_sntrup761x25519_sha512 = "sntrup761x25519-sha512";
        public const String k_sntrup761x25519_sha512_openssh_com = "sntrup761x25519-sha512@openssh.com";

        /// <summary>
        /// Cipher names passed to Cipher.InitWithName. Cipher.IsAuthenticated tells ParseKexInit
        /// whether the chosen cipher carries its own tag so that no MAC is needed.
        /// </summary>
        public const String k_3des_cbc = "3des-cbc";
        public const String k_aes256_cbc = "aes256-cbc";
        public const String k_aes192_cbc = "aes192-cbc";
        public const String k_aes128_cbc = "aes128-cbc";
        public const String k_blowfish_cbc = "blowfish-cbc";
        public const String k_twofish256_cbc = "twofish256-cbc";
        public const String k_twofish_cbc = "twofish-cbc";
        public const String k_twofish192_cbc = "twofish192-cbc";
        public const String k_twofish128_cbc = "twofish128-cbc";
        public const String k_serpent256_cbc = "serpent256-cbc";
        public const String k_serpent192_cbc = "serpent192-cbc";
        public const String k_serpent128_cbc = "serpent128-cbc";
        public const String k_arcfour = "arcfour";
        public const String k_idea_cbc = "idea-cbc";
        public const String k_cast128_cbc = "cast128-cbc";
        public const String k_des_cbc = "des-cbc";
        public const String k_rijndael_cbc_lysator_liu_se = "rijndael-cbc@lysator.liu.se";
        public const String k_aes128_ctr = "aes128-ctr";
        public const String k_aes192_ctr = "aes192-ctr";
        public const String k_aes256_ctr = "aes256-ctr";
        public const String k_aes128_gcm_openssh_com = "aes128-gcm@openssh.com";
        public const String k_aes256_gcm_openssh_com = "aes256-gcm@openssh.com";
        public const String k_chacha20_poly1305_openssh_com = "chacha20-poly1305@openssh.com";

        /// <summary>
        /// MAC names. The -etm variants make DecryptPacketAsync and EncryptToOutputQueueAsync leave
        /// the length field unencrypted and compute the MAC over the ciphertext instead of the
        /// plaintext.
        /// </summary>
        public const String k_hmac_sha1 = "hmac-sha1";
        public const String k_hmac_sha1_96 = "hmac-sha1-96";
        public const String k_hmac_md5 = "hmac-md5";
        public const String k_hmac_md5_96 = "hmac-md5-96";
        public const String k_hmac_sha2_256 = "hmac-sha2-256";
        public const String k_hmac_sha2_512 = "hmac-sha2-512";
        public const String k_hmac_sha1_etm_openssh_com = "hmac-sha1-etm@openssh.com";
        public const String k_hmac_sha1_96_etm_openssh_com = "hmac-sha1-96-etm@openssh.com";
        public const String k_hmac_sha2_256_etm_openssh_com = "hmac-sha2-256-etm@openssh.com";
        public const String k_hmac_sha2_512_etm_openssh_com = "hmac-sha2-512-etm@openssh.com";
        public const String k_hmac_md5_etm_openssh_com = "hmac-md5-etm@openssh.com";
        public const String k_hmac_md5_96_etm_openssh_com = "hmac-md5-96-etm@openssh.com";
        public const String k_umac_64_openssh_com = "umac-64@openssh.com";
        public const String k_umac_128_openssh_com = "umac-128@openssh.com";
        public const String k_umac_64_etm_openssh_com = "umac-64-etm@openssh.com";
        public const String k_umac_128_etm_openssh_com = "umac-128-etm@openssh.com";

        public const String k_nistp256 = "nistp256";
        public const String k_nistp384 = "nistp384";
        public const String k_nistp521 = "nistp521";

        /// <summary>
        /// Host key and signature algorithm names. BeginKexAsync compares the received key's
        /// AlgoSignatureName against the negotiated one, and RequestUserauthKeyAsync uses them as
        /// key names.
        /// </summary>
        public const String k_ssh_dss = "ssh-dss";
        public const String k_ssh_dss_cert_v01_openssh_com = "ssh-dss-cert-v01@openssh.com";
        public const String k_ssh_rsa = "ssh-rsa";
        public const String k_rsa_sha2_256= "rsa-sha2-256";
        public const String k_rsa_sha2_512= "rsa-sha2-512";
        public const String k_ssh_rsa_cert_v01_openssh_com = "ssh-rsa-cert-v01@openssh.com";
        public const String k_rsa_sha2_256_cert_v01_openssh_com = "rsa-sha2-256-cert-v01@openssh.com";
        public const String k_rsa_sha2_512_cert_v01_openssh_com = "rsa-sha2-512-cert-v01@openssh.com";
        public const String k_ecdsa_sha2_nistp256 = "ecdsa-sha2-nistp256";
        public const String k_ecdsa_sha2_nistp384 = "ecdsa-sha2-nistp384";
        public const String k_ecdsa_sha2_nistp521 = "ecdsa-sha2-nistp521";
        public const String k_ecdsa_sha2_nistp256_cert_v01_openssh_com = "ecdsa-sha2-nistp256-cert-v01@openssh.com";
        public const String k_ecdsa_sha2_nistp384_cert_v01_openssh_com = "ecdsa-sha2-nistp384-cert-v01@openssh.com";
        public const String k_ecdsa_sha2_nistp521_cert_v01_openssh_com = "ecdsa-sha2-nistp521-cert-v01@openssh.com";
        public const String k_sk_ecdsa_sha2_nistp256_openssh_com = "sk-ecdsa-sha2-nistp256@openssh.com";
        public const String k_sk_ecdsa_sha2_nistp256_cert_v01_openssh_com = "sk-ecdsa-sha2-nistp256-cert-v01@openssh.com";
        public const String k_ssh_ed25519 = "ssh-ed25519";
        public const String k_ssh_ed25519_cert_v01_openssh_com = "ssh-ed25519-cert-v01@openssh.com";
        public const String k_sk_ssh_ed25519_openssh_com = "sk-ssh-ed25519@openssh.com";
        public const String k_sk_ssh_ed25519_cert_v01_openssh_com = "sk-ssh-ed25519-cert-v01@openssh.com";
        /// <summary>
        /// The x509 names take a separate path in BeginKexAsync: the host key blob is parsed as DER
        /// and must be RSA.
        /// </summary>
        public const String k_x509v3_sign_rsa = "x509v3-sign-rsa";
        public const String k_x509v3_sign_rsa_sha256_ssh_com = "x509v3-sign-rsa-sha256@ssh.com";

        /// <summary>
        /// zlib starts compressing right after NEWKEYS. The second name is delayed until userauth
        /// success during the first exchange (see KexAsync and ParseUserauthSuccess).
        /// </summary>
        public const String k_zlib = "zlib";
        public const String k_zlib_openssh_com = "zlib@openssh.com";

        public const String k_mit_magic_cookie_1 = "MIT-MAGIC-COOKIE-1";

        /// <summary>
        /// Terminal mode opcodes for the pty request. Each is written as one byte followed by a
        /// uint32 value, and opcode 0 ends the list.
        /// </summary>
        public const int SSH_TTY_OP_END = 0;
        public const int SSH_VINTR = 1; // Interrupt character; 255 if none.  Similarly for the other characters.  Not all of these characters are supported on all systems.
        public const int SSH_VQUIT = 2; // The quit character (sends SIGQUIT signal on POSIX systems).
        public const int SSH_VERASE = 3; // Erase the character to left of the cursor.
        public const int SSH_VKILL = 4; // Kill the current input line.
        public const int SSH_VEOF = 5; // End-of-file character (sends EOF from the terminal).
        public const int SSH_VEOL = 6; // End-of-line character in addition to carriage return and/or linefeed.
        public const int SSH_VEOL2 = 7; // Additional end-of-line character.
        public const int SSH_VSTART = 8; // Continues paused output (normally control-Q).
        public const int SSH_VSTOP = 9; // Pauses output (normally control-S).
        public const int SSH_VSUSP = 10; // Suspends the current program.
        public const int SSH_VDSUSP = 11; // Another suspend character.
        public const int SSH_VREPRINT = 12; // Reprints the current input line.
        public const int SSH_VWERASE = 13; // Erases a word left of cursor.
        public const int SSH_VLNEXT = 14; // Enter the next character typed literally, even if it is a special character
        public const int SSH_VFLUSH = 15; // Character to flush output.
        public const int SSH_VSWTCH = 16; // Switch to a different shell layer.
        public const int SSH_VSTATUS = 17; // Prints system status line (load, command, pid, etc).
        public const int SSH_VDISCARD = 18; // Toggles the flushing of terminal output.
        public const int SSH_IGNPAR = 30; // The ignore parity flag.  The parameter SHOULD be 0 if this flag is FALSE, and 1 if it is TRUE.
        public const int SSH_PARMRK = 31; // Mark parity and framing errors.
        public const int SSH_INPCK = 32; // Enable checking of parity errors.
        public const int SSH_ISTRIP = 33; // Strip 8th bit off characters.
        public const int SSH_INLCR = 34; // Map NL into CR on input.
        public const int SSH_IGNCR = 35; // Ignore CR on input.
        public const int SSH_ICRNL = 36; // Map CR to NL on input.
        public const int SSH_IUCLC = 37; // Translate uppercase characters to lowercase.
        public const int SSH_IXON = 38; // Enable output flow control.
        public const int SSH_IXANY = 39; // Any char will restart after stop.
        public const int SSH_IXOFF = 40; // Enable input flow control.
        public const int SSH_IMAXBEL = 41; // Ring bell on input queue full.
        public const int SSH_IUTF8 = 42; // Assume input in UTF-8 encoding (RFC2044).
        public const int SSH_ISIG = 50; // Enable signals INTR, QUIT, SUSP, DSUSP, and HALT.
        public const int SSH_ICANON = 51; // Canonicalize input lines.
        public const int SSH_XCASE = 52; // Enable input and output of uppercase characters by preceding their lowercase equivalents with "\".
        public const int SSH_ECHO = 53; // Enable echoing.
        public const int SSH_ECHOE = 54; // Visually erase chars.
        public const int SSH_ECHOK = 55; // Kill character discards current line.
        public const int SSH_ECHONL = 56; // Echo newline even if not echoing other chars.
        public const int SSH_NOFLSH = 57; // Don't flush after interrupt.
        public const int SSH_TOSTOP = 58; // Stop background jobs from output.
        public const int SSH_IEXTEN = 59; // Enable extensions.
        public const int SSH_ECHOCTL = 60; // Echo control characters as ^(Char).
        public const int SSH_ECHOKE = 61; // Visual erase for line kill.
        public const int SSH_PENDIN = 62; // Retype pending input.
        public const int SSH_OPOST = 70; // Enable output processing.
        public const int SSH_OLCUC = 71; // Convert lowercase to uppercase.
        public const int SSH_ONLCR = 72; // Map NL to CR-NL.
        public const int SSH_OCRNL = 73; // Translate carriage return to newline (output).
        public const int SSH_ONOCR = 74; // Translate newline to carriage return-newline (output).
        public const int SSH_ONLRET = 75; // Newline performs a carriage return (output).
        public const int SSH_CS7 = 90; // Character size.
        public const int SSH_CS8 = 91; // Character size.
        public const int SSH_PARENB = 92; // Parity enable.
        public const int SSH_PARODD = 93; // Odd parity, else even.
        public const int TTY_OP_ISPEED = 128; // Specifies the input baud rate in bits per second.
        public const int TTY_OP_OSPEED = 129; // Specifies the output baud rate in bits per second.

        /// <summary>
        /// Group-exchange sizes in bits, sent as min, preferred and max. A configured minimum
        /// larger than any of them replaces that value, in both RequestGroupDhgeAsync and
        /// ParseReplyDhge.
        /// </summary>
        public const int DHGE_MIN_SIZE = 1024;
        public const int DHGE_PREFERRED_SIZE = 4096;
        public const int DHGE_MAX_SIZE = 8192;

        /// <summary>
        /// Agent protocol message numbers, constraint codes and signature flags.
        /// </summary>
        public const int SSH1_AGENTC_REQUEST_RSA_IDENTITIES = 1;
        public const int SSH1_AGENTC_RSA_CHALLENGE = 3;
        public const int SSH1_AGENTC_ADD_RSA_IDENTITY = 7;
        public const int SSH1_AGENTC_REMOVE_RSA_IDENTITY = 8;
        public const int SSH1_AGENTC_REMOVE_ALL_RSA_IDENTITIES = 9;
        public const int SSH1_AGENTC_ADD_RSA_ID_CONSTRAINED = 24;
        public const int SSH1_AGENT_RSA_IDENTITIES_ANSWER = 2;
        public const int SSH1_AGENT_RSA_RESPONSE = 4;
        public const int SSH_AGENT_OLD_SIGNATURE = 1;
        public const int SSH_AGENTC_REQUEST_IDENTITIES = 11;
        public const int SSH_AGENTC_SIGN_REQUEST = 13;
        public const int SSH_AGENTC_ADD_IDENTITY = 17;
        public const int SSH_AGENTC_REMOVE_IDENTITY = 18;
        public const int SSH_AGENTC_REMOVE_ALL_IDENTITIES = 19;
        public const int SSH_AGENTC_ADD_ID_CONSTRAINED = 25;
        public const int SSH_AGENTC_ADD_SMARTCARD_KEY = 20;
        public const int SSH_AGENTC_REMOVE_SMARTCARD_KEY = 21;
        public const int SSH_AGENTC_LOCK = 22;
        public const int SSH_AGENTC_UNLOCK = 23;
        public const int SSH_AGENTC_ADD_SMARTCARD_KEY_CONSTRAINED = 26;
        public const int SSH_AGENTC_EXTENSION = 27;
        public const int SSH_AGENT_FAILURE = 5;
        public const int SSH_AGENT_SUCCESS = 6;
        public const int SSH_AGENT_EXTENSION_FAILURE = 28;
        public const int SSH_AGENT_IDENTITIES_ANSWER = 12;
        public const int SSH_AGENT_SIGN_RESPONSE = 14;
        public const int SSH_AGENT_CONSTRAIN_LIFETIME = 1;
        public const int SSH_AGENT_CONSTRAIN_CONFIRM = 2;
        public const int SSH_AGENT_CONSTRAIN_EXTENSION = 255;
        public const int SSH_AGENT_RSA_SHA2_256 = 2;
        public const int SSH_AGENT_RSA_SHA2_512 = 4;
        public const byte SSH_SK_USER_PRESENCE_REQD = 0x01;
        public const byte SSH_SK_USER_VERIFICATION_REQD = 0x04;
        /// <summary>
        /// ParseUserauthInfoRequest throws when a server asks for more prompts than this in one
        /// info request.
        /// </summary>
        private const int SSH_INTERACTIVE_PROMPT_COUNT_MAX = 10;

        /// <summary>
        /// Bits 0 to 4 are method flags that ParseUserauthFailure ORs together from the server's
        /// list. The values from 16384 up are whole states that are assigned, not combined. They
        /// share low bits with the method flags: PROMPT 16388 is 16384 + 4, so HasFlag(INTERACTIVE)
        /// is true for it, and DENIED 16385 carries the PARTIAL bit.
        /// </summary>
        [Flags]
        private enum Userauth {
            PENDING = 0,
            PARTIAL = 1 << 0,
            PASSWORD = 1 << 1,
            INTERACTIVE = 1 << 2,
            KEY = 1 << 3,
            GSSAPI = 1 << 4,
            SUCCESS = 16384,
            DENIED = 16385,
            PASSWORD_EXPIRED = 16386,
            KEY_OK = 16387,
            PROMPT = 16388,
            BANNER = 16389,
            GSSAPI_RESPONSE = 16390,
            GSSAPI_TOKEN = 16391,
            GSSAPI_ERROR = 16392,
            GSSAPI_TOKEN_ERROR = 16393
        }

        /// <summary>
        /// Per-call state of one AuthenticateUserAsync: which methods are still worth trying, the
        /// method flags from the server's last failure reply, and the setting ids used to fetch
        /// user name, password, key and certificate from upper.
        /// </summary>
        private class Auth {
            public bool isFirstPrompt;
            /// <summary>
            /// Set when a keyboard-interactive attempt fails before any prompt was shown. It lets
            /// TryAuthMethodsAsync fall back to the password-based pseudo-interactive path on a
            /// terminal.
            /// </summary>
            public bool isInteractiveBroken;
            /// <summary>
            /// True when a password is stored under sshPasswordId or Value(67) is nonzero. It
            /// enables auto-filling prompts and stops failed attempts from clearing the stored
            /// password.
            /// </summary>
            public bool isPasswordAvailable;
            public bool isPromptRequested;
            public bool isPseudoInteractive;
            /// <summary>
            /// Cleared at the start of each TryAuthMethodsAsync pass and set whenever an empty
            /// password or response is sent. A failure then does not clear the stored password and
            /// re-arm the method.
            /// </summary>
            public bool isTryingEmptyPassword;
            /// <summary>
            /// The try flags are set during setup, and each Try method clears its own flag when it
            /// runs. TryAuthMethodsAsync therefore moves on to the next method unless a failure
            /// handler sets the flag again.
            /// </summary>
            public bool tryAuthGssapi;
            public bool tryAuthInteractive;
            public bool tryAuthKey;
            public bool tryAuthPassword;
            public Ssh.Userauth userauthFlags;

            public int sshPasswordId;
            public int sshKeyTextId;
            public int sshCertTextId;
            public int sshKeyPathId;
            public int sshKeyPasswordId;
            public int userId;

            /// <summary>
            /// The last userauth method name sent, written by the none and password request
            /// builders.
            /// </summary>
            public string currentRequest = String.Empty;
            public string user = String.Empty;

            /// <summary>
            /// Chooses which setting ids to read for this hop. Main and Proxy use fixed ids. Jump
            /// hosts pass a base id and the hop index through Helper.IndexedId, so each jump host
            /// in a chain reads its own user and credential values.
            /// </summary>
            public Auth(SshTransport type, int index) {

                switch (type) {
                    case SshTransport.Main:
                        sshPasswordId = 3;
                        sshKeyTextId = 8;
                        sshCertTextId = 58;
                        sshKeyPathId = 9;
                        sshKeyPasswordId = 10;

                        userId = 1;
                        break;

                    case SshTransport.Proxy:
                        sshPasswordId = 7;
                        sshKeyTextId = 22;
                        sshCertTextId = 59;
                        sshKeyPathId = 23;
                        sshKeyPasswordId = 24;

                        userId = 6;
                        break;

                    case SshTransport.Jump:
                        sshPasswordId = Helper.IndexedId(33, index);
                        sshKeyTextId = Helper.IndexedId(29, index);
                        sshCertTextId = Helper.IndexedId(60, index);
                        sshKeyPathId = Helper.IndexedId(30, index);
                        sshKeyPasswordId = Helper.IndexedId(31, index);

                        userId = Helper.IndexedId(32, index);
                        break;
                }
            }
        }

        /// <summary>
        /// Outgoing zlib compressor. One ZLibStream lives for the whole period that compression is
        /// on, so each packet may refer back to bytes of earlier packets, which matches a peer that
        /// inflates the whole direction as one stream.
        /// </summary>
        private class Compressor {
            private readonly WorkBuffer buffer;
            private readonly System.IO.Compression.ZLibStream stream;

            public Compressor() {
                buffer = new WorkBuffer(100);
                stream = new System.IO.Compression.ZLibStream(buffer, System.IO.Compression.CompressionLevel.Optimal);
            }

            /// <summary>
            /// Replaces everything after the 5-byte header (packet length and padding length) with
            /// its compressed form. That includes the message type byte at offset 5. Flush pushes
            /// out all compressed bytes for this packet without ending the stream.
            /// </summary>
            public void Compress(WorkBuffer original) {
                // A buffer under 5 bytes has no complete header and is left as it is.
                if (original.Size < 5)
                    return;

                // Reset
                buffer.Clear();
                // Reserves the 5 header bytes, which EncryptToOutputQueueAsync overwrites later
                // with the real length and padding length.
                buffer.SetLength(5);
                buffer.Seek(5, System.IO.SeekOrigin.Begin);

                stream.Write(original.AsSpan(5));
                stream.Flush();

                // After the swap the caller's buffer holds the compressed packet, and the old
                // uncompressed bytes become the scratch space for the next call.
                original.Swap(buffer);
            }
        }

        public enum ChannelType {
            REVERSE_FORWARDING = 1,
            X11_FORWARDING = 2,
            AGENT_FORWARDING = 3
        }

        /// <summary>
        /// Channels the server opened toward this client, queued by kind in ParseOpenChannelAsync.
        /// Nothing here answers the open request, so whoever dequeues a channel is the one to call
        /// RespondOpenConfirmationAsync or RespondOpenFailureAsync.
        /// </summary>
        public AsyncFifo<ForwardChannel> NewAgentTunnel { get; } = new AsyncFifo<ForwardChannel>();
        public AsyncFifo<ForwardChannel> NewRemoteTunnel { get; } = new AsyncFifo<ForwardChannel>();
        public AsyncFifo<ForwardChannel> NewX11Tunnel { get; } = new AsyncFifo<ForwardChannel>();

        /// <summary>
        /// Collects keys from a key file, the agent and smartcards during authentication setup.
        /// TryAuthKeyAsync offers them to the server in index order.
        /// </summary>
        private SshKeyChain keyChain;
        /// <summary>
        /// Default terminal modes as opcode/value pairs ending with a lone 0, the layout
        /// RequestTerminalAsync walks through.
        /// </summary>
        public static readonly int[] ttyModes = { SSH_VINTR, 3, SSH_VERASE, 127, SSH_IUTF8, 1, TTY_OP_ISPEED, 38400, TTY_OP_OSPEED, 38400, 0 };

        /// <summary>
        /// Incoming zlib decompressor. One Inflater is kept across packets so that back references
        /// into earlier packets resolve.
        /// </summary>
        private class Decompressor {
            private readonly Inflater inflater = new Inflater();
            private readonly WorkBuffer buffer = new WorkBuffer(100);

            public void Decompress(WorkBuffer compressed) {
                // The compressed payload length is packet_length minus padding_length minus the
                // padding-length byte. For example, packet_length 28 with 10 padding bytes gives
                // 17 compressed bytes starting at offset 5.
                int compressedSize = compressed.Span.Unpack32(0) - compressed[4] - 1;

                inflater.SetInput(compressed.ByteArray, 5, compressedSize);

                buffer.Clear();
                // Inflated bytes are placed after a 5-byte header that is rebuilt once the size is
                // known.
                int index = 5;

                // Inflates in 4000-byte chunks, growing the buffer each time. A short chunk trims
                // the unused tail, and a chunk that yields nothing ends the loop, because
                // IsFinished is only set at the end of a complete zlib stream and a per-packet
                // flush does not end it.
                while (!inflater.IsFinished) {
                    buffer.AllocSpan(index, 4000);
                    int decompressCount = inflater.Inflate(buffer.ByteArray, index, 4000);
                    index += decompressCount;

                    if (decompressCount < 4000) {
                        buffer.Delete(index);
                        if (decompressCount == 0)
                            break;
                    }
                }

                // Rebuilds the header with length = size - 4 and padding 0, so GetInputPayload
                // returns everything after the type byte. A 40-byte inflated payload gives size 45
                // and length 41.
                buffer.Span.Pack32(0, buffer.Size - 4);
                buffer[4] = 0;
                // The caller's buffer ends up with the inflated packet, and the old compressed
                // bytes become the scratch buffer for the next packet.
                compressed.Swap(buffer);
            }
        }

        /// <summary>
        /// Inputs and results of one key exchange. I_C and I_S are the KEXINIT payloads starting at
        /// the type byte. K is the shared secret already encoded as an mpint, and H is the exchange
        /// hash that the host key signs and MakeNewKey derives keys from.
        /// </summary>
        private class Kex {
            public byte[] I_C = Array.Empty<byte>();
            public byte[] I_S = Array.Empty<byte>();
            public byte[] K = Array.Empty<byte>();
            public byte[] H = Array.Empty<byte>();
            /// <summary>
            /// Replaced in KexAsync with the hash the negotiated method requires. MakeNewKey reuses
            /// the same instance for every derived key.
            /// </summary>
            public Hash Hash { get; set; } = new Sha1();
            public byte[] HostKeyBlob { get; set; } = Array.Empty<byte>();
            public byte[] SignatureBlob { get; set; } = Array.Empty<byte>();
            public string selectedCipherIn = null!;
            public string selectedCipherOut = null!;
            public string selectedCompressionOut = null!;
            public string selectedCompressionIn = null!;
            public string selectedHostKeyAlgo = null!;
            public string selectedKex = null!;
            public string selectedMacIn = null!;
            public string selectedMacOut = null!;
            public PublicKey hostKey = null!;
        }

        /// <summary>
        /// Stream over one SSH channel. The process loop queues received chunks in data, and a null
        /// entry marks EOF or close. Writes are split into CHANNEL_DATA packets no larger than the
        /// peer's max packet and held back until the peer's window can take them.
        /// </summary>
        public abstract class Channel : Stream {
            /// <summary>
            /// data carries normal channel data. errorData is only filled with extended data when
            /// the channel stops ignoring it (see SessionChannel.AllowExtendedData).
            /// </summary>
            public readonly AsyncFifo<byte[]?> data = new();
            public readonly AsyncFifo<byte[]?> errorData = new();

            /// <summary>
            /// A chunk taken from data that has not been fully copied out yet, and the offset of
            /// the next unread byte in it.
            /// </summary>
            public byte[]? pendingBytes;
            public int pendingIndex;
            /// <summary>
            /// The window adjust started by the previous read. The next ReadAsync awaits it, so
            /// adjustments sent from the reading side never overlap.
            /// </summary>
            private Task? pendingAck;
            public bool isCloseRequestSent;
            public bool isCloseRequestReceived;
            public bool isEofReceived;
            public bool isEofSent;
            public bool isExtDataIgnored;
            /// <summary>
            /// Set from Environment.TickCount64 when a close is sent, or when an open failure marks
            /// the channel closed.
            /// </summary>
            public long closeRequestSentTick;
            public int localId;
            public int localMaxPacket;
            public int localMaxWindow;
            /// <summary>
            /// Bytes the peer may still send. AddInputData lowers it and StartAckData raises it
            /// again. Both use Interlocked because the process loop and the reader run on different
            /// threads.
            /// </summary>
            public int localWindow;
            public int remoteId;
            public int remoteMaxPacket;
            /// <summary>
            /// Bytes this side may still send. It is unsigned because the peer can advertise up to
            /// 2^32 - 1, and AddRemoteWindow caps it there instead of wrapping.
            /// </summary>
            public uint remoteWindow;
            /// <summary>
            /// One entry per reply: 1 for success or open confirmation, 0 for failure. Replies
            /// arrive in the order requests were sent, so GetResult pairs them with requests in the
            /// same order.
            /// </summary>
            public readonly AsyncFifo<int> requestSuccess = new();
            /// <summary>
            /// Window increments queued by the process loop from WINDOW_ADJUST messages. Only the
            /// writer applies them to remoteWindow, so remoteWindow is never changed from two
            /// threads.
            /// </summary>
            public readonly AsyncFifo<int> remoteWindowUpdate = new();
            protected Ssh ssh;
            /// <summary>
            /// Bytes handed to readers but not yet returned to the peer with a window adjust.
            /// </summary>
            private int usedData;

            public Channel(Ssh ssh) {
                this.ssh = ssh;
            }

            public override bool CanRead => true;
            public override bool CanSeek => false;
            public override bool CanWrite => true;
            /// <summary>
            /// remoteMaxPacket stays 0 until an open confirmation or an incoming open request fills
            /// it in, so a positive value means the remote end of the channel exists.
            /// </summary>
            public bool IsRemoteConnected => remoteMaxPacket > 0;
            public override long Length => throw new NotSupportedException();

            public override long Position
            {
                get => throw new NotSupportedException();
                set => throw new NotSupportedException();
            }

            /// <summary>
            /// Batches window adjustments. For example, reads of 600 and 500 bytes send nothing
            /// after the first and one 1100-byte adjustment after the second, then the counter
            /// starts again from 0. Returns null when nothing was sent.
            /// </summary>
            public Task? StartAckData(int dataSize) {
                usedData += dataSize;
                if (usedData < 1000)
                    return null;

                int toRelease = usedData;
                usedData = 0;
                Interlocked.Add(ref localWindow, toRelease);
                return AckData(toRelease);
            }

            /// <summary>
            /// Called by the process loop for each non-empty data message. Lowering localWindow
            /// here and raising it only when the data is read keeps the window equal to the space
            /// not yet consumed.
            /// </summary>
            public void AddInputData(byte[] data) {
                this.data.Enqueue(data);
                Interlocked.Add(ref localWindow, -data.Length);
            }

            public override void Flush() {
            }

            public string GetId() {
                if (IsRemoteConnected)
                    return $"{localId}|{remoteId}";
                else
                    return $"{localId}|-";
            }

            public async Task<int> GetResult(CancellationToken cancellationToken) {
                return await requestSuccess.DequeueAsync(cancellationToken).ConfigureAwait(false);
            }

            /// <summary>
            /// True only once the queue is empty and EOF has been seen. Bytes still held in
            /// pendingBytes do not count, so a caller may see true while a partial chunk remains.
            /// </summary>
            public bool IsEof() {
                return data.Count == 0 && isEofReceived;
            }

            /// <summary>
            /// Synchronous wrapper that blocks the calling thread until ReadAsync completes.
            /// </summary>
            public override int Read(byte[] buffer, int offset, int count) {
                return ReadAsync(buffer.AsMemory(offset, count)).AsTask().GetAwaiter().GetResult();
            }

            /// <summary>
            /// Returns 0 at EOF, following the Stream convention. Otherwise it returns at least one
            /// byte, taken from the current chunk plus any chunks already queued.
            /// </summary>
            public override async ValueTask<int> ReadAsync(Memory<byte> buffer, CancellationToken cancellationToken = default(CancellationToken)) {
                if (pendingAck is { } pending) {
                    pendingAck = null;
                    await pending.ConfigureAwait(false);
                }

                // While a chunk is partly consumed, it is served together with whatever is already
                // queued, without waiting for more data.
                if (pendingBytes != null) {
                    int readCount = TryRead(buffer);
                    pendingAck = StartAckData(readCount);
                    return readCount;
                } else {
                    byte[]? newData = await data.DequeueAsync(cancellationToken).ConfigureAwait(false);
                    // The null marker put in by EOF, close, open failure or the end of the process
                    // loop. Reporting 0 tells the caller the channel has no more data.
                    if (newData == null) {
                        isEofReceived = true;
                        return 0;
                    }

                    pendingBytes = newData;
                    pendingIndex = 0;
                    int readCount = TryRead(buffer);
                    pendingAck = StartAckData(readCount);
                    return readCount;
                }
            }

            /// <summary>
            /// Sends CHANNEL_CLOSE once. It also marks EOF as sent, so later calls to
            /// WriteToSshAsync and SendEofAsync do nothing. isCloseRequestSent is also what
            /// IsAllChannelClosed and AddChannel look at.
            /// </summary>
            public async Task RequestCloseAsync() {
                if (isCloseRequestSent)
                    return;

                closeRequestSentTick = Environment.TickCount64;
                isCloseRequestSent = true;
                isEofSent = true;

                WorkBuffer output = ssh.InitOutput();
                output.WriteSshInt8(SSH_MSG_CHANNEL_CLOSE);
                output.WriteSshInt32(remoteId);

                await ssh.EncryptAsync(output).ConfigureAwait(false);
                if (ssh.upper.VerboseLevel > 1)
                    ssh.upper.LogVerbose($"Sending channel close request: {localId}|{remoteId}");
            }

            public override long Seek(long offset, SeekOrigin origin) {
                throw new NotSupportedException();
            }

            /// <summary>
            /// Sends CHANNEL_EOF at most once. Writes after it are dropped by WriteToSshAsync.
            /// </summary>
            public async Task SendEofAsync() {
                if (isEofSent)
                    return;

                isEofSent = true;

                WorkBuffer output = ssh.InitOutput();
                output.WriteSshInt8(SSH_MSG_CHANNEL_EOF);
                output.WriteSshInt32(remoteId);
                await ssh.EncryptAsync(output).ConfigureAwait(false);
                if (ssh.upper.VerboseLevel > 1)
                    ssh.upper.LogVerbose($"Sending channel EOF: {localId}|{remoteId}");
            }

            /// <summary>
            /// Marks both close directions without sending anything, which also makes the slot
            /// reusable by AddChannel.
            /// </summary>
            public void SetAsClosed() {
                isCloseRequestReceived = true;
                isCloseRequestSent = true;
            }

            public override void SetLength(long value) {
                throw new NotSupportedException();
            }

            public override void Write(byte[] buffer, int offset, int count) {
                WriteToSshAsync(buffer.AsMemory(offset, count), default(CancellationToken)).GetAwaiter().GetResult();
            }

            public override async ValueTask WriteAsync(ReadOnlyMemory<byte> buffer, CancellationToken cancellationToken = default(CancellationToken)) {
                await WriteToSshAsync(buffer, cancellationToken).ConfigureAwait(false);
            }

            /// <summary>
            /// Sends one CHANNEL_DATA packet without checking either window. Callers must keep data
            /// within remoteWindow and remoteMaxPacket, as WriteToSshAsync does.
            /// </summary>
            public async Task WritePacketAsync(ReadOnlyMemory<byte> data) {
                WorkBuffer output = ssh.InitOutput();
                output.WriteSshInt8(SSH_MSG_CHANNEL_DATA);
                output.WriteSshInt32(remoteId);
                output.WriteSshString(data.Span);

                await ssh.EncryptAsync(output).ConfigureAwait(false);
                if (ssh.upper.VerboseLevel > 3)
                    ssh.upper.LogVerbose($"Sending data request: {data.Length} {localId}|{remoteId}");
            }

            /// <summary>
            /// Silently drops data once EOF or close has been sent.
            /// </summary>
            public async Task WriteToSshAsync(ReadOnlyMemory<byte> data, CancellationToken cancellationToken) {
                if (isEofSent || isCloseRequestSent)
                    return;

                int index = 0;
                while (index < data.Length) {
                    // Cuts the data at remoteMaxPacket. For example, 50,000 bytes with a
                    // 32,768-byte max packet go out as 32,768 and then 17,232.
                    int packetSize = data.Length - index > remoteMaxPacket ? remoteMaxPacket : data.Length - index;

                    // The whole packet waits until the window can take it; it is not shrunk to
                    // fit. With remoteWindow 10,000 and a 32,768-byte packet, the loop keeps
                    // waiting for adjustments until the window reaches at least 32,768.
                    while (packetSize > remoteWindow) {
                        int update = await remoteWindowUpdate.DequeueAsync(cancellationToken).ConfigureAwait(false);
                        AddRemoteWindow(update);
                    }

                    await WritePacketAsync(data.Slice(index, packetSize)).ConfigureAwait(false);
                    index += packetSize;
                    remoteWindow -= (uint) packetSize;
                }

                // Applies adjustments that arrived while sending, without waiting, so the next
                // call starts with an up-to-date remoteWindow.
                foreach (int update in remoteWindowUpdate.DequeAll())
                    AddRemoteWindow(update);
            }

            /// <summary>
            /// Sends WINDOW_ADJUST for bytes already read. The caller has already added them to
            /// localWindow.
            /// </summary>
            private async Task AckData(int size) {
                WorkBuffer output = ssh.InitOutput();
                output.WriteSshInt8(SSH_MSG_CHANNEL_WINDOW_ADJUST);
                output.WriteSshInt32(remoteId);
                output.WriteSshInt32(size);

                await ssh.EncryptAsync(output).ConfigureAwait(false);
                if (ssh.upper.VerboseLevel > 3)
                    ssh.upper.LogVerbose($"Sending window adjust: {size} {localId}|{remoteId}");
            }

            /// <summary>
            /// Copies from pendingBytes, then keeps taking chunks that are already queued until the
            /// buffer is full or the queue is empty. For example, with a 10-byte buffer, 4 bytes
            /// left in pendingBytes and an 8-byte chunk queued, it copies 4, then 6 of the 8,
            /// leaving pendingIndex at 6 and returning 10.
            /// </summary>
            private int TryRead(Memory<byte> buffer) {
                int i = 0;

                while (true) {
                    Span<byte> sourceSpan = pendingBytes.AsSpan(pendingIndex);
                    Span<byte> destinationSpan = buffer.Span.Slice(i);

                    // The chunk is larger than the space left, so only part of it is copied and
                    // the rest stays pending.
                    if (sourceSpan.Length > destinationSpan.Length) {
                        sourceSpan.Slice(0, destinationSpan.Length).CopyTo(destinationSpan);
                        pendingIndex += destinationSpan.Length;
                        return buffer.Length;
                    } else {
                        sourceSpan.CopyTo(destinationSpan);
                        // The chunk is used up. If it exactly filled the buffer, the call ends
                        // without looking at the queue.
                        pendingBytes = null;
                        i += sourceSpan.Length;
                        if (i == buffer.Length)
                            return i;
                    }

                    // TryDequeue does not wait, so the call returns what it has as soon as the
                    // queue runs dry.
                    if (!data.TryDequeue(out byte[]? newData))
                        break;

                    // The EOF marker is taken off the queue here and recorded in isEofReceived,
                    // and the bytes already copied are returned.
                    if (newData == null) {
                        isEofReceived = true;
                        return i;
                    }

                    pendingBytes = newData;
                    pendingIndex = 0;
                }

                return i;
            }

            /// <summary>
            /// Caps the window at uint.MaxValue instead of wrapping. For example, a window of
            /// 4,294,967,000 plus 1,000 becomes 4,294,967,295.
            /// </summary>
            private void AddRemoteWindow(int increment) {
                if (increment > uint.MaxValue - remoteWindow) {
                    remoteWindow = uint.MaxValue;
                } else {
                    remoteWindow += (uint) increment;
                }
            }
        }

        /// <summary>
        /// Channel carrying forwarded TCP, X11 or agent traffic. The address fields come from the
        /// open request and are used for logging and by consumers of incoming forwards.
        /// </summary>
        public class ForwardChannel : Channel {
            public string connectedAddress;
            public int connectedPort;
            public string originatorAddress;
            public int originatorPort;

            public ForwardChannel(Ssh ssh)
                : base(ssh) {
                // Forwarded channels never keep extended data; ChannelParseExtendedDataAsync still
                // returns its window to the peer.
                isExtDataIgnored = true;
            }

            /// <summary>
            /// Opens a direct-tcpip channel announcing this side's window and max packet. The
            /// confirmation or failure later arrives as 1 or 0 in requestSuccess, and confirmation
            /// also sets remoteId and the remote limits.
            /// </summary>
            public async Task RequestOpenAsync(string address, int port, string sourceAddress, int sourcePort) {
                connectedAddress = address;
                originatorAddress = sourceAddress;
                connectedPort = port;
                originatorPort = sourcePort;

                WorkBuffer output = ssh.InitOutput();
                output.WriteSshInt8(SSH_MSG_CHANNEL_OPEN);
                output.WriteSshString(k_direct_tcpip);
                output.WriteSshInt32(localId);
                output.WriteSshInt32(localWindow);
                output.WriteSshInt32(localMaxPacket);
                output.WriteSshString(address);
                output.WriteSshInt32(port);
                output.WriteSshString(sourceAddress);
                output.WriteSshInt32(sourcePort);

                await ssh.EncryptAsync(output).ConfigureAwait(false);
                if (ssh.upper.VerboseLevel > 1)
                    ssh.upper.LogVerbose($"Sending forward channel open request: {localId}|- {address}:{port}");
            }

            public override string ToString() {
                return $"{GetId()} {originatorAddress}:{originatorPort} -> {connectedAddress}:{connectedPort}";
            }
        }

        /// <summary>
        /// Session channel for a shell, command or subsystem. It remembers the last terminal size
        /// sent so that unchanged resizes are skipped.
        /// </summary>
        public class SessionChannel : Channel {
            public int columnCount;
            public int rowCount;

            public SessionChannel(Ssh ssh)
                : base(ssh) {
                isExtDataIgnored = true;
            }

            /// <summary>
            /// Until this is called, stderr data from the peer is acknowledged but thrown away.
            /// </summary>
            public void AllowExtendedData() {
                isExtDataIgnored = false;
            }

            /// <summary>
            /// Drains every queued stderr chunk and joins them into one array. It returns an empty
            /// array when nothing is queued.
            /// </summary>
            public byte[] GetExtendedData() {
                int totalSize = 0;
                byte[][] extDataChunks = errorData.DequeAll();
                foreach (byte[] chunk in extDataChunks)
                    totalSize += chunk.Length;

                byte[] extData = new byte[totalSize];
                int offset = 0;
                foreach (byte[] chunk in extDataChunks) {
                    chunk.CopyTo(extData, offset);
                    offset += chunk.Length;
                }

                return extData;
            }

            /// <summary>
            /// Sent with want_reply 0, so no entry appears in requestSuccess for it.
            /// </summary>
            public async Task RequestAgentForwardingAsync() {
                WorkBuffer output = ssh.InitOutput();
                output.WriteSshInt8(SSH_MSG_CHANNEL_REQUEST);
                output.WriteSshInt32(remoteId);
                output.WriteSshString(k_auth_agent_req_openssh_com);
                output.WriteSshInt8(0);

                await ssh.EncryptAsync(output).ConfigureAwait(false);
                if (ssh.upper.VerboseLevel > 1)
                    ssh.upper.LogVerbose($"Sending agent forwarding request: {localId}|{remoteId}");
            }

            public async Task RequestBreakAsync(int breakDuration) {
                WorkBuffer output = ssh.InitOutput();
                output.WriteSshInt8(SSH_MSG_CHANNEL_REQUEST);
                output.WriteSshInt32(remoteId);
                output.WriteSshString(k_break);
                output.WriteSshInt8(0);
                output.WriteSshInt32(breakDuration);

                await ssh.EncryptAsync(output).ConfigureAwait(false);
                if (ssh.upper.VerboseLevel > 1)
                    ssh.upper.LogVerbose($"Sending break request: {localId}|{remoteId} duration = {breakDuration}");
            }

            /// <summary>
            /// exec, shell, subsystem, env and pty requests ask for a reply, which arrives as 1 or
            /// 0 through requestSuccess and GetResult.
            /// </summary>
            public async Task RequestCommandAsync(string command) {
                WorkBuffer output = ssh.InitOutput();
                output.WriteSshInt8(SSH_MSG_CHANNEL_REQUEST);
                output.WriteSshInt32(remoteId);
                output.WriteSshString(k_exec);
                output.WriteSshInt8(1);
                output.WriteSshString(command);

                await ssh.EncryptAsync(output).ConfigureAwait(false);
                if (ssh.upper.VerboseLevel > 1)
                    ssh.upper.LogVerbose($"Sending command request: {localId}|{remoteId} {command}");
            }

            public async Task RequestEnvAsync(string varName, string value) {
                WorkBuffer output = ssh.InitOutput();
                output.WriteSshInt8(SSH_MSG_CHANNEL_REQUEST);
                output.WriteSshInt32(remoteId);
                output.WriteSshString(k_env);
                output.WriteSshInt8(1);
                output.WriteSshString(varName);
                output.WriteSshString(value);

                await ssh.EncryptAsync(output).ConfigureAwait(false);
                if (ssh.upper.VerboseLevel > 1)
                    ssh.upper.LogVerbose($"Sending environment variable request: {varName}={value} {localId}|{remoteId}");
            }

            public async Task RequestOpenAsync() {
                WorkBuffer output = ssh.InitOutput();
                output.WriteSshInt8(SSH_MSG_CHANNEL_OPEN);
                output.WriteSshString(k_session);
                output.WriteSshInt32(localId);
                output.WriteSshInt32(localWindow);
                output.WriteSshInt32(localMaxPacket);

                await ssh.EncryptAsync(output).ConfigureAwait(false);
                if (ssh.upper.VerboseLevel > 1)
                    ssh.upper.LogVerbose($"Sending session channel open request: {localId}|-");
            }

            public async Task RequestShellAsync() {
                WorkBuffer output = ssh.InitOutput();
                output.WriteSshInt8(SSH_MSG_CHANNEL_REQUEST);
                output.WriteSshInt32(remoteId);
                output.WriteSshString(k_shell);
                output.WriteSshInt8(1);

                await ssh.EncryptAsync(output).ConfigureAwait(false);
                if (ssh.upper.VerboseLevel > 1)
                    ssh.upper.LogVerbose($"Sending shell request: {localId}|{remoteId}");
            }

            /// <summary>
            /// Maps the enum to the signal names used on the wire. Any value not listed is sent as
            /// ABRT.
            /// </summary>
            public async Task RequestSignalAsync(Signal signal) {
                String signalName = signal switch
                {
                    Signal.SIGABRT => k_ABRT,
                    Signal.SIGALRM => k_ALRM,
                    Signal.SIGFPE => k_FPE,
                    Signal.SIGHUP => k_HUP,
                    Signal.SIGILL => k_ILL,
                    Signal.SIGINT => k_INT,
                    Signal.SIGKILL => k_KILL,
                    Signal.SIGPIPE => k_PIPE,
                    Signal.SIGQUIT => k_QUIT,
                    Signal.SIGSEGV => k_SEGV,
                    Signal.SIGTERM => k_TERM,
                    Signal.SIGUSR1 => k_USR1,
                    Signal.SIGUSR2 => k_USR2,
                    _ => k_ABRT
                };

                WorkBuffer output = ssh.InitOutput();
                output.WriteSshInt8(SSH_MSG_CHANNEL_REQUEST);
                output.WriteSshInt32(remoteId);
                output.WriteSshString(k_signal);
                output.WriteSshInt8(0);
                output.WriteSshString(signalName);

                await ssh.EncryptAsync(output).ConfigureAwait(false);
                if (ssh.upper.VerboseLevel > 1)
                    ssh.upper.LogVerbose($"Sending signal request: {localId}|{remoteId} signal = {signalName}");
            }

            public async Task RequestSubsystemAsync(string subsystem) {
                WorkBuffer output = ssh.InitOutput();
                output.WriteSshInt8(SSH_MSG_CHANNEL_REQUEST);
                output.WriteSshInt32(remoteId);
                output.WriteSshString(k_subsystem);
                output.WriteSshInt8(1);
                output.WriteSshString(subsystem);

                await ssh.EncryptAsync(output).ConfigureAwait(false);
                if (ssh.upper.VerboseLevel > 1)
                    ssh.upper.LogVerbose($"Sending subsystem request: {localId}|{remoteId} {subsystem}");
            }

            /// <summary>
            /// Sizes below 20 columns or 5 rows are raised to those minimums before sending. The
            /// pixel sizes are always sent as 0.
            /// </summary>
            public async Task RequestTerminalAsync(string terminalType, int columnCount, int rowCount, int[] ttyModes) {
                if (columnCount < 20)
                    columnCount = 20;

                if (rowCount < 5)
                    rowCount = 5;

                WorkBuffer output = ssh.InitOutput();
                output.WriteSshInt8(SSH_MSG_CHANNEL_REQUEST);
                output.WriteSshInt32(remoteId);
                output.WriteSshString(k_pty_req);
                output.WriteSshInt8(1);
                output.WriteSshString(terminalType);
                output.WriteSshInt32(columnCount);
                output.WriteSshInt32(rowCount);
                output.WriteSshInt32(0); // width in pixels
                output.WriteSshInt32(0); // height in pixels

                // The modes are written as one SSH string whose length prefix CompleteString fills
                // in after the pairs are written.
                int stringPosition = output.StartString();
                // Data is SSH_TTY_OP_NAME <byte> SSH_TTY_OP_DATA <uint32>
                // Terminate with zero
                for (int i = 0; i < ttyModes.Length; i++) {
                    output.WriteSshInt8((byte) ttyModes[i]);
                    if (ttyModes[i] == 0)
                        break;
                    i++;
                    output.WriteSshInt32(ttyModes[i]);
                }

                output.CompleteString(stringPosition);
                await ssh.EncryptAsync(output).ConfigureAwait(false);
                if (ssh.upper.VerboseLevel > 1)
                    ssh.upper.LogVerbose($"Sending pty request: {localId}|{remoteId} {terminalType}, {columnCount}x{rowCount}");
            }

            /// <summary>
            /// The single-connection flag is false, so the server may open several X11 channels
            /// under this request.
            /// </summary>
            public async Task RequestX11Async(string protocol, string cookie, int screenNumber) {
                WorkBuffer output = ssh.InitOutput();
                output.WriteSshInt8(SSH_MSG_CHANNEL_REQUEST);
                output.WriteSshInt32(remoteId);
                output.WriteSshString(k_x11_req);
                output.WriteSshInt8(1);
                output.WriteSshInt8(0); // single connection false
                output.WriteSshString(protocol);
                output.WriteSshString(cookie);
                output.WriteSshInt32(screenNumber);

                await ssh.EncryptAsync(output).ConfigureAwait(false);
                if (ssh.upper.VerboseLevel > 1)
                    ssh.upper.LogVerbose($"Sending X11 forwarding request: {protocol} ({cookie.Length} auth bytes) {localId}|{remoteId}");
            }

            /// <summary>
            /// Clamps to the same minimums as RequestTerminalAsync, then sends window-change
            /// without asking for a reply.
            /// </summary>
            public async Task ResizeTerminalAsync(int columnCount, int rowCount) {
                if (columnCount < 20)
                    columnCount = 20;

                if (rowCount < 5)
                    rowCount = 5;

                // Compared after clamping, so repeated small sizes that clamp to the stored size
                // send nothing.
                if (columnCount == this.columnCount && rowCount == this.rowCount)
                    return;

                this.columnCount = columnCount;
                this.rowCount = rowCount;

                WorkBuffer output = ssh.InitOutput();
                output.WriteSshInt8(SSH_MSG_CHANNEL_REQUEST);
                output.WriteSshInt32(remoteId);
                output.WriteSshString(k_window_change);
                output.WriteSshInt8(0);
                output.WriteSshInt32(this.columnCount);
                output.WriteSshInt32(this.rowCount);
                output.WriteSshInt32(0); // width in pixels
                output.WriteSshInt32(0); // height in pixels

                await ssh.EncryptAsync(output).ConfigureAwait(false);
                if (ssh.upper.VerboseLevel > 2)
                    ssh.upper.LogVerbose($"Sending pty size change: {localId}|{remoteId} width = {columnCount} height = {rowCount}");
            }
        }

        /// <summary>
        /// 1 for REQUEST_SUCCESS and 0 for REQUEST_FAILURE, in arrival order. Replies to global
        /// requests come back in the order those requests were sent.
        /// </summary>
        public readonly AsyncFifo<int> globalRequestSuccess = new();

        /// <summary>
        /// Returns the first algorithm in the client's list that the server also lists, so the
        /// client's order decides. isServer says which of the two lists is the client's. For
        /// example, as a client with own "a,b" and peer "b,a", the result is "a". Returns null when
        /// no name matches.
        /// </summary>
        public static string? SelectAlgo(string ownList, string peerList, bool isServer) {
            if (ownList == null)
                ownList = String.Empty;

            string[] clientAlgos = (isServer ? peerList : ownList).Split(',');
            string[] serverAlgos = (isServer ? ownList : peerList).Split(',');

            foreach (string clientAlgo in clientAlgos) {
                foreach (string serverAlgo in serverAlgos) {
                    if (String.CompareOrdinal(clientAlgo, serverAlgo) == 0)
                        return clientAlgo;
                }
            }

            return null;
        }

        /// <summary>
        /// True when the peer's kex list carries one of the server-side strict key exchange
        /// markers. \b limits the match to whole list entries.
        /// </summary>
        public static bool IsStrict(string kexList) {
            return Regex.Match(kexList, @"\b(?:kex-strict-s-v00@openssh\.com|kex-strict-s)\b").Success;
        }

        /// <summary>
        /// Defaults that CreateAlgoLists replaces at the start of each key exchange.
        /// </summary>
        private string cipherList = k_aes128_cbc;
        private string compressionList = k_none;
        private string hostKeyList = k_ssh_rsa;
        private string kexList = k_diffie_hellman_group14_sha256;
        private string macList = k_hmac_sha2_256;

        /// <summary>
        /// Reads the lists again at every key exchange, so changed settings apply to a rekey.
        /// Setting ids 46, 45, 44 and 47 hold the cipher, host key, kex and MAC lists, as the
        /// exception texts show. An empty or "none" list throws.
        /// </summary>
        private void CreateAlgoLists() {
            string? algos = upper.String(46);
            if (String.IsNullOrEmpty(algos) || String.CompareOrdinal(algos, k_none) == 0)
                throw new ArgumentException("Empty cipher algo list");
            cipherList = algos;

            algos = upper.String(45);
            if (String.IsNullOrEmpty(algos) || String.CompareOrdinal(algos, k_none) == 0)
                throw new ArgumentException("Empty host key algo list");
            hostKeyList = algos;

            algos = upper.String(44);
            if (String.IsNullOrEmpty(algos) || String.CompareOrdinal(algos, k_none) == 0)
                throw new ArgumentException("Empty kex algo list");
            // Adds ext-info-c so the server may send EXT_INFO. The client-side strict markers are
            // added only in the first exchange, which is the one where strict mode is decided.
            kexList = algos + ",ext-info-c" + (isInitialKex ? ",kex-strict-c-v00@openssh.com,kex-strict-c" : String.Empty);

            algos = upper.String(47);
            if (String.IsNullOrEmpty(algos) || String.CompareOrdinal(algos, k_none) == 0)
                throw new ArgumentException("Empty mac algo list");
            macList = algos;

            // Both orders offer all three options. A positive Value(65) puts the zlib variants
            // first so that SelectAlgo picks compression, and otherwise none wins.
            compressionList = upper.Value(65) > 0 ? "zlib@openssh.com,zlib,none" : "none,zlib@openssh.com,zlib";
        }

        /// <summary>
        /// Default-constructed cipher and MAC objects are used until ApplyNewKeysOut and
        /// ApplyNewKeysIn install the negotiated ones. The compressor and decompressor stay null
        /// while compression is off.
        /// </summary>
        private Cipher cipherIn = new Cipher();
        private Cipher cipherOut = new Cipher();
        private Compressor? compressionOut;
        private Decompressor? compressionIn;
        /// <summary>
        /// Slot i holds the channel whose local id is i. Slots are reused by AddChannel, and code
        /// that changes the list locks on it.
        /// </summary>
        private readonly List<Channel> channels = new List<Channel>();
        private string host;
        /// <summary>
        /// input holds the decrypted packet being processed, rawInput the bytes as read, and
        /// rawOutput the encrypted packet being written. rawOutput is shared by every sender, which
        /// is one reason sending is serialized.
        /// </summary>
        private readonly WorkBuffer input = new WorkBuffer(100);
        private readonly WorkBuffer rawInput = new WorkBuffer(100);
        private readonly WorkBuffer rawOutput = new WorkBuffer(100);
        private ulong incomingPacketCount;
        /// <summary>
        /// The sequence number of the packet now in input, saved before sequenceIn is incremented
        /// so that an UNIMPLEMENTED reply can name it.
        /// </summary>
        private uint inputSequenceNumber;
        /// <summary>
        /// Set during the first exchange when the delayed zlib variant is chosen, and cleared by
        /// ParseUserauthSuccess when compression actually starts.
        /// </summary>
        private bool isCompressionDelayedIn;
        private bool isCompressionDelayedOut;
        private bool isCompressionIn;
        private bool isCompressionOut;
        private bool isInitialKex = true;
        /// <summary>
        /// False until the first exchange completes. Until then DecryptPacketAsync refuses userauth
        /// and connection messages.
        /// </summary>
        private bool isKeysNegociated;
        /// <summary>
        /// Set when the host key was found in known hosts or the user chose to remember it.
        /// DoHostkeys only updates known hosts when this is set.
        /// </summary>
        private bool isRememberServer;
        private bool isServer;
        private bool isStrictKex;
        /// <summary>
        /// kexMutex is held for a whole key exchange started by the peer or by the rekey check, and
        /// EncryptAsync also takes it, so no application packet is sent with keys in the middle of
        /// changing. mutex orders application senders among themselves.
        /// </summary>
        private readonly SemaphoreSlim kexMutex = new SemaphoreSlim(1);
        private long lastActivityTick;
        private Hmac macIn = new Hmac();
        private Hmac macOut = new Hmac();
        private readonly SemaphoreSlim mutex = new SemaphoreSlim(1);
        private ulong outgoingPacketCount;
        private readonly WorkBufferPool outputBuffers = new WorkBufferPool();
        /// <summary>
        /// Counts exchanges that started but have not finished; LogStatistics reports it when
        /// nonzero.
        /// </summary>
        private int pendingKex;
        private readonly int port;
        private Task? processLoopTask;
        private int rekeyCount;
        /// <summary>
        /// The RSA signature hash the server advertised in server-sig-algs, either 512 or 256. It
        /// stays null if neither was advertised, and then RSA user keys keep their own default.
        /// </summary>
        private string rsaPublicAlgo;
        /// <summary>
        /// Packet counters fed to the MAC and AEAD computations. They wrap at 2^32, and a strict
        /// exchange resets them to 0 after NEWKEYS.
        /// </summary>
        private uint sequenceIn;
        private uint sequenceOut;
        /// <summary>
        /// Encrypted bytes moved since the last key change in each direction. ApplyNewKeysIn and
        /// ApplyNewKeysOut reset them, and ProcessLoopAsync rekeys once either passes 2^31.
        /// </summary>
        private uint sinceRekeyReceived;
        private uint sinceRekeySent;
        private readonly Stream stream;
        private ulong totalReceived;
        private ulong totalSent;
        private readonly Upper upper;
        /// <summary>
        /// Receives the MAC computed locally for comparison with the received one, so MACs longer
        /// than 256 bytes cannot be checked.
        /// </summary>
        private readonly byte[] verificationBuffer = new byte[256];
        private byte[] V_C = Encoding.UTF8.GetBytes(clientBanner);
        private byte[] V_S = Array.Empty<byte>();
        /// <summary>
        /// H of the first exchange. It is set only while still empty and stays the same across
        /// rekeys, because key derivation, user key signatures, the GSSAPI MIC and host key proofs
        /// all include it.
        /// </summary>
        private byte[] sessionId = Array.Empty<byte>();

        /// <summary>
        /// Creating the object does no I/O. ConnectAsync starts the exchange.
        /// </summary>
        public Ssh(string host, int port, Stream stream, Upper upper, bool isServer = false) {
            this.host = host;
            this.port = port;
            this.stream = stream;
            this.upper = upper;
            this.isServer = isServer;

            keyChain = new SshKeyChain(upper);
        }

        /// <summary>
        /// Requests the userauth service, sets up candidate methods, asks for the user name, and
        /// sends a "none" request that either succeeds at once or returns the server's method list.
        /// It then calls TryAuthMethodsAsync until a method sets SUCCESS. A run with nothing left
        /// to try throws from TryAuthMethodsAsync.
        /// </summary>
        public async Task AuthenticateUserAsync(SshTransport type = SshTransport.Main, int index = 0) {
            await RequestUserauthAsync().ConfigureAwait(false);
            await DecryptPacketAsync(SSH_MSG_SERVICE_ACCEPT).ConfigureAwait(false);
            ParseServiceAccept();

            Auth auth = new Auth(type, index);

            await SetupAuthenticationAsync(auth).ConfigureAwait(false);

            // Eventually need to request the username
            auth.user = await upper.InteractiveStringAsync(auth.userId, "User: ", Interactive.Type.ECHO_ON, host).ConfigureAwait(false) ?? throw new OperationCanceledException();

            await RequestUserauthNoneAsync(auth).ConfigureAwait(false);
            int responseType = await DecryptPacketAsync(new int[] {SSH_MSG_USERAUTH_SUCCESS, SSH_MSG_USERAUTH_FAILURE}).ConfigureAwait(false);
            if (responseType == SSH_MSG_USERAUTH_SUCCESS) {
                ParseUserauthSuccess();
                upper.LogMessage("User accepted by server without authentication");
                return;
            }

            // Records which methods the server accepts, and TryAuthMethodsAsync chooses from these
            // flags.
            ParseUserauthFailure(auth);
            do {
                await TryAuthMethodsAsync(auth).ConfigureAwait(false);
            } while (auth.userauthFlags != Ssh.Userauth.SUCCESS);
        }

        public SshKeyChain KeyChain => keyChain;

        /// <summary>
        /// Answers a keyboard-interactive prompt with the value upper returns for the password id.
        /// An empty result sends an empty response and marks the empty-password attempt, which
        /// stops a failure from triggering another prompt.
        /// </summary>
        private async Task AutoFillAsync(Auth auth, SshInteractive interactive) {
            string? result = await upper.InteractiveStringAsync(auth.sshPasswordId, "Password:", Interactive.Type.ECHO_OFF, host).ConfigureAwait(false);
            if (String.IsNullOrEmpty(result)) {
                auth.isTryingEmptyPassword = true;
                interactive.responses.Add(String.Empty);
            } else {
                interactive.responses.Add(result);
            }
        }

        /// <summary>
        /// Adds agent keys when Value(13) is nonzero. Agent errors are logged and the agent is
        /// skipped, so authentication goes on with other methods.
        /// </summary>
        private async Task CheckAgentAsync(Auth auth) {
            if (upper.Value(13) != 0) {
                try {
                    if (await keyChain.AddAgentAsync().ConfigureAwait(false) > 0)
                        auth.tryAuthKey = true;
                } catch (Exception ex) {
                    upper.LogMessage($"Error getting keys from agent: {ex.Message}");
                    upper.LogMessage("Agent will be ignored");
                }
            }
        }

        /// <summary>
        /// Value(44) nonzero turns on the GSSAPI attempt. It runs first when the server offers it.
        /// </summary>
        private void CheckGssapi(Auth auth) {
            if (upper.Value(44) != 0) {
                if (upper.VerboseLevel > 0)
                    upper.LogVerbose("Using GSSAPI authentication");
                auth.tryAuthGssapi = true;
            }
        }

        /// <summary>
        /// Loads a private key from inline text or from a file path, decrypts it when needed,
        /// attaches a matching certificate if one is found, and adds it to the key chain.
        /// tryAuthKey ends up true whenever the chain holds any key, including agent or smartcard
        /// keys added before.
        /// </summary>
        private async Task CheckKeyAsync(Auth auth) {
            string? keyPath = null;
            string? keyText = upper.String(auth.sshKeyTextId);

            // Inline key text wins over the path. keyPath stays null in that case, which later
            // decides where a certificate is looked for.
            if (String.IsNullOrEmpty(keyText)) {
                keyPath = upper.String(auth.sshKeyPathId);
                if (!String.IsNullOrEmpty(keyPath)) {
                    keyText = File.ReadAllText(keyPath);
                    if (upper.VerboseLevel > 0)
                        upper.LogVerbose($"Successfuly loaded key: {keyPath}");
                }
            } else if (upper.VerboseLevel > 0) {
                upper.LogVerbose("Using provided key data");
            }

            if (!String.IsNullOrEmpty(keyText)) {
                PublicKey privKey = PublicKey.ParsePrivate(keyText, null, upper);

                // ParsePrivate without a password returning null is taken to mean the key is
                // encrypted.
                if (privKey == null) {
                    // The key is passphrase protected
                    if (upper.VerboseLevel > 0)
                        upper.LogVerbose("   the key is passphrase protected");
                    string? password = upper.String(auth.sshKeyPasswordId);
                    // With no stored key password, the user gets up to three prompts. Cancelling a
                    // prompt aborts the whole authentication, and three wrong passwords leave
                    // privKey null.
                    if (password == null) {
                        for (int tryCount = 0; tryCount < 3; tryCount++) {
                            password = await upper.InteractiveStringAsync(auth.sshKeyPasswordId, "Key password:", Interactive.Type.ECHO_OFF, String.Empty).ConfigureAwait(false);
                            if (password == null)
                                throw new OperationCanceledException();

                            privKey = PublicKey.ParsePrivate(keyText, password, upper);
                            if (privKey != null)
                                break;
                        }
                    } else if (password.Length > 0) {
                        privKey = PublicKey.ParsePrivate(keyText, password, upper);
                    } else {
                        upper.LogMessage("Empty key password provided");
                    }
                }

                if (privKey == null) {
                    upper.LogMessage("Unable to use the key");
                } else {
                    string? certText = null;

                    // A key loaded from a file looks for a certificate next to it, for example
                    // "id_key" is paired with "id_key-cert.pub". Inline key text instead takes
                    // certificate text from the matching setting.
                    if (keyPath != null) {
                        string certPath = keyPath + "-cert.pub";
                        if (File.Exists(certPath)) {
                            certText = File.ReadAllText(certPath);
                            if (upper.VerboseLevel > 0)
                                upper.LogVerbose("Found a matching SSH certificate");
                        }
                    } else {
                        certText = upper.String(auth.sshCertTextId);
                        if ((certText != null) && (upper.VerboseLevel > 0))
                            upper.LogVerbose("Using provided SSH certificate");
                    }

                    // The certificate is combined with the private key, so the key chain holds one
                    // entry that signs with the certified key type.
                    if (certText != null) {
                        Certificate cert = Certificate.FromCertText(certText, privKey, upper);
                        privKey = PublicKey.From(privKey, cert);
                    }

                    keyChain.AddLocal(privKey);
                }
            }

            if (keyChain.Count > 0)
                auth.tryAuthKey = true;
        }

        /// <summary>
        /// An explicit provider path from String(66) wins. Otherwise Value(57) turns on loading
        /// every provider in the newline-separated list from String(54). Errors in that list are
        /// logged and smartcards are skipped.
        /// </summary>
        private void CheckSmartcard(Auth auth) {
            string? providerPath = upper.String(66);
            if (providerPath != null) {
                keyChain.AddSmartcardKey(providerPath);
                auth.tryAuthKey = true;
            } else if (upper.Value(57) != 0) {
                if (upper.VerboseLevel > 0) {
                    upper.LogVerbose("Trying smartcard authentication");
                }

                string? providers = upper.String(54);
                if (providers != null) {
                    try {
                        // Blank lines are dropped, so a trailing newline does not produce an empty
                        // provider path.
                        string[] providerPaths = providers.Split('\n', StringSplitOptions.RemoveEmptyEntries);
                        keyChain.AddSmartcard(providerPaths);
                        auth.tryAuthKey = true;
                    } catch (Exception ex) {
                        upper.LogMessage($"Error getting keys from smartcard: {ex.Message}");
                        upper.LogMessage("Smartcard will be ignored");
                    }
                } else {
                    upper.LogMessage("Failed to get a smartcard provider list");
                }
            }
        }

        /// <summary>
        /// Shows one server prompt through upper with the name, banner and instruction, hiding the
        /// answer when the server asked for no echo. Cancelling throws OperationCanceledException.
        /// </summary>
        private async Task InteractiveFillAsync(Auth auth, SshInteractive sshInteractive, int promptIndex) {
            Interactive interactive = new() {
                Host = host,
                Name = sshInteractive.name,
                Banner = sshInteractive.banner,
                Instruction = sshInteractive.instruction,
                Prompt = sshInteractive.prompts[promptIndex].Item1,
                IsHideResponse = !sshInteractive.prompts[promptIndex].Item2,
                IsAuthOnTerminal = upper.IsAuthOnTerminal
            };

            await upper.InteractiveAsync(interactive).ConfigureAwait(false);
            if (interactive.IsCancel)
                throw new OperationCanceledException();

            // An empty answer from the interactive dialog is asked again through the simple string
            // prompt with id 0. If that is empty too, an empty response is sent and marked as an
            // empty-password attempt.
            if (interactive.ResponseLength == 0) {
                string? isEmpty = await upper.InteractiveStringAsync(0, interactive.localizedPrompt ?? interactive.Prompt, interactive.IsHideResponse ? Interactive.Type.ECHO_OFF : Interactive.Type.ECHO_ON, host).ConfigureAwait(false);
                if (String.IsNullOrEmpty(isEmpty))
                    auth.isTryingEmptyPassword = true;

                sshInteractive.responses.Add(isEmpty ?? String.Empty);
            } else {
                sshInteractive.responses.Add(interactive.Response);
            }
        }

        /// <summary>
        /// Collects candidate methods in order: GSSAPI, key file, agent, smartcard.
        /// Keyboard-interactive and password are always armed. isPasswordAvailable records whether
        /// a password can be supplied without asking.
        /// </summary>
        private async Task SetupAuthenticationAsync(Auth auth) {
            CheckGssapi(auth);
            await CheckKeyAsync(auth).ConfigureAwait(false);
            await CheckAgentAsync(auth).ConfigureAwait(false);
            CheckSmartcard(auth);

            // tryAuthKey can be set by a source that added nothing usable, so it is cleared when
            // the chain is empty.
            if (auth.tryAuthKey && (keyChain.Count <= 0)) {
                upper.LogMessage("No suitable key found for authentication");
                auth.tryAuthKey = false;
            }

            auth.tryAuthInteractive = true;
            auth.isFirstPrompt = true;

            auth.tryAuthPassword = true;
            if (!String.IsNullOrEmpty(upper.String(auth.sshPasswordId)))
                auth.isPasswordAvailable = true;
            if (upper.Value(67) != 0)
                auth.isPasswordAvailable = true;
        }

        /// <summary>
        /// Runs the GSSAPI exchange: request with mechanism OIDs, server response, token loop, then
        /// MIC. It clears tryAuthGssapi first, so any failure moves on to other methods. A final
        /// failure without partial success throws AuthenticationException.
        /// </summary>
        private async Task TryAuthGssapiAsync(Auth auth) {
            if (upper.VerboseLevel > 0)
                upper.LogVerbose("Starting GSSAPI authentication");

            auth.tryAuthGssapi = false;

            // Get hostname FQDN. GSS initialization needs it.
            String gssHost;
            // A configured real host name is used as is. Otherwise the name from String(2) is
            // resolved to its canonical name, falling back to the name itself when resolution
            // fails.
            string? realHost = upper.String(43);
            if (realHost != null) {
                gssHost = realHost;
            } else {
                string? host = upper.String(2);
                if (String.IsNullOrEmpty(host))
                    throw new ArgumentException("No host provided");

                try {
                    IPHostEntry hostEntry = await Dns.GetHostEntryAsync(host).ConfigureAwait(false);
                    gssHost = hostEntry.HostName;
                } catch (Exception ex) {
                    upper.LogMessage($"Could not resolve FQDN for IP {ex.Message}");
                    upper.LogMessage("Falling back to provided host name — Kerberos authentication may fail");
                    gssHost = host;
                }
            }

            Gssapi? gssapi = null;

            try {
                // The MIT library is tried first, with SSPI as the Windows fallback. When neither
                // is available the method returns quietly, and because tryAuthGssapi is already
                // false the next pass tries other methods.
                gssapi = GssapiMit.GetInstance(upper, gssHost);

                if (OperatingSystem.IsWindows() && gssapi == null) {
                    gssapi = new GssapiSspi(upper, gssHost);
                    if (upper.VerboseLevel > 1)
                        upper.LogVerbose("Using SSPI");
                }

                if (gssapi == null)
                    return;

                gssapi.SetupMechanisms();

                await RequestUserauthGssapiAsync(auth.user, gssapi).ConfigureAwait(false);
                int responseCode = await DecryptPacketAsync(new int[] {SSH_MSG_USERAUTH_GSSAPI_RESPONSE, SSH_MSG_USERAUTH_FAILURE}).ConfigureAwait(false);
                if (GetInputType() == SSH_MSG_USERAUTH_FAILURE) {
                    ParseUserauthFailure(auth);
                    upper.LogMessage("GSSAPI authentication failed");
                    return;
                }

                ParseUserauthGssapiResponse(auth, gssapi);
                // Keeps exchanging tokens while ProcessToken leaves an output token to send. A
                // FAILURE at any step records the method list and returns.
                do {
                    await RequestGssapiTokenAsync(gssapi).ConfigureAwait(false);
                    responseCode = await DecryptPacketAsync(new int[] {SSH_MSG_USERAUTH_GSSAPI_TOKEN, SSH_MSG_USERAUTH_FAILURE}).ConfigureAwait(false);
                    if (GetInputType() == SSH_MSG_USERAUTH_FAILURE) {
                        ParseUserauthFailure(auth);
                        upper.LogMessage("GSSAPI authentication failed");
                        return;
                    }
                } while (ParseUserauthGssapiToken(gssapi));

                // The MIC covers the session id and the request fields (see
                // RequestGssapiMicAsync). The server answers with SUCCESS or FAILURE.
                await RequestGssapiMicAsync(auth, gssapi).ConfigureAwait(false);
                responseCode = await DecryptPacketAsync(new int[] {SSH_MSG_USERAUTH_SUCCESS, SSH_MSG_USERAUTH_FAILURE}).ConfigureAwait(false);
                if (GetInputType() == SSH_MSG_USERAUTH_SUCCESS) {
                    if (upper.VerboseLevel > 0)
                        upper.LogVerbose("User authenticated successfuly using GSSAPI");
                    auth.userauthFlags = Userauth.SUCCESS;
                    return;
                }
            } finally {
                // Runs on every path, including the early returns, so the GSSAPI context is always
                // closed.
                gssapi?.Close();
            }

            // Reached only when the server rejected the MIC step.
            ParseUserauthFailure(auth);
            if (auth.userauthFlags.HasFlag(Userauth.PARTIAL)) {
                if (upper.VerboseLevel > 0)
                    upper.LogVerbose("User authenticated partially using GSSAPI");
            } else {
                throw new AuthenticationException("GSSAPI authentication failed");
            }
        }

        /// <summary>
        /// Runs one keyboard-interactive round trip: request, then answer info requests until
        /// SUCCESS or FAILURE. On FAILURE it decides whether the method may run again or is marked
        /// broken.
        /// </summary>
        private async Task TryAuthInteractiveAsync(Auth auth) {
            if (upper.VerboseLevel > 0)
                upper.LogVerbose("Starting interactive authentication");
            auth.isPromptRequested = false;

            await RequestUserauthInteractiveAsync(auth.user, null).ConfigureAwait(false);
            // Cleared right after sending, so a failure leaves the method off unless the handling
            // below turns it on again.
            auth.tryAuthInteractive = false;

            int responseCode;
            while (true) {
                responseCode = await DecryptPacketAsync(new int[] {SSH_MSG_USERAUTH_FAILURE, SSH_MSG_USERAUTH_SUCCESS, SSH_MSG_USERAUTH_INFO_REQUEST}).ConfigureAwait(false);

                if (responseCode == SSH_MSG_USERAUTH_SUCCESS) {
                    ParseUserauthSuccess();
                    if (upper.VerboseLevel > 0)
                        upper.LogVerbose("User authenticated successfuly using interactive method");
                    auth.userauthFlags = Userauth.SUCCESS;
                    return;
                }

                if (responseCode == SSH_MSG_USERAUTH_FAILURE) {
                    ParseUserauthFailure(auth);
                    // Partial success means another method is also required, so interactive is
                    // armed again in case the server asks for it next.
                    if (auth.userauthFlags.HasFlag(Userauth.PARTIAL)) {
                        if (upper.VerboseLevel > 0)
                            upper.LogVerbose("User authenticated partially using interactive method");
                        auth.tryAuthInteractive = true;
                    } else {
                        // After prompts were shown, a failure with a typed (not stored, not empty)
                        // password clears the stored value and arms the method again so the user
                        // is asked again. A failure before any prompt marks the method broken,
                        // which opens the pseudo-interactive password path.
                        if (auth.isPromptRequested) {
                            if (!auth.isPasswordAvailable && !auth.isTryingEmptyPassword) {
                                upper.ResetString(auth.sshPasswordId);
                                auth.tryAuthInteractive = true;
                            }
                        } else {
                            auth.isInteractiveBroken = true;
                        }
                    }

                    return;
                }

                SshInteractive interactive;
                ParseUserauthInfoRequest(auth, out interactive);

                // The configured expected password prompt, trimmed. When set, only prompts
                // matching it after trimming are auto-filled with the password.
                string? expectedPasswordPrompt = upper.String(37);
                expectedPasswordPrompt = String.IsNullOrEmpty(expectedPasswordPrompt) ? null : expectedPasswordPrompt.Trim();

                // On terminal authentication the server's name and instruction are shown as
                // banners before the prompts.
                if (upper.IsAuthOnTerminal) {
                    if (!String.IsNullOrEmpty(interactive.name))
                        upper.Banner(interactive.name, host);

                    if (!String.IsNullOrEmpty(interactive.instruction))
                        upper.Banner(interactive.instruction, host);
                }

                // Prompt in the received order
                for (int i = 0; i < interactive.prompts.Count; i++) {
                    auth.isPromptRequested = true;

                    String currentPrompt = interactive.prompts[i].Item1;
                    // With a known password and no expected prompt, only the very first prompt of
                    // the whole attempt is auto-filled, because isFirstPrompt is cleared after any
                    // prompt and never set again by this method.
                    if (auth.isPasswordAvailable) {
                        if (expectedPasswordPrompt != null) {
                            if (currentPrompt.Trim() == expectedPasswordPrompt)
                                await AutoFillAsync(auth, interactive).ConfigureAwait(false);
                            else
                                await InteractiveFillAsync(auth, interactive, i).ConfigureAwait(false);
                        } else {
                            if (auth.isFirstPrompt)
                                await AutoFillAsync(auth, interactive).ConfigureAwait(false);
                            else
                                await InteractiveFillAsync(auth, interactive, i).ConfigureAwait(false);
                        }
                    } else {
                        await InteractiveFillAsync(auth, interactive, i).ConfigureAwait(false);
                    }

                    auth.isFirstPrompt = false;
                }

                // Sends all answers, then the loop waits for the server's next step, which may be
                // another info request.
                await RespondUserauthInteractiveAsync(interactive).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// For each key, first asks whether the server accepts it (no signature), and only then
        /// sends a signed request. The first SUCCESS ends the method. A partial success returns
        /// with the new method flags. Keys the server refuses are logged and skipped.
        /// </summary>
        private async Task TryAuthKeyAsync(Auth auth) {
            if (upper.VerboseLevel > 0)
                upper.LogVerbose("Starting public key authentication");

            // Cleared before the loop, so after all keys fail TryAuthMethodsAsync moves on to
            // other methods.
            auth.tryAuthKey = false;

            for (int index = 0; index < keyChain.Count; index++) {
                PublicKey key = keyChain.GetKey(index);
                // The query without a signature costs no signing operation, which matters for
                // agent and smartcard keys.
                await RequestUserauthKeyAsync(auth.user, key, false).ConfigureAwait(false);
                int responseType = await DecryptPacketAsync(new int[] {SSH_MSG_USERAUTH_PK_OK, SSH_MSG_USERAUTH_FAILURE}).ConfigureAwait(false);

                if (GetInputType() == SSH_MSG_USERAUTH_PK_OK) {
                    if (upper.VerboseLevel > 0)
                        upper.LogVerbose("Received userauth key ok");
                    await RequestUserauthKeyAsync(auth.user, key, true).ConfigureAwait(false);
                    responseType = await DecryptPacketAsync(new int[] {SSH_MSG_USERAUTH_SUCCESS, SSH_MSG_USERAUTH_FAILURE}).ConfigureAwait(false);
                    if (GetInputType() == SSH_MSG_USERAUTH_SUCCESS) {
                        if (upper.VerboseLevel > 0) {
                            if (key.ProviderType == PublicKey.Provider.CLIENT)
                                upper.LogVerbose("User authenticated successfuly using public key method");
                            else if (key.ProviderType == PublicKey.Provider.AGENT)
                                upper.LogVerbose("User authenticated successfuly using agent");
                            else if (key.ProviderType == PublicKey.Provider.PKCS11)
                                upper.LogVerbose("User authenticated successfuly using smartcard");
                        }

                        auth.userauthFlags = Userauth.SUCCESS;
                        return;
                    } else {
                        ParseUserauthFailure(auth);
                        if (auth.userauthFlags.HasFlag(Userauth.PARTIAL)) {
                            if (upper.VerboseLevel > 0) {
                                if (key.ProviderType == PublicKey.Provider.CLIENT)
                                    upper.LogVerbose("User authenticated partially using public key method");
                                else if (key.ProviderType == PublicKey.Provider.AGENT)
                                    upper.LogVerbose("User authenticated partially using agent");
                                else if (key.ProviderType == PublicKey.Provider.PKCS11)
                                    upper.LogVerbose("User authenticated partially using smartcard");
                            }

                            // The server wants another method as well. Remaining keys are not
                            // tried, and TryAuthMethodsAsync picks the next method from the
                            // updated flags.
                            return;
                        } else {
                            upper.LogMessage("Key signature not accepted by server");
                        }
                    }
                } else {
                    upper.LogMessage("Key is not accepted by server");
                }
            }

            upper.LogMessage($"No keys accepted by server: {keyChain.Count} tried");
        }

        /// <summary>
        /// Picks one method per call, in priority order, among those that are both still armed and
        /// offered by the server: GSSAPI, public key, password as pseudo-interactive,
        /// keyboard-interactive, password. With none left it logs which armed methods the server
        /// refused and throws.
        /// </summary>
        private async Task TryAuthMethodsAsync(Auth auth) {
            auth.isTryingEmptyPassword = false;

            if (auth.tryAuthGssapi && auth.userauthFlags.HasFlag(Userauth.GSSAPI)) {
                await TryAuthGssapiAsync(auth).ConfigureAwait(false);
                return;
            }

            if (auth.tryAuthKey && auth.userauthFlags.HasFlag(Userauth.KEY)) {
                await TryAuthKeyAsync(auth).ConfigureAwait(false);
                return;
            }

            // On a terminal, when the server lacks keyboard-interactive or that method failed
            // before prompting, the password method is used with prompting handled locally.
            if (upper.IsAuthOnTerminal && ((!auth.userauthFlags.HasFlag(Userauth.INTERACTIVE) || auth.isInteractiveBroken))) {
                if (auth.tryAuthPassword && auth.userauthFlags.HasFlag(Userauth.PASSWORD)) {
                    await TryAuthPseudoInteractiveAsync(auth).ConfigureAwait(false);
                    return;
                }
            }

            if (auth.tryAuthInteractive && auth.userauthFlags.HasFlag(Userauth.INTERACTIVE)) {
                await TryAuthInteractiveAsync(auth).ConfigureAwait(false);
                return;
            }

            if (auth.tryAuthPassword && auth.userauthFlags.HasFlag(Userauth.PASSWORD)) {
                await TryAuthPasswordAsync(auth).ConfigureAwait(false);
                return;
            }

            upper.LogMessage("No authentication method available");

            if (auth.tryAuthGssapi)
                upper.LogMessage("The server does not accept GSSAPI authentication");

            if (auth.tryAuthKey)
                upper.LogMessage("The server does not accept public key authentication");

            if (auth.tryAuthInteractive)
                upper.LogMessage("The server does not accept interactive authentication");

            if (auth.tryAuthPassword)
                upper.LogMessage("The server does not accept password authentication");

            // Ends AuthenticateUserAsync's loop, since SUCCESS can no longer be reached.
            throw new AuthenticationException("No authentication method available");
        }

        /// <summary>
        /// Sends one password request, asking upper for the password. On a plain failure with a
        /// typed password, it clears the stored value and arms the method again so the next pass
        /// asks again. A stored or empty password is not retried.
        /// </summary>
        private async Task TryAuthPasswordAsync(Auth auth) {
            if (upper.VerboseLevel > 0)
                upper.LogVerbose("Starting password authentication");

            string? result = await upper.InteractiveStringAsync(auth.sshPasswordId, "Password: ", Interactive.Type.ECHO_OFF, host).ConfigureAwait(false);
            if (String.IsNullOrEmpty(result)) {
                auth.isTryingEmptyPassword = true;
                await RequestUserauthPasswordAsync(auth, String.Empty).ConfigureAwait(false);
            } else {
                await RequestUserauthPasswordAsync(auth, result).ConfigureAwait(false);
            }

            auth.tryAuthPassword = false;

            if (await DecryptPacketAsync(new int[] {SSH_MSG_USERAUTH_FAILURE, SSH_MSG_USERAUTH_SUCCESS}).ConfigureAwait(false) == SSH_MSG_USERAUTH_SUCCESS) {
                ParseUserauthSuccess();
                if (upper.VerboseLevel > 0)
                    upper.LogVerbose("User authenticated successfuly using password method");
                auth.userauthFlags = Userauth.SUCCESS;
            } else {
                ParseUserauthFailure(auth);
                if (auth.userauthFlags.HasFlag(Userauth.PARTIAL)) {
                    if (upper.VerboseLevel > 0)
                        upper.LogVerbose("User authenticated partially using password method");
                } else {
                    if (!auth.isPasswordAvailable && !auth.isTryingEmptyPassword) {
                        upper.ResetString(auth.sshPasswordId);
                        auth.tryAuthPassword = true;
                    }
                }
            }
        }

        /// <summary>
        /// Same flow as TryAuthPasswordAsync. It also sets isPseudoInteractive to record that
        /// password authentication stood in for keyboard-interactive.
        /// </summary>
        private async Task TryAuthPseudoInteractiveAsync(Auth auth) {
            if (upper.VerboseLevel > 0)
                upper.LogVerbose("Starting password pseudo interactive authentication");

            string? result = await upper.InteractiveStringAsync(auth.sshPasswordId, "Password: ", Interactive.Type.ECHO_OFF, host).ConfigureAwait(false);
            if (String.IsNullOrEmpty(result)) {
                auth.isTryingEmptyPassword = true;
                await RequestUserauthPasswordAsync(auth, String.Empty).ConfigureAwait(false);
            } else {
                await RequestUserauthPasswordAsync(auth, result).ConfigureAwait(false);
            }

            auth.isPseudoInteractive = true;
            auth.tryAuthPassword = false;

            if (await DecryptPacketAsync(new int[] {SSH_MSG_USERAUTH_FAILURE, SSH_MSG_USERAUTH_SUCCESS}).ConfigureAwait(false) == SSH_MSG_USERAUTH_SUCCESS) {
                ParseUserauthSuccess();
                if (upper.VerboseLevel > 0)
                    upper.LogVerbose("User authenticated successfuly using password method");
                auth.userauthFlags = Userauth.SUCCESS;
            } else {
                ParseUserauthFailure(auth);
                if (auth.userauthFlags.HasFlag(Userauth.PARTIAL)) {
                    if (upper.VerboseLevel > 0)
                        upper.LogVerbose("User authenticated partially using password method");
                } else {
                    if (!auth.isPasswordAvailable && !auth.isTryingEmptyPassword) {
                        upper.ResetString(auth.sshPasswordId);
                        auth.tryAuthPassword = true;
                    }
                }
            }
        }

        /// <summary>
        /// Sends a disconnect, then always logs statistics and closes the stream, even when sending
        /// failed.
        /// </summary>
        public async Task CloseAsync() {
            try {
                await RequestDisconnectAsync(SSH_DISCONNECT_BY_APPLICATION, "Logout").ConfigureAwait(false);
            } finally {
                LogStatistics();
                stream.Close();
            }
        }

        /// <summary>
        /// Counts a channel as closed as soon as this side sent its close, whether or not the
        /// peer's close has arrived.
        /// </summary>
        public bool IsAllChannelClosed() {
            lock (channels) {
                for (int i = 0; i < channels.Count; i++) {
                    if (!channels[i].isCloseRequestSent)
                        return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Sends the client banner, reads lines until a valid SSH identification line arrives
        /// (earlier lines are ignored), stores it without its line ending as V_S, then runs the
        /// first key exchange.
        /// </summary>
        public async Task ConnectAsync() {
            rawOutput.Clear();
            rawOutput.Append(V_C);
            rawOutput.AppendUtf8("\r\n");
            await stream.WriteAsync(rawOutput.Memory, upper.Cancel.Token).ConfigureAwait(false);

            bool bannerFound = false;
            while(!bannerFound) {
                rawInput.Clear();
                await Helper.ReadUntilAsync(stream, rawInput, 0x0A, upper.Cancel.Token).ConfigureAwait(false);
                int versionStringLength;
                if (ParseBanner(rawInput.Span, out versionStringLength) != 0) {
                    if (versionStringLength > 0) {
                        V_S = rawInput.AsSpan(0, versionStringLength).ToArray();
                        bannerFound = true;
                    }
                }
            }

            await KexAsync(false).ConfigureAwait(false);
        }

        private static readonly Regex bannerEx = new Regex(@"^SSH-(\d+)\.(\d+)");

        /// <summary>
        /// Returns the length of the line including its LF, or 0 when no LF was found.
        /// versionStringLength is set only for an accepted SSH line, with CR LF or LF removed. For
        /// example, "SSH-2.0-X\r\n" gives a line length of 11 and a versionStringLength of 9.
        /// </summary>
        private int ParseBanner(Span<byte> rawInput, out int versionStringLength) {
            versionStringLength = 0;
            int nlPosition = SearchLineEnd(rawInput);
            if (nlPosition < 0)
                return 0;

            string versionString = Encoding.UTF8.GetString(rawInput.Slice(0, nlPosition));

            if (upper.VerboseLevel > 0)
                upper.LogVerbose($"SSH version banner: {versionString}");

            // Lines that do not start with "SSH-" are treated as text sent before the banner. The
            // caller skips them and reads the next line.
            if (nlPosition < 4 || !versionString.StartsWith("SSH-", StringComparison.Ordinal))
                return nlPosition;

            if (nlPosition > 255)
                throw new InvalidDataException("SSH ID string is too long");

            Match m = bannerEx.Match(versionString);
            if (!m.Success)
                throw new InvalidDataException("SSH ID string is badly formed");

            int minorVersion = int.Parse(m.Groups[1].Value);
            int majorVersion = int.Parse(m.Groups[2].Value);
            // Accepts protocol 2.x and the 1.99 compatibility version, and throws for anything
            // else.
            if (minorVersion != 2 && (minorVersion != 1 || majorVersion != 99))
                throw new NotSupportedException($"Peer supports an incompatible SSH version: {minorVersion}.{majorVersion}");

            versionStringLength = nlPosition;
            //CR/LF or just LF?
            if (rawInput[nlPosition - 2] == 13)
                versionStringLength -= 2;
            else
                versionStringLength -= 1;

            return nlPosition;
        }

        /// <summary>
        /// Reads packets until one of type msg arrives, dispatching the others normally. Returns
        /// how many other packets came first, which the strict-kex check requires to be 0 during
        /// the first exchange.
        /// </summary>
        public async Task<int> DecryptPacketAsync(int msg) {
            int otherPacketCount = 0;
            while (true) {
                await DecryptPacketAsync().ConfigureAwait(false);
                if (GetInputType() == msg)
                    return otherPacketCount;

                otherPacketCount++;
                await DispatchPacketAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Same as above for a set of accepted types, returning the type received. Packets of other
        /// types are dispatched, so transport messages are still handled while waiting for a reply.
        /// </summary>
        public async Task<int> DecryptPacketAsync(int[] messages) {
            while (true) {
                await DecryptPacketAsync().ConfigureAwait(false);
                int type = GetInputType();

                for (int i = 0; i < messages.Length; i++) {
                    if (type == messages[i])
                        return type;
                }

                await DispatchPacketAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Reads and checks one packet into input. It supports three framings: an authenticated
        /// cipher that decodes the length itself, encrypt-then-MAC with the length unencrypted, and
        /// the classic form with the length inside the first encrypted block. It increments the
        /// sequence number, decompresses, and rejects userauth or later messages before the first
        /// keys.
        /// </summary>
        public async Task DecryptPacketAsync() {
            rawInput.Clear();
            input.Clear();
            inputSequenceNumber = sequenceIn;

            // The first PacketModulo bytes are enough to learn the packet length in every framing.
            Memory<byte> firstBytes = rawInput.AllocMemory(0, cipherIn.PacketModulo);
            await stream.ReadExactlyAsync(firstBytes, upper.Combined.Token).ConfigureAwait(false); // will throw End of stream if closed connection

            int incomingPacketSize;
            if (cipherIn.AuthSize == 0) {
                // Encrypt-then-MAC keeps the 4 length bytes unencrypted, so they are copied as
                // they are.
                if (macIn.IsEtm) {
                    incomingPacketSize = rawInput.Span.Unpack32(0) + 4;
                    Memory<byte> plainPacket = input.AllocMemory(0, 4);
                    rawInput.Span.Slice(0, 4).CopyTo(plainPacket.Span);
                } else {
                    // The classic framing must decrypt the first block to read the length. The
                    // cipher state then continues with the rest of the packet.
                    Memory<byte> plainPacket = input.AllocMemory(0, cipherIn.PacketModulo);
                    cipherIn.Compute(plainPacket.Span, rawInput.AsSpan(0, cipherIn.PacketModulo));
                    incomingPacketSize = input.Span.Unpack32(0) + 4;
                    // The packet including its length field must be a whole number of cipher
                    // blocks. For example, with a modulo of 16 a packet_length of 28 gives 32,
                    // which is accepted, and 30 gives 34, which is refused.
                    if ((incomingPacketSize % cipherIn.PacketModulo) != 0)
                        throw new InvalidDataException("Unexpected packet size");

                    // At least 4 bytes of padding, and not more than the packet itself.
                    byte paddingSize = input[4];
                    if (paddingSize > incomingPacketSize - 4 || paddingSize < 4)
                        throw new InvalidDataException("Unexpected padding size");

                    // Caps packets at 1 MiB before the rest is read into memory.
                    if (incomingPacketSize > 1024 * 1024) {
                        throw new InvalidDataException($"Received a packet bigger than what can be handled: {incomingPacketSize}");
                    }
                }
            } else {
                int payloadSize = cipherIn.GetPacketLength(sequenceIn, rawInput.Span);
                incomingPacketSize = payloadSize + 4 + cipherIn.AuthSize;
            }

            // Adds the trailing MAC. For example, 32 packet bytes plus a 32-byte MAC makes 64
            // bytes, of which the 16 already read are not read again.
            int totalPacketSize = incomingPacketSize + macIn.MacSize;
            Memory<byte> packetMemory = rawInput.AllocMemory(0, totalPacketSize);
            await stream.ReadExactlyAsync(packetMemory.Slice(cipherIn.PacketModulo), upper.Cancel.Token).ConfigureAwait(false);
            sinceRekeyReceived += (uint) rawInput.Size;
            totalReceived += (uint) rawInput.Size;

            if (cipherIn.AuthSize == 0) {
                int inputSize = input.Size;
                // A length smaller than the bytes already decrypted cannot be valid for this
                // cipher.
                if (incomingPacketSize < inputSize)
                    throw new InvalidDataException("Packet smaller than the cipher's modulo");

                Memory<byte> inputMemory = input.AllocMemory(0, incomingPacketSize);

                // Encrypt-then-MAC checks the MAC over the length and ciphertext before anything
                // is decrypted.
                if (macIn.IsEtm) {
                    if (macIn.MacSize > 0) {
                        macIn.Compute(verificationBuffer, sequenceIn, rawInput.Span.Slice(0, incomingPacketSize));
                        if (verificationBuffer.AsSpan(0, macIn.MacSize).SequenceCompareTo(rawInput.Span.Slice(incomingPacketSize, macIn.MacSize)) != 0)
                            throw new InvalidDataException("ETM HMAC verification failed");
                    }

                    cipherIn.Compute(input.Span.Slice(4), rawInput.Span.Slice(4, incomingPacketSize - 4));
                } else {
                    // Decrypts only what follows the first block, which was already decrypted to
                    // read the length.
                    cipherIn.Compute(input.Span.Slice(inputSize), rawInput.Span.Slice(inputSize, incomingPacketSize - inputSize));

                    // The classic MAC covers the sequence number and the decrypted packet.
                    if (macIn.MacSize > 0) {
                        macIn.Compute(verificationBuffer.AsSpan(0, macIn.MacSize), sequenceIn, input.Span);
                        if (verificationBuffer.AsSpan(0, macIn.MacSize).SequenceCompareTo(rawInput.Span.Slice(incomingPacketSize, macIn.MacSize)) != 0)
                            throw new InvalidDataException("HMAC verification failed");
                    }
                }
            } else {
                // With an authenticated cipher, Compute checks the tag and decrypts the packet
                // body in one call, with the length field outside the encrypted part.
                if (incomingPacketSize < 4 + cipherIn.AuthSize)
                    throw new InvalidDataException("Packet smaller than the cipher's authentication size");

                int cipherSize = incomingPacketSize - 4 - cipherIn.AuthSize;
                Memory<byte> inputMemory = input.AllocMemory(0, cipherSize + 4);
                cipherIn.Compute(sequenceIn, inputMemory.Span, rawInput.Span, 4, cipherSize);
            }

            // Incremented only after the packet passed its checks. The next packet's MAC or tag
            // depends on this number.
            sequenceIn++;
            compressionIn?.Decompress(input);
            incomingPacketCount++;

            // Before the first NEWKEYS completes, only transport messages below 50 are allowed.
            // Anything else gets a protocol-error disconnect and an exception.
            if (!isKeysNegociated && GetInputType() >= SSH_MSG_USERAUTH_MIN) {
                await RequestDisconnectAsync(SSH_DISCONNECT_PROTOCOL_ERROR, "Unexpected packet type before key exchange is complete").ConfigureAwait(false);
                throw new Exception("Unallowed request during kex");
            }
        }

        /// <summary>
        /// Handles one packet that no caller was waiting for. Transport messages are logged or
        /// acted on, global requests and channel messages go to their parsers, and unknown types
        /// get an UNIMPLEMENTED reply naming the packet's sequence number.
        /// </summary>
        private async Task DispatchPacketAsync() {
            switch (GetInputType()) {
                case SSH_MSG_DISCONNECT:
                    ParseDisconnect();
                    break;

                case SSH_MSG_IGNORE:
                    break;

                case SSH_MSG_UNIMPLEMENTED:
                    ParseUnimplemented();
                    break;

                case SSH_MSG_DEBUG:
                    ParseDebug();
                    break;

                case SSH_MSG_SERVICE_ACCEPT:
                    upper.LogMessage("Unexpected SSH message: SSH_MSG_SERVICE_ACCEPT");
                    break;

                case SSH_MSG_EXT_INFO:
                    ParseExtensionInfo();
                    break;

                // A KEXINIT from the peer starts a rekey under kexMutex. EncryptAsync waits on the
                // same mutex, so application packets are held until the new keys are in place.
                case SSH_MSG_KEXINIT:
                    await kexMutex.WaitAsync().ConfigureAwait(false);
                    try {
                        if (upper.VerboseLevel > 1)
                            upper.LogVerbose("Received kex init");
                        await KexAsync(true).ConfigureAwait(false);
                    } finally {
                        kexMutex.Release();
                    }

                    break;

                case SSH_MSG_NEWKEYS:
                    upper.LogMessage("Unexpected SSH message: SSH_MSG_NEWKEYS");
                    break;

                case SSH_MSG_USERAUTH_FAILURE:
                    upper.LogMessage("Unexpected SSH message: SSH_MSG_USERAUTH_FAILURE");
                    break;

                case SSH_MSG_USERAUTH_SUCCESS:
                    upper.LogMessage("Unexpected SSH message: SSH_MSG_USERAUTH_SUCCESS");
                    break;

                case SSH_MSG_USERAUTH_BANNER:
                    ParseUserauthBanner();
                    break;

                case SSH_MSG_GLOBAL_REQUEST:
                    await ParseGlobalRequestAsync().ConfigureAwait(false);
                    break;

                case SSH_MSG_REQUEST_SUCCESS:
                    if (upper.VerboseLevel > 1)
                        upper.LogVerbose("Received request success");
                    // Replies to global requests are queued in arrival order for the code that
                    // sent them.
                    globalRequestSuccess.Enqueue(1);
                    break;

                case SSH_MSG_REQUEST_FAILURE:
                    if (upper.VerboseLevel > 1)
                        upper.LogVerbose("Received request failure");
                    globalRequestSuccess.Enqueue(0);
                    break;

                case SSH_MSG_CHANNEL_OPEN:
                    await ParseOpenChannelAsync().ConfigureAwait(false);
                    break;

                case SSH_MSG_CHANNEL_OPEN_CONFIRMATION:
                    ChannelParseOpenConfirmation();
                    break;

                case SSH_MSG_CHANNEL_OPEN_FAILURE:
                    ChannelParseOpenFailure();
                    break;

                case SSH_MSG_CHANNEL_WINDOW_ADJUST:
                    ChannelParseWindowAdjust();
                    break;

                case SSH_MSG_CHANNEL_DATA:
                    ChannelParseData();
                    break;

                case SSH_MSG_CHANNEL_EXTENDED_DATA:
                    await ChannelParseExtendedDataAsync().ConfigureAwait(false);
                    break;

                case SSH_MSG_CHANNEL_EOF:
                    ChannelParseEof();
                    break;

                case SSH_MSG_CHANNEL_CLOSE:
                    ChannelParseClose();
                    break;

                case SSH_MSG_CHANNEL_REQUEST:
                    await ChannelParseRequestAsync().ConfigureAwait(false);
                    break;

                case SSH_MSG_CHANNEL_SUCCESS:
                    ChannelParseSuccess();
                    break;

                case SSH_MSG_CHANNEL_FAILURE:
                    ChannelParseFailure();
                    break;

                default:
                    upper.LogMessage($"Unknown SSH message type: {GetInputType()}");
                    WorkBuffer unknownOutput = InitOutput();
                    unknownOutput.WriteSshInt8(SSH_MSG_UNIMPLEMENTED);
                    unknownOutput.WriteSshUint32(inputSequenceNumber);
                    if (upper.VerboseLevel > 1)
                        upper.LogVerbose("Sending unimplemented response");
                    await EncryptAsync(unknownOutput).ConfigureAwait(false);
                    break;
            }
        }

        /// <summary>
        /// Sends one packet on behalf of application code. mutex orders callers among themselves,
        /// and kexMutex keeps them out while a key exchange holds it. Code running inside a key
        /// exchange calls EncryptToOutputQueueAsync directly instead.
        /// </summary>
        public async Task EncryptAsync(WorkBuffer output) {
            await mutex.WaitAsync(upper.Cancel.Token).ConfigureAwait(false);
            await kexMutex.WaitAsync(upper.Cancel.Token).ConfigureAwait(false);
            try {
                await EncryptToOutputQueueAsync(output).ConfigureAwait(false);
            } finally {
                kexMutex.Release();
                mutex.Release();
            }
        }

        /// <summary>
        /// Compresses, pads, encrypts and MACs one packet built with InitOutput, writes it to the
        /// stream, and returns the buffer to the pool, so the caller must not use output after this
        /// call. Callers must already be serialized, because rawOutput and the sequence number are
        /// shared.
        /// </summary>
        public async Task EncryptToOutputQueueAsync(WorkBuffer output) {
            compressionOut?.Compress(output);

            int outputSize = output.Size;
            // With an authenticated cipher or encrypt-then-MAC the length field is not encrypted,
            // so it is left out of the block alignment.
            if (cipherOut.AuthSize > 0 || macOut.IsEtm)
                outputSize -= 4;

            // Padding of at least 4 bytes that makes the aligned part a multiple of the modulo.
            // For example, with modulo 16 and 22 bytes so far, the classic framing pads by 10 to
            // make 32 bytes with packet_length 28. Encrypt-then-MAC aligns 18 bytes, pads by 14,
            // and sends packet_length 32.
            int paddingSize = cipherOut.PacketModulo - (outputSize % cipherOut.PacketModulo);
            if (paddingSize < 4)
                paddingSize += cipherOut.PacketModulo;

            int packetSize = output.Size + paddingSize - 4;
            output.Span.Pack32(0, packetSize);
            output[4] = (byte) paddingSize;

            int outputIndex = output.Size;
            Span<byte> paddingSpan = output.AllocSpan(outputIndex, paddingSize);
            // Ciphers with a nonzero block size get random padding. The others get zeros.
            if (cipherOut.BlockSize != 0)
                RandomNumberGenerator.Fill(paddingSpan);
            else
                paddingSpan.Clear();

            rawOutput.Clear();
            if (cipherOut.AuthSize == 0) {
                Span<byte> rawData = rawOutput.AllocSpan(rawOutput.Size, output.Size + macOut.MacSize);
                // Encrypt-then-MAC sends the length unencrypted and computes the MAC over the
                // length and ciphertext. The classic form encrypts everything and computes the MAC
                // over the plaintext. Both include sequenceOut.
                if (macOut.IsEtm) {
                    output.Span.Slice(0, 4).CopyTo(rawData);
                    cipherOut.Compute(rawData.Slice(4), output.Span.Slice(4));
                    macOut.Compute(rawData.Slice(output.Size), sequenceOut, rawData.Slice(0, output.Size));
                } else {
                    cipherOut.Compute(rawData, output.Span);
                    macOut.Compute(rawData.Slice(output.Size), sequenceOut, output.Span);
                }
            } else {
                // The authenticated cipher encrypts from offset 4 and appends its own tag, so no
                // separate MAC is used.
                Span<byte> rawData = rawOutput.AllocSpan(rawOutput.Size, output.Size + cipherOut.AuthSize);
                cipherOut.Compute(sequenceOut, rawData, output.Span, 4, output.Size - 4);
            }

            outputBuffers.Return(output);

            // Incremented for every packet sent, including unencrypted ones, because the peer
            // counts every packet too.
            sequenceOut++;
            outgoingPacketCount++;
            await stream.WriteAsync(rawOutput.Memory, upper.Cancel.Token).ConfigureAwait(false);

            sinceRekeySent += (uint) rawOutput.Size;
            totalSent += (uint) rawOutput.Size;

            // Any sent packet counts as activity, which postpones the keepalive in PingLoopAsync.
            lastActivityTick = Environment.TickCount64;
        }

        /// <summary>
        /// Builds the transport chain: a direct TCP connection or a proxy, then one ProxySsh layer
        /// per configured jump host, each wrapping the previous one, and finally the gateway
        /// wrapper when String(61) is set.
        /// </summary>
        public static Connection GetConnection(Upper upper) {
            if (upper.VerboseLevel > 0)
                upper.LogVerbose("Setting up connection");

            Connection connection;

            ProxyType type = upper.GetProxyType();
            if (type == ProxyType.PROXY_TYPE_NONE) {
                TcpConnection tcpConnection = new TcpConnection();
                // The setting is multiplied by 1000 before being stored in Timeout.
                tcpConnection.Timeout = (int) upper.Value(14) * 1000;
                tcpConnection.KeepAlive = upper.Value(25) != 0;

                connection = tcpConnection;
            } else {
                if (upper.VerboseLevel > 0)
                    upper.LogVerbose($"Using proxy type: {type}");

                connection = type switch
                {
                    ProxyType.PROXY_TYPE_SOCKS4 => new ProxySocks4(new TcpConnection(), upper),
                    ProxyType.PROXY_TYPE_SOCKS4A => new ProxySocks4(new TcpConnection(), upper, true),
                    ProxyType.PROXY_TYPE_SOCKS5 => new ProxySocks5(new TcpConnection(), upper),
                    ProxyType.PROXY_TYPE_HTTP => new ProxyHttp(new TcpConnection(), upper),
                    ProxyType.PROXY_TYPE_LOCAL => (OperatingSystem.IsWindows() || OperatingSystem.IsLinux() || OperatingSystem.IsMacOS()) ? new ProxyLocal(upper) : throw new NotSupportedException("Proxy local not supported on mobile"),
                    _ => throw new NotSupportedException($"Unsupported proxy type {type}")
                };
            }

            // Disables Nagle's algorithm when a raw socket is available, so small interactive
            // packets are sent at once.
            Socket? socket = connection.GetSocket();
            if (socket != null)
                socket.NoDelay = true;

            string? jumpHost = upper.String(28);
            int tunnelIndex = 0;
            // Jump host entries are read by index until one is missing. Hop 0 is wrapped first, so
            // the last configured hop is the outermost layer.
            while (jumpHost != null) {
                if (upper.VerboseLevel > 0) {
                    int jumpPort = (int) upper.Value(24, tunnelIndex);
                    upper.LogVerbose($"Using jump host: {jumpHost}:{jumpPort}, {tunnelIndex}");
                }

                connection = new ProxySsh(connection, upper, tunnelIndex);
                tunnelIndex++;
                jumpHost = upper.String(28, tunnelIndex);
            }

            if (String.IsNullOrEmpty(upper.String(61)))
                return connection;

            return new DaldevelGateway(connection, upper);
        }

        /// <summary>
        /// Packet layout is length (4), padding length (1), type (1), payload, padding. For
        /// example, a 32-byte packet with 10 padding bytes has a 16-byte payload at offset 6.
        /// </summary>
        private Span<byte> GetInputPayload() {
            int paddingLength = input[4];
            return input.AsSpan(6, input.Size - 6 - paddingLength);
        }

        private int GetInputType() {
            return input[5];
        }

        public Task GetProcessLoopTask() {
            return processLoopTask ?? Task.CompletedTask;
        }

        /// <summary>
        /// Takes a pooled buffer and reserves the 5 header bytes that EncryptToOutputQueueAsync
        /// fills in, so callers start writing at the message type.
        /// </summary>
        private WorkBuffer InitOutput() {
            WorkBuffer output = outputBuffers.Get();
            output.AllocSpan(0, 5);
            return output;
        }

        /// <summary>
        /// Counts channels for which either close direction is still missing.
        /// </summary>
        public void LogStatistics() {
            if (upper.VerboseLevel > 1) {
                int stillOpened = 0;
                foreach (Channel channel in channels) {
                    if (!channel.isCloseRequestReceived || !channel.isCloseRequestSent)
                        stillOpened++;
                }

                string stillOpenedString = stillOpened > 0 ? $" (still opened: {stillOpened})" : String.Empty;
                upper.LogVerbose($"Max opened channels: {channels.Count}{stillOpenedString}");
                upper.LogVerbose($"Bytes sent: {totalSent}, Bytes received: {totalReceived}");
                upper.LogVerbose($"Packets sent: {outgoingPacketCount}, Packets received: {incomingPacketCount}");
                upper.LogVerbose($"Kex completed: {rekeyCount}");
                if (pendingKex != 0)
                    upper.LogVerbose($"Pending kex: {pendingKex}");
            }
        }

        /// <summary>
        /// Every 500 ms, checks whether nothing was sent or processed for the configured interval
        /// (the setting times 1000 ms, compared with TickCount64). When idle, it sends an IGNORE
        /// packet, or the configured raw payload to the given stream. Cancellation ends it quietly
        /// and other errors are logged.
        /// </summary>
        private async Task PingLoopAsync(Stream? stream) {
            try {
                int pingInterval = (int) upper.Value(26) * 1000;
                if (pingInterval <= 0)
                    return;

                byte[]? pingBytes = null;
                string? pingPayload = upper.String(40);

                // The raw payload is used only when a stream was passed and a payload is
                // configured. Otherwise SSH IGNORE packets keep the link alive.
                if (stream != null && !String.IsNullOrEmpty(pingPayload))
                    pingBytes = Encoding.UTF8.GetBytes(pingPayload);

                lastActivityTick = Environment.TickCount64;

                while (!upper.Combined.IsCancellationRequested) {
                    await Task.Delay(500).ConfigureAwait(false);

                    if (Environment.TickCount64 - lastActivityTick >= pingInterval) {
                        if (pingBytes == null)
                            await SendNopAsync().ConfigureAwait(false);
                        else
                            await stream.WriteAsync(pingBytes).ConfigureAwait(false);
                    }
                }
            } catch (OperationCanceledException) {
                // Expected when stream or nop wait is cancelled.
            } catch (Exception ex) {
                upper.LogException(ex, false);
            }
        }

        /// <summary>
        /// Reads and dispatches packets until cancellation, end of stream or an error. After each
        /// packet it starts a rekey once either byte counter passes 2^31, which is 2,147,483,648
        /// bytes.
        /// </summary>
        private async Task ProcessLoopAsync() {
            try {
                while (true) {
                    await DecryptPacketAsync().ConfigureAwait(false);
                    await DispatchPacketAsync().ConfigureAwait(false);
                    lastActivityTick = Environment.TickCount64;

                    if ((sinceRekeySent > 0x80000000) || (sinceRekeyReceived > 0x80000000)) {
                        // Takes kexMutex itself, as DispatchPacketAsync does for a peer-started
                        // rekey, so application senders wait until the new keys are in place.
                        await kexMutex.WaitAsync().ConfigureAwait(false);
                        try {
                            await KexAsync(false).ConfigureAwait(false);
                        } finally {
                            kexMutex.Release();
                        }
                    }
                }
            } catch (OperationCanceledException) {
                return;
            } catch (EndOfStreamException) {
                return;
            } catch (Exception ex) {
                upper.LogException(ex, false);
                return;
            } finally {
                // Puts the EOF marker into every channel, so readers waiting in ReadAsync return 0
                // instead of blocking after the connection ends.
                lock (channels) {
                    foreach (Channel channel in channels)
                        channel.data.Enqueue(null);
                }
            }
        }

        /// <summary>
        /// Returns the position just after the first LF, or -1 when the span has none.
        /// </summary>
        private static int SearchLineEnd(Span<byte> p) {
            for (int i = 0; i < p.Length; i++) {
                if (p[i] == 0x0A)
                    return i + 1;
            }

            return -1;
        }

        public void StartPingLoop(Stream? stream = null) {
            Task.Run(async () => { await PingLoopAsync(stream).ConfigureAwait(false); });
        }

        public void StartProcessLoop() {
            processLoopTask = Task.Run(ProcessLoopAsync);
        }

        /// <summary>
        /// The local id is the list index. Ids at or above the count throw InvalidDataException.
        /// </summary>
        private Channel ChannelGet(int localId) {
            if (localId >= channels.Count)
                throw new InvalidDataException("Unexpected channel ID");

            return channels[localId];
        }

        /// <summary>
        /// Marks the channel closed from the peer's side and wakes readers with EOF. No close is
        /// sent back here; the channel's owner calls RequestCloseAsync to finish the close.
        /// </summary>
        public void ChannelParseClose() {
            Span<byte> payload = GetInputPayload();
            int index = 0;
            int localChannelId = payload.ReadSshInt32(ref index);
            Channel channel = ChannelGet(localChannelId);
            if (upper.VerboseLevel > 1)
                upper.LogVerbose($"Received channel close request: {localChannelId}|{channel.remoteId}");

            channel.isCloseRequestReceived = true;
            channel.isEofReceived = true;
            channel.data.Enqueue(null);
        }

        public void ChannelParseData() {
            Span<byte> payload = GetInputPayload();
            int index = 0;
            int localChannelId = payload.ReadSshInt32(ref index);
            byte[] data = payload.ReadSshString(ref index).ToArray();
            Channel channel = ChannelGet(localChannelId);

            if (upper.VerboseLevel > 3)
                upper.LogVerbose($"Received data request: {data.Length} bytes {channel.localId}|{channel.remoteId}");

            // Empty data is dropped, so the only empty entry the queue ever holds is the null EOF
            // marker.
            if (data.Length == 0)
                return;

            channel.AddInputData(data);
        }

        /// <summary>
        /// Wakes readers with the null marker. Data queued earlier is still read before it.
        /// </summary>
        public void ChannelParseEof() {
            Span<byte> payload = GetInputPayload();
            int index = 0;
            int localChannelId = payload.ReadSshInt32(ref index);
            Channel channel = ChannelGet(localChannelId);
            channel.isEofReceived = true;

            if (upper.VerboseLevel > 1)
                upper.LogVerbose($"Received channel EOF: {localChannelId}|{channel.remoteId}");

            channel.data.Enqueue(null);
        }

        /// <summary>
        /// Gives the peer its window back immediately, whether or not the data is kept, because
        /// extended data never passes through StartAckData.
        /// </summary>
        public async Task ChannelParseExtendedDataAsync() {
            Span<byte> payload = GetInputPayload();
            int index = 0;
            int localChannelId = payload.ReadSshInt32(ref index);
            // The data type code is skipped, so every extended data type is treated like stderr.
            payload.ReadSshInt32(ref index);
            byte[] data = payload.ReadSshString(ref index).ToArray();
            Channel channel = ChannelGet(localChannelId);

            if (upper.VerboseLevel > 1)
                upper.LogVerbose($"Received extended data: {data.Length} bytes {channel.localId}|{channel.remoteId}");

            if (data.Length == 0)
                return;

            WorkBuffer output = InitOutput();
            output.WriteSshInt8(SSH_MSG_CHANNEL_WINDOW_ADJUST);
            output.WriteSshInt32(channel.remoteId);
            output.WriteSshInt32(data.Length);
            if (upper.VerboseLevel > 3)
                upper.LogVerbose($"Sending window adjust: {data.Length} {channel.localId}|{channel.remoteId}");

            // Kept only when the channel opted in through AllowExtendedData.
            if (!channel.isExtDataIgnored)
                channel.errorData.Enqueue(data);

            await EncryptAsync(output).ConfigureAwait(false);
        }

        public void ChannelParseFailure() {
            Span<byte> payload = GetInputPayload();
            int index = 0;
            int localChannelId = payload.ReadSshInt32(ref index);
            Channel channel = ChannelGet(localChannelId);
            if (upper.VerboseLevel > 1)
                upper.LogVerbose($"Received channel failure: {localChannelId}|{channel.remoteId}");

            channel.requestSuccess.Enqueue(0);
        }

        /// <summary>
        /// Fills in the remote side of a channel this side opened and reports 1 to requestSuccess.
        /// </summary>
        public void ChannelParseOpenConfirmation() {
            Span<byte> payload = GetInputPayload();
            int index = 0;
            int localChannelId = payload.ReadSshInt32(ref index);
            int remoteChannelId = payload.ReadSshInt32(ref index);
            // The window is read as signed and cast back, so values above int.MaxValue keep their
            // unsigned meaning.
            uint remoteWindow = (uint) payload.ReadSshInt32(ref index);
            int remoteMaxPacket = payload.ReadSshInt32(ref index);

            // A negative value means more than int.MaxValue, which the int fields here cannot
            // hold.
            if (remoteMaxPacket < 0)
                throw new NotSupportedException($"Remote max packet size too big: {(uint) remoteMaxPacket}");

            Channel channel = ChannelGet(localChannelId);
            channel.remoteId = remoteChannelId;
            channel.remoteWindow = remoteWindow;
            channel.remoteMaxPacket = remoteMaxPacket;
            if (upper.VerboseLevel > 1)
                upper.LogVerbose($"Received channel open confirmation: {localChannelId}|{remoteChannelId} WS {channel.localWindow}|{remoteWindow} MPS {channel.localMaxPacket}|{remoteMaxPacket}");

            channel.requestSuccess.Enqueue(1);
        }

        /// <summary>
        /// Marks every direction closed and EOF so the slot can be reused by AddChannel. It then
        /// wakes both the opener, with 0 in requestSuccess, and any reader, with the EOF marker.
        /// </summary>
        public void ChannelParseOpenFailure() {
            Span<byte> payload = GetInputPayload();
            int index = 0;
            int localId = payload.ReadSshInt32(ref index);
            int reasonCode = payload.ReadSshInt32(ref index);
            string message = payload.ReadSshUtf8String(ref index);
            Channel channel = ChannelGet(localId);
            if (upper.VerboseLevel > 1)
                upper.LogVerbose($"Received channel open failure: {channel.GetId()} {reasonCode} {message}");

            channel.closeRequestSentTick = Environment.TickCount64;
            channel.isCloseRequestReceived = true;
            channel.isCloseRequestSent = true;
            channel.isEofReceived = true;
            channel.isEofSent = true;
            channel.requestSuccess.Enqueue(0);
            channel.data.Enqueue(null);
        }

        public void ChannelParseSuccess() {
            Span<byte> payload = GetInputPayload();
            int index = 0;
            int localChannelId = payload.ReadSshInt32(ref index);
            Channel channel = ChannelGet(localChannelId);
            if (upper.VerboseLevel > 1)
                upper.LogVerbose($"Received channel success: {localChannelId}|{channel.remoteId}");

            channel.requestSuccess.Enqueue(1);
        }

        /// <summary>
        /// Logs exit-status, exit-signal and keepalive requests and any unknown one. When a reply
        /// is wanted, the reply is always CHANNEL_FAILURE.
        /// </summary>
        public async Task ChannelParseRequestAsync() {
            byte replyType = SSH_MSG_CHANNEL_FAILURE;
            Span<byte> request = GetInputPayload();

            int i = 0;
            int localId = request.ReadSshInt32(ref i);
            string requestType = request.ReadSshUtf8String(ref i);
            bool wantReply = request.ReadSshInt8(ref i) != 0;

            Channel channel = ChannelGet(localId);
            // exit-status and exit-signal never get a reply, even when the flag asks for one.
            if (String.CompareOrdinal(requestType, k_exit_status) == 0) {
                wantReply = false;
                int statusCode = request.ReadSshInt32(ref i);
                if (upper.VerboseLevel > 1)
                    upper.LogVerbose($"Received channel exit status: {localId}|{channel.remoteId} {statusCode}");
            } else if (String.CompareOrdinal(requestType, k_exit_signal) == 0) {
                wantReply = false;
                string signalName = request.ReadSshUtf8String(ref i);
                request.ReadSshInt8(ref i);
                string errorMessage = request.ReadSshUtf8String(ref i);
                if (upper.VerboseLevel > 1)
                    upper.LogVerbose($"Received channel exit signal: {localId}|{channel.remoteId} {signalName} {errorMessage}");
            } else if (String.CompareOrdinal(requestType, "keepalive@openssh.com") == 0) {
                if (upper.VerboseLevel > 1)
                    upper.LogVerbose($"Received keepalive@openssh.com: {localId}|{channel.remoteId}");
            } else {
                if (upper.VerboseLevel > 1)
                    upper.LogVerbose($"Received unknown channel request: {localId}|{channel.remoteId} {requestType}");
            }

            if (wantReply) {
                WorkBuffer output = InitOutput();
                output.WriteSshInt8(replyType);
                output.WriteSshInt32(channel.remoteId);
                await EncryptAsync(output).ConfigureAwait(false);
                if (upper.VerboseLevel > 1) {
                    string replyString = (replyType == SSH_MSG_CHANNEL_SUCCESS) ? "success" : "failure";
                    upper.LogVerbose($"Sent channel reply: {localId}|{channel.remoteId} {replyString}");
                }
            }
        }

        /// <summary>
        /// Only queues the increment. The writer applies it in WriteToSshAsync, so remoteWindow is
        /// not changed from the process loop.
        /// </summary>
        public void ChannelParseWindowAdjust() {
            Span<byte> data = GetInputPayload();
            int index = 0;
            int localId = data.ReadSshInt32(ref index);
            int increment = data.ReadSshInt32(ref index);
            Channel channel = ChannelGet(localId);
            if (upper.VerboseLevel > 2)
                upper.LogVerbose($"Received window adjust: {localId}|{channel.remoteId} {increment}");

            channel.remoteWindowUpdate.Enqueue(increment);
        }

        /// <summary>
        /// Reuses the first slot whose channel has both sent and received a close, otherwise
        /// appends. Returns the slot index, which becomes the channel's local id.
        /// </summary>
        private int AddChannel(Channel newChannel) {
            lock (channels) {
                int count = channels.Count;
                int i = 0;

                for (; i < count; i++) {
                    Channel channel = channels[i];
                    if (channel.isCloseRequestReceived && channel.isCloseRequestSent) {
                        channels[i] = newChannel;
                        return i;
                    }
                }

                channels.Add(newChannel);
                return i;
            }
        }

        /// <summary>
        /// Creates a channel with a 200,000-byte window and a 32,000-byte max packet. Its remote
        /// side is filled in by an open confirmation or by ParseOpenChannelAsync.
        /// </summary>
        public ForwardChannel NewForwardChannel() {
            ForwardChannel newChannel = new ForwardChannel(this);
            int newChannelId = AddChannel(newChannel);
            newChannel.localId = newChannelId;
            newChannel.localMaxWindow = 200 * 1000;
            newChannel.localMaxPacket = 32 * 1000;
            newChannel.localWindow = newChannel.localMaxWindow;
            return newChannel;
        }

        public SessionChannel NewSessionChannel() {
            SessionChannel newChannel = new SessionChannel(this);
            int newChannelId = AddChannel(newChannel);
            newChannel.localId = newChannelId;
            newChannel.localMaxWindow = 200 * 1000;
            newChannel.localMaxPacket = 32 * 1000;
            newChannel.localWindow = newChannel.localMaxWindow;
            return newChannel;
        }

        /// <summary>
        /// Installs the negotiated incoming cipher and MAC and derives their keys. An authenticated
        /// cipher gets a default MAC because its tag replaces the MAC.
        /// </summary>
        private void ApplyNewKeysIn(Kex kex) {
            cipherIn = Cipher.InitWithName(kex.selectedCipherIn);
            if (cipherIn.AuthSize == 0)
                macIn = Hmac.InitWithName(kex.selectedMacIn);
            else
                macIn = new Hmac();

            // 0x41 to 0x46 are the ASCII letters A to F, which the SSH key derivation uses to tell
            // IVs, cipher keys and integrity keys apart for each direction. As a client, incoming
            // uses F for the MAC, D for the cipher key and B for the IV.
            Span<byte> keyInPipe = new byte[macIn.KeySize];
            MakeNewKey(kex, keyInPipe, (byte) (isServer ? 0x45 : 0x46));
            macIn.SetKey(keyInPipe);

            Span<byte> keyCipher = new byte[cipherIn.KeySize];
            MakeNewKey(kex, keyCipher, (byte) (isServer ? 0x43 : 0x44));
            Span<byte> ivText = new byte[cipherIn.IvSize];
            MakeNewKey(kex, ivText, (byte) (isServer ? 0x41 : 0x42));
            cipherIn.SetKey(keyCipher, ivText, false);
            sinceRekeyReceived = 0;
        }

        /// <summary>
        /// Mirror of ApplyNewKeysIn for the sending direction. As a client it uses E for the MAC, C
        /// for the cipher key and A for the IV, and it resets the sent-bytes counter.
        /// </summary>
        private void ApplyNewKeysOut(Kex kex) {
            cipherOut = Cipher.InitWithName(kex.selectedCipherOut);
            if (cipherOut.AuthSize == 0)
                macOut = Hmac.InitWithName(kex.selectedMacOut);
            else
                macOut = new Hmac();

            Span<byte> keyOutPipe = new byte[macOut.KeySize];
            MakeNewKey(kex, keyOutPipe, (byte) (isServer ? 0x46 : 0x45));
            macOut.SetKey(keyOutPipe);

            Span<byte> keyCipher = new byte[cipherOut.KeySize];
            MakeNewKey(kex, keyCipher, (byte) (isServer ? 0x44 : 0x43));
            Span<byte> ivText = new byte[cipherOut.IvSize];
            MakeNewKey(kex, ivText, (byte) (isServer ? 0x42 : 0x41));
            cipherOut.SetKey(keyCipher, ivText, true);
            sinceRekeySent = 0;
        }

        /// <summary>
        /// Decides whether to trust the server's host key. It tries the CA through the upper
        /// callback, then the key through the callback (accepted returns, denied throws), then the
        /// known hosts file for the CA and for the key, and finally asks the user to abort,
        /// remember or accept once.
        /// </summary>
        private async Task AuthenticateServerAsync(Kex kex) {
            string caBase64 = String.Empty;

            PublicKey key = kex.hostKey ?? throw new Exception("No server hostkey");

            if (key.IsCert) {
                if (upper.VerboseLevel > 0)
                    upper.LogVerbose("Server hostkey is signed by an SSH CA");
                caBase64 = Convert.ToBase64String(key.Cert!.signatureKeyBlob);

                SshIsServerKnownResponse caCheck = await upper.IsServerKnownAsync(caBase64, host, port, true).ConfigureAwait(false);
                if (caCheck == SshIsServerKnownResponse.ACCEPTED) {
                    if (upper.VerboseLevel > 0)
                        upper.LogVerbose("Server authenticated by provided CA key");
                    return;
                }
            }

            // Base64 of the host key blob used for both the callback and the known hosts lookup.
            string keyBase64 = PublicKey.Base64Blob(key, true);
            SshIsServerKnownResponse authorizationCheck = await upper.IsServerKnownAsync(keyBase64, host, port, false).ConfigureAwait(false);

            if (authorizationCheck == SshIsServerKnownResponse.ACCEPTED) {
                if (upper.VerboseLevel > 0)
                    upper.LogVerbose("Server authenticated by provided public key");
                return;
            }

            if (authorizationCheck == SshIsServerKnownResponse.DENIED) {
                throw new InvalidDataException("Server key mismatch with provided public key");
            }

            // Server auth callback didn't reply, use known hosts file
            await using KnownHosts knownHosts = await KnownHosts.CreateAsync(upper.Combined.Token).ConfigureAwait(false);

            // A certified key whose CA is not trusted falls through and is checked as a plain key.
            if (key.IsCert) {
                if (knownHosts.Verify(host, port, caBase64, true)) {
                    if (upper.VerboseLevel > 0)
                        upper.LogVerbose("Successfully authentified CA key");
                    return;
                } else {
                    upper.LogMessage("No @cert-authority directive matching CA key, host key will be verified as a non certified key");
                }
            }

            // Check with known hosts
            if (knownHosts.Verify(host, port, keyBase64, false)) {
                if (upper.VerboseLevel > 0)
                    upper.LogVerbose("Successfully authentified server");
                // Remembered servers let DoHostkeys add the extra host keys the server proves
                // later.
                isRememberServer = true;
            } else {
                string fingerprint = KnownHosts.FingerprintFromKey(key);
                SshServerAuthenticationResponse serverSelection = await upper.SshServerAuthenticationAsync(fingerprint, SshServerAuthenticationCode.SSH_SERVER_AUTHENTICATION_NOT_KNOWN).ConfigureAwait(false);

                switch (serverSelection) {
                    case SshServerAuthenticationResponse.SSH_SERVER_AUTHENTICATION_ABORT:
                        throw new OperationCanceledException("Connection aborted during SSH server authentication");
                    case SshServerAuthenticationResponse.SSH_SERVER_AUTHENTICATION_REMEMBER:
                        isRememberServer = true;
                        knownHosts.Add(host, port, key);
                        await knownHosts.WriteAsync().ConfigureAwait(false);
                        upper.LogMessage($"Added {host}:{port} permanently to the known hosts list");
                        break;
                    default:
                        upper.LogMessage("Accepting connection to an unidentifed server this one time");
                        break;
                }
            }
        }

        /// <summary>
        /// Builds the host key object from the received blob and sets its signature hash to match
        /// the negotiated algorithm, then runs AuthenticateServerAsync.
        /// </summary>
        private async Task BeginKexAsync(Kex kex) {
            bool checkHostKey = false;

            // x509 special case for host key type reconstruction
            if ((kex.selectedHostKeyAlgo == k_x509v3_sign_rsa) || (kex.selectedHostKeyAlgo == k_x509v3_sign_rsa_sha256_ssh_com)) {
                kex.hostKey = PublicKey.PublicFromDer(kex.HostKeyBlob, host, upper);

                if (kex.hostKey.Type != SshKeyType.RSA)
                    throw new InvalidDataException($"Server host key type differs from negociated type: {kex.hostKey.TypeName} vs {kex.selectedHostKeyAlgo}");

                checkHostKey = true;

                if (kex.selectedHostKeyAlgo == k_x509v3_sign_rsa)
                    kex.hostKey.MakeSha1();
                else
                    kex.hostKey.MakeSha256();
            } else {
                kex.hostKey = PublicKey.PublicFromBlob(kex.HostKeyBlob, upper);

                // The blob always says ssh-rsa for RSA, so a negotiated rsa-sha2 variant switches
                // the key's hash. Afterwards AlgoSignatureName must equal the negotiated name, or
                // the exchange fails.
                switch (kex.hostKey.AlgoName) {
                    case k_ssh_rsa_cert_v01_openssh_com:
                        if (kex.selectedHostKeyAlgo == k_rsa_sha2_256_cert_v01_openssh_com)
                            kex.hostKey.MakeSha256();
                        else if (kex.selectedHostKeyAlgo == k_rsa_sha2_512_cert_v01_openssh_com)
                            kex.hostKey.MakeSha512();
                        break;
                    case k_ssh_rsa:
                        if (kex.selectedHostKeyAlgo == k_rsa_sha2_256)
                            ((RsaKey) kex.hostKey).MakeSha256();
                        else if (kex.selectedHostKeyAlgo == k_rsa_sha2_512)
                            ((RsaKey) kex.hostKey).MakeSha512();
                        break;
                }

                string algoNameReceived = kex.hostKey.AlgoSignatureName;
                if (algoNameReceived != kex.selectedHostKeyAlgo)
                    throw new InvalidDataException($"Server host key type differs from negociated type {algoNameReceived} vs {kex.selectedHostKeyAlgo}");
            }

            if (checkHostKey)
                return;

            await AuthenticateServerAsync(kex).ConfigureAwait(false);
        }

        /// <summary>
        /// Checks the server's signature over H with the host key. The signature blob's algorithm
        /// name must match the key's SignatureName as set in BeginKexAsync.
        /// </summary>
        private void FinalizeKex(Kex kex) {
            if (kex.hostKey == null)
                throw new Exception();

            int i = 0;
            var span = kex.SignatureBlob.AsSpan();
            string signAlgo = span.ReadSshUtf8String(ref i);
            Span<byte> signature = span.ReadSshString(ref i);

            if (String.CompareOrdinal(signAlgo, kex.hostKey.SignatureName) != 0)
                throw new InvalidDataException($"Server signature does not match server key: {signAlgo} signature vs {kex.hostKey.SignatureName} key");

            if (!kex.hostKey.Verify(signature, kex.H))
                throw new InvalidDataException("Host signature verification failed");
        }

        /// <summary>
        /// During the first exchange under strict mode, any packet other than the expected kex
        /// message aborts the connection.
        /// </summary>
        private void CheckStrictIntegrity(int nonKexPacketCount) {
            if (isStrictKex && isInitialKex && nonKexPacketCount > 0)
                throw new Exception("Strict kex error");
        }

        /// <summary>
        /// Runs one key exchange. It sends KEXINIT, waits for the peer's unless the peer sent it
        /// first, negotiates, runs the method-specific exchange to get K and H, and checks the host
        /// key and signature. It then sends NEWKEYS and switches outgoing keys, and waits for
        /// NEWKEYS and switches incoming keys.
        /// </summary>
        private async Task KexAsync(bool isKexInitReceived) {
            pendingKex++;

            CreateAlgoLists();
            Kex kex = new Kex();
            await RequestKexInitAsync(kex, kexList, hostKeyList, cipherList, macList, compressionList).ConfigureAwait(false);

            int nonKexPacketCount = 0;

            if (!isKexInitReceived) {
                nonKexPacketCount = await DecryptPacketAsync(SSH_MSG_KEXINIT).ConfigureAwait(false);
                if (upper.VerboseLevel > 1)
                    upper.LogVerbose("Received kex init");
            }

            ParseKexInit(kex);
            CheckStrictIntegrity(nonKexPacketCount);

            // zlib turns compression on right after NEWKEYS. The delayed variant waits for
            // userauth success, but only in the first exchange; in a rekey it starts at once.
            if (kex.selectedCompressionIn == k_zlib) {
                isCompressionIn = true;
            } else if (kex.selectedCompressionIn == k_zlib_openssh_com) {
                isCompressionIn = true;
                if (isInitialKex)
                    isCompressionDelayedIn = true;
            }

            if (kex.selectedCompressionOut == k_zlib) {
                isCompressionOut = true;
            } else if (kex.selectedCompressionOut == k_zlib_openssh_com) {
                isCompressionOut = true;
                if (isInitialKex)
                    isCompressionDelayedOut = true;
            }

            switch (kex.selectedKex) {
                case k_curve25519_sha256:
                case k_curve25519_sha256_libssh_org:
                    kex.Hash = new Sha256();
                    await Ed25519KexAsync(kex).ConfigureAwait(false);
                    break;

                case k_ecdh_sha2_nistp256:
                    kex.Hash = new Sha256();
                    await EcdhKexAsync(EcdsaKey.GetEcParams(EcdsaKey.Curve.P256), kex).ConfigureAwait(false);
                    break;

                case k_ecdh_sha2_nistp384:
                    kex.Hash = new Sha384();
                    await EcdhKexAsync(EcdsaKey.GetEcParams(EcdsaKey.Curve.P384), kex).ConfigureAwait(false);
                    break;

                case k_ecdh_sha2_nistp521:
                    kex.Hash = new Sha512();
                    await EcdhKexAsync(EcdsaKey.GetEcParams(EcdsaKey.Curve.P521), kex).ConfigureAwait(false);
                    break;

                case k_diffie_hellman_group_exchange_sha256:
                    kex.Hash = new Sha256();
                    await DhgeKexAsync(kex).ConfigureAwait(false);
                    break;

                case k_diffie_hellman_group16_sha512:
                    kex.Hash = new Sha512();
                    await DiffieHellmanKexAsync(DHStandardGroups.rfc3526_4096, kex).ConfigureAwait(false);
                    break;

                case k_diffie_hellman_group18_sha512:
                    kex.Hash = new Sha512();
                    await DiffieHellmanKexAsync(DHStandardGroups.rfc3526_8192, kex).ConfigureAwait(false);
                    break;

                case k_diffie_hellman_group14_sha256:
                    kex.Hash = new Sha256();
                    await DiffieHellmanKexAsync(DHStandardGroups.rfc3526_2048, kex).ConfigureAwait(false);
                    break;

                case k_diffie_hellman_group14_sha1:
                    kex.Hash = new Sha1();
                    await DiffieHellmanKexAsync(DHStandardGroups.rfc3526_2048, kex).ConfigureAwait(false);
                    break;

                case k_diffie_hellman_group_exchange_sha1:
                    kex.Hash = new Sha1();
                    await DhgeKexAsync(kex).ConfigureAwait(false);
                    break;

                case k_diffie_hellman_group1_sha1:
                    kex.Hash = new Sha1();
                    await DiffieHellmanKexAsync(DHStandardGroups.rfc2409_1024, kex).ConfigureAwait(false);
                    break;

                case k_sntrup761x25519_sha512_openssh_com:
                case k_sntrup761x25519_sha512:
                    kex.Hash = new Sha512();
                    await SntrupX25519KexAsync(SNtruPrimeParameters.sntrup761, kex).ConfigureAwait(false);
                    break;

                default:
                    throw new NotSupportedException("Unsupported kex: " + kex.selectedKex);
            }

            // The first exchange's H becomes the session id for the rest of the connection.
            if (sessionId.Length == 0)
                sessionId = kex.H;

            await BeginKexAsync(kex).ConfigureAwait(false);
            FinalizeKex(kex);

            // Key exchange finalisation
            WorkBuffer output = InitOutput();
            output.WriteSshInt8(SSH_MSG_NEWKEYS);
            // Sent with EncryptToOutputQueueAsync because this code either holds kexMutex or runs
            // before any other sender exists.
            await EncryptToOutputQueueAsync(output).ConfigureAwait(false);

            if (upper.VerboseLevel > 1)
                upper.LogVerbose("Sending new keys message");

            // New outgoing keys start with the packet after NEWKEYS, which is why they are
            // installed only after it was sent.
            ApplyNewKeysOut(kex);

            // Strict mode restarts both sequence numbers at 0 after each NEWKEYS.
            if (isStrictKex)
                sequenceOut = 0;

            if (isCompressionOut && !isCompressionDelayedOut)
                compressionOut = new Compressor();

            // Packets that arrive before the peer's NEWKEYS are dispatched under the old keys. The
            // strict check rejects them during the first exchange.
            nonKexPacketCount = await DecryptPacketAsync(SSH_MSG_NEWKEYS).ConfigureAwait(false);
            if (upper.VerboseLevel > 1)
                upper.LogVerbose("Received new keys message");
            CheckStrictIntegrity(nonKexPacketCount);

            ApplyNewKeysIn(kex);

            if (isCompressionIn && !isCompressionDelayedIn)
                compressionIn = new Decompressor();

            if (isStrictKex)
                sequenceIn = 0;

            isInitialKex = false;
            isKeysNegociated = true;
            rekeyCount++;
            pendingKex--;
        }

        /// <summary>
        /// Derives key material as HASH(K || H || letter || session_id). When more bytes are
        /// needed, each extra block is HASH(K || H || all bytes so far). For example, 40 bytes from
        /// SHA-256 take one 32-byte block plus 8 bytes of a second block, and 64 bytes take two
        /// whole blocks.
        /// </summary>
        private void MakeNewKey(Kex kex, Span<byte> key, byte keyMod) {
            Hash hash = kex.Hash;

            hash.Init();
            // K is already encoded as an mpint, with its length prefix, which is the form the
            // derivation hashes.
            hash.Update(kex.K);
            hash.Update(kex.H);
            hash.Update(new ReadOnlySpan<byte>(in keyMod));
            hash.Update(sessionId);

            byte[] bytes = hash.Finish();
            if (key.Length <= hash.Size) {
                bytes.AsSpan(0, key.Length).CopyTo(key);
            } else {
                int pos = 0;
                do {
                    // The loop only runs while more than a whole hash remains, so this copy always
                    // fits.
                    bytes.AsSpan().CopyTo(key.Slice(pos));
                    pos += hash.Size;
                    hash.Init();
                    hash.Update(kex.K);
                    hash.Update(kex.H);
                    hash.Update(key.Slice(0, pos));
                    bytes = hash.Finish();
                } while (key.Length - pos > hash.Size);

                bytes.AsSpan(0, key.Length - pos).CopyTo(key.Slice(pos));
            }
        }

        /// <summary>
        /// Fixed-group Diffie-Hellman: generates a key pair in the given group, sends e, waits for
        /// the reply, and computes K and H from it.
        /// </summary>
        private async Task DiffieHellmanKexAsync(DHParameters parameters, Kex kex) {
            DHKeyGenerationParameters keyParams = new DHKeyGenerationParameters(new SecureRandom(), parameters);
            DHKeyPairGenerator keyGen = new DHKeyPairGenerator();
            keyGen.Init(keyParams);
            AsymmetricCipherKeyPair keypair = keyGen.GenerateKeyPair();

            await RequestInitDhAsync((DHPublicKeyParameters) keypair.Public).ConfigureAwait(false);

            int nonKexPacketCount = await DecryptPacketAsync(SSH_MSG_KEXDH_REPLY).ConfigureAwait(false);
            CheckStrictIntegrity(nonKexPacketCount);

            ParseReplyDh(parameters, keypair, kex);
        }

        private async Task RequestInitDhAsync(DHPublicKeyParameters publicKey) {
            WorkBuffer output = InitOutput();
            output.WriteSshInt8(SSH_MSG_KEXDH_INIT);
            output.WriteSshMpint(publicKey.Y);

            await EncryptToOutputQueueAsync(output).ConfigureAwait(false);
            if (upper.VerboseLevel > 1)
                upper.LogVerbose("Sending diffie-hellman kex init");
        }

        /// <summary>
        /// Reads the host key blob, the server's public value f and the signature. It computes the
        /// shared secret, then H over the banners, both KEXINIT payloads, the host key, e, f and K.
        /// </summary>
        private void ParseReplyDh(DHParameters parameters, AsymmetricCipherKeyPair keypair, Kex kex) {
            Span<byte> payload = GetInputPayload();
            int index = 0;

            Span<byte> hostKey = payload.ReadSshString(ref index);
            BigInteger theirKey = payload.ReadSshMpint(ref index);
            Span<byte> signature = payload.ReadSshString(ref index);
            if (upper.VerboseLevel > 1)
                upper.LogVerbose("Received diffie-hellman kex reply");

            DHPublicKeyParameters publicKey = new DHPublicKeyParameters(theirKey, parameters);
            DHBasicAgreement agreement = new DHBasicAgreement();
            agreement.Init(keypair.Private);
            BigInteger secret = agreement.CalculateAgreement(publicKey);

            WorkBuffer forHash = new WorkBuffer(100);
            // K is kept as its mpint encoding and appended as is to the hash input, so it is not
            // wrapped a second time.
            forHash.WriteSshMpint(secret);
            kex.K = forHash.Span.ToArray();
            forHash.Clear();

            forHash.WriteSshString(V_C);
            forHash.WriteSshString(V_S);
            forHash.WriteSshString(kex.I_C);
            forHash.WriteSshString(kex.I_S);
            forHash.WriteSshString(hostKey);
            forHash.WriteSshMpint(((DHPublicKeyParameters) keypair.Public).Y);
            forHash.WriteSshMpint(theirKey);
            forHash.Append(kex.K);
            kex.H = kex.Hash.Compute(forHash.Span);
            kex.SignatureBlob = signature.ToArray();
            kex.HostKeyBlob = hostKey.ToArray();
        }

        /// <summary>
        /// Group exchange: asks for a group in a size range, generates a key pair in the group the
        /// server returns, sends e and processes the reply. The same size values must appear in the
        /// hash, so minDhSize is passed along.
        /// </summary>
        private async Task DhgeKexAsync(Kex kex) {
            int minDhSize = (int) upper.Value(47);
            await RequestGroupDhgeAsync(minDhSize).ConfigureAwait(false);

            int nonKexPacketCount = await DecryptPacketAsync(SSH_MSG_KEX_DH_GEX_GROUP).ConfigureAwait(false);
            CheckStrictIntegrity(nonKexPacketCount);

            DHParameters parameters = KexParseDhgeGroup();

            DHKeyGenerationParameters keyParams = new DHKeyGenerationParameters(new SecureRandom(), parameters);
            DHKeyPairGenerator keyGen = new DHKeyPairGenerator();
            keyGen.Init(keyParams);
            AsymmetricCipherKeyPair keypair = keyGen.GenerateKeyPair();

            await RequestInitDhgeAsync((DHPublicKeyParameters) keypair.Public).ConfigureAwait(false);

            nonKexPacketCount = await DecryptPacketAsync(SSH_MSG_KEX_DH_GEX_REPLY).ConfigureAwait(false);
            CheckStrictIntegrity(nonKexPacketCount);

            ParseReplyDhge(parameters, keypair, kex, minDhSize);
        }

        private async Task RequestGroupDhgeAsync(int minDhSize) {
            WorkBuffer output = InitOutput();
            output.WriteSshInt8(SSH_MSG_KEX_DH_GEX_REQUEST);
            // Each bound is raised to minDhSize when it is larger. A minDhSize of 0 or 2048 sends
            // 1024/4096/8192, and 6000 sends 6000/6000/8192.
            output.WriteSshInt32(minDhSize > DHGE_MIN_SIZE ? minDhSize : DHGE_MIN_SIZE);
            output.WriteSshInt32(minDhSize > DHGE_PREFERRED_SIZE ? minDhSize : DHGE_PREFERRED_SIZE);
            output.WriteSshInt32(minDhSize > DHGE_MAX_SIZE ? minDhSize : DHGE_MAX_SIZE);

            await EncryptToOutputQueueAsync(output).ConfigureAwait(false);
            if (upper.VerboseLevel > 1)
                upper.LogVerbose("Sending diffie-hellman group exchange request");
        }

        /// <summary>
        /// Reads the prime P and generator G in that order and logs the bit length of P.
        /// </summary>
        private DHParameters KexParseDhgeGroup() {
            Span<byte> payload = GetInputPayload();
            int index = 0;
            BigInteger param1 = payload.ReadSshMpint(ref index);
            BigInteger param2 = payload.ReadSshMpint(ref index);

            if (upper.VerboseLevel > 1)
                upper.LogVerbose($"Received diffie-hellman group of size: {param1.BitCount}");

            return new DHParameters(param1, param2);
        }

        private async Task RequestInitDhgeAsync(DHPublicKeyParameters publicKey) {
            WorkBuffer output = InitOutput();
            output.WriteSshInt8(SSH_MSG_KEX_DH_GEX_INIT);
            output.WriteSshMpint(publicKey.Y);

            await EncryptToOutputQueueAsync(output).ConfigureAwait(false);
            if (upper.VerboseLevel > 1)
                upper.LogVerbose("Sending diffie-hellman group exchange kex init");
        }

        /// <summary>
        /// Like ParseReplyDh, but the hash also covers the three requested sizes and the group's P
        /// and G, in the order the group exchange defines.
        /// </summary>
        private void ParseReplyDhge(DHParameters parameters, AsymmetricCipherKeyPair keypair, Kex kex, int minDhSize) {
            Span<byte> payload = GetInputPayload();
            int index = 0;
            Span<byte> hostKey = payload.ReadSshString(ref index);
            BigInteger theirKey = payload.ReadSshMpint(ref index);
            Span<byte> signature = payload.ReadSshString(ref index);
            if (upper.VerboseLevel > 1)
                upper.LogVerbose("Received diffie-hellman group exchange kex reply");

            DHPublicKeyParameters publicKey = new DHPublicKeyParameters(theirKey, parameters);
            DHBasicAgreement agreement = new DHBasicAgreement();
            agreement.Init(keypair.Private);
            BigInteger secret = agreement.CalculateAgreement(publicKey);

            WorkBuffer forHash = new WorkBuffer(100);
            forHash.WriteSshMpint(secret);
            kex.K = forHash.Span.ToArray();
            forHash.Clear();

            forHash.WriteSshString(V_C);
            forHash.WriteSshString(V_S);
            forHash.WriteSshString(kex.I_C);
            forHash.WriteSshString(kex.I_S);
            forHash.WriteSshString(hostKey);
            // These three values must equal those sent in RequestGroupDhgeAsync, or the server's
            // signature over H will not verify.
            forHash.WriteSshInt32(minDhSize > DHGE_MIN_SIZE ? minDhSize : DHGE_MIN_SIZE);
            forHash.WriteSshInt32(minDhSize > DHGE_PREFERRED_SIZE ? minDhSize : DHGE_PREFERRED_SIZE);
            forHash.WriteSshInt32(minDhSize > DHGE_MAX_SIZE ? minDhSize : DHGE_MAX_SIZE);
            forHash.WriteSshMpint(parameters.P);
            forHash.WriteSshMpint(parameters.G);
            forHash.WriteSshMpint(((DHPublicKeyParameters) keypair.Public).Y);
            forHash.WriteSshMpint(theirKey);
            forHash.Append(kex.K);
            kex.H = kex.Hash.Compute(forHash.Span);
            kex.SignatureBlob = signature.ToArray();
            kex.HostKeyBlob = hostKey.ToArray();
        }

        /// <summary>
        /// ECDH on the given NIST curve: generates an ephemeral key pair, sends its point, and
        /// derives K and H from the reply.
        /// </summary>
        private async Task EcdhKexAsync(X9ECParameters ecParams, Kex kex) {
            ECDomainParameters parameters = new ECDomainParameters(ecParams.Curve, ecParams.G, ecParams.N, ecParams.H, ecParams.GetSeed());
            ECKeyGenerationParameters keyParams = new ECKeyGenerationParameters(parameters, new SecureRandom());
            ECKeyPairGenerator keyGen = new ECKeyPairGenerator();
            keyGen.Init(keyParams);
            AsymmetricCipherKeyPair keypair = keyGen.GenerateKeyPair();

            await RequestInitEcdhAsync((ECPublicKeyParameters)(keypair.Public)).ConfigureAwait(false);

            int nonKexPacketCount = await DecryptPacketAsync(SSH_MSG_KEX_ECDH_REPLY).ConfigureAwait(false);
            CheckStrictIntegrity(nonKexPacketCount);

            ParseReplyEcdh(parameters, keypair, kex);
        }

        private async Task RequestInitEcdhAsync(ECPublicKeyParameters publicKey) {
            WorkBuffer output = InitOutput();
            output.WriteSshInt8(SSH_MSG_KEX_ECDH_INIT);
            output.WriteSshEcpoint(publicKey.Q);

            await EncryptToOutputQueueAsync(output).ConfigureAwait(false);
            if (upper.VerboseLevel > 1)
                upper.LogVerbose("Sending ECDH kex init");
        }

        /// <summary>
        /// The hash covers both points in their encoded form. The shared secret is the x coordinate
        /// from the agreement, encoded as an mpint.
        /// </summary>
        private void ParseReplyEcdh(ECDomainParameters parameters, AsymmetricCipherKeyPair keypair, Kex kex) {
            Span<byte> payload = GetInputPayload();
            int index = 0;
            Span<byte> hostKey = payload.ReadSshString(ref index);
            ECPoint theirKey = payload.ReadSshEcpoint(parameters.Curve, ref index);
            Span<byte> signature = payload.ReadSshString(ref index);

            if (upper.VerboseLevel > 1)
                upper.LogVerbose("Received ECDH kex reply");

            ECPublicKeyParameters publicKey = new ECPublicKeyParameters(theirKey, parameters);
            ECDHCBasicAgreement agreement = new ECDHCBasicAgreement();
            agreement.Init(keypair.Private);
            BigInteger secret = agreement.CalculateAgreement(publicKey);

            WorkBuffer forHash = new WorkBuffer(100);
            forHash.WriteSshMpint(secret);
            kex.K = forHash.Span.ToArray();
            forHash.Clear();

            forHash.WriteSshString(V_C);
            forHash.WriteSshString(V_S);
            forHash.WriteSshString(kex.I_C);
            forHash.WriteSshString(kex.I_S);
            forHash.WriteSshString(hostKey);
            forHash.WriteSshEcpoint(((ECPublicKeyParameters)(keypair.Public)).Q);
            forHash.WriteSshEcpoint(theirKey);
            forHash.Append(kex.K);
            kex.H = kex.Hash.Compute(forHash.Span);
            kex.SignatureBlob = signature.ToArray();
            kex.HostKeyBlob = hostKey.ToArray();
        }

        /// <summary>
        /// X25519 exchange for the curve25519 methods, producing K and H from the server's reply.
        /// </summary>
        private async Task Ed25519KexAsync(Kex kex) {
            KeyGenerationParameters keyParams = new KeyGenerationParameters(new SecureRandom(), 256);
            X25519KeyPairGenerator keyGen = new X25519KeyPairGenerator();
            keyGen.Init(keyParams);
            AsymmetricCipherKeyPair keypair = keyGen.GenerateKeyPair();

            await RequestInitEd25519Async((X25519PublicKeyParameters)(keypair.Public)).ConfigureAwait(false);

            int nonKexPacketCount = await DecryptPacketAsync(SSH_MSG_KEX_ECDH_REPLY).ConfigureAwait(false);
            CheckStrictIntegrity(nonKexPacketCount);

            ParseReplyEd25519(keypair, kex);
        }

        private async Task RequestInitEd25519Async(X25519PublicKeyParameters publicKey) {
            WorkBuffer output = InitOutput();
            output.WriteSshInt8(SSH_MSG_KEX_ECDH_INIT);
            // The 32-byte encoded public key is sent as an SSH string, not as an mpint.
            byte[] key = publicKey.GetEncoded();
            output.WriteSshString(key);

            await EncryptToOutputQueueAsync(output).ConfigureAwait(false);
            if (upper.VerboseLevel > 1)
                upper.LogVerbose("Sending Ed25519 kex init");
        }

        private void ParseReplyEd25519(AsymmetricCipherKeyPair keypair, Kex kex) {
            Span<byte> payload = GetInputPayload();
            int index = 0;
            Span<byte> hostKey = payload.ReadSshString(ref index);
            Span<byte> theirKey = payload.ReadSshString(ref index);
            Span<byte> signature = payload.ReadSshString(ref index);

            if (upper.VerboseLevel > 1)
                upper.LogVerbose("Received Ed25519 kex reply");

            // The raw agreement bytes are read as an unsigned big-endian number and written as an
            // mpint, which drops leading zero bytes and adds a zero byte when the top bit is set,
            // the form K takes in the hash and in key derivation.
            X25519PublicKeyParameters publicKey = new X25519PublicKeyParameters(theirKey);
            X25519Agreement agreement = new X25519Agreement();
            agreement.Init(keypair.Private);
            byte[] k = new byte[agreement.AgreementSize];
            agreement.CalculateAgreement(publicKey, k.AsSpan());
            BigInteger secret = new BigInteger(1, k);

            WorkBuffer forHash = new WorkBuffer(100);
            forHash.WriteSshMpint(secret);
            kex.K = forHash.Span.ToArray();
            forHash.Clear();

            forHash.WriteSshString(V_C);
            forHash.WriteSshString(V_S);
            forHash.WriteSshString(kex.I_C);
            forHash.WriteSshString(kex.I_S);
            forHash.WriteSshString(hostKey);
            forHash.WriteSshString(((X25519PublicKeyParameters)(keypair.Public)).GetEncoded());
            forHash.WriteSshString(theirKey);
            forHash.Append(kex.K);
            kex.H = kex.Hash.Compute(forHash.Span);
            kex.SignatureBlob = signature.ToArray();
            kex.HostKeyBlob = hostKey.ToArray();
        }

        /// <summary>
        /// Hybrid exchange: generates an sntrup761 key pair and an X25519 key pair, sends both
        /// public keys joined in one string, and passes both pairs and the sent bytes to the reply
        /// parser.
        /// </summary>
        private async Task SntrupX25519KexAsync(SNtruPrimeParameters parameters, Kex kex) {
            SNtruPrimeKeyGenerationParameters sntrupKeyParams = new SNtruPrimeKeyGenerationParameters(new SecureRandom(), parameters);
            SNtruPrimeKeyPairGenerator sntrupKeyGen = new SNtruPrimeKeyPairGenerator();
            sntrupKeyGen.Init(sntrupKeyParams);
            AsymmetricCipherKeyPair sntrupKeypair = sntrupKeyGen.GenerateKeyPair();

            KeyGenerationParameters x25519KeyParams = new KeyGenerationParameters(new SecureRandom(), 256);
            X25519KeyPairGenerator x25519KeyGen = new X25519KeyPairGenerator();
            x25519KeyGen.Init(x25519KeyParams);
            AsymmetricCipherKeyPair x25519Keypair = x25519KeyGen.GenerateKeyPair();

            WorkBuffer encodedKeys = new WorkBuffer(100);
            // The sntrup public key comes first, then the X25519 key. The reply parser receives
            // the same buffer, so the order is fixed in both places.
            encodedKeys.Append(((SNtruPrimePublicKeyParameters) (sntrupKeypair.Public)).GetEncoded());
            encodedKeys.Append(((X25519PublicKeyParameters) (x25519Keypair.Public)).GetEncoded());

            await RequestInitSntrupX25519Async(encodedKeys).ConfigureAwait(false);

            int nonKexPacketCount = await DecryptPacketAsync(SSH_MSG_KEX_ECDH_REPLY).ConfigureAwait(false);
            CheckStrictIntegrity(nonKexPacketCount);

            ParseReplySntrupX25519(sntrupKeypair, x25519Keypair, encodedKeys, kex);
        }

        private async Task RequestInitSntrupX25519Async(WorkBuffer encodedKeys) {
            WorkBuffer output = InitOutput();
            output.WriteSshInt8(SSH_MSG_KEX_ECDH_INIT);
            output.WriteSshString(encodedKeys.Span);

            await EncryptToOutputQueueAsync(output).ConfigureAwait(false);
            if (upper.VerboseLevel > 1)
                upper.LogVerbose("Sending sntrup x25519 kex init");
        }

        /// <summary>
        /// Handles the server's list of all its host keys. When every plain key is already known,
        /// it prunes known-hosts entries for this host that are not in the list. Otherwise it asks
        /// the server to prove possession of the unknown keys and adds them only if every proof
        /// verifies. It does nothing unless the server was remembered during authentication.
        /// </summary>
        private async Task DoHostkeys(int index) {
            if (upper.VerboseLevel > 1)
                upper.LogVerbose("Received hostkeys-00@openssh.com request");

            if (!isRememberServer)
                return;

            Span<byte> keyrr = GetInputPayload();
            List<(PublicKey, byte[])> suppliedKeys = new List<(PublicKey, byte[])>();
            // Keys that fail to parse are logged and skipped. index starts just after the request
            // name and reply flag.
            while (index < keyrr.Length) {
                Span<byte> buff = keyrr.ReadSshString(ref index);
                try {
                    PublicKey key = PublicKey.PublicFromBlob(buff, upper);
                    suppliedKeys.Add((key, buff.ToArray()));
                } catch (Exception ex) {
                    upper.LogMessage($"Hostkey error: {ex.Message}");
                }
            }

            List<(PublicKey, byte[])> unknownKeys = new List<(PublicKey, byte[])>();
            KnownHosts? knownHosts = await KnownHosts.CreateAsync(upper.Combined.Token).ConfigureAwait(false);
            try {
                foreach ((PublicKey key, byte[] buff) in suppliedKeys) {
                    // Certificates are left out of both the unknown list and the known hosts
                    // update.
                    if (key.IsCert) {
                        if (upper.VerboseLevel > 1)
                            upper.LogVerbose($"Hostkey certificate ignored: {key.AlgoName}");
                    } else {
                        string keyString = PublicKey.Base64Blob(key, true);
                        if (knownHosts.Verify(host, port, keyString, false) == false)
                            unknownKeys.Add((key, buff));
                    }
                }

                if (unknownKeys.Count == 0) {
                    if (upper.VerboseLevel > 1)
                        upper.LogVerbose("All hostkeys submitted by server are known");

                    RemoveUnsupportedKeys(knownHosts, suppliedKeys);
                    await knownHosts.WriteAsync().ConfigureAwait(false);
                    return;
                }
            } finally {
                await knownHosts.DisposeAsync();
            }

            WorkBuffer output = InitOutput();
            output.WriteSshInt8(SSH_MSG_GLOBAL_REQUEST);
            output.WriteSshString("hostkeys-prove-00@openssh.com");
            // want_reply is 1, and the proofs arrive in a REQUEST_SUCCESS whose signatures follow
            // the order of the keys sent.
            output.WriteSshInt8(1);
            foreach ((_, byte[] key) in unknownKeys)
                output.WriteSshString(key);

            await EncryptAsync(output).ConfigureAwait(false);
            if (upper.VerboseLevel > 1)
                upper.LogVerbose($"Sending hostkeys-prove-00@openssh.com request ({unknownKeys.Count} unknown keys)");

            if (await DecryptPacketAsync(new int[] {SSH_MSG_REQUEST_SUCCESS, SSH_MSG_REQUEST_FAILURE}).ConfigureAwait(false) == SSH_MSG_REQUEST_SUCCESS) {
                if (upper.VerboseLevel > 1)
                    upper.LogVerbose("Reveived hostkeys-prove-00@openssh.com reply");

                Span<byte> proofs = GetInputPayload();
                index = 0;
                int i = 0;
                bool verifyOnlyKnown = true;
                while (index < proofs.Length) {
                    Span<byte> sigd = proofs.ReadSshString(ref index);
                    int j = 0;
                    string typ = sigd.ReadSshUtf8String(ref j);
                    Span<byte> sig = sigd.ReadSshString(ref j);
                    (PublicKey key, byte[] buf) = unknownKeys[i++];

                    // RSA proofs name their own hash, so the key is switched to it before
                    // verifying.
                    if (key.Type == SshKeyType.RSA) {
                        if (typ == k_ssh_rsa)
                            key.MakeSha1();
                        else if (typ == k_rsa_sha2_256)
                            key.MakeSha256();
                        else if (typ == k_rsa_sha2_512)
                            key.MakeSha512();
                    }

                    // Each proof signs the request name, the session id and the key blob, which
                    // ties it to this connection.
                    WorkBuffer plainSigd = new WorkBuffer(100);
                    plainSigd.WriteSshString("hostkeys-prove-00@openssh.com");
                    plainSigd.WriteSshString(sessionId);
                    plainSigd.WriteSshString(buf);
                    if (!key.Verify(sig, plainSigd.Span)) {
                        upper.LogMessage($"Hostkey verification failed: {typ}");
                        verifyOnlyKnown = false;
                    }
                }

                // One bad proof means none of the unknown keys are added.
                if (verifyOnlyKnown) {
                    knownHosts = await KnownHosts.CreateAsync(upper.Combined.Token).ConfigureAwait(false);
                    try {
                        foreach ((PublicKey key, _) in unknownKeys)
                            knownHosts.Add(host, port, key);

                        if (upper.VerboseLevel > 1)
                            upper.LogVerbose($"Proven hostkeys added: {unknownKeys.Count}");

                        RemoveUnsupportedKeys(knownHosts, suppliedKeys);
                        await knownHosts.WriteAsync().ConfigureAwait(false);
                    } finally {
                        await knownHosts.DisposeAsync();
                    }
                }
            } else {
                upper.LogMessage("hostkeys-prove-00@openssh.com request failed");
            }
        }

        /// <summary>
        /// Passes the Base64 blobs of every key the server listed to
        /// KnownHosts.RemoveUnsupportedKeys for this host and port, and logs how many entries it
        /// removed.
        /// </summary>
        private void RemoveUnsupportedKeys(KnownHosts knownHosts, List<(PublicKey, byte[])> suppliedKeys) {
            string[] keyStrings = new string[suppliedKeys.Count];
            for (int i = 0; i < suppliedKeys.Count; i++) {
                (PublicKey key, _) = suppliedKeys[i];
                keyStrings[i] = PublicKey.Base64Blob(key, true);
            }

            int count = knownHosts.RemoveUnsupportedKeys(host, port, keyStrings);
            if (count > 0 && upper.VerboseLevel > 1)
                upper.LogVerbose($"Deprecated hostkeys removed: {count}");
        }

        private void ParseDebug() {
            Span<byte> payload = GetInputPayload();
            int index = 0;
            // The peer's always-display flag makes the message visible even at low verbosity.
            bool debugAlwaysDisplay = payload.ReadSshInt8(ref index) != 0;
            string debugMessage = payload.ReadSshUtf8String(ref index);
            if (upper.VerboseLevel > 1 || debugAlwaysDisplay)
                upper.LogVerbose($"Received debug message:\r\n{debugMessage}");
        }

        /// <summary>
        /// Logs the reason code and message, with a generic text per code when the message is
        /// empty, then cancels the Graceful token so the rest of the program shuts down.
        /// </summary>
        private void ParseDisconnect() {
            Span<byte> payload = GetInputPayload();
            int index = 0;
            int reasonCode = payload.ReadSshInt32(ref index);
            string debugMessage = payload.ReadSshUtf8String(ref index);

            if (upper.VerboseLevel > 1)
                upper.LogVerbose($"Received disconnection message, code: {reasonCode}");

            if (debugMessage.Length > 0 && upper.VerboseLevel > 1)
                upper.LogVerbose($"Reason: {debugMessage}");

            switch (reasonCode) {
                case SSH_DISCONNECT_HOST_NOT_ALLOWED_TO_CONNECT:
                    if (upper.VerboseLevel > 1 && debugMessage.Length <= 0)
                        upper.LogVerbose("Host not allowed to connect");
                    break;
                case SSH_DISCONNECT_PROTOCOL_ERROR:
                    if (upper.VerboseLevel > 1 && debugMessage.Length <= 0)
                        upper.LogVerbose("Protocol error");
                    break;
                case SSH_DISCONNECT_KEY_EXCHANGE_FAILED:
                    if (upper.VerboseLevel > 1 && debugMessage.Length <= 0)
                        upper.LogVerbose("Key exchange failed");
                    break;
                case SSH_DISCONNECT_HOST_AUTHENTICATION_FAILED:
                    if (upper.VerboseLevel > 1 && debugMessage.Length <= 0)
                        upper.LogVerbose("Host authentication failed");
                    break;
                case SSH_DISCONNECT_MAC_ERROR:
                    if (upper.VerboseLevel > 1 && debugMessage.Length <= 0)
                        upper.LogVerbose("MAC error");
                    break;
                case SSH_DISCONNECT_COMPRESSION_ERROR:
                    if (upper.VerboseLevel > 1 && debugMessage.Length <= 0)
                        upper.LogVerbose("Compression error");
                    break;
                case SSH_DISCONNECT_SERVICE_NOT_AVAILABLE:
                    if (upper.VerboseLevel > 1 && debugMessage.Length <= 0)
                        upper.LogVerbose("Service not available");
                    break;
                case SSH_DISCONNECT_PROTOCOL_VERSION_NOT_SUPPORTED:
                    if (upper.VerboseLevel > 1 && debugMessage.Length <= 0)
                        upper.LogVerbose("Protocol version not supported");
                    break;
                case SSH_DISCONNECT_HOST_KEY_NOT_VERIFIABLE:
                    if (upper.VerboseLevel > 1 && debugMessage.Length <= 0)
                        upper.LogVerbose("Host key not verifiable");
                    break;
                case SSH_DISCONNECT_CONNECTION_LOST:
                    if (upper.VerboseLevel > 1 && debugMessage.Length <= 0)
                        upper.LogVerbose("Connection lost");
                    break;
                case SSH_DISCONNECT_BY_APPLICATION:
                    if (upper.VerboseLevel > 1 && debugMessage.Length <= 0)
                        upper.LogVerbose("Disconnected by application\r\n");
                    break;
                case SSH_DISCONNECT_TOO_MANY_CONNECTIONS:
                    if (upper.VerboseLevel > 1 && debugMessage.Length <= 0)
                        upper.LogVerbose("Too many connections");
                    break;
                case SSH_DISCONNECT_AUTH_CANCELLED_BY_USER:
                    if (upper.VerboseLevel > 1 && debugMessage.Length <= 0)
                        upper.LogVerbose("Cancelled by user");
                    break;
                case SSH_DISCONNECT_NO_MORE_AUTH_METHODS_AVAILABLE:
                    if (upper.VerboseLevel > 1 && debugMessage.Length <= 0)
                        upper.LogVerbose("No more authentication methods available");
                    break;
                case SSH_DISCONNECT_ILLEGAL_USER_NAME:
                    if (upper.VerboseLevel > 1 && debugMessage.Length <= 0)
                        upper.LogVerbose("Illegal user name");
                    break;
                default:
                    if (upper.VerboseLevel > 1 && debugMessage.Length <= 0)
                        upper.LogVerbose("Unknown disconnection reason");
                    break;
            }

            upper.Graceful.Cancel();
        }

        /// <summary>
        /// Order of preference: the first entry found in the server's list wins, so SHA-512 beats
        /// SHA-256.
        /// </summary>
        private static readonly string[] serverSigAlgs = { k_rsa_sha2_512, k_rsa_sha2_256 };

        /// <summary>
        /// Reads name/value pairs. Only server-sig-algs is used, to choose the RSA signature hash
        /// for user keys.
        /// </summary>
        private void ParseExtensionInfo() {
            Span<byte> payload = GetInputPayload();
            int index = 0;
            int infoCount = payload.ReadSshInt32(ref index);
            if (upper.VerboseLevel > 1)
                upper.LogVerbose("Received extension info message");

            for (int i = 0; i < infoCount; i++) {
                string infoName = payload.ReadSshUtf8String(ref index);
                string infoValue = payload.ReadSshUtf8String(ref index);

                if (String.CompareOrdinal(infoName, "server-sig-algs") == 0) {
                    if (upper.VerboseLevel > 1)
                        upper.LogVerbose($"Server accepts public key types: {infoValue}");

                    string[] algs = infoValue.Split(',');
                    foreach (string alg in serverSigAlgs) {
                        // For example, a list of "ssh-ed25519,rsa-sha2-256" sets rsaPublicAlgo to
                        // the 256 variant, and a list without either variant leaves it unchanged.
                        if (Array.IndexOf(algs, alg) >= 0) {
                            rsaPublicAlgo = alg;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Hands the host keys notice to DoHostkeys. Every other global request is logged and, when
        /// a reply is wanted, refused.
        /// </summary>
        private async Task ParseGlobalRequestAsync() {
            Span<byte> payload = GetInputPayload();
            int index = 0;
            string requestType = payload.ReadSshUtf8String(ref index);
            bool wantReply = payload.ReadSshInt8(ref index) != 0;

            if (requestType == "hostkeys-00@openssh.com") {
                await DoHostkeys(index).ConfigureAwait(false);
                return;
            }

            if (upper.VerboseLevel > 1)
                upper.LogVerbose($"Received global request: {requestType}, {(wantReply ? "needs reply" : "no need to reply")}");

            if (wantReply) {
                WorkBuffer output = InitOutput();
                output.WriteSshInt8(SSH_MSG_REQUEST_FAILURE);
                await EncryptAsync(output).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Builds one line of the negotiation error. It names the algorithm that would be selected
        /// if every supported algorithm were enabled, or says none is supported. For two directions
        /// it names both results when they differ.
        /// </summary>
        private string MakeMismatchMessage(string type, string localAlgos, string peerAlgos, string? peerAlgos2) {
            if ((peerAlgos2 == null) || (peerAlgos == peerAlgos2)) {
                string? realAlgo = SelectAlgo(localAlgos, peerAlgos, isServer);
                if (realAlgo == null)
                    return $"\n! no supported {type} for: {peerAlgos}";

                return $"\n  enable {type}: {realAlgo}";
            }

            string? value1 = SelectAlgo(localAlgos, peerAlgos, isServer);
            string? value2 = SelectAlgo(localAlgos, peerAlgos2, isServer);
            if ((value1 == null) || (value2 == null))
                return $"\n! no supported {type} for: {peerAlgos} or {peerAlgos2}";
            if (value1 == value2)
                return $"\n  enable {type}: {value1}";

            return $"\n  enable {type}: {value1} and {value2}";
        }

        /// <summary>
        /// Reads the peer's KEXINIT, selects one algorithm per category, and collects every
        /// mismatch into a single exception. On the first exchange it also detects strict mode and
        /// stores the payload as I_S.
        /// </summary>
        private void ParseKexInit(Kex kex) {
            Span<byte> payload = GetInputPayload();
            // The payload starts with a 16-byte random cookie, which is not used.
            int index = 16; //16 cookie bytes
            string peerKexList = payload.ReadSshUtf8String(ref index);
            string peerHostkeyList = payload.ReadSshUtf8String(ref index);
            string peerCipherListOut = payload.ReadSshUtf8String(ref index);
            string peerCipherListIn = payload.ReadSshUtf8String(ref index);
            string peerMacListOut = payload.ReadSshUtf8String(ref index);
            string peerMacListIn = payload.ReadSshUtf8String(ref index);
            string peerCompressionListOut = payload.ReadSshUtf8String(ref index);
            string peerCompressionListIn = payload.ReadSshUtf8String(ref index);

            StringBuilder mismatchBuilder = new StringBuilder();

            // kexList includes the appended extension and strict marker names, but no name the
            // peer lists matches them.
            kex.selectedKex = SelectAlgo(kexList, peerKexList, isServer);
            if (kex.selectedKex == null)
                mismatchBuilder.Append(MakeMismatchMessage("kex", SshAlgorithms.MakeCompleteKexList(), peerKexList, null));

            if (isInitialKex)
                isStrictKex = IsStrict(peerKexList);

            kex.selectedHostKeyAlgo = SelectAlgo(hostKeyList, peerHostkeyList, isServer);
            if (kex.selectedHostKeyAlgo == null)
                mismatchBuilder.Append(MakeMismatchMessage("host key", SshAlgorithms.MakeCompleteHostKeyList(), peerHostkeyList, null));

            kex.selectedCipherOut = SelectAlgo(cipherList, peerCipherListOut, isServer);
            bool cipherOutHasAuthTag = Cipher.IsAuthenticated(kex.selectedCipherOut);

            kex.selectedCipherIn = SelectAlgo(cipherList, peerCipherListIn, isServer);
            bool cipherInHasAuthTag = Cipher.IsAuthenticated(kex.selectedCipherIn);

            if ((kex.selectedCipherOut == null) || (kex.selectedCipherIn == null))
                mismatchBuilder.Append(MakeMismatchMessage("cipher", SshAlgorithms.MakeCompleteCipherList(), peerCipherListOut, peerCipherListIn));

            kex.selectedMacOut = SelectAlgo(macList, peerMacListOut, isServer);
            kex.selectedMacIn = SelectAlgo(macList, peerMacListIn, isServer);
            // A missing MAC is an error only when the cipher for that direction has no tag of its
            // own.
            if (((kex.selectedMacOut == null) && !cipherOutHasAuthTag) || ((kex.selectedMacIn == null) && !cipherInHasAuthTag))
                mismatchBuilder.Append(MakeMismatchMessage("mac", SshAlgorithms.MakeCompleteMacList(), peerMacListOut, peerMacListIn));

            if (((kex.selectedMacOut == null) && cipherOutHasAuthTag) || ((kex.selectedMacIn == null) && cipherInHasAuthTag)) {
                if (upper.VerboseLevel > 1)
                    upper.LogVerbose("Mac algo mismatch ignored because of authenticated cipher match, the server could reject algo negociation");
            }

            kex.selectedCompressionOut = SelectAlgo(compressionList, peerCompressionListOut, isServer);
            kex.selectedCompressionIn = SelectAlgo(compressionList, peerCompressionListIn, isServer);
            // The mismatch hint uses the local compression list, not a complete list.
            if ((kex.selectedCompressionOut == null) || (kex.selectedCompressionIn == null))
                mismatchBuilder.Append(MakeMismatchMessage("compression", compressionList, peerCompressionListOut, peerCompressionListIn));

            if (mismatchBuilder.Length > 0)
                throw new Exception("SSH algo negociation failed:" + mismatchBuilder);

            // I_S starts at the message type byte and ends before the padding, the same span the
            // peer hashes.
            kex.I_S = input.AsSpan(5, 1 + payload.Length).ToArray();
            if (upper.VerboseLevel > 1) {
                string signAlgoOut = cipherOutHasAuthTag ? "implicit by cipher" : kex.selectedMacOut;
                string signAlgoIn = cipherInHasAuthTag ? "implicit by cipher" : kex.selectedMacIn;
                upper.LogVerbose($"Selected algorithms: {kex.selectedKex}{(isStrictKex ? "(strict)" : String.Empty)}, {kex.selectedHostKeyAlgo}, {kex.selectedCipherOut}, {kex.selectedCipherIn}, {signAlgoOut}, {signAlgoIn}, {kex.selectedCompressionOut}, {kex.selectedCompressionIn}");
            }
        }

        /// <summary>
        /// Accepts open requests for X11, forwarded TCP and agent channels. It creates a
        /// ForwardChannel with the peer's id and limits and queues it for a consumer. Unknown types
        /// get an open failure.
        /// </summary>
        public async Task ParseOpenChannelAsync() {
            Span<byte> payload = GetInputPayload();
            int index = 0;
            string type = payload.ReadSshUtf8String(ref index);
            int remoteId = payload.ReadSshInt32(ref index);
            uint remoteWindow = (uint) payload.ReadSshInt32(ref index);
            int remoteMaxPacket = payload.ReadSshInt32(ref index);

            // A negative value means more than int.MaxValue, which remoteMaxPacket cannot hold.
            if (remoteMaxPacket < 0)
                throw new InvalidDataException($"Remote max packet size too big: {(uint) remoteMaxPacket}");

            ChannelType cType;
            string originatorAddress = String.Empty;
            int originatorPort = 0;
            string connectedAddress = String.Empty;
            int connectedPort = 0;

            if (String.CompareOrdinal(type, k_x11) == 0) {
                cType = ChannelType.X11_FORWARDING;
                originatorAddress = payload.ReadSshUtf8String(ref index);
                originatorPort = payload.ReadSshInt32(ref index);
            } else if (String.CompareOrdinal(type, k_forwarded_tcpip) == 0) {
                cType = ChannelType.REVERSE_FORWARDING;
                connectedAddress = payload.ReadSshUtf8String(ref index);
                connectedPort = payload.ReadSshInt32(ref index);
                originatorAddress = payload.ReadSshUtf8String(ref index);
                originatorPort = payload.ReadSshInt32(ref index);
            } else if (String.CompareOrdinal(type, k_auth_agent_openssh_com) == 0) {
                cType = ChannelType.AGENT_FORWARDING;
            } else {
                if (upper.VerboseLevel > 1)
                    upper.LogVerbose($"Received channel open request with unknown type: {type}");

                await RespondOpenFailureAsync(remoteId, SSH_OPEN_UNKNOWN_CHANNEL_TYPE).ConfigureAwait(false);
                return;
            }

            if (upper.VerboseLevel > 1) {
                string typeS = cType switch
                {
                    ChannelType.REVERSE_FORWARDING => "reverse",
                    ChannelType.AGENT_FORWARDING => "agent",
                    _ => "X11"
                };

                upper.LogVerbose($"Received channel open request: {typeS}");
            }

            ForwardChannel newChannel = NewForwardChannel();
            newChannel.remoteId = remoteId;
            newChannel.remoteWindow = remoteWindow;
            newChannel.remoteMaxPacket = remoteMaxPacket;
            newChannel.originatorAddress = originatorAddress;
            newChannel.originatorPort = originatorPort;
            newChannel.connectedAddress = connectedAddress;
            newChannel.connectedPort = connectedPort;

            switch (cType) {
                case ChannelType.REVERSE_FORWARDING:
                    NewRemoteTunnel.Enqueue(newChannel);
                    break;

                case ChannelType.X11_FORWARDING:
                    NewX11Tunnel.Enqueue(newChannel);
                    break;

                case ChannelType.AGENT_FORWARDING:
                    NewAgentTunnel.Enqueue(newChannel);
                    break;
            }
        }

        public void ParseServiceAccept() {
            Span<byte> payload = GetInputPayload();
            int index = 0;
            string acceptedService = payload.ReadSshUtf8String(ref index);
            if (upper.VerboseLevel > 1)
                upper.LogVerbose("Received service accepted message");

            if ((String.CompareOrdinal(acceptedService, k_ssh_userauth) != 0) && (upper.VerboseLevel > 1))
                throw new Exception($"Unexpected accepted service: {acceptedService}");
        }

        /// <summary>
        /// Logs how far back the refused packet was. For example, sequenceOut 120 and a reported
        /// 117 give 3, and unsigned arithmetic keeps the difference right across wraparound.
        /// </summary>
        private void ParseUnimplemented() {
            Span<byte> payload = GetInputPayload();
            if (payload.Length < 4)
                throw new InvalidDataException("Invalid unimplemented message");

            if (upper.VerboseLevel > 1) {
                uint seq = (uint) payload.Unpack32(0);
                uint seqDiff = sequenceOut - seq;
                upper.LogVerbose($"Received unimplemented message for {seqDiff} packets ago");
            }
        }

        /// <summary>
        /// Shows the server banner with control characters filtered out. The second string is read
        /// and skipped.
        /// </summary>
        private void ParseUserauthBanner() {
            Span<byte> payload = GetInputPayload();
            int index = 0;
            string bannerMessage = payload.ReadSshUtf8String(ref index);
            payload.ReadSshString(ref index);
            bannerMessage = bannerMessage.FilterControlChars();

            if (upper.VerboseLevel > 1)
                upper.LogVerbose($"Received userauth banner: {bannerMessage}");

            upper.Banner(bannerMessage, host);
        }

        /// <summary>
        /// Replaces userauthFlags with the methods the server still accepts plus PARTIAL when
        /// flagged. Unknown method names are ignored, so an empty or foreign list leaves PENDING.
        /// </summary>
        private void ParseUserauthFailure(Auth auth) {
            Span<byte> payload = GetInputPayload();
            int i = 0;
            string availableAuths = payload.ReadSshUtf8String(ref i);
            bool partialSuccess = payload.ReadSshInt8(ref i) != 0;
            if (upper.VerboseLevel > 1)
                upper.LogVerbose($"Received userauth failure: {availableAuths}{(partialSuccess ? ";partial" : String.Empty)}");

            Userauth flags = partialSuccess ? Userauth.PARTIAL : Userauth.PENDING;
            i = 0;
            foreach (string auth_ in availableAuths.Split(',')) {
                switch (auth_) {
                    case Ssh.k_password:
                        flags |= Userauth.PASSWORD;
                        break;
                    case Ssh.k_publickey:
                        flags |= Userauth.KEY;
                        break;
                    case Ssh.k_keyboard_interactive:
                        flags |= Userauth.INTERACTIVE;
                        break;
                    case Ssh.k_gssapi_with_mic:
                        flags |= Userauth.GSSAPI;
                        break;
                }
            }

            auth.userauthFlags = flags;
        }

        private void ParseUserauthGssapiResponse(Auth auth, Gssapi gssapi) {
            Span<byte> payload = GetInputPayload();
            int i = 0;
            Span<byte> token = payload.ReadSshString(ref i);
            if (upper.VerboseLevel > 1)
                upper.LogVerbose("Received userauth gssapi response");

            gssapi.ProcessResponse(token);
        }

        /// <summary>
        /// Returns true while the GSSAPI context still has an output token to send, which keeps the
        /// token loop in TryAuthGssapiAsync going.
        /// </summary>
        private bool ParseUserauthGssapiToken(Gssapi gssapi) {
            Span<byte> payload = GetInputPayload();
            int i = 0;
            Span<byte> token = payload.ReadSshString(ref i);
            if (upper.VerboseLevel > 1)
                upper.LogVerbose("Received userauth gssapi token");

            gssapi.ProcessToken(token);
            return gssapi.Token.Length > 0;
        }

        /// <summary>
        /// Parses an info request into prompts with their echo flags. Name, instruction and prompts
        /// are filtered for control characters, the third string is skipped, and more than 10
        /// prompts throws.
        /// </summary>
        private void ParseUserauthInfoRequest(Auth auth, out SshInteractive interactive) {
            Span<byte> payload = GetInputPayload();
            int index = 0;
            string name = payload.ReadSshUtf8String(ref index);
            string instruction = payload.ReadSshUtf8String(ref index);
            payload.ReadSshUtf8String(ref index);
            int promptCount = payload.ReadSshInt32(ref index);

            if (promptCount > SSH_INTERACTIVE_PROMPT_COUNT_MAX)
                throw new InvalidOperationException($"Received userauth info request with too many prompts: {promptCount}");

            interactive = new SshInteractive {
                name = name.FilterControlChars(),
                instruction = instruction.FilterControlChars()
            };

            for (int i = 0; i < promptCount; i++) {
                string prompt = payload.ReadSshUtf8String(ref index);
                bool echoPrompt = payload.ReadSshInt8(ref index) != 0;
                interactive.prompts.Add((prompt.FilterControlChars(), echoPrompt));
            }

            if (upper.VerboseLevel > 1) {
                StringBuilder verboseBuilder = new StringBuilder();
                verboseBuilder.Append("Received userauth info request:");
                if (interactive.name.Length > 0)
                    verboseBuilder.Append($"\r\n[Name->{interactive.name}]");
                if (interactive.instruction.Length > 0)
                    verboseBuilder.Append($"\r\n[Instruction->{interactive.instruction}]");
                for (int i = 0; i < interactive.prompts.Count; i++)
                    verboseBuilder.Append($"\r\n[Prompt->{interactive.prompts[i].Item1}]");

                upper.LogVerbose(verboseBuilder.ToString());
            }

            // Marks the state as prompting. The next FAILURE overwrites it with method flags.
            auth.userauthFlags = Userauth.PROMPT;
        }

        /// <summary>
        /// A SUCCESS must have an empty payload. It is also where delayed compression starts in
        /// both directions.
        /// </summary>
        private void ParseUserauthSuccess() {
            if (upper.VerboseLevel > 1)
                upper.LogVerbose("Received userauth success");

            if (GetInputPayload().Length > 0)
                throw new InvalidDataException("Userauth success invalid payload");

            if (isCompressionIn && isCompressionDelayedIn) {
                compressionIn = new Decompressor();
                isCompressionDelayedIn = false;
            }

            if (isCompressionOut && isCompressionDelayedOut) {
                compressionOut = new Compressor();
                isCompressionDelayedOut = false;
            }
        }

        /// <summary>
        /// Reason code, message, and an empty language tag.
        /// </summary>
        public async Task RequestDisconnectAsync(int reasonCode, string message) {
            WorkBuffer output = InitOutput();
            output.WriteSshInt8(SSH_MSG_DISCONNECT);
            output.WriteSshInt32(reasonCode);
            output.WriteSshString(message);
            output.WriteSshString();

            await EncryptAsync(output).ConfigureAwait(false);
            if (upper.VerboseLevel > 1)
                upper.LogVerbose("Sending disconnect request");
        }

        /// <summary>
        /// Computes a MIC over the session id and the userauth request fields (type byte, user,
        /// service, method) and sends it. The server checks the same bytes, so the field order
        /// matters.
        /// </summary>
        private async Task RequestGssapiMicAsync(Auth auth, Gssapi gssapi) {
            WorkBuffer message = new WorkBuffer(100);
            message.WriteSshString(sessionId);
            message.WriteSshInt8(SSH_MSG_USERAUTH_REQUEST);
            message.WriteSshString(auth.user);
            message.WriteSshString(k_ssh_connection);
            message.WriteSshString(k_gssapi_with_mic);

            byte[] mic = gssapi.GetMic(message.Span);
            WorkBuffer output = InitOutput();
            output.WriteSshInt8(SSH_MSG_USERAUTH_GSSAPI_MIC);
            output.WriteSshString(mic);

            await EncryptAsync(output).ConfigureAwait(false);
            if (upper.VerboseLevel > 1)
                upper.LogVerbose($"Sending gssapi mic, {mic.Length} bytes");
        }

        private async Task RequestGssapiTokenAsync(Gssapi gssapi) {
            WorkBuffer output = InitOutput();
            output.WriteSshInt8(SSH_MSG_USERAUTH_GSSAPI_TOKEN);
            output.WriteSshString(gssapi.Token);

            await EncryptAsync(output).ConfigureAwait(false);
            if (upper.VerboseLevel > 1)
                upper.LogVerbose("Sending gssapi token");
        }

        /// <summary>
        /// Sends KEXINIT with a random cookie, the same cipher, MAC and compression lists for both
        /// directions, empty language lists, first_kex_packet_follows false and a zero reserved
        /// field. I_C is copied before the buffer is padded, encrypted and returned to the pool.
        /// </summary>
        private async Task RequestKexInitAsync(Kex kex, string kexList, string hostKeyList, string encryptionList, string macList, string compressionList) {
            WorkBuffer output = InitOutput();
            output.WriteSshInt8(SSH_MSG_KEXINIT);
            RandomNumberGenerator.Fill(output.AllocSpan(output.Size, 16));
            output.WriteSshString(kexList);
            output.WriteSshString(hostKeyList);
            output.WriteSshString(encryptionList);
            output.WriteSshString(encryptionList);
            output.WriteSshString(macList);
            output.WriteSshString(macList);
            output.WriteSshString(compressionList);
            output.WriteSshString(compressionList);
            output.WriteSshString();
            output.WriteSshString();
            output.WriteSshInt8(0);
            output.WriteSshInt32(0);
            kex.I_C = output.Span.Slice(5).ToArray();

            await EncryptToOutputQueueAsync(output).ConfigureAwait(false);
            if (upper.VerboseLevel > 1)
                upper.LogVerbose("Sending kex init");
        }

        /// <summary>
        /// Asks the server to start or stop forwarding a remote port. want_reply is 1, so the
        /// answer arrives in globalRequestSuccess.
        /// </summary>
        public async Task RequestRemoteForwardingAsync(bool isCancel, string address, int port) {
            WorkBuffer output = InitOutput();
            output.WriteSshInt8(SSH_MSG_GLOBAL_REQUEST);
            output.WriteSshString(isCancel ? k_cancel_tcpip_forward : k_tcpip_forward);
            output.WriteSshInt8(1);
            output.WriteSshString(address);
            output.WriteSshInt32(port);

            await EncryptAsync(output).ConfigureAwait(false);
            if (upper.VerboseLevel > 1)
                upper.LogVerbose($"Sending reverse port forward {(isCancel ? "cancel" : String.Empty)} request : {address}:{port}");
        }

        public async Task RequestUserauthAsync() {
            WorkBuffer output = InitOutput();
            output.WriteSshInt8(SSH_MSG_SERVICE_REQUEST);
            output.WriteSshString(k_ssh_userauth);

            await EncryptAsync(output).ConfigureAwait(false);
            if (upper.VerboseLevel > 1)
                upper.LogVerbose("Sending userauth service request");
        }

        /// <summary>
        /// Lists the mechanisms from the GSSAPI context, each OID DER-encoded inside an SSH string.
        /// </summary>
        public async Task RequestUserauthGssapiAsync(string user, Gssapi gssapi) {
            WorkBuffer output = InitOutput();
            output.WriteSshInt8(SSH_MSG_USERAUTH_REQUEST);
            output.WriteSshString(user);
            output.WriteSshString(k_ssh_connection);
            output.WriteSshString(k_gssapi_with_mic);
            List<string> oids = gssapi.Oids;
            output.WriteSshInt32(oids.Count);
            foreach (string oidString in oids) {
                DerObjectIdentifier oid = new DerObjectIdentifier(oidString);
                output.WriteSshString(oid.GetEncoded());
            }

            await EncryptAsync(output).ConfigureAwait(false);
            if (upper.VerboseLevel > 1)
                upper.LogVerbose($"Sending userauth GSSAPI: {oids.Count} mechanisms");
        }

        /// <summary>
        /// Sends an empty language tag, and submethods as given or empty.
        /// </summary>
        public async Task RequestUserauthInteractiveAsync(string user, string? submethods) {
            WorkBuffer output = InitOutput();
            output.WriteSshInt8(SSH_MSG_USERAUTH_REQUEST);
            output.WriteSshString(user);
            output.WriteSshString(k_ssh_connection);
            output.WriteSshString(k_keyboard_interactive);
            output.WriteSshString();
            output.WriteSshString(submethods ?? String.Empty);

            await EncryptAsync(output).ConfigureAwait(false);
            if (upper.VerboseLevel > 1)
                upper.LogVerbose("Sending userauth interactive request");
        }

        /// <summary>
        /// Builds a publickey userauth request. For RSA keys it first switches the hash to the one
        /// from server-sig-algs. When signing, it signs the session id followed by the request from
        /// the type byte on, and passes the request buffer to SignAsync together with those bytes.
        /// </summary>
        public async Task RequestUserauthKeyAsync(string user, PublicKey key, bool isSignature) {
            if ((key.Type == SshKeyType.RSA) && (rsaPublicAlgo != null)) {
                if (rsaPublicAlgo == k_rsa_sha2_256)
                    key.MakeSha256();
                else
                    key.MakeSha512();
            }

            // A certified key is named by its certificate algorithm and a plain key by its
            // signature algorithm, which may be an rsa-sha2 variant.
            string keyName = key.IsCert ? key.AlgoSignatureName : key.SignatureName;
            WorkBuffer request = InitOutput();
            request.WriteSshInt8(SSH_MSG_USERAUTH_REQUEST);
            request.WriteSshString(user);
            request.WriteSshString(k_ssh_connection);
            request.WriteSshString(k_publickey);
            request.WriteSshInt8(Helper.ToByte(isSignature));
            request.WriteSshString(keyName);
            key.AppendPublicBlob(request);

            if (isSignature) {
                WorkBuffer toSign = new WorkBuffer(100);
                toSign.WriteSshString(sessionId);
                // Offset 5 skips the header that InitOutput reserved, so the signed data starts at
                // the message type.
                toSign.Append(request.AsSpan(5));

                await key.SignAsync(request, toSign.Memory, upper).ConfigureAwait(false);
            }

            await EncryptAsync(request).ConfigureAwait(false);
            if (upper.VerboseLevel > 1) {
                if (isSignature) {
                    string signFormat = key.SignatureName;
                    if (keyName != key.SignatureName)
                        signFormat = $"{signFormat}({keyName})";
                    upper.LogVerbose($"Sending userauth public key signature: {signFormat}");
                } else {
                    upper.LogVerbose($"Validating public key: {keyName}");
                }
            }
        }

        /// <summary>
        /// The "none" method either lets the user in or makes the server answer with its list of
        /// accepted methods.
        /// </summary>
        private async Task RequestUserauthNoneAsync(Auth auth) {
            WorkBuffer output = InitOutput();
            output.WriteSshInt8(SSH_MSG_USERAUTH_REQUEST);
            output.WriteSshString(auth.user);
            output.WriteSshString(k_ssh_connection);
            output.WriteSshString(k_none);

            await EncryptAsync(output).ConfigureAwait(false);
            if (upper.VerboseLevel > 1)
                upper.LogVerbose("Sending userauth init request");
            auth.currentRequest = k_none;
        }

        /// <summary>
        /// The change-password flag is false, so this is a plain login attempt.
        /// </summary>
        private async Task RequestUserauthPasswordAsync(Auth auth, string password) {
            WorkBuffer output = InitOutput();
            output.WriteSshInt8(SSH_MSG_USERAUTH_REQUEST);
            output.WriteSshString(auth.user);
            output.WriteSshString(k_ssh_connection);
            output.WriteSshString(k_password);
            output.WriteSshInt8(0);
            output.WriteSshString(password);

            await EncryptAsync(output).ConfigureAwait(false);
            if (upper.VerboseLevel > 1)
                upper.LogVerbose("Sending userauth password request" + (password.Length == 0 ? " -" : String.Empty));
            auth.currentRequest = k_password;
        }

        /// <summary>
        /// Accepts a channel the server opened, announcing this side's id, window and max packet
        /// for it.
        /// </summary>
        public async Task RespondOpenConfirmationAsync(Channel channel) {
            WorkBuffer output = InitOutput();
            output.WriteSshInt8(SSH_MSG_CHANNEL_OPEN_CONFIRMATION);
            output.WriteSshInt32(channel.remoteId);
            output.WriteSshInt32(channel.localId);
            output.WriteSshInt32(channel.localWindow);
            output.WriteSshInt32(channel.localMaxPacket);

            await EncryptAsync(output).ConfigureAwait(false);
            if (upper.VerboseLevel > 1)
                upper.LogVerbose($"Sending channel open confirmation: {channel.localId}|{channel.remoteId}");
        }

        /// <summary>
        /// Refuses a channel the server tried to open, with empty description and language strings.
        /// </summary>
        public async Task RespondOpenFailureAsync(int remoteId, int reasonCode) {
            WorkBuffer output = InitOutput();
            output.WriteSshInt8(SSH_MSG_CHANNEL_OPEN_FAILURE);
            output.WriteSshInt32(remoteId);
            output.WriteSshInt32(reasonCode);
            output.WriteSshString();
            output.WriteSshString();

            await EncryptAsync(output).ConfigureAwait(false);
            if (upper.VerboseLevel > 1)
                upper.LogVerbose($"Sending channel open FAILURE: -|{remoteId} reason = {reasonCode}");
        }

        /// <summary>
        /// Sends the collected answers in prompt order, logging only whether each was empty, then
        /// clears them so the next info request starts fresh. The count covers every entry, while
        /// only string and SecretString entries are written.
        /// </summary>
        public async Task RespondUserauthInteractiveAsync(SshInteractive interactive) {
            WorkBuffer output = InitOutput();
            output.WriteSshInt8(SSH_MSG_USERAUTH_INFO_RESPONSE);
            output.WriteSshInt32(interactive.responses.Count);
            StringBuilder verboseInfo = new StringBuilder();

            foreach (object response in interactive.responses) {
                if (response is string responseS) {
                    output.WriteSshString(responseS);
                    verboseInfo.Append($"{(responseS.Length > 0 ? "*" : "-")}");
                } else if (response is SecretString responseSS) {
                    output.WriteSshString(responseSS.ToString());
                    verboseInfo.Append($"{(responseSS.Length > 0 ? "*" : "-")}");
                }
            }

            await EncryptAsync(output).ConfigureAwait(false);
            interactive.Reset();
            if (upper.VerboseLevel > 1)
                upper.LogVerbose($"Sending userauth interactive response: {verboseInfo}");
        }

        /// <summary>
        /// Sends an IGNORE packet, which the peer discards. PingLoopAsync uses it as a keepalive,
        /// and it updates lastActivityTick like any other sent packet.
        /// </summary>
        public async Task SendNopAsync() {
            WorkBuffer output = InitOutput();
            output.WriteSshInt8(SSH_MSG_IGNORE);
            await EncryptAsync(output).ConfigureAwait(false);
            if (upper.VerboseLevel > 2)
                upper.LogVerbose("Sending nop");
        }
    }
}
