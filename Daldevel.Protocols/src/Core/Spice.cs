using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using System.Linq;

namespace Daldevel.Protocols.Core;

/// <summary>
/// Connexion SPICE multi-canal
/// Gère les connexions aux canaux: Main, Display, Inputs, Cursor
/// </summary>
internal class Spice
{
    /// <summary>Vrai pour tracer chaque message display individuellement (très verbeux).</summary>
    internal static bool VerboseTrace { get; set; } = false;

    /// <summary>Timeout de connexion TCP en millisecondes (défaut 10000). Défini depuis le SpiceClient.</summary>
    internal int ConnectionTimeout { get; set; } = 10000;

    private string host = string.Empty;
    private int port;
    private string? password;
    private uint sessionId;
    
    private Connection? mainConnection;
    private Connection? displayConnection;
    private Connection? inputsConnection;
    private Connection? cursorConnection;
    private Connection? playbackConnection;
    private Connection? recordConnection;
    private Connection? webdavConnection;
    
    private SpiceMainChannel? mainChannel;
    private SpiceDisplayChannel? displayChannel;
    private SpiceInputsChannel? inputsChannel;
    private SpiceStreamChannel? streamChannel;
    private SpiceAgentChannel? agentChannel;
    private SpicePlaybackChannel? playbackChannel;
    private SpiceRecordChannel? recordChannel;
    private SpiceWebDavChannel? webdavChannel;
    
    private Task? mainLoopTask;
    private Task? displayLoopTask;
    private Task? inputsLoopTask;
    private Task? cursorLoopTask;
    private Task? playbackLoopTask;
    private Task? recordLoopTask;
    private Task? webdavLoopTask;

    // Mini-header utilise par canal. La negociation du lien utilise toujours
    // l'en-tete complet de 18 octets; apres la reponse serveur, le mode est
    // choisi par la capability COMMON_CAP_MINI_HEADER.
    private bool mainUseMiniHeader = false;
    private bool displayUseMiniHeader = false;
    private bool inputsUseMiniHeader = false;
    private bool cursorUseMiniHeader = false;
    private bool playbackUseMiniHeader = false;
    private bool recordUseMiniHeader = false;
    private bool webdavUseMiniHeader = false;
    private ulong serialNumber = 0;
    
    private CancellationTokenSource cancelSource = new CancellationTokenSource();
    
    private List<(byte Type, byte Id)> availableChannels = new();
    private TaskCompletionSource<bool> channelsListReceived = new();
    
    private uint mouseMode = 2; // Client mode par defaut (on prefere client, serveur si indisponible)
    
    // Surface principale
    private readonly Dictionary<uint, SpiceSurface> surfaces = new();
    private SpiceSurface? primarySurface;
    
    // Cache d'images pour CACHE_ME / FROM_CACHE
    private readonly Dictionary<ulong, SkiaSharp.SKBitmap> imageCache = new();
    
    // Cache des palettes — distinct du cache d'images
    private readonly Dictionary<ulong, uint[]> paletteCache = new();
    
    // Cache du curseur
    private readonly Dictionary<ulong, (SkiaSharp.SKBitmap Bitmap, int HotX, int HotY)> cursorCache = new();
    private bool cursorVisible = false;

    // ACK
    private readonly uint[] ackGeneration = new uint[CHANNEL_COUNT];
    private readonly uint[] ackWindow = new uint[CHANNEL_COUNT];
    private readonly uint[] ackMessageCount = new uint[CHANNEL_COUNT];
    
    // File d'envoi multi-thread sur Inputs pour protéger la
    // boucle display d'un canal bloqué.
    private readonly ConcurrentQueue<(byte[] Buffer, int Length)> _inputsSendQueue = new();
    private readonly SemaphoreSlim _inputsSendSignal = new(0);
    private readonly object _drawLock = new();
    private readonly object _flushGuard = new();

    // Tampon réutilisable pour FlushFrame (taille stable entre trames)
    private byte[]? _flushBuffer;
    internal SpiceMainChannel? MainChannel => mainChannel;

    // Tâche de drainage des écritures Inputs (cf. SendInputMessage)
    private Task? _inputsDrainTask;
    private const int CHANNEL_COUNT = 7;

    /// <summary>Vrai pendant la phase de déconnexion: les boucles doivent arrêter
    /// de toucher les ressources (surfaces, bitmaps) et sortir tôt. Empêche
    /// qu'une surface en cours de Dispose soit dessinée par une boucle.</summary>
    internal bool IsDisconnecting => _disconnecting;
    private volatile bool _disconnecting = false;

    /// <summary>
    /// Lock visant à sérialiser les opérations de dessin (encode/copy local et
    /// flush bitmap). À acquérir pour toute opération qui lit/écrit le contenu
    /// d'une surface ou de primarySurface.RawPixels.
    /// </summary>
    internal object DrawLock => _drawLock;

    // Flush périodique de FrameReceived : rafraîchit la view à cadence fixe
    // (interval), pour qu'une trame dirty soit poussée même si aucun drain
    // explicite ne passe par FlushFrame.
    private volatile bool _frameDirty;
    private long _lastFrameNotifyTicks;            // dernier moment où FrameReceived a poussé
    private Timer? _frameTimer;
    private const int FRAME_INTERVAL_MS = 16;     // ~60 fps

    // Sentinelle de stall: tick count auquel une trame a été effectivement
    // pushée à la view. Sert de point de reference pour détecter un arrêt
    // durable du flux d'affichage.
    private long _lastFrameSentTicks;
    private bool _stallWarned;

    // Diagnostics: compteurs pour les messages display
    internal int _displayMsgTotal = 0;
    private int _drawCopyCount = 0;
    private int _drawFillCount = 0;
    private int _drawBlendCount = 0;
    private int _drawOtherCount = 0;
    private int _copyBitsCount = 0;
    internal int _fromCacheMissCount = 0;

    // Changement de résolution en attente, notifié hors de _drawLock
    private int _pendingResWidth;
    private int _pendingResHeight;
    private bool _pendingResChanged;

    // ====== Événements ======
    
    public event Action? Connected;
    public event Action? Disconnected;
    public event Action? InputsReady;  // Déclenché quand le canal Inputs est prêt pour les entrées
    public event Action<byte[], int, int, int>? FrameReceived;
    public event Action<string>? LogMessage;
    public event Action<int, int>? ResolutionChanged;
    public event Action<SkiaSharp.SKBitmap?, int, int>? CursorShapeChanged;
    public event Action<bool>? CursorVisibilityChanged;
    
    // ====== Clipboard events ======
    internal event Action<uint, uint[]>? ClipboardGrab;
    internal event Action<uint, uint>? ClipboardRequest;
    internal event Action<uint, uint, byte[]>? ClipboardData;
    internal event Action<uint>? ClipboardRelease;

    internal void OnClipboardGrab(uint sel, uint[] types) => ClipboardGrab?.Invoke(sel, types);
    internal void OnClipboardRequest(uint sel, uint type) => ClipboardRequest?.Invoke(sel, type);
    internal void OnClipboardData(uint sel, uint type, byte[] data) => ClipboardData?.Invoke(sel, type, data);
    internal void OnClipboardRelease(uint sel) => ClipboardRelease?.Invoke(sel);

    // ====== Audio playback events ======
    internal event Action? AudioPlaybackStarted;
    internal event Action? AudioPlaybackStopped;
    internal void OnAudioPlaybackStarted() => AudioPlaybackStarted?.Invoke();
    internal void OnAudioPlaybackStopped() => AudioPlaybackStopped?.Invoke();

    // ====== Audio record events ======
    internal event Action? AudioRecordStarted;
    internal event Action? AudioRecordStopped;
    internal void OnAudioRecordStarted() => AudioRecordStarted?.Invoke();
    internal void OnAudioRecordStopped() => AudioRecordStopped?.Invoke();

    // ====== WebDAV events ======
    internal event Action? SharedFolderConnected;
    internal event Action? SharedFolderDisconnected;
    internal void OnSharedFolderConnected() => SharedFolderConnected?.Invoke();
    internal void OnSharedFolderDisconnected() => SharedFolderDisconnected?.Invoke();

    // ====== Properties ======
    
    /// <summary>Callback pour diagnostic de connexion (appelé depuis la boucle de flush quand bloqué)</summary>
    internal Func<string?>? DiagnosticCallback { get; set; }
    
    /// <summary>Callback heartbeat appelé depuis la sentinelle pour logger l'état périodiquement</summary>
    internal Action? HeartbeatCallback { get; set; }
    
    public int Width => primarySurface?.Width ?? 0;
    public int Height => primarySurface?.Height ?? 0;
    public uint MouseMode => mouseMode;

    // ====== Agent commands (public methods for SpiceClient) ======

    internal void SendClipboardGrab(uint[] types) => agentChannel?.SendClipboardGrab(types);
    internal void RequestClipboardData(uint type) => agentChannel?.SendClipboardRequest(type);
    internal void SendClipboardData(uint type, byte[] data) => agentChannel?.SendClipboardData(type, data);
    internal void ReleaseClipboard() => agentChannel?.SendClipboardRelease();
    internal void SendMonitorsConfig(int w, int h) => agentChannel?.SendMonitorsConfig(w, h);

    // ====== Audio playback ======
    internal bool AudioEnabled
    {
        get => playbackChannel?.AudioEnabled ?? true;
        set { if (playbackChannel != null) playbackChannel.AudioEnabled = value; }
    }

    // ====== Audio record ======
    internal bool AudioRecordEnabled
    {
        get => recordChannel?.AudioRecordEnabled ?? true;
        set { if (recordChannel != null) recordChannel.AudioRecordEnabled = value; }
    }

    // ====== WebDAV ======
    internal string? SharedFolderPath
    {
        get => webdavChannel?.SharedFolderPath;
        set { if (webdavChannel != null) webdavChannel.SharedFolderPath = value; }
    }

    // ====== Proxy config (set by SpiceClient before connecting) ======
    internal ProxyType ProxyType { get; set; } = ProxyType.PROXY_TYPE_NONE;
    internal string? ProxyHost { get; set; }
    internal int ProxyPort { get; set; }
    internal string? ProxyUser { get; set; }
    internal string? ProxyPassword { get; set; }
    internal bool KeepAlive { get; set; } = false;
    internal bool TlsEnabled { get; set; } = false;

    private Connection CreateConnection()
    {
        Connection conn = new TcpConnection() { Timeout = ConnectionTimeout, KeepAlive = KeepAlive };
        if (ProxyType != ProxyType.PROXY_TYPE_NONE)
        {
            var proxyParams = new Upper(_ => { _.SetCompleted(); });
            proxyParams.SetString(ParameterId.PARAMETER_UPPER_HOST, ProxyHost!);
            proxyParams.SetValue(ParameterId.PARAMETER_UPPER_PORT, (long)ProxyPort);
            proxyParams.SetString(ParameterId.PARAMETER_UPPER_USER, ProxyUser!);
            proxyParams.SetString(ParameterId.PARAMETER_UPPER_PASSWORD, ProxyPassword!);
            proxyParams.SetValue(ParameterId.PARAMETER_UPPER_STATUS, 100L);
            conn = ProxyType switch
            {
                ProxyType.PROXY_TYPE_SOCKS4 => new ProxySocks4(conn, proxyParams, false),
                ProxyType.PROXY_TYPE_SOCKS4A => new ProxySocks4(conn, proxyParams, true),
                ProxyType.PROXY_TYPE_SOCKS5 => new ProxySocks5(conn, proxyParams),
                ProxyType.PROXY_TYPE_HTTP => new ProxyHttp(conn, proxyParams),
                _ => conn
            };
        }
        if (TlsEnabled)
        {
            var tlsParams = new Upper(_ =>
            {
                // No one is asked here: a certificate that neither the chain nor the known-hosts
                // list trusts is refused.
                if (_ is CallbackSslCertificateVerify verifyArgs)
                    verifyArgs.Response = SslCertificateVerifyResponse.SSL_CERTIFICATE_ABORT;
                _.SetCompleted();
            });
            tlsParams.SetString(ParameterId.PARAMETER_UPPER_SERVER_NAME, host);
            conn = new TlsConnection(conn, tlsParams);
        }
        return conn;
    }

