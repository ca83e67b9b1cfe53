// Stand-in for macOS's Foundation URL loading system (requests, responses, credentials, protocols,
// sessions, cookies) and Bonjour services. No request leaves this process: a session task or a
// connection fails with an error when it is started, and no service is found on the network.
using ObjCRuntime;
using Security;

namespace Foundation
{
	public class NSUrlRequest : NSObject
	{
		public NSUrlRequest() { }
		public NSUrlRequest(IntPtr handle) : base(handle) { }
		public NSUrlRequest(NativeHandle handle) : base(handle) { }
		public NSUrlRequest(NSCoder coder) : base(coder) { }
		protected NSUrlRequest(NSObjectFlag t) : base(t) { }
		public NSUrlRequest(NSUrl url) { Url = url; }
		public NSUrlRequest(NSUrl url, NSUrlRequestCachePolicy cachePolicy, double timeoutInterval) : this(url) { CachePolicy = cachePolicy; TimeoutInterval = timeoutInterval; }
		public virtual NSUrl Url { get; set; }
		public virtual NSUrl MainDocumentURL { get; set; }
		public virtual string HttpMethod { get; set; } = "GET";
		public virtual NSDictionary Headers { get; set; } = new NSDictionary();
		public virtual NSData Body { get; set; }
		public virtual NSUrlRequestCachePolicy CachePolicy { get; set; }
		public virtual double TimeoutInterval { get; set; } = 60;
		public virtual bool ShouldHandleCookies { get; set; } = true;
		public virtual string this[string key] => Headers[key]?.ToString();
		public override NSObject MutableCopy() => new NSMutableUrlRequest(Url) { HttpMethod = HttpMethod, Headers = Headers, Body = Body, CachePolicy = CachePolicy, TimeoutInterval = TimeoutInterval, ShouldHandleCookies = ShouldHandleCookies, MainDocumentURL = MainDocumentURL };
		public static NSUrlRequest FromUrl(NSUrl url) => new NSUrlRequest(url);
	}

	public class NSMutableUrlRequest : NSUrlRequest
	{
		public NSMutableUrlRequest() { }
		public NSMutableUrlRequest(NSUrl url) : base(url) { }
		public NSMutableUrlRequest(NSUrl url, NSUrlRequestCachePolicy cachePolicy, double timeoutInterval) : base(url, cachePolicy, timeoutInterval) { }
		public new string this[string key] { get => base[key]; set { var d = NSMutableDictionary.FromDictionary(Headers); d.Add(new NSString(key), new NSString(value)); Headers = d; } }
		[Export("setValue:forHTTPHeaderField:")]
		public virtual void SetValueForHttpHeaderField(NSObject value, NSObject field) => this[field.ToString()] = value?.ToString();
	}

	public class NSUrlResponse : NSObject
	{
		public NSUrlResponse() { }
		public NSUrlResponse(IntPtr handle) : base(handle) { }
		public NSUrlResponse(NSUrl url, string mimetype, nint expectedContentLength, string textEncodingName) { Url = url; MimeType = mimetype; ExpectedContentLength = expectedContentLength; TextEncodingName = textEncodingName; }
		public virtual NSUrl Url { get; }
		public virtual string MimeType { get; }
		public virtual long ExpectedContentLength { get; }
		public virtual string TextEncodingName { get; }
		public virtual string SuggestedFilename => Url?.LastPathComponent;
	}

	public class NSHttpUrlResponse : NSUrlResponse
	{
		public NSHttpUrlResponse(NSUrl url, nint statusCode, string httpVersion, NSDictionary headerFields) : base(url, null, -1, null) { StatusCode = statusCode; AllHeaderFields = headerFields ?? new NSDictionary(); }
		public NSHttpUrlResponse(IntPtr handle) : base(handle) { }
		public virtual nint StatusCode { get; }
		public virtual NSDictionary AllHeaderFields { get; } = new NSDictionary();
	}

