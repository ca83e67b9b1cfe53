/*
 * Models a jump message and the connection log details it may carry. Defaults come from the
 * constructors, while DefaultValue attributes and ShouldSerialize methods keep unset or unrelated
 * members out of serialized output. LogInfo is written only for log-information messages, and
 * QuickScript only for quick-script messages or when a command line is set, though both objects
 * are always created. Setting ServerUtcDateTime records the server clock's offset from the local
 * UTC clock, and SetExpiration stamps an expiry on non-notification messages.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Daldevel.RemoteDesktopManager.Business
{
	[Obfuscation]
	public class JumpMessage
	{
		[Obfuscation]
		public class LogInformation
		{
			/// <summary>
			/// XmlSerializer leaves out a member whose value equals its DefaultValue, so these
			/// empty or false values are not written.
			/// </summary>
			[DefaultValue(null)]
			public int? ActiveTime { get; set; }

			[DefaultValue("")]
			public string ClosePrompt { get; set; }

			[DefaultValue("")]
			public string Comment { get; set; }

			public Guid ConnectionID { get; set; }

			[DefaultValue("")]
			public string DataSourceID { get; set; }

			[DefaultValue("")]
			public string RepositoryID { get; set; }

			public DateTime? EndDateTime { get; set; }

			public DateTime? EndDateTimeUtc { get; set; }

			[DefaultValue(false)]
			public bool IsEmbedded { get; set; }

			[DefaultValue(JumpLogType.Connection)]
			public JumpLogType JumpLogType { get; set; }

			[DefaultValue("")]
			public string Message { get; set; }

			[DefaultValue(OpenConnectionMode.External)]
			public OpenConnectionMode OpenConnectionMode { get; set; }

			public Guid ParentConnectionID { get; set; }

			[DefaultValue("")]
			public string Prompt { get; set; }

			[DefaultValue("")]
			public string ResultID { get; set; }

			public DateTime? StartDateTime { get; set; }

			public DateTime? StartDateTimeUtc { get; set; }

			[DefaultValue(false)]
			public bool SupportClose { get; set; }

			/// <summary>
			/// Nullable timestamps and ActiveTime are written only when they hold a value.
			/// </summary>
			public bool ShouldSerializeActiveTime()
			{
				return ActiveTime.HasValue;
			}

			public bool ShouldSerializeEndDateTime()
			{
				return EndDateTime.HasValue;
			}

			public bool ShouldSerializeEndDateTimeUtc()
			{
				return EndDateTimeUtc.HasValue;
			}

			public bool ShouldSerializeStartDateTime()
			{
				return StartDateTime.HasValue;
			}

			public bool ShouldSerializeStartDateTimeUtc()
			{
				return StartDateTimeUtc.HasValue;
			}

			/// <summary>
			/// Strings start empty rather than null so they match their DefaultValue and are
			/// omitted when untouched.
			/// </summary>
			public LogInformation()
			{
				Comment = string.Empty;
				DataSourceID = string.Empty;
				Message = string.Empty;
				Prompt = string.Empty;
				ClosePrompt = string.Empty;
				ResultID = string.Empty;
				OpenConnectionMode = OpenConnectionMode.External;
				JumpLogType = JumpLogType.Connection;
			}
		}

		public Guid ConnectionID { get; set; }

		[DefaultValue(null)]
		public byte[] Data { get; set; }

		public Guid JumpID { get; set; }

		public DateTime? LocalDateTimeUtc { get; set; }

		public LogInformation LogInfo { get; set; }

		[DefaultValue("")]
		public string Message { get; set; }

		public DateTime? MessageExpiresUtc { get; set; }

		public QuickScriptMessage QuickScript { get; set; }

		[DefaultValue("")]
		public string Serial { get; set; }

		private DateTime? serverUtcDateTime;

		/// <summary>
		/// The setter also refreshes TimeSpan, including when a deserializer assigns the property.
		/// </summary>
		public DateTime? ServerUtcDateTime
		{
			get { return serverUtcDateTime; }
			set {
				if(value.HasValue)
				{
					// The offset is server time minus local UTC now; a server 5 seconds ahead
					// gives +5 s, which can be added to local UTC to estimate server time.
					TimeSpan = value.Value - DateTime.UtcNow;
				}
				else
				{
					// Clearing the server time resets the offset to zero.
					TimeSpan = TimeSpan.Zero;
				}
				serverUtcDateTime = value;
			}
		}

		/// <summary>
		/// Kept out of XML because it depends on the local clock when ServerUtcDateTime was set and
		/// is rebuilt from it.
		/// </summary>
		[XmlIgnore]
		public TimeSpan TimeSpan { get; private set; }

		[DefaultValue(JumpMessageType.JumpMessageSolveRequest)]
		public JumpMessageType Type { get; set; }

		[DefaultValue(true)]
		public bool ShowWaitDialog { get; set; }

		public void SetExpiration(TimeSpan timeSpan)
		{
			if(Type == JumpMessageType.Notification)
			{
				// Notifications don't need to expire
				return;
			}
			if(timeSpan == TimeSpan.Zero)
			{
				// Zero Timespan would set the message as immediately expired
				return;
			}
			// For example, a 30-second span sets the expiry to the current UTC time plus 30,000
			// ms, overwriting any earlier expiry.
			MessageExpiresUtc = DateTime.UtcNow.AddMilliseconds(timeSpan.TotalMilliseconds);
		}

		/// <summary>
		/// An ID equal to Guid.Empty is left out of the output.
		/// </summary>
		public bool ShouldSerializeConnectionID()
		{
			return ConnectionID != Guid.Empty;
		}

		public bool ShouldSerializeJumpID()
		{
			return JumpID != Guid.Empty;
		}

		public bool ShouldSerializeLocalDateTimeUtc()
		{
			return LocalDateTimeUtc.HasValue;
		}

		/// <summary>
		/// LogInfo always exists but is written only for log-information messages.
		/// </summary>
		public bool ShouldSerializeLogInfo()
		{
			return Type == JumpMessageType.LogInformation;
		}

		public bool ShouldSerializeMessageExpiresUtc()
		{
			return MessageExpiresUtc.HasValue;
		}

		public bool ShouldSerializeQuickScript()
		{
			// QuickScript is written for quick-script messages of any content, or for any other
			// type once a command line is set.
			return Type == JumpMessageType.QuickScriptExecution || (QuickScript != null && !string.IsNullOrEmpty(QuickScript.CommandLine));
		}

		public bool ShouldSerializeServerUtcDateTime()
		{
			return ServerUtcDateTime.HasValue;
		}

		public JumpMessage()
		{
			Message = string.Empty;
			// Each new message gets a fresh JumpID, so it is serialized unless cleared to
			// Guid.Empty.
			JumpID = Guid.NewGuid();
			ConnectionID = Guid.Empty;
			Type = JumpMessageType.JumpMessageSolveRequest;
			// Both nested objects start non-null so callers can fill them directly; the
			// ShouldSerialize methods still decide whether they are written.
			LogInfo = new LogInformation();
			QuickScript = new QuickScriptMessage();
			Serial = string.Empty;
			ShowWaitDialog = true;
		}
	}
}