    // ====== Méthodes publiques ======
    
    /// <summary>
    /// Connexion à un serveur SPICE
    /// </summary>
    public void Connect(string host, int port, string? password = null)
    {
        this.host = host;
        this.port = port;
        this.password = password;
        cancelSource = new CancellationTokenSource();
        _disconnecting = false;
        channelsListReceived = new TaskCompletionSource<bool>();
        availableChannels.Clear();
        
        // Boucle de session séparée (non awaitée immédiatement)
        _ = Task.Run(DoSessionAsync);
    }
    
    /// <summary>
    /// Déconnexion
    /// </summary>
    public void Disconnect()
    {
        _disconnecting = true;
        try { cancelSource.Cancel(); }
        catch (ObjectDisposedException) { }
    }
    
    // ====== Connexion/Session ======
    
    /// <summary>
    /// Boucle principale de session SPICE
    /// </summary>
    private async Task DoSessionAsync()
    {
        try
        {
            // 1. Connexion au serveur
            LogImportant("Connexion à {0}:{1}...", host, port);

            // Connexion principale
            mainConnection = CreateConnection();
            await mainConnection.ConnectAsync(host, port, NetworkFamilyHint.IPV_ANY, cancelSource.Token);
            LogImportant("Connexion TCP établie");
            
            // 2. Négociation du canal principal (type 1 = Main)
            await NegotiateChannelAsync(mainConnection.Stream, 1, 0, 0);
            LogImportant($"Canal principal négocié, session_id={sessionId}");
            
            // 3. Traitement des messages du canal principal
            mainChannel = new SpiceMainChannel(this);
            displayChannel = new SpiceDisplayChannel(this);
            streamChannel = new SpiceStreamChannel(this, displayChannel.Codecs);
            agentChannel = new SpiceAgentChannel(this);
            playbackChannel = new SpicePlaybackChannel(this);
            recordChannel = new SpiceRecordChannel(this);
            webdavChannel = new SpiceWebDavChannel(this);
            inputsChannel = new SpiceInputsChannel(this);

            mainLoopTask = Task.Run(async () => await DoInputLoopAsync(mainConnection.Stream, SpiceChannel.Main));
            
            // 4. Attendre la liste des canaux disponibles
            Log("Attente de la liste des canaux...");
            var timeoutTask = Task.Delay(5000, cancelSource.Token);
            var completed = await Task.WhenAny(channelsListReceived.Task, timeoutTask);
            if (completed == timeoutTask)
            {
                LogImportant("Timeout en attendant la liste des canaux");
                throw new TimeoutException("Timeout en attendant la liste des canaux");
            }
            
            // 5. Ouvrir les canaux secondaires
            await OpenSecondaryChannelsAsync();
            
            // 6. Boucle d'attente: quitte dès qu'un canal critique (main ou display) se termine,
            // afin que la session soit fermée proprement.
            var pending = new List<Task>();
            if (mainLoopTask != null) pending.Add(mainLoopTask);
            if (displayLoopTask != null) pending.Add(displayLoopTask);
            var delayTask = Task.Delay(Timeout.Infinite, cancelSource.Token);
            pending.Add(delayTask);
            try
            {
                var first = await Task.WhenAny(pending);
                if (first != delayTask)
                {
                    var which = first == mainLoopTask ? "Main" : first == displayLoopTask ? "Display" : "inconnu";
                    LogImportant($"Canal critique [{which}] terminé — fermeture de la session");
                }
            }
            catch (OperationCanceledException) { }
        }
        catch (OperationCanceledException)
        {
            LogImportant("Connexion annulée");
        }
        catch (Exception ex)
        {
            LogImportant("Erreur: {0}", ex.Message);
        }
        finally
        {
            // Phase de déconnexion: signalé aux boucles pour qu'elles
            // arrêtent de toucher les ressources avant qu'on ne Dispose
            // les connections, surfaces et bitmaps de cache.
            _disconnecting = true;
            try { cancelSource.Cancel(); }
            catch (ObjectDisposedException) { }

            StopFrameTimer();

            // Vider la file d'inputs et réveiller la boucle de drainage
            // avant de fermer les connexions.
            while (_inputsSendQueue.TryDequeue(out var item))
                System.Buffers.ArrayPool<byte>.Shared.Return(item.Buffer);
            try { _inputsSendSignal.Release(); } catch (ObjectDisposedException) { }
            try { _inputsDrainTask?.Wait(2000); } catch { }

            playbackChannel?.Dispose();
            recordChannel?.Dispose();
            webdavChannel?.Dispose();
            mainConnection?.Close();
            displayConnection?.Close();
            inputsConnection?.Close();
            cursorConnection?.Close();
            playbackConnection?.Close();
            recordConnection?.Close();
            webdavConnection?.Close();

            // Free unmanaged bitmaps inside the lock so that any concurrent
            // reader (FlushFrame, ProcessStreamData) gets a clean miss instead of
            // a Dispose-during-Draw race.
            lock (_drawLock)
            {
                foreach (var s in surfaces.Values) s.Dispose();
                surfaces.Clear();
                primarySurface = null;
                ClearImageCache();
            }
            foreach (var (bmp, _, _) in cursorCache.Values) bmp.Dispose();
            cursorCache.Clear();
            
            Disconnected?.Invoke();
            CloseTraceFile();
        }
    }
    
    /// <summary>
    /// Ouverture des canaux secondaires
    /// </summary>
    private async Task OpenSecondaryChannelsAsync()
    {
        // Display est le canal le plus critique. On l'ouvre et on démarre la boucle AVANT
        // les autres canaux.

        var displayInfo = availableChannels.FirstOrDefault(c => c.Type == 2);
        var inputsInfo = availableChannels.FirstOrDefault(c => c.Type == 3);
        var cursorInfo = availableChannels.FirstOrDefault(c => c.Type == 4);

        // Canal Display (en premier, le plus important)
        if (displayInfo.Type != 0 || displayInfo.Id != 0)
        {
            try
            {
                LogImportant("Ouverture du canal Display...");
                displayConnection = CreateConnection();
                await displayConnection.ConnectAsync(host, port, NetworkFamilyHint.IPV_ANY, cancelSource.Token);
                await NegotiateChannelAsync(displayConnection.Stream, 2, displayInfo.Id, sessionId);
                LogImportant("Canal Display connecté");
            }
            catch (Exception ex)
            {
                LogImportant("ÉCHEC canal Display: {0}", ex.Message);
                throw;
            }
        }

        // IMPORTANT: avant la boucle display, envoyer le MSGC_DISPLAY_INIT pour annoncer
        // notre capacité à recevoir des images depuis le cache (CACHE_ME/FROM_CACHE).
        if (displayConnection != null)
        {
            SendDisplayInit();
        }

        // Démarrer la boucle de lecture display IMMÉDIATEMENT après la négociation.
        if (displayConnection != null)
        {
            displayLoopTask = Task.Run(async () =>
                await DoInputLoopAsync(displayConnection.Stream, SpiceChannel.Display));
        }
        StartFrameTimer();

        // On considère la connexion OK dès que Display est prêt
        LogImportant("Canal Display opérationnel");
        Connected?.Invoke();

        // Petite pause pour laisser le temps au main/display de démarrer
        await Task.Delay(200, cancelSource.Token);

        // Canal Inputs (critique pour le clavier/souris)
        if (inputsInfo.Type != 0 || inputsInfo.Id != 0)
        {
            try
            {
                LogImportant("Ouverture du canal Inputs...");
                inputsConnection = CreateConnection();
                await inputsConnection.ConnectAsync(host, port, NetworkFamilyHint.IPV_ANY, cancelSource.Token);
                // Timeout de 60 s pour la négociation du canal inputs
                using var timeoutCts = CancellationTokenSource.CreateLinkedTokenSource(cancelSource.Token);
                timeoutCts.CancelAfter(60000);
                try
                {
                    await NegotiateChannelAsync(inputsConnection.Stream, 3, inputsInfo.Id, sessionId, timeoutCts.Token);
                    LogImportant("Canal Inputs connecté");
                }
                catch (OperationCanceledException) when (!cancelSource.IsCancellationRequested)
                {
                    LogImportant("Délai d'expiration Inputs - canal non disponible");
                    inputsConnection?.Close();
                    inputsConnection = null;
                }
            }
            catch (Exception ex)
            {
                LogImportant("Erreur canal Inputs: {0}", ex.Message);
                inputsConnection?.Close();
                inputsConnection = null;
            }
        }
        
        await Task.Delay(200, cancelSource.Token);
        
        if (cursorInfo.Type != 0 || cursorInfo.Id != 0)
        {
            try
            {
                LogImportant("Ouverture du canal Cursor...");
                cursorConnection = CreateConnection();
                await cursorConnection.ConnectAsync(host, port, NetworkFamilyHint.IPV_ANY, cancelSource.Token);
                // Timeout de 60 s pour la négociation du canal cursor (aligné sur inputs)
                using (var timeoutCts = CancellationTokenSource.CreateLinkedTokenSource(cancelSource.Token))
                {
                    timeoutCts.CancelAfter(60000); // 60 secondes
                    try
                    {
                        await NegotiateChannelAsync(cursorConnection.Stream, 4, cursorInfo.Id, sessionId, timeoutCts.Token);
                        LogImportant("Canal Cursor connecté");
                    }
                    catch (OperationCanceledException) when (!cancelSource.IsCancellationRequested)
                    {
                        LogImportant("Délai d'expiration Cursor - canal non disponible");
                        cursorConnection?.Close();
                        cursorConnection = null;
                    }
                }
            }
            catch (Exception ex)
            {
                LogImportant("Erreur canal Cursor: {0}", ex.Message);
                cursorConnection?.Close();
                cursorConnection = null;
            }
        }
        
        // Maintenant démarrer les tâches de lecture pour Inputs et Cursor
        Log("Démarrage des boucles de lecture Inputs/Cursor");

        // IMPORTANT: démarrer le drainage de la file d'envoi inputs AVANT toute
        // opération qui pourrait bloquer (cf. SendInputMessage et DrainInputsSendQueueAsync).
        if (inputsConnection != null)
        {
            _inputsDrainTask = Task.Run(() => DrainInputsSendQueueAsync());
            inputsLoopTask = Task.Run(async () =>
                await DoInputLoopAsync(inputsConnection.Stream, SpiceChannel.Inputs));
            LogImportant("Canal Inputs prêt");
            InputsReady?.Invoke();
        }
        
        if (cursorConnection != null)
        {
            cursorLoopTask = Task.Run(async () =>
                await DoInputLoopAsync(cursorConnection.Stream, SpiceChannel.Cursor));
        }

        // ── Canal Playback ──
        var playbackInfo = availableChannels.FirstOrDefault(c => c.Type == 5);
        if (playbackInfo.Type != 0 || playbackInfo.Id != 0)
        {
            try
            {
                LogImportant("Ouverture du canal Playback...");
                playbackConnection = CreateConnection();
                await playbackConnection.ConnectAsync(host, port, NetworkFamilyHint.IPV_ANY, cancelSource.Token);
                using (var timeoutCts = CancellationTokenSource.CreateLinkedTokenSource(cancelSource.Token))
                {
                    timeoutCts.CancelAfter(60000);
                    try
                    {
                        await NegotiateChannelAsync(playbackConnection.Stream, 5, playbackInfo.Id, sessionId, timeoutCts.Token);
                        LogImportant("Canal Playback connecté");
                    }
                    catch (OperationCanceledException) when (!cancelSource.IsCancellationRequested)
                    {
                        LogImportant("Délai d'expiration Playback - canal non disponible");
                        playbackConnection?.Close();
                        playbackConnection = null;
                    }
                }
            }
            catch (Exception ex)
            {
                LogImportant("Erreur canal Playback: {0}", ex.Message);
                playbackConnection?.Close();
                playbackConnection = null;
            }
        }

        // ── Canal Record ──
        var recordInfo = availableChannels.FirstOrDefault(c => c.Type == 6);
        if (recordInfo.Type != 0 || recordInfo.Id != 0)
        {
            try
            {
                LogImportant("Ouverture du canal Record...");
                recordConnection = CreateConnection();
                await recordConnection.ConnectAsync(host, port, NetworkFamilyHint.IPV_ANY, cancelSource.Token);
                using (var timeoutCts = CancellationTokenSource.CreateLinkedTokenSource(cancelSource.Token))
                {
                    timeoutCts.CancelAfter(60000);
                    try
                    {
                        await NegotiateChannelAsync(recordConnection.Stream, 6, recordInfo.Id, sessionId, timeoutCts.Token);
                        LogImportant("Canal Record connecté");
                    }
                    catch (OperationCanceledException) when (!cancelSource.IsCancellationRequested)
                    {
                        LogImportant("Délai d'expiration Record - canal non disponible");
                        recordConnection?.Close();
                        recordConnection = null;
                    }
                }
            }
            catch (Exception ex)
            {
                LogImportant("Erreur canal Record: {0}", ex.Message);
                recordConnection?.Close();
                recordConnection = null;
            }
        }

        // ── Canal WebDAV (SPICE_CHANNEL_WEBDAV = 11) ──
        var webdavInfo = availableChannels.FirstOrDefault(c => c.Type == 11);
        if (webdavInfo.Type != 0 || webdavInfo.Id != 0)
        {
            try
            {
                LogImportant("Ouverture du canal WebDAV...");
                webdavConnection = CreateConnection();
                await webdavConnection.ConnectAsync(host, port, NetworkFamilyHint.IPV_ANY, cancelSource.Token);
                using (var timeoutCts = CancellationTokenSource.CreateLinkedTokenSource(cancelSource.Token))
                {
                    timeoutCts.CancelAfter(60000);
                    try
                    {
                        await NegotiateChannelAsync(webdavConnection.Stream, 11, webdavInfo.Id, sessionId, timeoutCts.Token);
                        LogImportant("Canal WebDAV connecté");
                    }
                    catch (OperationCanceledException) when (!cancelSource.IsCancellationRequested)
                    {
                        LogImportant("Délai d'expiration WebDAV - canal non disponible");
                        webdavConnection?.Close();
                        webdavConnection = null;
                    }
                }
            }
            catch (Exception ex)
            {
                LogImportant("Erreur canal WebDAV: {0}", ex.Message);
                webdavConnection?.Close();
                webdavConnection = null;
            }
        }

        // Démarrer les boucles de lecture des canaux additionnels
        if (playbackConnection != null)
        {
            playbackLoopTask = Task.Run(async () =>
                await DoInputLoopAsync(playbackConnection.Stream, SpiceChannel.Playback));
            LogImportant("Canal Playback prêt");
        }

        if (recordConnection != null)
        {
            recordLoopTask = Task.Run(async () =>
                await DoInputLoopAsync(recordConnection.Stream, SpiceChannel.Record));
            LogImportant("Canal Record prêt");
        }

        if (webdavConnection != null)
        {
            webdavLoopTask = Task.Run(async () =>
                await DoInputLoopAsync(webdavConnection.Stream, SpiceChannel.WebDav));
            LogImportant("Canal WebDAV prêt");
        }

        Log("Tous les canaux secondaires configurés");
    }
    