	public class NSCachedUrlResponse : NSObject
	{
		public NSCachedUrlResponse(NSUrlResponse response, NSData data) { Response = response; Data = data; }
		public NSCachedUrlResponse(IntPtr handle) : base(handle) { }
		public virtual NSUrlResponse Response { get; }
		public virtual NSData Data { get; }
	}

	public class NSUrlCredential : NSObject
	{
		public NSUrlCredential(string user, string password, NSUrlCredentialPersistence persistence) { User = user; Password = password; Persistence = persistence; }
		public NSUrlCredential(SecTrust trust) { SecTrust = trust; }
		public NSUrlCredential(SecIdentity identity, SecCertificate[] certificates, NSUrlCredentialPersistence persistence) { SecIdentity = identity; Certificates = certificates; Persistence = persistence; }
		public NSUrlCredential(IntPtr handle) : base(handle) { }
		public virtual string User { get; }
		public virtual string Password { get; }
		public virtual bool HasPassword => Password != null;
		public virtual NSUrlCredentialPersistence Persistence { get; }
		public virtual SecTrust SecTrust { get; }
		public virtual SecIdentity SecIdentity { get; }
		public virtual SecCertificate[] Certificates { get; }
		public static NSUrlCredential FromTrust(SecTrust trust) => new NSUrlCredential(trust);
		public static NSUrlCredential FromIdentityCertificatesPersistance(SecIdentity identity, SecCertificate[] certificates, NSUrlCredentialPersistence persistence) => new NSUrlCredential(identity, certificates, persistence);
	}

	/// <summary>Credentials kept in memory for this run.</summary>
	public class NSUrlCredentialStorage : NSObject
	{
		readonly Dictionary<NSUrlProtectionSpace, NSUrlCredential> defaults = new();
		public static NSUrlCredentialStorage SharedCredentialStorage { get; } = new NSUrlCredentialStorage();
		public virtual NSUrlCredential GetDefaultCredential(NSUrlProtectionSpace space) { lock (defaults) return defaults.TryGetValue(space, out var c) ? c : null; }
		public virtual void SetDefaultCredential(NSUrlCredential credential, NSUrlProtectionSpace space) { lock (defaults) defaults[space] = credential; }
		public virtual void SetCredential(NSUrlCredential credential, NSUrlProtectionSpace space) => SetDefaultCredential(credential, space);
	}

	public class NSUrlProtectionSpace : NSObject
	{
		public NSUrlProtectionSpace(string host, int port, string protocol, string realm, string authenticationMethod) { Host = host; Port = port; Protocol = protocol; Realm = realm; AuthenticationMethod = authenticationMethod; }
		public NSUrlProtectionSpace(IntPtr handle) : base(handle) { }
		public static readonly NSString AuthenticationMethodHTTPBasic = new NSString("NSURLAuthenticationMethodHTTPBasic");
		public static readonly NSString AuthenticationMethodHTTPDigest = new NSString("NSURLAuthenticationMethodHTTPDigest");
		public static readonly NSString AuthenticationMethodClientCertificate = new NSString("NSURLAuthenticationMethodClientCertificate");
		public static readonly NSString AuthenticationMethodServerTrust = new NSString("NSURLAuthenticationMethodServerTrust");
		public virtual string Host { get; }
		public virtual nint Port { get; }
		public virtual string Protocol { get; }
		public virtual string Realm { get; }
		public virtual string AuthenticationMethod { get; }
		public virtual bool ReceivesCredentialSecurely => Protocol == "https";
		public virtual NSData[] DistinguishedNames { get; set; } = Array.Empty<NSData>();
		public virtual SecTrust ServerSecTrust { get; set; }
		public override bool Equals(object obj) => obj is NSUrlProtectionSpace s && (s.Host, s.Port, s.Protocol, s.Realm, s.AuthenticationMethod) == (Host, Port, Protocol, Realm, AuthenticationMethod);
		public override int GetHashCode() => HashCode.Combine(Host, Port, Protocol, Realm, AuthenticationMethod);
	}

