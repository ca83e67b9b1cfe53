/*
 * Records a session as encoded video and uploads it to a remote server, with AES encryption and
 * base64 encoding inside SOAP requests. It also posts a JPEG of each frame as a live preview.
 * StartRecording must run first, because it creates recorder and mkvStream, takes a server time
 * reference and starts periodic status polling. Each RecordData call encodes one bitmap, uploads
 * the pending encoder output, then sends the preview. A failed upload or a terminate reply closes
 * the connection.
 */
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Threading;
using System.Timers;
using System.Xml.Linq;
using Client;
using CoreGraphics;
using Daldevel.Cadeau;
using Daldevel.RemoteDesktopManager.Business.Models.SecretServer;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using ObjCRuntime;
using ProtoBuf;
using Timer = System.Timers.Timer;

namespace Daldevel.RemoteDesktopManager.Business.Recording;


enum StreamOpType
{
	Write,
}

/// <summary>
/// The ProtoMember numbers fix the serialized layout, so changing them changes what the receiver
/// decodes.
/// </summary>
[ProtoContract]
class RecordedStreamOperation
{
	[ProtoMember(1)] public StreamOpType Type { get; set; }

	[ProtoMember(2)] public SeekOrigin? SeekOrigin { get; set; }

	[ProtoMember(3)] public long Offset { get; set; }

	[ProtoMember(4)] public byte[] Data { get; set; }
}

record UpdateStatusResponse(bool IsBeingViewed, bool IsTerminate, bool IsWarning);

public class SecretServerSessionRecorder : ISessionRecorder
{
	private readonly Timer statusUpdateTimer = new Timer();
	private readonly Stopwatch stopwatch = new Stopwatch();
	private readonly Lock streamLock = new();
	private readonly string connectionID;
	private readonly uint playbackFrameRate;
	private readonly BaseProxyModel proxyModel;

	private ulong captureInterval;
	private ulong captureTime;
	/// <summary>
	/// Shared by previews and segments, so every upload gets its own IV.
	/// </summary>
	private int frameId;
	private XmfMkvStream mkvStream;
	private XmfRecorder recorder;
	/// <summary>
	/// Segment ticks are this server value plus the stopwatch's elapsed ticks.
	/// </summary>
	private long timeReference = 0;

	public SecretServerSessionRecorder(RecorderTimer timer, BaseProxyModel model, int width, int height,
		uint playbackFrameRate, string connectionId)
	{
		Timer = timer;
		Width = width;
		Height = height;
		this.playbackFrameRate = playbackFrameRate;
		connectionID = connectionId;
		proxyModel = model;
	}

	public int Height { get; }

	public bool IsDynamicRecording => true;

	public bool IsExternalRecording => true;

	public bool IsTickBased => true;

	public string Name => "SecretServer";

	public RecorderTimer Timer { get; }

	public int Width { get; }

	/// <summary>
	/// Uninit runs before the flush, so the encoder's final output is included in the last upload.
	/// </summary>
	public void EndRecording()
	{
		statusUpdateTimer.Stop();

		lock (streamLock)
		{
			recorder.SetCurrentTime(captureTime);
			captureTime += captureInterval;
			recorder.Uninit();
			FlushRawOutputData();
		}
	}

	/// <summary>
	/// Requires StartRecording first. Inputs other than a CGBitmapContext are ignored. The stride
	/// assumes 4 bytes per pixel, so a width of 1920 gives 7680 bytes per row. The preview is sent
	/// even when the upload failed, and only after that does a failed upload cancel the recording.
	/// </summary>
	public void RecordData(object data)
	{
		lock (streamLock)
		{
			if (data is not CGBitmapContext context)
			{
				return;
			}

			var width = (uint)context.Width;
			var height = (uint)context.Height;
			var stride = width * 4;
			var pixels = context.Data;

			recorder.SetCurrentTime(captureTime);
			recorder.UpdateFrame(pixels, 0, 0, width, height, stride);
			recorder.Timeout();
			captureTime += captureInterval;

			var flushSuccess = FlushRawOutputData();

			SendLivePreview(context);

			if (!flushSuccess)
			{
				CancelRecording();
			}
		}
	}