    // ====== Négociation du canal ======
    
    /// <summary>
    /// Négociation d'un canal SPICE avec authentification RSA
    /// </summary>
    private async Task NegotiateChannelAsync(Stream stream, byte channelType, byte channelId, uint connectionId, CancellationToken? ct = null)
    {
        // Lien toujours envoyé avec les capacités du protocole 2. Après la
        // réponse serveur, le mode effectif dépend de COMMON_CAP_MINI_HEADER.
        // Le link message ne peut pas utiliser le mini-header.

        // LINK_HDR
        var linkHdr = new SpiceLinkHeader
        {
            magic = LinkMessage.SPICE_MAGIC,
            major_version = LinkMessage.SPICE_VERSION_MAJOR,
            minor_version = 2,
            size = (uint)Marshal.SizeOf<SpiceLinkMess>()
        };
        
        // LINK_MESS
        var linkMess = new SpiceLinkMess
        {
            connection_id = connectionId,
            channel_type = channelType,
            channel_id = channelId,
            common_caps = LinkMessage.COMMON_CAP_RSA_AUTH | 
                          LinkMessage.COMMON_CAP_MINI_HEADER,
            channel_caps = ChannelCapabilities.CAP_CHAN_MAIN_NAME
                         | ChannelCapabilities.CAP_CHAN_MAIN_AGENT
                         | ChannelCapabilities.CAP_CHAN_DISPLAY_STREAM_REPORT
                         | ChannelCapabilities.CAP_CHAN_DISPLAY_GL_SCANOUT
                         | ChannelCapabilities.CAP_CHAN_AUDIO_PLAYBACK
                         | ChannelCapabilities.CAP_CHAN_AUDIO_PLAYBACK_VOLUME
                         | ChannelCapabilities.CAP_CHAN_AUDIO_PLAYBACK_LATENCY
                         | ChannelCapabilities.CAP_CHAN_AUDIO_RECORD
                         | ChannelCapabilities.CAP_CHAN_AUDIO_RECORD_VOLUME
                         | ChannelCapabilities.CAP_CHAN_AUDIO_RECORD_LATENCY
        };
        
        int messSize = Marshal.SizeOf<SpiceLinkMess>();
        
        // Envoyer link header + message
        byte[] linkHdrBytes = new byte[Marshal.SizeOf<SpiceLinkHeader>()];
        byte[] linkMessBytes = new byte[messSize];
        
        MemoryMarshal.Write(linkHdrBytes, in linkHdr);
        MemoryMarshal.Write(linkMessBytes, in linkMess);
        
        await stream.WriteAsync(linkHdrBytes, ct ?? cancelSource.Token);
        await stream.WriteAsync(linkMessBytes, ct ?? cancelSource.Token);
        
        // Recevoir réponse
        var replyHdrBytes = new byte[Marshal.SizeOf<SpiceLinkHeader>()];
        await ReadExactAsync(stream, replyHdrBytes, ct ?? cancelSource.Token);
        
        var replyHdr = MemoryMarshal.Read<SpiceLinkHeader>(replyHdrBytes);
        if (replyHdr.magic != LinkMessage.SPICE_MAGIC)
        {
            Log($"ERREUR: magic invalide! Reçu 0x{replyHdr.magic:X8}, attendu 0x{LinkMessage.SPICE_MAGIC:X8}");
            throw new InvalidDataException($"SPICE magic invalide: attendu {LinkMessage.SPICE_MAGIC:X8}, reçu {replyHdr.magic:X8}");
        }
        if (replyHdr.size > 0x2000000)
        {
            throw new InvalidDataException($"Réponse de link SPICE trop grande: {replyHdr.size} octets");
        }
        
        var replyMessBytes = new byte[replyHdr.size];
        await ReadExactAsync(stream, replyMessBytes, ct ?? cancelSource.Token);
        
        var reply = MemoryMarshal.Read<SpiceLinkReply>(replyMessBytes);
        if (reply.error != (uint)LinkError.LINK_ERR_OK)
        {
            throw new InvalidDataException($"Erreur du link SPICE: {reply.error}");
        }
        
        // Authentification RSA
        byte[] rsaPub = replyMessBytes.AsSpan((int)reply.pub_key_offset, (int)reply.pub_key_size).ToArray();
        
        // Chiffrer le mot de passe avec RSA-OAEP SHA-1
        byte[] encrypted;
        try
        {
            using var rsa = RsaPubKeyImporter.ImportSpiceRsaPublicKey(rsaPub);
            byte[] pwdWithNull = System.Text.Encoding.UTF8.GetBytes(password! + "\0");
            encrypted = rsa.Encrypt(pwdWithNull, RSAEncryptionPadding.OaepSHA1);
        }
        catch (Exception ex)
        {
            LogImportant("ERREUR chiffrement RSA: {0}", ex.Message);
            throw;
        }
        
        // Le ticket chiffré (128 octets) est envoyé seul: les capacités sont déjà dans LINK_MESS.
        byte[] authMsg = new byte[128];
        Array.Copy(encrypted, 0, authMsg, 0, 128);
        
        await stream.WriteAsync(authMsg, ct ?? cancelSource.Token);
        
        // Recevoir ACK/NACK
        byte[] authReply = new byte[4]; // error (4)
        await ReadExactAsync(stream, authReply, ct ?? cancelSource.Token);
        
        uint authError = BinaryPrimitives.ReadUInt32LittleEndian(authReply);
        if (authError != (uint)LinkError.LINK_ERR_OK)
        {
            LogImportant($"Authentification échouée: {authError}");
            throw new UnauthorizedAccessException($"Authentification échouée: {authError}");
        }
        
        // Le mini-header est utilisé seulement si la capacité
        // COMMON_CAP_MINI_HEADER est présente dans la réponse du serveur.
        bool useMini = (reply.common_caps & LinkMessage.COMMON_CAP_MINI_HEADER) != 0;

        switch (channelType)
        {
            case 1: mainUseMiniHeader = useMini; break;
            case 2: displayUseMiniHeader = useMini; break;
            case 3: inputsUseMiniHeader = useMini; break;
            case 4: cursorUseMiniHeader = useMini; break;
            case 5: playbackUseMiniHeader = useMini; break;
            case 6: recordUseMiniHeader = useMini; break;
            case 11: webdavUseMiniHeader = useMini; break;
        }
        
        LogImportant($"Négociation canal {channelType} réussie (session_id={reply.session_id}, mini-header={useMini}, common={reply.common_caps:X}, chan={reply.channel_caps:X})");
    }
    
    // ====== Boucle de traitement des messages ======
    