	public class NSUrlAuthenticationChallenge : NSObject
	{
		public NSUrlAuthenticationChallenge(NSUrlProtectionSpace space, NSUrlCredential credential, nint previousFailureCount, NSUrlResponse response, NSError error, INSUrlAuthenticationChallengeSender sender)
		{ ProtectionSpace = space; ProposedCredential = credential; PreviousFailureCount = previousFailureCount; FailureResponse = response; Error = error; Sender = sender; }
		public NSUrlAuthenticationChallenge(IntPtr handle) : base(handle) { }
		public virtual NSUrlProtectionSpace ProtectionSpace { get; }
		public virtual NSUrlCredential ProposedCredential { get; }
		public virtual nint PreviousFailureCount { get; }
		public virtual NSUrlResponse FailureResponse { get; }
		public virtual NSError Error { get; }
		public virtual INSUrlAuthenticationChallengeSender Sender { get; }
	}

	/// <summary>No network here: a started connection fails at once through its delegate.</summary>
	public class NSUrlConnection : NSObject
	{
		public NSUrlConnection(NSUrlRequest request, NSObject connectionDelegate) : this(request, connectionDelegate, true) { }
		public NSUrlConnection(NSUrlRequest request, NSObject connectionDelegate, bool startImmediately) { Request = request; Delegate = connectionDelegate; if (startImmediately) Start(); }
		public virtual NSUrlRequest Request { get; }
		NSObject Delegate { get; }
		public virtual void Start() => (Delegate as NSUrlConnectionDelegate)?.FailedWithError(this, new NSError(NSError.NSUrlErrorDomain, -1009));
		public virtual void Cancel() { }
		public static bool CanHandleRequest(NSUrlRequest request) => request?.Url?.Scheme is "http" or "https" or "file";
	}

	public class NSUrlConnectionDelegate : NSObject
	{
		public NSUrlConnectionDelegate() { }
		public NSUrlConnectionDelegate(IntPtr handle) : base(handle) { }
		public NSUrlConnectionDelegate(NativeHandle handle) : base(handle) { }
		public NSUrlConnectionDelegate(NSCoder coder) : base(coder) { }
		protected NSUrlConnectionDelegate(NSObjectFlag t) : base(t) { }
		public virtual void WillSendRequestForAuthenticationChallenge(NSUrlConnection connection, NSUrlAuthenticationChallenge challenge) { }
		public virtual void ReceivedResponse(NSUrlConnection connection, NSUrlResponse response) { }
		public virtual void ReceivedData(NSUrlConnection connection, NSData data) { }
		public virtual void FinishedLoading(NSUrlConnection connection) { }
		public virtual void FailedWithError(NSUrlConnection connection, NSError error) { }
	}

	/// <summary>No network here: a download fails at once through its delegate.</summary>
	public class NSUrlDownload : NSObject
	{
		public NSUrlDownload(NSUrlRequest request, NSObject delegate1) { Request = request; Delegate = delegate1 as NSUrlDownloadDelegate; Delegate?.FailedWithError(this, new NSError(NSError.NSUrlErrorDomain, -1009)); }
		public NSUrlDownload(IntPtr handle) : base(handle) { }
		public virtual NSUrlRequest Request { get; }
		NSUrlDownloadDelegate Delegate { get; }
		public virtual void SetDestination(string path, bool allowOverwrite) { }
		public virtual void Cancel() { }
	}