	/// <summary>
	/// A terminate reply returns early without setting CanStartRecording, and then neither the
	/// timer nor the stopwatch starts.
	/// </summary>
	public StartRecordingResult StartRecording(ConnectionEngine engine, string recordingUrl)
	{
		var result = new StartRecordingResult();

		var width = (uint)Width;
		var height = (uint)Height;

		captureTime = 0;
		// Integer division: a frame rate of 30 gives 33, and a frame rate of 0 throws
		// DivideByZeroException.
		captureInterval = 1000 / playbackFrameRate;

		mkvStream = new XmfMkvStream();
		recorder = new XmfRecorder();
		recorder.SetVideoQuality((uint)OptionManager.Options.VideoQuality);
		recorder.SetBipBuffer(mkvStream.bb.Handle);
		recorder.SetFrameSize(width, height);
		recorder.SetFrameRate(playbackFrameRate);
		recorder.SetCurrentTime(captureTime);
		recorder.Init();

		timeReference = GetServerTick();

		var statusResult = SendStatusUpdate();
		if (statusResult.IsTerminate)
		{
			return result;
		}

		result.CanStartRecording = true;

		// Timer intervals are in milliseconds, so a setting of 30 seconds gives 30000.
		statusUpdateTimer.Interval = 1000 * proxyModel.SessionCallbackIntervalSeconds;
		statusUpdateTimer.Elapsed += OnStatusUpdate;
		stopwatch.Start();
		statusUpdateTimer.Start();

		return result;
	}

	public void UpdateRecordingTime()
	{

	}

	/// <summary>
	/// On a terminate reply this stops polling and passes CancelRecording to ThreadManager.Invoke
	/// rather than running it on the timer's thread.
	/// </summary>
	private void OnStatusUpdate(object sender, ElapsedEventArgs e)
	{
		var result = SendStatusUpdate();
		if (result.IsTerminate)
		{
			statusUpdateTimer.Stop();
			ThreadManager.Invoke(CancelRecording);
		}
	}

	/// <summary>
	/// Guid.Parse throws if the stored ID is not a GUID. Nothing happens unless the connection's
	/// embedded view implements IRecordingViewController.
	/// </summary>
	private void CancelRecording()
	{
		var engine = EngineCurrencyManager.E17132;
		var watcher = OpenedConnectionManager.Find(Guid.Parse(connectionID));
		Connection myConnection = watcher?.ConnectionResult?.Connection;
		if (EmbeddedViewManager.GetEmbeddedView(myConnection) is IRecordingViewController recorder)
		{
			RecorderManager.StopRecording(recorder);
			OpenedConnectionManager.Close(engine, connectionID.ToGuid());
			LogManager.LogRemoteRecordingInterrupted(engine, myConnection);

			UIManager.ShowErrorMessage(MsgResources.ConnectionToTheRecordingServerLost);
		}
	}

	/// <summary>
	/// A null or empty reply counts as terminate. Missing or unparsable elements give false,
	/// because bool.TryParse sets its output to false when it fails.
	/// </summary>
	private UpdateStatusResponse SendStatusUpdate()
	{
		var soapRequest = $$"""
                          <UpdateStatusV2 xmlns="urn:thesecretserver.com">
                            <sessionKey>{{proxyModel.Sessionkey}}</sessionKey>
                          </UpdateStatusV2>
                          """;
		var soapResponse = SecretServerManager.SendSoapRequest(proxyModel.ProxyInfo.SoapServerUrl, soapRequest, "UpdateStatusV2");
		if (string.IsNullOrEmpty(soapResponse))
		{
			return new UpdateStatusResponse(false, true, false);
		}

		var doc = XDocument.Parse(soapResponse);
		XNamespace ns = "urn:thesecretserver.com";
		var result = doc.Descendants(ns + "IsBeingViewed").FirstOrDefault()?.Value;
		var isTerminate = doc.Descendants(ns + "IsTerminate").FirstOrDefault()?.Value;
		var isWarning = doc.Descendants(ns + "IsWarning").FirstOrDefault()?.Value;
		bool.TryParse(result, out var isBeingViewed);
		bool.TryParse(isTerminate, out var isTerminateBool);
		bool.TryParse(isWarning, out var isWarningBool);
		return new UpdateStatusResponse(isBeingViewed, isTerminateBool, isWarningBool);
	}

	/// <summary>
	/// The IV is 16 bytes, the AES block size: the id's four bytes in platform byte order, then
	/// zeros. On little-endian, id 1 gives 01 00 00 00 followed by twelve zeros.
	/// </summary>
	private static byte[] GetIVFromId(int fileId)
	{
		var idBytes = BitConverter.GetBytes(fileId);
		var returnBytes = new byte[16];
		Array.Copy(idBytes, returnBytes, 4);
		return returnBytes;

	}