    /// <summary>
    /// Boucle de lecture des messages sur un canal
    /// </summary>
    private async Task DoInputLoopAsync(Stream stream, SpiceChannel channel)
    {
        var buffer = new WorkBuffer(65536);
        int invalidMessageCount = 0;
        
        Log($"[{channel}] Boucle de lecture démarrée");
        
        // Mini-header détecté après le SpiceLinkReply, sinon header complet 18 octets.
        bool useMiniHeader = channel switch
        {
            SpiceChannel.Main => mainUseMiniHeader,
            SpiceChannel.Display => displayUseMiniHeader,
            SpiceChannel.Inputs => inputsUseMiniHeader,
            SpiceChannel.Cursor => cursorUseMiniHeader,
            SpiceChannel.Playback => playbackUseMiniHeader,
            SpiceChannel.Record => recordUseMiniHeader,
            SpiceChannel.WebDav => webdavUseMiniHeader,
            _ => true // fallback pour canaux inconnus
        };
        Log($"[{channel}] Utilisation mini-header: {useMiniHeader}");
        
        try
        {
            while (!cancelSource.IsCancellationRequested)
            {
                // Lire l'en-tête des messages: mini-header 6 octets (type 2 + size 4),
                // sinon 18 octets (serial 8 + type 2 + size 4 + sub_list 4).
                int headerSize = useMiniHeader ? 6 : 18;

                // S'assurer qu'on a assez de données dans le buffer
                while (buffer.Size < headerSize)
                {
                    int needed = headerSize - buffer.Size;
                    var mem = buffer.AvailableMemory();
                    if (mem.Length > needed)
                        mem = mem.Slice(0, needed);
                    int read = await stream.ReadAsync(mem, cancelSource.Token);
                    if (read == 0)
                    {
                        // Fermeture de connexion serveur -> pas une erreur applicative
                        LogImportant($"[{channel}] Connexion fermée par le serveur (en-tête)");
                        return;
                    }
                    buffer.AvailableCommit(read);
                }

                uint subList = 0;
                ushort messageType;
                uint messageSize;

                if (useMiniHeader)
                {
                    messageType = BinaryPrimitives.ReadUInt16LittleEndian(buffer.Span); // type (2 octets)
                    messageSize = BinaryPrimitives.ReadUInt32LittleEndian(buffer.Span.Slice(2)); // size (4 octets)
                    
                    // VALIDATION: détecter une désynchronisation du parsing
                    // (type=0 et size=0 est suspect)
                    if (messageType == 0 && messageSize == 0)
                    {
                        invalidMessageCount++;
                        if (invalidMessageCount > 5)
                        {
                            LogImportant($"[{channel}] Trop de messages invalides ({invalidMessageCount}), connexion probablement fermée");
                            return;  // Arrêter les tentatives
                        }
                        
                        // Afficher les octets suspects
                        var suspiciousBytes = buffer.Span.Slice(0, Math.Min(16, buffer.Size)).ToArray();
                        Log($"[{channel}] Message invalide (type=0, size=0), octets: {BitConverter.ToString(suspiciousBytes)} - resynchronisation ({invalidMessageCount}/5)");
                        
                        buffer.Clear();
                        continue; // Ignorer et continuer sans casser le flux
                    }
                    
                    invalidMessageCount = 0;  // Réinitialiser si message normal
                }
                else
                {
                    // En-tête complet: serial (8) + type (2) + size (4) + sub_list (4)
                    messageType = BinaryPrimitives.ReadUInt16LittleEndian(buffer.Span.Slice(8)); // type (2 octets)
                    messageSize = BinaryPrimitives.ReadUInt32LittleEndian(buffer.Span.Slice(10)); // size (4 octets)
                    subList = BinaryPrimitives.ReadUInt32LittleEndian(buffer.Span.Slice(14)); // sub_list (4 octets)
                }
                
                // Message trop grand: ignoré sans le mettre en mémoire
                if (messageSize > 0x2000000)
                {
                    Log($"[{channel}] ERREUR: Message trop grand: type={messageType}, taille={messageSize} - possible erreur de parsing");
                    buffer.Clear();
                    var discard = new byte[65536];
                    long remaining = messageSize;
                    while (remaining > 0)
                    {
                        int skipped = await stream.ReadAsync(discard.AsMemory(0, (int)Math.Min(remaining, discard.Length)), cancelSource.Token);
                        if (skipped == 0)
                        {
                            LogImportant($"[{channel}] Connexion fermée pendant la lecture du message");
                            return;
                        }
                        remaining -= skipped;
                    }
                    continue;
                }

                // Maintenant lire le message complet
                int expectedTotal = headerSize + (int)messageSize;
                
                // Lire le body du message
                while (buffer.Size < expectedTotal)
                {
                    var mem = buffer.AvailableMemory();
                    if (mem.Length > (expectedTotal - buffer.Size))
                        mem = mem.Slice(0, expectedTotal - buffer.Size);
                    int read = await stream.ReadAsync(mem, cancelSource.Token);
                    if (read == 0)
                    {
                        LogImportant($"[{channel}] Connexion fermée pendant la lecture du message");
                        return;
                    }
                    buffer.AvailableCommit(read);
                }
                
                // Message complet disponible
                expectedTotal = headerSize + (int)messageSize;
                var fullMessage = buffer.Span;
                
                // Traiter le message principal
                var messageData = fullMessage.Slice(headerSize, (int)messageSize);
                try
                {
                    if (subList != 0 && subList < messageSize)
                    {
                        ProcessMessage(messageType, messageData, channel);
                        
                        // Puis la liste de sous-messages à l'offset sub_list
                        int subOffset = (int)subList;
                        if (subOffset + 2 <= (int)messageSize)
                        {
                            ushort subMessages = BinaryPrimitives.ReadUInt16LittleEndian(messageData.Slice(subOffset));
                            subOffset += 2;
                            for (int i = 0; i < subMessages && subOffset + 6 <= (int)messageSize; i++)
                            {
                                ushort subType = BinaryPrimitives.ReadUInt16LittleEndian(messageData.Slice(subOffset));
                                uint subSize = BinaryPrimitives.ReadUInt32LittleEndian(messageData.Slice(subOffset + 2));
                                subOffset += 6;
                                if (subOffset + (int)subSize > (int)messageSize) break;
                                var subData = messageData.Slice(subOffset, (int)subSize);
                                ProcessMessage(subType, subData, channel);
                                subOffset += (int)subSize;
                            }
                        }
                    }
                    else
                    {
                        ProcessMessage(messageType, messageData, channel);
                    }
                }
                catch (Exception ex) when (ex is not OperationCanceledException)
                {
                    if (!_disconnecting)
                        LogImportant("[{0}] Erreur traitement message type={1}: {2}", channel, messageType, ex.Message);
                    // Continuer sur une erreur de ce message
                }

                // Gestion des ACK par canal
                CheckAndSendAck(channel);
                
                // Supprimer le message traité du buffer
                buffer.Delete(0, expectedTotal);
            }
        }
        catch (OperationCanceledException)
        {
            // Fermeture normale — pas de log supplémentaire requis
        }
        catch (Exception ex)
        {
            LogImportant("[{0}] Erreur: {1}", channel, ex.Message);
        }
    }
    
    /// <summary>
    /// Routage des messages par canal
    /// </summary>
    private void ProcessMessage(ushort type, ReadOnlySpan<byte> data, SpiceChannel channel)
    {
        // Messages communs à tous les canaux
        if (type <= 7)
        {
            switch (type)
            {
                case 4:  // PING
                    ProcessPing(data, channel);
                    return;
                case 3:  // SET_ACK
                    ProcessSetAck(data, channel);
                    return;
                case 7:  // NOTIFY
                    ProcessNotify(data, channel);
                    return;
                case 6:  // DISCONNECTING
                    Log($"[{channel}] Serveur en cours de déconnexion");
                    return;
                default:
                    Log($"[{channel}] Message commun non géré: type={type}");
                    return;
            }
        }
        
        // Messages spécifiques au canal
        switch (channel)
        {
            case SpiceChannel.Main:
                ProcessMainMessage(type, data);
                break;
            case SpiceChannel.Display:
                ProcessDisplayMessage(type, data);
                break;
            case SpiceChannel.Inputs:
                ProcessInputsMessage(type, data);
                break;
            case SpiceChannel.Cursor:
                ProcessCursorMessage(type, data);
                break;
            case SpiceChannel.Playback:
                ProcessPlaybackMessage(type, data);
                break;
            case SpiceChannel.Record:
                ProcessRecordMessage(type, data);
                break;
            case SpiceChannel.WebDav:
                ProcessWebDavMessage(type, data);
                break;
            default:
                Log($"[{channel}] Message non géré: type={type}, taille={data.Length}");
                break;
        }
    }
    
    /// <summary>
    /// Traitement des messages du canal Main
    /// </summary>
    private void ProcessMainMessage(ushort type, ReadOnlySpan<byte> data)
    {
        switch (type)
        {
            case 103:  // Init
                ProcessMainInit(data);
                break;
            case 104:  // ChannelsList
                ProcessChannelsList(data);
                break;
            case 105:  // MouseMode
                ProcessMouseMode(data);
                break;
            case 107:  // AgentConnected
                agentChannel?.OnAgentConnectedNotification();
                break;
            case 115:  // AgentConnectedTokens
                if (data.Length >= 4)
                {
                    uint tokens = BinaryPrimitives.ReadUInt32LittleEndian(data);
                    LogImportant($"[Main] Agent connecté avec {tokens} jetons (msg 115)");
                    agentChannel?.OnAgentConnected(tokens);
                }
                else
                {
                    agentChannel?.OnAgentConnectedNotification();
                }
                break;
            case 108:  // AgentDisconnected
                agentChannel?.OnAgentDisconnected();
                break;
            case 109:  // AgentData
                agentChannel?.ProcessAgentMessage(data);
                break;
            case 110:  // AgentToken
                agentChannel?.OnTokensReceived(data);
                break;
            default:
                Log($"[Main] Message non géré: type={type}, taille={data.Length}");
                break;
        }
    }
    
    /// <summary>
    /// Traitement des messages du canal Display
    /// </summary>
    private void ProcessDisplayMessage(ushort type, ReadOnlySpan<byte> data)
    {
        if (_disconnecting) return;
        // Données de stream: traitées hors _drawLock, le stream channel
        // gère sa propre synchronisation.
        if (type == 123 || type == 327)
        {
            streamChannel?.ProcessStreamDataUnlocked(type, data);
            return;
        }

        // Traitement sous lock; le changement de résolution éventuel est
        // notifié après avoir relâché le lock (l'UI peut rappeler FlushFrame).
        lock (_drawLock)
        {
            if (_disconnecting) return;
            _pendingResChanged = false;
            ProcessDisplayMessageInternal(type, data);
        }

        if (_pendingResChanged)
        {
            try
            {
                ResolutionChanged?.Invoke(_pendingResWidth, _pendingResHeight);
            }
            catch (Exception ex)
            {
                if (!_disconnecting)
                    LogImportant("[Display] Erreur dans ResolutionChanged: {0}", ex.Message);
            }
        }
    }

    /// <summary>
    /// Traitement des messages du canal Display — corps sous _drawLock.
    /// Appelé exclusivement depuis ProcessDisplayMessage.
    /// </summary>
    private void ProcessDisplayMessageInternal(ushort type, ReadOnlySpan<byte> data)
    {
        _displayMsgTotal++;

        if (VerboseTrace)
        {
            if (_displayMsgTotal <= 10)
                Log($"[Display] msg#{_displayMsgTotal}: type={type}, taille={data.Length}");
            if (_displayMsgTotal % 500 == 0)
            {
                Log($"[Display] Statistiques ({_displayMsgTotal} msgs): DRAW_COPY={_drawCopyCount}, FILL={_drawFillCount}, BLEND={_drawBlendCount}, COPY_BITS={_copyBitsCount}, autres={_drawOtherCount}, cache_miss={_fromCacheMissCount}");
                displayChannel?.LogImageStats();
            }
        }
        
        switch (type)
        {
            case 103:  // DisplayReset
                ProcessDisplayReset();
                break;
            case 314:  // SurfaceCreate
                ProcessSurfaceCreate(data);
                break;
            case 315:  // SurfaceDestroy
                ProcessSurfaceDestroy(data);
                break;
            case 302:  // DrawFill
                _drawFillCount++;
                displayChannel?.ProcessDrawFill(data);
                break;
            case 303:  // DrawOpaque = 303
                _drawOtherCount++;
                displayChannel?.ProcessDrawOpaque(data);
                break;
            case 304:  // DrawCopy = 304
                _drawCopyCount++;
                displayChannel?.ProcessDrawCopy(data);
                break;
            case 104:  // DisplayCopyBits = 104
                _copyBitsCount++;
                displayChannel?.ProcessCopyBits(data);
                break;
            case 306:  // DrawBlackness = 306
                displayChannel?.ProcessDrawBlackness(data);
                break;
            case 307:  // DrawWhiteness = 307
                displayChannel?.ProcessDrawWhiteness(data);
                break;
            case 308:  // DrawInvers = 308
                displayChannel?.ProcessDrawInvers(data);
                break;
            case 312:  // DrawTransparent = 312
                displayChannel?.ProcessDrawTransparent(data);
                break;
            case 313:  // DrawAlphaBlend = 313
                displayChannel?.ProcessDrawAlphaBlend(data);
                break;
            case 317:  // DrawComposite = 317
                displayChannel?.ProcessDrawComposite(data);
                break;
            case 105:  // DisplayInvalList
                ProcessInvalList(data);
                break;
            case 106:  // DisplayInvalAllPixmaps
                Log("Invalidation de tout le cache d'images");
                ClearImageCache();
                break;
            case 305:  // DrawBlend = 305
                _drawBlendCount++;
                displayChannel?.ProcessDrawBlend(data);
                break;
            case 309:  // DrawRop3 = 309
                displayChannel?.ProcessDrawRop3(data);
                break;
            case 310:  // DrawStroke = 310
                displayChannel?.ProcessDrawStroke(data);
                break;
            case 311:  // DrawText = 311
                displayChannel?.ProcessDrawText(data);
                break;
            case 122:  // SPICE_MSG_DISPLAY_STREAM_CREATE = 122
                streamChannel?.ProcessStreamCreate(data);
                break;
            case 124:  // SPICE_MSG_DISPLAY_STREAM_CLIP = 124
                streamChannel?.ProcessStreamClip(data);
                break;
            case 125:  // SPICE_MSG_DISPLAY_STREAM_DESTROY = 125
                streamChannel?.ProcessStreamDestroy(data);
                break;
            case 126:  // SPICE_MSG_DISPLAY_STREAM_DESTROY_ALL = 126
                streamChannel?.ProcessStreamDestroyAll();
                break;
            // Messages ignorés silencieusement (123/327 sont traités hors lock)
            case 101: case 102: case 107: case 108:
            case 123: case 316: case 327:
                break;
            default:
                Log($"[Display] Message non géré: type={type}, taille={data.Length}");
                break;
        }
    }
    