	public class NSUrlDownloadDelegate : NSObject
	{
		public NSUrlDownloadDelegate() { }
		public NSUrlDownloadDelegate(IntPtr handle) : base(handle) { }
		public NSUrlDownloadDelegate(NativeHandle handle) : base(handle) { }
		public NSUrlDownloadDelegate(NSCoder coder) : base(coder) { }
		protected NSUrlDownloadDelegate(NSObjectFlag t) : base(t) { }
		public virtual void DecideDestination(NSUrlDownload download, string suggestedFilename) { }
		public virtual void ReceivedResponse(NSUrlDownload download, NSUrlResponse response) { }
		public virtual void ReceivedData(NSUrlDownload download, nuint length) { }
		public virtual void Finished(NSUrlDownload download) { }
		public virtual void FailedWithError(NSUrlDownload download, NSError error) { }
	}

	public class NSUrlProtocol : NSObject
	{
		static readonly List<Class> registered = new();
		public NSUrlProtocol() { }
		public NSUrlProtocol(IntPtr handle) : base(handle) { }
		public NSUrlProtocol(NativeHandle handle) : base(handle) { }
		public NSUrlProtocol(NSCoder coder) : base(coder) { }
		protected NSUrlProtocol(NSObjectFlag t) : base(t) { }
		public NSUrlProtocol(NSUrlRequest request, NSCachedUrlResponse cachedResponse, INSUrlProtocolClient client) { Request = request; CachedResponse = cachedResponse; Client = client; }
		public virtual NSUrlRequest Request { get; }
		public virtual NSCachedUrlResponse CachedResponse { get; }
		public virtual INSUrlProtocolClient Client { get; }
		public virtual void StartLoading() { }
		public virtual void StopLoading() { }
		public static NSUrlRequest GetCanonicalRequest(NSUrlRequest request) => request;
		public static bool RegisterClass(Class protocolClass) { lock (registered) { if (registered.Any(c => c.Name == protocolClass.Name)) return false; registered.Add(protocolClass); return true; } }
		public static void UnregisterClass(Class protocolClass) { lock (registered) registered.RemoveAll(c => c.Name == protocolClass.Name); }
		public static NSObject GetProperty(string key, NSUrlRequest inRequest) => null;
		public static void SetProperty(NSObject value, string key, NSMutableUrlRequest inRequest) { }
	}

	public class NSUrlSessionConfiguration : NSObject
	{
		public static NSUrlSessionConfiguration DefaultSessionConfiguration => new NSUrlSessionConfiguration();
		public virtual NSDictionary ConnectionProxyDictionary { get; set; }
	}

	/// <summary>No network here: a resumed task fails through the session's delegate.</summary>
	public class NSUrlSession : NSObject
	{
		NSUrlSession(NSUrlSessionConfiguration configuration, INSUrlSessionDelegate sessionDelegate) { Configuration = configuration; Delegate = sessionDelegate; }
		public static NSUrlSession FromConfiguration(NSUrlSessionConfiguration configuration) => new NSUrlSession(configuration, null);
		public static NSUrlSession FromConfiguration(NSUrlSessionConfiguration configuration, INSUrlSessionDelegate sessionDelegate, NSOperationQueue delegateQueue) => new NSUrlSession(configuration, sessionDelegate);
		public virtual NSUrlSessionConfiguration Configuration { get; }
		public virtual INSUrlSessionDelegate Delegate { get; }
		public virtual NSUrlSessionDataTask CreateDataTask(NSUrlRequest request) => new NSUrlSessionDataTask(this, request, null);
		public virtual NSUrlSessionDataTask CreateDataTask(NSUrl url) => new NSUrlSessionDataTask(this, new NSUrlRequest(url), null);
		public virtual NSUrlSessionDataTask CreateDataTask(NSUrlRequest request, Action<NSData, NSUrlResponse, NSError> completionHandler) => new NSUrlSessionDataTask(this, request, completionHandler);
		public virtual void InvalidateAndCancel() { }
	}