	/// <summary>
	/// Disposing the CryptoStream writes the final padded block and closes encryptedStream. Callers
	/// still read it afterwards with ToArray, which works on a closed MemoryStream.
	/// </summary>
	private void EncryptStream(Stream encryptedStream, byte[] bytes, byte[] iv)
	{
		using var aes = Aes.Create();
		using var crypt = aes.CreateEncryptor(proxyModel.ProxyInfo.EncryptionKeys.SessionKey, iv);
		using (var csEncrypt = new CryptoStream(encryptedStream, crypt, CryptoStreamMode.Write))
		{
			csEncrypt.Write(bytes, 0, bytes.Length);
		}
	}

	/// <summary>
	/// Returns silently when no image or no JPEG destination is produced, and the server's reply is
	/// not checked.
	/// </summary>
	private void SendLivePreview(CGBitmapContext buffer)
	{
		var encryptedStream = new MemoryStream();
		using (var image = buffer.ToImage())
		{
			if (image == null)
			{
				return;
			}

			using (var outputData = new Foundation.NSMutableData())
			using (var imageDestination = ImageIO.CGImageDestination.Create(outputData, "public.jpeg", 1))
			{
				if (imageDestination == null)
				{
					return;
				}

				imageDestination.AddImage(image);
				// Close finalizes the JPEG into outputData, so it must run before the bytes are
				// read.
				imageDestination.Close();

				var iv = GetIVFromId(frameId++);
				EncryptStream(encryptedStream, outputData.ToArray(), iv);

				var soapRequest = $$"""
                                  <PostCurrentScreenshot xmlns="urn:thesecretserver.com">
                                      <sessionGuid>{{proxyModel.ProxyInfo.SessionGuid}}</sessionGuid>
                                      <iv>{{Convert.ToBase64String(iv)}}</iv>
                                      <imageContents>{{Convert.ToBase64String(encryptedStream.ToArray())}}</imageContents>
                                  </PostCurrentScreenshot>
                                  """;

				SecretServerManager.SendSoapRequest(proxyModel.ProxyInfo.SoapServerUrl, soapRequest, "PostCurrentScreenshot");
			}
		}
	}

	/// <summary>
	/// Returns false only when a segment was sent and its reply was empty. Having no pending bytes,
	/// or reading none, counts as success and sends nothing.
	/// </summary>
	private bool FlushRawOutputData()
	{
		var size = mkvStream.bb.GetUsedSize();
		if (size > 0)
		{
			var buf = new byte[size];
			var read = mkvStream.Read(buf, 0, (int)size);

			if (read <= 0)
			{
				return true;
			}

			var ops = new List<RecordedStreamOperation> { new()
			{
				Type = StreamOpType.Write, Data = buf
			} };


			using var stream = new MemoryStream();
			Serializer.Serialize(stream, ops);

			var iv = GetIVFromId(frameId++);

			using var encryptedStream = new MemoryStream();
			EncryptStream(encryptedStream, stream.ToArray(), iv);

			var soapRequest = $$"""
			<PostEncodedSegments xmlns="urn:thesecretserver.com">
			    <segments>
			        <EncodedVideoSegment>
			            <sessionGuid>{{proxyModel.ProxyInfo.SessionGuid}}</sessionGuid>
			            <iv>{{Convert.ToBase64String(iv)}}</iv>
			            <contents>{{Convert.ToBase64String(encryptedStream.ToArray())}}</contents>
			            <ticks>{{timeReference + stopwatch.Elapsed.Ticks}}</ticks>
			            <imageDifferential>100</imageDifferential>
			        </EncodedVideoSegment>
			    </segments>
			</PostEncodedSegments>
			""";

			var requestContent = SecretServerManager.SendSoapRequest(proxyModel.ProxyInfo.SoapServerUrl, soapRequest, "PostEncodedSegments");

			if (string.IsNullOrEmpty(requestContent))
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// An empty reply gives 0. A missing, unparsable or zero value falls back to the local
	/// DateTime.UtcNow.Ticks.
	/// </summary>
	private long GetServerTick()
	{
		var soapResponse = SecretServerManager.SendSoapRequest(proxyModel.ProxyInfo.SoapServerUrl, "<GetServerUtcTicks xmlns=\"urn:thesecretserver.com\" />", "GetServerUtcTicks");
		if (string.IsNullOrEmpty(soapResponse))
		{
			return 0;
		}

		XDocument document = XDocument.Parse(soapResponse);
		XNamespace ns = "urn:thesecretserver.com";
		var value = document.Descendants(ns + "GetServerUtcTicksResult").FirstOrDefault()?.Value;
		long.TryParse(value, out long time);
		return time == 0 ? DateTime.UtcNow.Ticks : time;
	}
}