    /// <summary>
    /// Traitement des messages du canal Inputs
    /// </summary>
    private void ProcessInputsMessage(ushort type, ReadOnlySpan<byte> data)
    {
        switch (type)
        {
            case 101:  // Init
                ProcessInputsInit(data);
                break;
            case 102:  // KeyModifiers
                // Informational only
                break;
            case 111:  // MouseMotionAck
                // Informational only
                break;
            default:
                Log($"[Inputs] Message non géré: type={type}, taille={data.Length}");
                break;
        }
    }
    
    /// <summary>
    /// Traitement des messages du canal Cursor
    /// </summary>
    private void ProcessCursorMessage(ushort type, ReadOnlySpan<byte> data)
    {
        try
        {
            switch (type)
            {
                case 101:  // Init
                    ProcessCursorInit(data);
                    break;
                case 102:  // Reset
                    ProcessCursorReset();
                    break;
                case 103:  // Set
                    ProcessCursorSet(data);
                    break;
                case 105:  // Hide
                    cursorVisible = false;
                    Log("[Cursor] Curseur masqué");
                    CursorVisibilityChanged?.Invoke(false);
                    break;
                case 107:  // InvalOne
                    if (data.Length >= 8)
                    {
                        ulong cacheId = BinaryPrimitives.ReadUInt64LittleEndian(data);
                        if (cursorCache.TryGetValue(cacheId, out var cached))
                        {
                            cached.Bitmap.Dispose();
                            cursorCache.Remove(cacheId);
                            Log($"[Cursor] Cache invalidé: id={cacheId}");
                        }
                    }
                    break;
                case 108:  // InvalAll
                    foreach (var (bmp, _, _) in cursorCache.Values)
                        bmp.Dispose();
                    cursorCache.Clear();
                    Log("[Cursor] Tout le cache curseur invalidé");
                    break;
                case 104:  // Move
                case 106:  // Trail
                    // Informational only, no action needed
                    break;
                default:
                    Log($"[Cursor] Message non géré: type={type}, taille={data.Length}");
                    break;
            }
        }
        catch (Exception ex)
        {
            LogImportant("[Cursor] Erreur traitement message type={0}: {1}", type, ex.Message);
        }
    }
    
    /// <summary>
    /// Traitement des messages du canal Playback
    /// </summary>
    private void ProcessPlaybackMessage(ushort type, ReadOnlySpan<byte> data)
    {
        playbackChannel?.ProcessMessage(type, data);
    }

    /// <summary>
    /// Traitement des messages du canal Record
    /// </summary>
    private void ProcessRecordMessage(ushort type, ReadOnlySpan<byte> data)
    {
        recordChannel?.ProcessMessage(type, data);
    }

    /// <summary>
    /// Traitement des messages du canal WebDAV
    /// </summary>
    private void ProcessWebDavMessage(ushort type, ReadOnlySpan<byte> data)
    {
        webdavChannel?.ProcessMessage(type, data);
    }

    // ====== Cursor Handlers ======
    
    private void ProcessCursorInit(ReadOnlySpan<byte> data)
    {
        if (data.Length < 9)
        {
            Log($"[Cursor] INIT trop court: {data.Length} octets");
            return;
        }
        // data[0:8]=position, data[8]=visible
        byte newVisible = data[8];
        cursorVisible = newVisible != 0;
        Log($"[Cursor] INIT: visible={cursorVisible}, données={data.Length} octets");
        
        if (data.Length > 9)
        {
            ParseAndApplyCursor(data.Slice(9));
        }
        CursorVisibilityChanged?.Invoke(cursorVisible);
    }
    
    private void ProcessCursorSet(ReadOnlySpan<byte> data)
    {
        if (data.Length < 5)
        {
            Log($"[Cursor] SET trop court: {data.Length} octets");
            return;
        }
        byte newVisible = data[4]; // position(4) + visible(1)
        cursorVisible = newVisible != 0;
        Log($"[Cursor] SET: visible={cursorVisible}, données={data.Length} octets");
        
        if (data.Length > 5)
        {
            ParseAndApplyCursor(data.Slice(5));
        }
        CursorVisibilityChanged?.Invoke(cursorVisible);
    }
    
    private void ProcessCursorReset()
    {
        Log("[Cursor] RESET");
        foreach (var (bmp, _, _) in cursorCache.Values)
            bmp.Dispose();
        cursorCache.Clear();
        cursorVisible = false;
        CursorShapeChanged?.Invoke(null, 0, 0);
        CursorVisibilityChanged?.Invoke(false);
    }
    
    /// <summary>
    /// Parse les données du curseur (SpiceCursor serialisé):
    /// flags (2 octets) + en-tête du curseur + pixels.
    /// </summary>
    private void ParseAndApplyCursor(ReadOnlySpan<byte> data)
    {
        if (data.Length < 2) return;
        
        ushort flags = BinaryPrimitives.ReadUInt16LittleEndian(data);
        int offset = 2;
        
        Log($"[Cursor] flags=0x{flags:X4} (NONE={(flags & 1) != 0}, CACHE_ME={(flags & 2) != 0}, FROM_CACHE={(flags & 4) != 0})");
        
        if ((flags & 1) != 0) // CURSOR_FLAGS_NONE
        {
            Log("[Cursor] Pas de forme de curseur (NONE) — le serveur dessine dans le tampon d'affichage");
            CursorShapeChanged?.Invoke(null, 0, 0);
            return;
        }
        
        if ((flags & 4) != 0) // CURSOR_FLAGS_FROM_CACHE
        {
            if (offset + 8 > data.Length)
            {
                Log("[Cursor] FROM_CACHE: données insuffisantes");
                return;
            }
            ulong cacheId = BinaryPrimitives.ReadUInt64LittleEndian(data.Slice(offset));
            if (cursorCache.TryGetValue(cacheId, out var cached))
            {
                Log($"[Cursor] FROM_CACHE: id={cacheId}, {cached.Bitmap.Width}x{cached.Bitmap.Height}");
                CursorShapeChanged?.Invoke(cached.Bitmap.Copy(), cached.HotX, cached.HotY);
            }
            else
            {
                Log($"[Cursor] FROM_CACHE: id={cacheId} non trouvé!");
            }
            return;
        }
        
        // SpiceCursorHeader: unique_id(8) + type(2) + width(2) + height(2) + 
        //                     hot_spot_x(2) + hot_spot_y(2)
        if (offset + 18 > data.Length)
        {
            Log($"[Cursor] En-tête curseur incomplet: {data.Length - offset} octets restants");
            return;
        }
        
        ulong uniqueId = BinaryPrimitives.ReadUInt64LittleEndian(data.Slice(offset));
        offset += 8;
        ushort cType = BinaryPrimitives.ReadUInt16LittleEndian(data.Slice(offset));
        offset += 2;
        ushort width = BinaryPrimitives.ReadUInt16LittleEndian(data.Slice(offset));
        offset += 2;
        ushort height = BinaryPrimitives.ReadUInt16LittleEndian(data.Slice(offset));
        offset += 2;
        ushort hotX = BinaryPrimitives.ReadUInt16LittleEndian(data.Slice(offset));
        offset += 2;
        ushort hotY = BinaryPrimitives.ReadUInt16LittleEndian(data.Slice(offset));
        offset += 2;
        
        Log($"[Cursor] type={cType}, {width}x{height}, hotspot=({hotX},{hotY}), unique={uniqueId}");
        
        if (width == 0 || height == 0)
        {
            Log("[Cursor] Dimensions nulles, curseur ignoré");
            return;
        }
        
        var pixelData = data.Slice(offset);
        SkiaSharp.SKBitmap? bitmap = null;
        
        switch (cType)
        {
            case 0:  // ALPHA
            {
                bitmap = DecodeCursorAlpha(pixelData, width, height);
                break;
            }
            case 1:  // MONO
            {
                bitmap = DecodeCursorMono(pixelData, width, height);
                break;
            }
            case 6:  // COLOR32
            {
                bitmap = DecodeCursorColor32(pixelData, width, height);
                break;
            }
            default:
                Log($"[Cursor] Type de curseur non supporté: {cType}");
                break;
        }
        
        if (bitmap != null)
        {
            if ((flags & 2) != 0 && uniqueId != 0) // CURSOR_FLAGS_CACHE_ME
            {
                if (cursorCache.TryGetValue(uniqueId, out var old))
                    old.Bitmap.Dispose();
                cursorCache[uniqueId] = (bitmap.Copy(), (int)hotX, (int)hotY);
                Log($"[Cursor] Mis en cache: id={uniqueId}");
            }
            
            CursorShapeChanged?.Invoke(bitmap, (int)hotX, (int)hotY);
        }
    }
    
    /// <summary>
    /// ALPHA cursor: copie directe des pixels 32 bits
    /// </summary>
    private SkiaSharp.SKBitmap? DecodeCursorAlpha(ReadOnlySpan<byte> data, int width, int height)
    {
        int expected = width * height * 4;
        if (data.Length < expected)
        {
            Log($"[Cursor] ALPHA: données insuffisantes: {data.Length} < {expected}");
            return null;
        }
        
        var skBitmap = new SkiaSharp.SKBitmap(width, height, SkiaSharp.SKColorType.Bgra8888, SkiaSharp.SKAlphaType.Premul);
        var ptr = skBitmap.GetPixels();
        unsafe
        {
            var pixels = (byte*)ptr.ToPointer();
            data.Slice(0, expected).CopyTo(new Span<byte>(pixels, expected));
        }
        return skBitmap;
    }
    