	public class NSUrlSessionTask : NSObject
	{
		internal NSUrlSessionTask(NSUrlSession session, NSUrlRequest request) { Session = session; OriginalRequest = CurrentRequest = request; }
		public NSUrlSessionTask(IntPtr handle) : base(handle) { }
		internal NSUrlSession Session { get; }
		public virtual NSUrlRequest OriginalRequest { get; }
		public virtual NSUrlRequest CurrentRequest { get; }
		public virtual NSUrlResponse Response { get; protected set; }
		public virtual NSError Error { get; protected set; }
		public virtual NSUrlSessionTaskState State { get; protected set; } = NSUrlSessionTaskState.Suspended;
		public virtual void Resume() { }
		public virtual void Suspend() => State = NSUrlSessionTaskState.Suspended;
		public virtual void Cancel() { if (State != NSUrlSessionTaskState.Completed) State = NSUrlSessionTaskState.Canceling; }
	}

	public class NSUrlSessionDataTask : NSUrlSessionTask
	{
		readonly Action<NSData, NSUrlResponse, NSError> completion;
		internal NSUrlSessionDataTask(NSUrlSession session, NSUrlRequest request, Action<NSData, NSUrlResponse, NSError> completionHandler) : base(session, request) { completion = completionHandler; }
		public NSUrlSessionDataTask(IntPtr handle) : base(handle) { }
		public override void Resume()
		{
			if (State == NSUrlSessionTaskState.Completed) return;
			Error = new NSError(NSError.NSUrlErrorDomain, -1009);
			State = NSUrlSessionTaskState.Completed;
			completion?.Invoke(null, null, Error);
			var d = Session?.Delegate;
			d?.GetType().GetMethod("DidCompleteWithError", new[] { typeof(NSUrlSession), typeof(NSUrlSessionTask), typeof(NSError) })?.Invoke(d, new object[] { Session, this, Error });
		}
	}

	public class NSHttpCookie : NSObject
	{
		readonly NSDictionary properties;
		NSHttpCookie(NSDictionary properties) { this.properties = properties; }
		public NSHttpCookie(IntPtr handle) : base(handle) { }
		public NSHttpCookie(string name, string value, string path, string domain) : this(NSDictionary.FromObjectsAndKeys(new object[] { name, value, path ?? "/", domain ?? "" }, new object[] { KeyName, KeyValue, KeyPath, KeyDomain })) { }
		public static readonly NSString KeyName = new NSString("Name");
		public static readonly NSString KeyValue = new NSString("Value");
		public static readonly NSString KeyDomain = new NSString("Domain");
		public static readonly NSString KeyPath = new NSString("Path");
		public static readonly NSString KeyExpires = new NSString("Expires");
		public static readonly NSString KeySecure = new NSString("Secure");
		public virtual NSDictionary Properties => properties;
		public virtual string Name => properties?[KeyName]?.ToString();
		public virtual string Value => properties?[KeyValue]?.ToString();
		public virtual string Domain => properties?[KeyDomain]?.ToString();
		public virtual string Path => properties?[KeyPath]?.ToString() ?? "/";
		public virtual NSDate ExpiresDate => properties?[KeyExpires] as NSDate;
		public virtual bool IsSecure => properties?[KeySecure] != null;
		public virtual bool IsHttpOnly => false;
		/// <summary>Whether the cookie has expired at the given date (now when null); a session cookie never does.</summary>
		public virtual bool IsExpired(NSDate date) => ExpiresDate != null && ExpiresDate.SecondsSinceReferenceDate <= (date ?? NSDate.Now).SecondsSinceReferenceDate;
		public static NSHttpCookie CookieFromProperties(NSDictionary properties) => properties?[KeyName] == null ? null : new NSHttpCookie(properties);
		public static NSDictionary RequestHeaderFieldsWithCookies(NSHttpCookie[] cookies)
			=> NSDictionary.FromObjectAndKey(new NSString(string.Join("; ", cookies.Select(c => c.Name + "=" + c.Value))), new NSString("Cookie"));
		/// <summary>Reads the name=value pair of each Set-Cookie header.</summary>
		public static NSHttpCookie[] CookiesWithResponseHeaderFields(NSDictionary headerFields, NSUrl url)
			=> headerFields.Where(kv => string.Equals(kv.Key.ToString(), "Set-Cookie", StringComparison.OrdinalIgnoreCase))
				.SelectMany(kv => kv.Value.ToString().Split(','))
				.Select(h => h.Split(';')[0].Split('=', 2))
				.Where(p => p.Length == 2)
				.Select(p => new NSHttpCookie(p[0].Trim(), p[1].Trim(), "/", url?.Host))
				.ToArray();
	}