    /// <summary>
    /// MONO cursor: 1 bit par pixel, 2 bitmaps (masque AND puis masque XOR).
    /// Par pixel:
    ///   AND=0 + XOR=0 → pixel noir opaque
    ///   AND=0 + XOR=1 → pixel blanc opaque
    ///   AND=1 + XOR=0 → transparent
    ///   AND=1 + XOR=1 → pixel gris semi-transparent
    /// </summary>
    private SkiaSharp.SKBitmap? DecodeCursorMono(ReadOnlySpan<byte> data, int width, int height)
    {
        int stride = (width + 7) / 8;
        int bitmapSize = stride * height;
        int totalExpected = bitmapSize * 2;
        
        if (data.Length < totalExpected)
        {
            Log($"[Cursor] MONO: données insuffisantes: {data.Length} < {totalExpected}");
            return null;
        }
        
        // [AndBitmap][XorBitmap]: bits AND d'abord, puis bits XOR.
        var andData = data.Slice(0, bitmapSize);
        var xorData = data.Slice(bitmapSize, bitmapSize);
        
        var skBitmap = new SkiaSharp.SKBitmap(width, height, SkiaSharp.SKColorType.Bgra8888, SkiaSharp.SKAlphaType.Premul);
        var ptr = skBitmap.GetPixels();
        unsafe
        {
            var pixels = (byte*)ptr.ToPointer();
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int byteIdx = y * stride + x / 8;
                    int bit = 7 - (x % 8);
                    bool andBit = (andData[byteIdx] & (1 << bit)) != 0;
                    bool xorBit = (xorData[byteIdx] & (1 << bit)) != 0;
                    
                    int offset = (y * width + x) * 4;
                    if (!andBit && !xorBit)
                    {
                        // Noir opaque
                        pixels[offset] = 0;
                        pixels[offset + 1] = 0;
                        pixels[offset + 2] = 0;
                        pixels[offset + 3] = 255;
                    }
                    else if (!andBit && xorBit)
                    {
                        // Blanc opaque
                        pixels[offset] = 255;
                        pixels[offset + 1] = 255;
                        pixels[offset + 2] = 255;
                        pixels[offset + 3] = 255;
                    }
                    else if (andBit && !xorBit)
                    {
                        // Transparent
                        pixels[offset] = 0;
                        pixels[offset + 1] = 0;
                        pixels[offset + 2] = 0;
                        pixels[offset + 3] = 0;
                    }
                    else
                    {
                        // Gris semi-transparent
                        pixels[offset] = 128;
                        pixels[offset + 1] = 128;
                        pixels[offset + 2] = 128;
                        pixels[offset + 3] = 128;
                    }
                }
            }
        }
        return skBitmap;
    }
    
    /// <summary>
    /// COLOR32 cursor: pixels 32 bits + masque AND.
    /// Bit AND=0: pixel de couleur opaque; bit AND=1: pixel entièrement transparent.
    /// </summary>
    private SkiaSharp.SKBitmap? DecodeCursorColor32(ReadOnlySpan<byte> data, int width, int height)
    {
        int expected = width * height * 4;
        int stride = (width + 7) / 8;
        int andBitmapSize = stride * height;
        
        if (data.Length < expected + andBitmapSize)
        {
            Log($"[Cursor] COLOR32: données insuffisantes: {data.Length} < {expected + andBitmapSize}");
            return null;
        }
        
        var colorData = data.Slice(0, expected);
        var andData = data.Slice(expected, andBitmapSize);
        
        var skBitmap = new SkiaSharp.SKBitmap(width, height, SkiaSharp.SKColorType.Bgra8888, SkiaSharp.SKAlphaType.Premul);
        var ptr = skBitmap.GetPixels();
        unsafe
        {
            var pixels = (byte*)ptr.ToPointer();
            colorData.CopyTo(new Span<byte>(pixels, expected));
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int byteIdx = y * stride + x / 8;
                    int bit = 7 - (x % 8);
                    bool andBit = (andData[byteIdx] & (1 << bit)) != 0;
                    
                    int offset = (y * width + x) * 4;
                    if (!andBit)
                    {
                        // Pixel opaque avec couleur d'origine — ne pas écraser
                        pixels[offset + 3] = 255;
                    }
                    else
                    {
                        // Pixel transparent — forcer alpha a zero
                        pixels[offset] = 0;
                        pixels[offset + 1] = 0;
                        pixels[offset + 2] = 0;
                        pixels[offset + 3] = 0;
                    }
                }
            }
        }
        return skBitmap;
    }
    
    // ====== Main Channel Handlers ======
    
    private void ProcessMainInit(ReadOnlySpan<byte> data)
    {
        if (data.Length < Marshal.SizeOf<SpiceMsgMainInit>())
        {
            Log("MSG_MAIN_INIT trop court");
            return;
        }
        
        var init = ReadStruct<SpiceMsgMainInit>(data);
        
        sessionId = init.session_id;
        mouseMode = init.current_mouse_mode;
        LogImportant($"Session initialisée: id={sessionId}, mode_souris={(mouseMode == 2 ? "client" : "serveur")}, modes_supportés=0x{init.supported_mouse_modes:X}, agent_connected={init.agent_connected}, agent_tokens={init.agent_tokens}");

        // Tokens initiaux de l'agent
        agentChannel?.SetInitialTokens(init.agent_tokens);
        if (init.agent_connected != 0)
        {
            agentChannel?.OnAgentConnected(init.agent_tokens);
        }

        // Demander le mode souris client seulement si supporté ET pas déjà client.
        if ((init.supported_mouse_modes & 0x2) != 0 && mouseMode != 2)
        {
            Log($"Demande de passage en mode souris client...");
            mainChannel?.RequestMouseMode(2);
        }
        
        // Le client DOIT envoyer ATTACH_CHANNELS (msg 104) après réception MSG_MAIN_INIT.
        // Sans cet envoi, le serveur ne démarre pas le service display/inputs pour cette session.
        Log($"Envoi de MSGC_MAIN_ATTACH_CHANNELS (type={(ushort)104})...");
        Log($"Mini-header Main: {mainUseMiniHeader}");
        SendMainMessage(104, ReadOnlySpan<byte>.Empty);
        Log("MSGC_MAIN_ATTACH_CHANNELS envoyé");
    }

    private void ProcessChannelsList(ReadOnlySpan<byte> data)
    {
        if (data.Length < 4)
            return;
        
        uint count = BinaryPrimitives.ReadUInt32LittleEndian(data);
        Log($"Canaux disponibles: {count}");
        availableChannels.Clear();
        
        int offset = 4;
        for (int i = 0; i < count && offset + 2 <= data.Length; i++)
        {
            byte type = data[offset];
            byte id = data[offset + 1];
            offset += 2;
            
            availableChannels.Add((type, id));
            
            var channelName = type switch
            {
                1 => "Main",
                2 => "Display",
                3 => "Inputs",
                4 => "Cursor",
                5 => "Playback",
                _ => $"Unknown({type})"
            };
            Log($"  Canal {id}: {channelName}");
        }
        
        channelsListReceived.TrySetResult(true);
    }
    
    private void ProcessPing(ReadOnlySpan<byte> data, SpiceChannel channel)
    {
        // Répondre au ping par un PONG reprenant les données reçues.
        if (data.Length < 12)
        {
            // Ping plus court que prevu — on echoe brute ce qu'on a recu.
            if (data.Length > 0)
                SendToChannel(channel, 3, data.ToArray()); // PONG
            return;
        }
        // Ping standard: id(4) + timestamp(8) → echo brut.
        byte[] pongData = data.Slice(0, 12).ToArray();
        SendToChannel(channel, 3, pongData); // PONG
    }
    
    private void ProcessNotify(ReadOnlySpan<byte> data, SpiceChannel channel)
    {
        if (data.Length < 8 + 4 + 4 + 4 + 4)
        {
            Log($"[{channel}] Notification trop courte: {data.Length} octets");
            return;
        }
        
        int offset = 0;
        ulong timestamp = BinaryPrimitives.ReadUInt64LittleEndian(data.Slice(offset));
        offset += 8;
        uint severity = BinaryPrimitives.ReadUInt32LittleEndian(data.Slice(offset));
        offset += 4;
        uint visibility = BinaryPrimitives.ReadUInt32LittleEndian(data.Slice(offset));
        offset += 4;
        uint what = BinaryPrimitives.ReadUInt32LittleEndian(data.Slice(offset));
        offset += 4;
        uint messageLen = BinaryPrimitives.ReadUInt32LittleEndian(data.Slice(offset));
        offset += 4;
        
        string message = "";
        if (messageLen > 0 && offset + (long)messageLen <= data.Length)
        {
            message = System.Text.Encoding.UTF8.GetString(data.Slice(offset, (int)messageLen));
        }
        
        string severityStr = severity switch { 0 => "INFO", 1 => "WARN", 2 => "ERROR", _ => $"UNKNOWN({severity})" };
        Log("[{0}] NOTIFY: {1} - {2}", channel, severityStr, message);
    }
    
    private void ProcessSetAck(ReadOnlySpan<byte> data, SpiceChannel channel)
    {
        if (data.Length < 8)
            return;
        
        uint generation = BinaryPrimitives.ReadUInt32LittleEndian(data);
        uint window = BinaryPrimitives.ReadUInt32LittleEndian(data.Slice(4));
        
        Log($"[{channel}] SET_ACK: generation={generation}, window={window}");
        
        int chanIdx = (int)channel;
        ackGeneration[chanIdx] = generation;
        ackWindow[chanIdx] = window;
        ackMessageCount[chanIdx] = 0;
        
        // Renvoyer ACK_SYNC avec la même generation
        Span<byte> ackSyncData = stackalloc byte[4];
        BinaryPrimitives.WriteUInt32LittleEndian(ackSyncData, generation);
        SendToChannel(channel, 1, ackSyncData); // ACK_SYNC
        Log($"[{channel}] ACK_SYNC envoyé");
    }
    
    private void CheckAndSendAck(SpiceChannel channel)
    {
        int chanIdx = (int)channel;
        uint window = ackWindow[chanIdx];
        if (window == 0)
            return;

        uint currentCount = ++ackMessageCount[chanIdx];
        if (currentCount >= window)
        {
            ackMessageCount[chanIdx] = 0;
            SendToChannel(channel, 2, ReadOnlySpan<byte>.Empty); // ACK
            if (VerboseTrace)
            {
                Log($"[{channel}] ACK envoyé (après {currentCount} messages)");
            }
        }
    }
    
    private void SendToChannel(SpiceChannel channel, ushort type, ReadOnlySpan<byte> data)
    {
        switch (channel)
        {
            case SpiceChannel.Main:
                SendMainMessage(type, data);
                break;
            case SpiceChannel.Inputs:
                SendInputMessage(type, data);
                break;
            case SpiceChannel.Display:
                SendDisplayMessage(type, data);
                break;
            case SpiceChannel.Cursor:
                // Renvoyer les messages Pong au canal cursor
                SendCursorMessage(type, data);
                break;
            case SpiceChannel.Playback:
                WriteMessageDirect(playbackConnection, type, data, playbackUseMiniHeader);
                break;
            case SpiceChannel.Record:
                SendRecordMessage(type, data);
                break;
            case SpiceChannel.WebDav:
                SendWebDavMessage(type, data);
                break;
        }
    }
    
    private void ProcessMouseMode(ReadOnlySpan<byte> data)
    {
        if (data.Length >= 4)
        {
            uint supported = BinaryPrimitives.ReadUInt16LittleEndian(data);
            uint current = BinaryPrimitives.ReadUInt16LittleEndian(data.Slice(2));
            uint oldMode = mouseMode;
            mouseMode = current;
            Log($"Mode souris changé: {(oldMode == 2 ? "client" : "serveur")} → {(mouseMode == 2 ? "client" : "serveur")} (supportés=0x{supported:X})");
            // En mode client, le client rend le curseur lui-même (position + sprite).
            if (mouseMode == 2 && oldMode != 2)
            {
                Log("Mode client activé — le curseur sera rendu localement");
                CursorVisibilityChanged?.Invoke(true);
            }
        }
    }
    
    // ====== Inputs Handlers ======
    
    private void ProcessInputsInit(ReadOnlySpan<byte> data)
    {
        // Le serveur annonce ses modificateurs clavier; le client répond
        // avec modifiers=0.
        uint kbdModifiers = 0;
        if (data.Length >= 4)
        {
            kbdModifiers = BinaryPrimitives.ReadUInt32LittleEndian(data);
            Log($"Modificateurs clavier serveur: 0x{kbdModifiers:X}");
        }
        
        Span<byte> kbdInit = stackalloc byte[4];
        BinaryPrimitives.WriteUInt32LittleEndian(kbdInit, 0);
        SendInputMessage(103, kbdInit); // KEY_MODIFIERS
        Log($"MSGC_INPUTS_KEY_MODIFIERS envoyé");
    }
    
    // ====== Display Handlers ======
    
    /// <summary>
    /// Envoi du MSGC_DISPLAY_INIT pour annoncer le cache d'images du client.
    /// glz_window_size = 0 (GLZ désactivé).
    /// </summary>
    private void SendDisplayInit()
    {
        Log("Envoi de MSGC_DISPLAY_INIT...");
        // SpiceMsgcDisplayInit: pixmap_cache_id (1) + pixmap_cache_size (8) + glz_dict_id (1) + glz_dict_window_size (4) = 14 octets
        var data = new byte[14];
        int offset = 0;
        data[offset++] = 1; // pixmap_cache_id
        // Taille du cache d'images en nombre de pixels (32 Mo / 4 octets)
        BinaryPrimitives.WriteInt64LittleEndian(data.AsSpan(offset), (long)(32 * 1024 * 1024) / 4);
        offset += 8;
        data[offset] = 1; // glz_dict_id
        offset += 1;
        BinaryPrimitives.WriteInt32LittleEndian(data.AsSpan(offset), 0); // glz_window_size = 0
        SendDisplayMessage(101, data); // DISPLAY_INIT
        Log($"DISPLAY_INIT: cache_id=1, cache_size={(long)(32*1024*1024)/4} pixels, glz_id=1, glz_window={0} pixels");
        Log($"MSGC_DISPLAY_INIT envoyé (cache: 32 Mo, GLZ: désactivé [D-18])");
    }
    
    private void ProcessSurfaceCreate(ReadOnlySpan<byte> data)
    {
        if (_disconnecting) return;
        if (data.Length < Marshal.SizeOf<SpiceMsgSurfaceCreate>())
            return;
        
        var surfaceCreate = ReadStruct<SpiceMsgSurfaceCreate>(data);
        
        // Refuse les dimensions invalides pour ne pas allouer une bitmap énorme
        // sur un serveur misbehaving
        var maxDim = 16384u;
        if (surfaceCreate.width == 0 || surfaceCreate.height == 0
            || surfaceCreate.width > maxDim || surfaceCreate.height > maxDim)
        {
            LogImportant($"SURFACE_CREATE rejetée: dimensions invalides {surfaceCreate.width}x{surfaceCreate.height} (id={surfaceCreate.surface_id})");
            return;
        }

        Log($"Création surface: id={surfaceCreate.surface_id}, {surfaceCreate.width}x{surfaceCreate.height}, format={surfaceCreate.format}");
        
        // Surface existante avec ce id ? Dispose l'ancienne avant de la
        // remplacer — sinon fuite mémoire et race avec FlushFrame 
        if (surfaces.TryGetValue(surfaceCreate.surface_id, out var existing))
        {
            existing.Dispose();
        }
        var surface = new SpiceSurface(surfaceCreate.surface_id, (int)surfaceCreate.width, (int)surfaceCreate.height, surfaceCreate.format);
        
        surfaces[surfaceCreate.surface_id] = surface;
        if (surfaceCreate.surface_id == 0)
        {
            primarySurface = surface;

            // Annoncer la nouvelle résolution à l'UI
            _pendingResChanged = true;
            _pendingResWidth = (int)surfaceCreate.width;
            _pendingResHeight = (int)surfaceCreate.height;
        }
    }
    
    private void ProcessSurfaceDestroy(ReadOnlySpan<byte> data)
    {
        if (_disconnecting) return;
        if (data.Length < 4)
            return;
        
        uint surfaceId = BinaryPrimitives.ReadUInt32LittleEndian(data);
        if (VerboseTrace)
            Log($"Destruction surface: id={surfaceId}");

        if (surfaces.TryGetValue(surfaceId, out var surface))
        {
            surface.Dispose();
            surfaces.Remove(surfaceId);
            if (primarySurface == surface)
            {
                primarySurface = null;
            }
        }
    }
    
    /// <summary>
    /// Remet à l'état initial: libère toutes les surfaces et le cache d'images
    /// après un Display_Reset serveur.
    /// </summary>
    private void ProcessDisplayReset()
    {
        Log("Réinitialisation de l'affichage (MSG_DISPLAY_RESET)");
        foreach (var s in surfaces.Values)
            s.Dispose();
        surfaces.Clear();
        primarySurface = null;
        ClearImageCache();
    }
    
    // ====== Envoi de messages ======
    
    public void SendMainMessage(ushort type, ReadOnlySpan<byte> data)
    {
        WriteMessageDirect(mainConnection, type, data, mainUseMiniHeader);
    }
    
    public void SendInputMessage(ushort type, ReadOnlySpan<byte> data)
    {
        if (inputsConnection == null || _disconnecting) return;

        int headerSize = inputsUseMiniHeader ? 6 : 18;
        int totalSize = headerSize + data.Length;

        // Empaqueter en un buffer alloué pour que l'appelant puisse libérer son span.
        // On utilise un buffer rent du pool pour éviter le GC pression par keystroke.
        byte[] buffer = System.Buffers.ArrayPool<byte>.Shared.Rent(totalSize);
        FillMessageHeader(buffer, type, data, inputsUseMiniHeader);

        // Mise en file: l'écriture réseau est faite par DrainInputsSendQueueAsync,
        // pour ne pas bloquer l'appelant.
        _inputsSendQueue.Enqueue((buffer, totalSize));
        try { _inputsSendSignal.Release(); } catch (ObjectDisposedException) { }
    }
    
    public void SendDisplayMessage(ushort type, ReadOnlySpan<byte> data)
    {
        WriteMessageDirect(displayConnection, type, data, displayUseMiniHeader);
    }
    
    public void SendCursorMessage(ushort type, ReadOnlySpan<byte> data)
    {
        WriteMessageDirect(cursorConnection, type, data, cursorUseMiniHeader);
    }

    public void SendRecordMessage(ushort type, ReadOnlySpan<byte> data)
    {
        WriteMessageDirect(recordConnection, type, data, recordUseMiniHeader);
    }

    public void SendWebDavMessage(ushort type, ReadOnlySpan<byte> data)
    {
        WriteMessageDirect(webdavConnection, type, data, webdavUseMiniHeader);
    }
    
    /// <summary>
    /// Écrit le header SPICE (mini 6 octets ou normal 18 octets) avec [type, size, sub_list(0)]
    /// dans le buffer fourni.
    /// </summary>
    private void FillMessageHeader(byte[] buffer, ushort type, ReadOnlySpan<byte> data, bool useMiniHeader)
    {
        int offset = 0;
        if (useMiniHeader)
        {
            // Mini-header: [type:uint16][size:uint32]
            BinaryPrimitives.WriteUInt16LittleEndian(buffer.AsSpan(offset), type);
            offset += 2;
            BinaryPrimitives.WriteUInt32LittleEndian(buffer.AsSpan(offset), (uint)data.Length);
            offset += 4;
        }
        else
        {
            // Normal header (protocol 2): [serial:uint64][type:uint16][size:uint32][sub_list:uint32]
            BinaryPrimitives.WriteUInt64LittleEndian(buffer.AsSpan(offset), ++serialNumber);
            offset += 8;
            BinaryPrimitives.WriteUInt16LittleEndian(buffer.AsSpan(offset), type);
            offset += 2;
            BinaryPrimitives.WriteUInt32LittleEndian(buffer.AsSpan(offset), (uint)data.Length);
            offset += 4;
            BinaryPrimitives.WriteUInt32LittleEndian(buffer.AsSpan(offset), 0); // sub_list
            offset += 4;
        }

        if (data.Length > 0)
            data.CopyTo(buffer.AsSpan(offset));
    }

    /// <summary>
    /// Construit un buffer complet header+data sans envoyer.
    /// </summary>
    private byte[] BuildMessage(ushort type, ReadOnlySpan<byte> data, bool useMiniHeader)
    {
        byte[] buffer = new byte[(useMiniHeader ? 6 : 18) + data.Length];
        FillMessageHeader(buffer, type, data, useMiniHeader);
        return buffer;
    }

    /// <summary>
    /// Envoie un message SPICE avec le format approprié (mini-header ou normal)
    /// </summary>
    private void WriteMessageDirect(Connection? connection, ushort type, ReadOnlySpan<byte> data, bool useMiniHeader)
    {
        if (connection == null || _disconnecting) return;

        byte[] buffer = BuildMessage(type, data, useMiniHeader);
        try
        {
            connection.Stream.Write(buffer, 0, buffer.Length);
        }
        catch (Exception ex)
        {
            if (!_disconnecting)
                LogImportant("Erreur envoi message type={0}: {1}", type, ex.Message);
        }
    }

    /// <summary>
    /// Tâche de drainage de la file d'envoi Inputs. Les appelants poussent
    /// dans la file sans bloquer; cette tâche écrit les messages sur le
    /// canal Inputs dans l'ordre d'arrivée.
    /// </summary>
    private async Task DrainInputsSendQueueAsync()
    {
        Log("[Inputs] Boucle de drainage démarrée");
        int consecutiveErrors = 0;
        try
        {
            while (!_disconnecting)
            {
                await _inputsSendSignal.WaitAsync(cancelSource.Token);
                while (_inputsSendQueue.TryDequeue(out var item))
                {
                    if (_disconnecting || inputsConnection == null)
                    {
                        System.Buffers.ArrayPool<byte>.Shared.Return(item.Buffer);
                        return;
                    }
                    try
                    {
                        await inputsConnection.Stream.WriteAsync(item.Buffer.AsMemory(0, item.Length), cancelSource.Token);
                        consecutiveErrors = 0;
                    }
                    catch (OperationCanceledException) { return; }
                    catch (Exception ex)
                    {
                        consecutiveErrors++;
                        if (!_disconnecting)
                        {
                            if (consecutiveErrors <= 3)
                                LogImportant("[Inputs] Erreur envoi ({0}/3): {1}", consecutiveErrors, ex.Message);
                            else
                            {
                                LogImportant("[Inputs] Connexion morte après {0} erreurs consécutives: {1}", consecutiveErrors, ex.Message);
                                return;
                            }
                        }
                        // Attendre avant le prochain message (évite flood de logs)
                        try { await Task.Delay(100, cancelSource.Token); break; }
                        catch { return; }
                    }
                    finally
                    {
                        System.Buffers.ArrayPool<byte>.Shared.Return(item.Buffer);
                    }
                }
            }
        }
        catch (OperationCanceledException) { }
        catch (Exception ex)
        {
            if (!_disconnecting)
                LogImportant("[Inputs] Boucle de drainage terminée: {0}", ex.Message);
        }
    }
    
    // ====== API publique pour les entrées ======
    
    public void SendKeyDown(uint scancode)
    {
        Span<byte> data = stackalloc byte[4];
        BinaryPrimitives.WriteUInt32LittleEndian(data, scancode);
        SendInputMessage(101, data); // KEY_DOWN
    }
    
    public void SendKeyUp(uint scancode)
    {
        Span<byte> data = stackalloc byte[4];
        BinaryPrimitives.WriteUInt32LittleEndian(data, scancode);
        SendInputMessage(102, data); // KEY_UP
    }
    
    public void SendMousePosition(int x, int y, ushort buttons)
    {
        Span<byte> data = stackalloc byte[11];
        BinaryPrimitives.WriteUInt32LittleEndian(data, (uint)x);
        BinaryPrimitives.WriteUInt32LittleEndian(data.Slice(4), (uint)y);
        BinaryPrimitives.WriteUInt16LittleEndian(data.Slice(8), buttons);
        data[10] = 0; // display_id
        SendInputMessage(112, data); // MOUSE_POSITION
    }
    
    public void SendMouseMotion(int dx, int dy, ushort buttons)
    {
        Span<byte> data = stackalloc byte[10];
        BinaryPrimitives.WriteInt32LittleEndian(data, dx);
        BinaryPrimitives.WriteInt32LittleEndian(data.Slice(4), dy);
        BinaryPrimitives.WriteUInt16LittleEndian(data.Slice(8), buttons);
        SendInputMessage(111, data); // MOUSE_MOTION
    }
    
    public void SendMousePress(byte button, ushort buttons)
    {
        Span<byte> data = stackalloc byte[3];
        data[0] = button;
        BinaryPrimitives.WriteUInt16LittleEndian(data.Slice(1), buttons);
        SendInputMessage(113, data); // MOUSE_PRESS
    }
    
    public void SendMouseRelease(byte button, ushort buttons)
    {
        Span<byte> data = stackalloc byte[3];
        data[0] = button;
        BinaryPrimitives.WriteUInt16LittleEndian(data.Slice(1), buttons);
        SendInputMessage(114, data); // MOUSE_RELEASE
    }
    
    public SpiceSurface? GetPrimarySurface()
    {
        return primarySurface;
    }
    
    public SpiceSurface? GetSurface(uint id)
    {
        return surfaces.GetValueOrDefault(id);
    }
    
    /// <summary>
    /// Cache d'images — table persistante, clé sur les 32 bits de poids faible de l'id.
    /// </summary>
    internal void CacheImage(ulong id, SkiaSharp.SKBitmap bitmap)
    {
        var key = id & 0xFFFFFFFFUL; // Clé sur les 32 bits de poids faible
        if (key == 0) return; // Ne pas cacher l'id 0

        // Avertir si le cache grossit sans éviction (INVAL_LIST/INVAL_ALL_PIXMAPS non reçus).
        if (imageCache.Count > 0 && imageCache.Count % 2000 == 0)
            Log($"[Display] Cache d'images volumineux: {imageCache.Count} entrées — vérifier que INVAL_LIST/INVAL_ALL_PIXMAPS sont bien traités");

        // Invalider l'ancien bitmap si le même id est utilisé
        if (imageCache.TryGetValue(key, out var old))
            old.Dispose();

        imageCache[key] = bitmap.Copy();
    }
    
    /// <summary>
    /// Récupération depuis le cache d'images.
    /// </summary>
    internal SkiaSharp.SKBitmap? GetCachedImage(ulong id)
    {
        var key = id & 0xFFFFFFFFUL;
        return imageCache.TryGetValue(key, out var bitmap) ? bitmap : null;
    }
    
    /// <summary>
    /// Invalidation du cache d'images complet (SPICE_MSG_DISPLAY_INVAL_ALL_PIXMAPS)
    /// </summary>
    internal void ClearImageCache()
    {
        foreach (var b in imageCache.Values)
            b.Dispose();
        imageCache.Clear();
        paletteCache.Clear();
    }
    
    /// <summary>
    /// Cache de palette: stocke une palette 32 bits.
    /// Distinct du cache d'images.
    /// </summary>
    internal void CachePalette(ulong id, uint[] palette)
    {
        paletteCache[id] = palette;
    }

    /// <summary>
    /// Récupération d'une palette depuis le cache de palettes.
    /// </summary>
    internal uint[]? GetCachedPalette(ulong id)
    {
        return paletteCache.TryGetValue(id, out var p) ? p : null;
    }
    
    private void ProcessInvalList(ReadOnlySpan<byte> data)
    {
        if (data.Length < 2)
            return;
        
        ushort count = BinaryPrimitives.ReadUInt16LittleEndian(data);
        Log($"Invalidation de {count} images du cache");
        
        int offset = 2;
        for (int i = 0; i < count && offset + 9 <= data.Length; i++)
        {
            ulong id = BinaryPrimitives.ReadUInt64LittleEndian(data.Slice(offset + 1));
            offset += 9;
            
            var key = id & 0xFFFFFFFFUL;
            if (imageCache.TryGetValue(key, out var bitmap))
            {
                bitmap.Dispose();
                imageCache.Remove(key);
            }
        }
    }
    
    /// <summary>
    /// Tire une surface existante ou en crée une nouvelle automatiquement
    /// (fallback quand le serveur n'envoie pas SURFACE_CREATE pour la surface primary)
    /// </summary>
    public SpiceSurface GetOrCreateSurface(uint id, int width, int height)
    {
        if (surfaces.TryGetValue(id, out var existing))
            return existing;
        
        Log($"Création automatique de surface: id={id}, {width}x{height}");
        var surface = new SpiceSurface(id, width, height, 32); // ARGB32
        surfaces[id] = surface;
        
        if (id == 0)
        {
            primarySurface = surface;
            _pendingResChanged = true;
            _pendingResWidth = width;
            _pendingResHeight = height;
        }
        
        return surface;
    }

    // ====== Flush périodique FrameReceived ======

    /// <summary>
    /// Marque la trame comme dirty pour que FlushFrame la pousse au prochain
    /// tick du Timer. Appelé depuis les draw handlers.
    /// </summary>
    internal void NotifyFrameReady()
    {
        if (_disconnecting) return;
        _frameDirty = true;
    }

    private void StartFrameTimer()
    {
        _frameTimer?.Dispose();
        _frameTimer = new Timer(FlushFrame, null, FRAME_INTERVAL_MS, FRAME_INTERVAL_MS);
    }

    private void StopFrameTimer()
    {
        var t = _frameTimer;
        _frameTimer = null;
        if (t != null)
        {
            using var ev = new System.Threading.ManualResetEvent(false);
            try
            {
                if (t.Dispose(ev))
                    ev.WaitOne(1000);
            }
            catch (ObjectDisposedException) { }
        }
    }

    /// <summary>
    /// Pousse la trame courante à FrameReceived si une trame est dirty.
    /// Appelé par le Timer pour rafraîchir la view à cadence fixe.
    /// </summary>
    private void FlushFrame(object? state)
    {
        // Sentinelle de stall (indépendante de _frameDirty): détecte si aucune
        // trame n'est réellement poussée à FrameReceived depuis un moment.
        // Utilise _lastFrameSentTicks (mis à jour après chaque FrameReceived.Invoke effectif).
        if (!_disconnecting && _lastFrameSentTicks != 0)
        {
            var now = Environment.TickCount64;
            if (now - _lastFrameSentTicks > 5000)
            {
                // 1. Relancer le drain si le task Inputs s'est terminé silencieusement
                var drainTask = _inputsDrainTask;
                if (drainTask != null && drainTask.IsCompleted && inputsConnection != null)
                {
                    LogImportant($"[Sentinelle] Relance de DrainInputsSendQueueAsync (état précédent: {drainTask.Status})");
                    _inputsDrainTask = Task.Run(() => DrainInputsSendQueueAsync());
                }

                // 2. Invoquer le heartbeat callback pour logger l'état périodiquement
                HeartbeatCallback?.Invoke();

                // 3. Log diagnostic complet sur le stall
                if (!_stallWarned)
                {
                    _stallWarned = true;
                    string diag = "N/A";
                    try { diag = DiagnosticCallback?.Invoke() ?? "non connecté"; } catch { }
                    string ackInfo;
                    try
                    {
                        int displayIdx = (int)SpiceChannel.Display;
                        ackInfo = $"count={ackMessageCount[displayIdx]}, window={ackWindow[displayIdx]}";
                    }
                    catch { ackInfo = "N/A"; }
                    LogImportant("[Sentinelle] Aucune trame depuis {0}ms — frameDirty={1}, disconnecting={2}, primary={3}, displayLoop={4}, drainTask={5}, cursorLoop={6}, cursorVisible={7}, ack=[{8}], vue=[{9}]",
                        now - _lastFrameSentTicks, _frameDirty, _disconnecting, primarySurface != null,
                        displayLoopTask?.Status.ToString() ?? "null",
                        _inputsDrainTask?.Status.ToString() ?? "null",
                        cursorLoopTask?.Status.ToString() ?? "null",
                        cursorVisible, ackInfo, diag);
                }
            }
        }

        if (!_frameDirty || _disconnecting) return;

        // Empêche les ré-entrées concurrentes (le Timer peut tirer pendant l'exécution
        // précédente). TryEnter = pas de blocage, juste pas de double-flush.
        if (!Monitor.TryEnter(_flushGuard)) return;
        try
        {
            // FlushFrame détient _drawLock pendant la copie des pixels, donc
            // un Dispose de surface ne peut pas se produire en même temps.
            byte[]? bufferToSend = null;
            int previewW = 0, previewH = 0, previewRow = 0;
            lock (_drawLock)
            {
                // Re-check sous lock — un Reset peut avoir libéré les surfaces
                // entre le check et l'acquisition.
                if (!_frameDirty || _disconnecting) return;

                var src = primarySurface?.Bitmap;
                if (src == null) return;

                _frameDirty = false;
                _lastFrameNotifyTicks = Environment.TickCount64;
                previewW = src.Width;
                previewH = src.Height;
                previewRow = src.RowBytes;
                int bufferSize = previewRow * previewH;
                var pool = _flushBuffer;
                if (pool == null || pool.Length < bufferSize)
                {
                    pool = new byte[bufferSize];
                    _flushBuffer = pool;
                }
                System.Runtime.InteropServices.Marshal.Copy(src.GetPixels(), pool, 0, bufferSize);
                bufferToSend = pool;
            }
            if (bufferToSend != null)
            {
                _lastFrameSentTicks = Environment.TickCount64;
                _stallWarned = false;
                FrameReceived?.Invoke(bufferToSend, previewW, previewH, previewRow);
            }
        }
        catch (Exception ex)
        {
            if (!_disconnecting)
                LogImportant("[Display] Erreur dans FlushFrame: {0}", ex.Message);
        }
        finally { Monitor.Exit(_flushGuard); }
    }
    
    // ====== Utilitaires ======

    internal static void ClearTraceFile()
    {
    }

    internal void Log(string format, params object[] args)
    {
        if (!VerboseTrace) return;
        var message = $"[SPICE] {string.Format(format, args)}";
        System.Diagnostics.Debug.WriteLine(message);
    }

    internal void LogImportant(string format, params object[] args)
    {
        var message = $"[SPICE] {string.Format(format, args)}";
        LogMessage?.Invoke(message);
    }
    
    internal static void CloseTraceFile()
    {
    }
    
    // ====== Héritage structures ======
    
    private static void WriteStruct<T>(WorkBuffer buffer, T value) where T : struct
    {
        int size = Marshal.SizeOf<T>();
        var span = buffer.AllocSpan(buffer.Size, size);
        MemoryMarshal.Write(span, in value);
    }
    
    private static T ReadStruct<T>(ReadOnlySpan<byte> data) where T : struct
    {
        return MemoryMarshal.Read<T>(data);
    }
    
    private static void FixLinkMessEndianness(Span<byte> data)
    {
    }
    
    private static async Task ReadExactAsync(Stream stream, byte[] buffer, CancellationToken ct)
    {
        int offset = 0;
        while (offset < buffer.Length)
        {
            int read = await stream.ReadAsync(buffer.AsMemory(offset), ct);
            if (read == 0)
                throw new EndOfStreamException("Connexion fermée prématurément");
            offset += read;
        }
    }
    
    // ====== Types ======

    // Audio sample format and data modes of the playback and record channels.
    internal const ushort SPICE_AUDIO_FMT_S16 = 1;
    internal const ushort SPICE_AUDIO_DATA_MODE_RAW = 1;
    internal const ushort SPICE_AUDIO_DATA_MODE_OPUS = 3;
    
    private enum SpiceChannel
    {
        Main = 0,
        Display = 1,
        Inputs = 2,
        Cursor = 3,
        Playback = 4,
        Record = 5,
        WebDav = 6
    }
}