	public class NSHttpCookieStorage : NSObject
	{
		public static NSHttpCookieStorage SharedStorage { get; } = new();
		readonly List<NSHttpCookie> cookies = new();
		public virtual NSHttpCookie[] Cookies { get { lock (cookies) return cookies.ToArray(); } }
		public virtual void SetCookie(NSHttpCookie cookie) { lock (cookies) { cookies.RemoveAll(c => c.Name == cookie.Name && c.Domain == cookie.Domain && c.Path == cookie.Path); cookies.Add(cookie); } }
		public virtual void DeleteCookie(NSHttpCookie cookie) { lock (cookies) cookies.Remove(cookie); }
	}

	public class NSNetService : NSObject
	{
		public NSNetService(string domain, string type, string name) { Domain = domain; Type = type; Name = name; }
		public NSNetService(string domain, string type, string name, int port) : this(domain, type, name) { Port = port; }
		public NSNetService(IntPtr handle) : base(handle) { }
		public virtual string Domain { get; }
		public virtual string Type { get; }
		public virtual string Name { get; }
		public virtual string HostName { get; private set; }
		public virtual nint Port { get; } = -1;
		public virtual NSData[] Addresses => Array.Empty<NSData>();
		public virtual NSObject WeakDelegate { get; set; }
		public virtual NSNetServiceDelegate Delegate { get => WeakDelegate as NSNetServiceDelegate; set => WeakDelegate = value; }
		public virtual void Resolve(double timeout) => Delegate?.ResolveFailure(this, new NSDictionary());
		public virtual void Stop() { }
	}

	public class NSNetServiceDelegate : NSObject
	{
		public NSNetServiceDelegate() { }
		public NSNetServiceDelegate(IntPtr handle) : base(handle) { }
		public NSNetServiceDelegate(NativeHandle handle) : base(handle) { }
		public NSNetServiceDelegate(NSCoder coder) : base(coder) { }
		protected NSNetServiceDelegate(NSObjectFlag t) : base(t) { }
		public virtual void AddressResolved(NSNetService sender) { }
		public virtual void ResolveFailure(NSNetService sender, NSDictionary errors) { }
		public virtual void Stopped(NSNetService sender) { }
	}

	/// <summary>No Bonjour here: a search starts and finds nothing.</summary>
	public class NSNetServiceBrowser : NSObject
	{
		public virtual NSObject WeakDelegate { get; set; }
		public virtual NSNetServiceBrowserDelegate Delegate { get => WeakDelegate as NSNetServiceBrowserDelegate; set => WeakDelegate = value; }
		public virtual void SearchForServices(string type, string domain) => Delegate?.SearchStarted(this);
		public virtual void Stop() => Delegate?.SearchStopped(this);
	}

	public class NSNetServiceBrowserDelegate : NSObject
	{
		public NSNetServiceBrowserDelegate() { }
		public NSNetServiceBrowserDelegate(IntPtr handle) : base(handle) { }
		public NSNetServiceBrowserDelegate(NativeHandle handle) : base(handle) { }
		public NSNetServiceBrowserDelegate(NSCoder coder) : base(coder) { }
		protected NSNetServiceBrowserDelegate(NSObjectFlag t) : base(t) { }
		public virtual void SearchStarted(NSNetServiceBrowser sender) { }
		public virtual void SearchStopped(NSNetServiceBrowser sender) { }
		public virtual void FoundService(NSNetServiceBrowser sender, NSNetService service, bool moreComing) { }
	}
}
