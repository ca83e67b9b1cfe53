/*
 * Plays back a recorded terminal session into a Terminal, following the recording's own timing.
 * Player picks a reader by checking whether the file opens with a JSON header whose version is 2
 * or higher, and uses the line-based asciinema reader if so and the binary chunk reader otherwise.
 * Both readers share the PlayerData contract: ParseChunk consumes one event and leaves Time at the
 * millisecond time of the next event. The playback loop and seeking call ParseChunk while Time is
 * at or before the current play time. Seeks come in through a concurrent queue and are handled on
 * the playback task; Start, Stop and Disconnect only flip flags that the loop reads.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading.Tasks;

namespace Daldevel.Protocols.Core;

/// <summary>
/// Reads asciinema v2 recordings: a JSON header object on the first line, then one JSON array per
/// line of the form [seconds, type, data]. Only "o" (output) and "r" ("WxH" resize) events are
/// acted on.
/// </summary>
internal class PlayerAsciinemaData : PlayerData
{
	public override bool IsEnd { get { return index >= recording.Length; } }
	int index;
	byte[] recording;
	/// <summary>
	/// Holds unescaped output bytes that ParseData has not yet consumed, so a sequence split across
	/// events is completed by the next one.
	/// </summary>
	WorkBuffer playBuffer = new WorkBuffer(100);

	public PlayerAsciinemaData(byte[] data)
	{
		this.recording = data;
	}

	/// <summary>
	/// Peeks at the next event line without advancing index and raises Time to its timestamp. For
	/// example, "[1.2345, ...]" becomes 1234 ms because the cast truncates. An empty line means end
	/// of data, and Time is left unchanged. Time never moves backwards.
	/// </summary>
	void AdvanceTime()
	{
		var localIndex = index;
		var line = GetLine(ref localIndex);
		if (line.IsEmpty)
		{
			return;
		}
		var reader = new System.Text.Json.Utf8JsonReader(line.Span);
		reader.Read();
		if (reader.TokenType != System.Text.Json.JsonTokenType.StartArray)
		{
			throw new InvalidDataException();
		}
		reader.Read();
		var f = reader.GetDecimal();
		var timestamp = (ulong)(f * 1000.0m);
		if (timestamp > this.Time)
		{
			this.Time = timestamp;
		}
	}

	/// <summary>
	/// Scans the whole recording without touching playback state. The header gives the initial
	/// size. Every event line adds its timestamp to the largest seen so far, which becomes
	/// totalTime. Every "r" event widens the min/max size range.
	/// </summary>
	public override Player.Info GetInfo()
	{
		var info = new Player.Info();

		int columnCount = 0;
		int rowCount = 0;

		int index = 0;
		while (index < this.recording.Length)
		{
			if (index == 0)
			{
				var line = GetLine(ref index);
				var reader = new System.Text.Json.Utf8JsonReader(line.Span);
				reader.Read();
				if (reader.TokenType != System.Text.Json.JsonTokenType.StartObject)
				{
					throw new InvalidDataException();
				}
				while (true)
				{
					reader.Read();
					if (reader.TokenType == System.Text.Json.JsonTokenType.EndObject)
					{
						break;
					}
					if (reader.TokenType != System.Text.Json.JsonTokenType.PropertyName)
					{
						throw new InvalidDataException();
					}
					var propertyName = reader.GetString()!;
					reader.Read();
					switch (propertyName)
					{
						case "width":
							columnCount = reader.GetInt32();
							break;
						case "height":
							rowCount = reader.GetInt32();
							break;
					}
					// Skip moves past the value just read, so nested header values such as objects
					// are stepped over whole.
					reader.Skip();
				}
				// A header without positive width and height is rejected, so the size fields are
				// never zero.
				if (columnCount <= 0 || rowCount <= 0)
				{
					throw new InvalidDataException();
				}
				info.initialColumnCount = columnCount;
				info.initialRowCount = rowCount;
				info.maxColumnCount = columnCount;
				info.maxRowCount = rowCount;
				info.minColumnCount = columnCount;
				info.minRowCount = rowCount;
			}
			else
			{
				var line = GetLine(ref index);
				// GetLine skips blank lines, so an empty result only happens at the end of the
				// buffer.
				if (line.IsEmpty)
				{
					break;
				}
				var reader = new System.Text.Json.Utf8JsonReader(line.Span);
				reader.Read();
				if (reader.TokenType != System.Text.Json.JsonTokenType.StartArray)
				{
					throw new InvalidDataException();
				}
				reader.Read();
				var f = reader.GetDecimal();
				var timestamp = (ulong)(f * 1000.0m);
				if (timestamp > info.totalTime)
				{
					info.totalTime = timestamp;
				}
				reader.Read();
				var streamType = reader.GetString()!;
				reader.Read();
				var streamData = reader.ValueSpan;
				if (streamType == "r")
				{
					var parts = System.Text.Encoding.UTF8.GetString(streamData).Split('x');
					if (parts == null || parts.Length != 2)
					{
						throw new InvalidDataException();
					}
					columnCount = int.Parse(parts[0]);
					rowCount = int.Parse(parts[1]);
					if (columnCount <= 0 || rowCount <= 0)
					{
						throw new InvalidDataException();
					}
					if (columnCount > info.maxColumnCount)
					{
						info.maxColumnCount = columnCount;
					}
					if (rowCount > info.maxRowCount)
					{
						info.maxRowCount = rowCount;
					}
					if (columnCount < info.minColumnCount)
					{
						info.minColumnCount = columnCount;
					}
					if (rowCount < info.minRowCount)
					{
						info.minRowCount = rowCount;
					}
				}
			}
		}

		return info;
	}

	/// <summary>
	/// Skips any leading CR/LF bytes, then returns the bytes up to the next CR or LF, leaving i on
	/// that terminator. Both CRLF and LF line endings therefore work, and the result is empty once
	/// i reaches the end.
	/// </summary>
	ReadOnlyMemory<byte> GetLine(ref int i)
	{
		while (i < recording.Length)
		{
			var c = recording[i];
			if (c != (byte)'\r' && c != (byte)'\n')
			{
				break;
			}
			i += 1;
		}
		var start = i;
		while (i < recording.Length)
		{
			var c = recording[i];
			if (c == (byte)'\r' || c == (byte)'\n')
			{
				break;
			}
			i += 1;
		}
		return recording.AsMemory(start, i - start);
	}

	public override void ParseChunk(Terminal terminal)
	{
		this.SizeChanged = false;

		// The first call consumes the header, sizes the terminal, and sets Time to the first
		// event's timestamp. It does not play any output yet.
		if (index == 0) {
			var line = GetLine(ref index);
			var reader = new System.Text.Json.Utf8JsonReader(line.Span);
			reader.Read();
			if (reader.TokenType != System.Text.Json.JsonTokenType.StartObject)
			{
				throw new InvalidDataException();
			}
			int columnCount = 0;
			int rowCount = 0;
			while (true)
			{
				reader.Read();
				if (reader.TokenType == System.Text.Json.JsonTokenType.EndObject)
				{
					break;
				}
				if (reader.TokenType != System.Text.Json.JsonTokenType.PropertyName)
				{
					throw new InvalidDataException();
				}
				var propertyName = reader.GetString()!;
				reader.Read();
				switch (propertyName)
				{
					case "width":
						columnCount = reader.GetInt32();
						break;
					case "height":
						rowCount = reader.GetInt32();
						break;
				}
				reader.Skip();
			}
			if (columnCount <= 0 || rowCount <= 0)
			{
				throw new InvalidDataException();
			}
			terminal.SetSize(columnCount, rowCount);
			lock (terminal.Buffer)
			{
				terminal.Buffer.SetSize(columnCount, rowCount);
			}
			this.SizeChanged = true;

			terminal.AsciinemaSetup();
			AdvanceTime();
			return;
		}
		else
		{
			var line = GetLine(ref index);
			if (line.IsEmpty)
			{
				return;
			}
			var reader = new System.Text.Json.Utf8JsonReader(line.Span);
			reader.Read();
			if (reader.TokenType != System.Text.Json.JsonTokenType.StartArray)
			{
				throw new InvalidDataException();
			}
			// The timestamp was already read ahead by AdvanceTime, so here it is only stepped
			// over.
			reader.Read();
			// timestamp
			reader.Read();
			var streamType = reader.GetString()!;
			reader.Read();
			// ValueSpan holds the raw string bytes with JSON escapes still in place, which is why
			// UnescapeData decodes them by hand.
			var streamData = reader.ValueSpan;
			if (streamType == "o")
			{
				UnescapeData(streamData);
				// The return value is the count of bytes consumed from the front of playBuffer.
				// Any unconsumed tail stays in the buffer for the next event.
				var ret = terminal.ParseData(playBuffer);
				playBuffer.Delete(0, ret);
			}
			else if (streamType == "r")
			{
				var parts = System.Text.Encoding.UTF8.GetString(streamData).Split('x');
				if (parts == null || parts.Length != 2)
				{
					throw new InvalidDataException();
				}
				var columnCount = int.Parse(parts[0]);
				var rowCount = int.Parse(parts[1]);
				if (columnCount <= 0 || rowCount <= 0)
				{
					throw new InvalidDataException();
				}
				terminal.SetSize(columnCount, rowCount);
				lock (terminal.Buffer)
				{
					terminal.Buffer.SetSize(columnCount, rowCount);
				}
				this.SizeChanged = true;
			}
		}

		AdvanceTime();
	}

	/// <summary>
	/// playBuffer is cleared here, so leftover partial output does not carry into the next pass.
	/// </summary>
	public override void Reset()
	{
		index = 0;
		this.Time = 0;
		playBuffer.Clear();
	}

	void UnescapeData(ReadOnlySpan<byte> data)
	{
		int unescapeIndex = 0;
		int startIndex = 0;
		while (unescapeIndex < data.Length)
		{
			while (unescapeIndex < data.Length && data[unescapeIndex] != (byte)'\\')
			{
				unescapeIndex += 1;
			}
			if (unescapeIndex > startIndex)
			{
				playBuffer.Append(data.Slice(startIndex, unescapeIndex - startIndex));
			}
			if (unescapeIndex >= data.Length)
			{
				break;
			}
			// Skip backslash
			unescapeIndex += 1;
			if (unescapeIndex >= data.Length)
			{
				throw new InvalidDataException();
			}
			// Map escape character
			var escaped = data[unescapeIndex];
			unescapeIndex += 1;
			// For the quote, slash and backslash escapes the escaped character is itself the
			// output byte, so the value is left as is.
			switch ((char)escaped)
			{
			case '"':
			case '/':
			case '\\':
				break;
			case 'b':
				escaped = 8;
				break;
			case 'f':
				escaped = 12;
				break;
			case 'n':
				escaped = 10;
				break;
			case 'r':
				escaped = 13;
				break;
			case 't':
				escaped = 9;
				break;
			case 'u':
				if (unescapeIndex + 4 > data.Length || !System.Buffers.Text.Utf8Parser.TryParse(data.Slice(unescapeIndex, 4), out int value, out int bytesConsumed, 'X') || value >= 128)
				{
					throw new InvalidDataException();
				}
				escaped = (byte)value;
				unescapeIndex += 4;
				break;
			default:
				throw new InvalidDataException();
			}
			playBuffer.AppendByte(escaped);
			startIndex = unescapeIndex;
		}
	}

	void UpdateTime()
	{
		var localIndex = index;
		var line = GetLine(ref localIndex);
		var reader = new System.Text.Json.Utf8JsonReader(line.Span);
		reader.Read();
		var f = reader.GetDecimal();
		this.Time = (ulong)(f * 1000.0m);
	}
}

/// <summary>
/// A reader of one recording format, advanced one event at a time. Time is the millisecond time at
/// which the next event is due, and SizeChanged reports whether the last ParseChunk resized the
/// terminal.
/// </summary>
internal abstract class PlayerData
{
	public abstract bool IsEnd { get; }
	public bool SizeChanged { get; protected set; }
	public ulong Time { get; protected set; }

	protected PlayerData()
	{
	}

	public abstract Player.Info GetInfo();
	public abstract void ParseChunk(Terminal terminal);
	public abstract void Reset();
}

/// <summary>
/// Reads the binary chunk format: each chunk is an 8-byte Record.ChunkHeader followed by size
/// payload bytes. A SIZE_CHANGE payload starts with two ushorts, columns then rows.
/// </summary>
internal class PlayerStandardData : PlayerData
{
	int index;
	byte[] recording;
	WorkBuffer playBuffer = new WorkBuffer(100);

	public override bool IsEnd { get { return index >= recording.Length; } }

	public PlayerStandardData(byte[] data)
	{
		this.recording = data;
		// At least one full chunk header is required.
		if (recording.Length < 8)
		{
			throw new InvalidDataException();
		}
	}

	public override Player.Info GetInfo()
	{
		var info = new Player.Info();

		var recordingSpan = this.recording.AsSpan();

		// Despite its name, this flag is true once the first SIZE_CHANGE chunk has been seen. That
		// first size becomes the initial size and seeds min and max.
		bool isFirst = false;
		var index = 0;
		while (index < recordingSpan.Length)
		{
			if (index + 8 > recordingSpan.Length)
			{
				throw new InvalidDataException();
			}
			// Reinterprets the 8 header bytes in place as the struct, using the machine's byte
			// order.
			var chunkHeader = System.Runtime.InteropServices.MemoryMarshal.Cast<byte, Record.ChunkHeader>(recordingSpan.Slice(index, 8))[0];
			index += 8;
			if (index + chunkHeader.size > recordingSpan.Length)
			{
				throw new InvalidDataException();
			}

			// The total is the sum of every chunk's timer, so times are deltas between chunks.
			info.totalTime += chunkHeader.timer;
			if (chunkHeader.type == (uint)Record.ChunkType.SIZE_CHANGE)
			{
				if (chunkHeader.size < 4)
				{
					throw new InvalidDataException();
				}
				// Reads columns from size[0] and rows from size[1], reinterpreted in place like
				// the header.
				var size = System.Runtime.InteropServices.MemoryMarshal.Cast<byte, ushort>(recordingSpan.Slice(index, 4));
				if (!isFirst)
				{
					isFirst = true;
					info.initialColumnCount = size[0];
					info.initialRowCount = size[1];
					info.maxColumnCount = size[0];
					info.maxRowCount = size[1];
					info.minColumnCount = size[0];
					info.minRowCount = size[1];
				}
				if (size[0] > info.maxColumnCount)
				{
					info.maxColumnCount = size[0];
				}
				else if (size[0] < info.minColumnCount)
				{
					info.minColumnCount = size[0];
				}
				if (size[1] > info.maxRowCount)
				{
					info.maxRowCount = size[1];
				}
				else if (size[1] < info.minRowCount)
				{
					info.minRowCount = size[1];
				}
			}

			// Every chunk is skipped by its declared size whatever its type, so unknown types are
			// stepped over.
			index += (int)chunkHeader.size;
		}

		return info;
	}

	public override void ParseChunk(Terminal terminal)
	{
		this.SizeChanged = false;

		Span<byte> recordingSpan = this.recording.AsSpan();
		if (index + 8 > recordingSpan.Length)
		{
			throw new InvalidDataException();
		}
		var chunkHeader = System.Runtime.InteropServices.MemoryMarshal.Cast<byte, Record.ChunkHeader>(recordingSpan.Slice(index, 8))[0];
		index += 8;
		if (index + chunkHeader.size > recordingSpan.Length)
		{
			throw new InvalidDataException();
		}

		var chunkType = (Record.ChunkType)chunkHeader.type;
		switch (chunkType)
		{
			case Record.ChunkType.TERMINAL_OUTPUT:
				// Output is appended after any bytes left over from earlier chunks. Only the count
				// ParseData reports as consumed is removed from the front.
				playBuffer.Append(this.recording.AsSpan(index, (int)chunkHeader.size));
				var ret = terminal.ParseData(playBuffer.Span);
				if (ret > 0)
				{
					playBuffer.Delete(0, ret);
				}
				break;
			case Record.ChunkType.SIZE_CHANGE:
				{
					if (chunkHeader.size < 4)
					{
						throw new InvalidDataException();
					}
					var size = System.Runtime.InteropServices.MemoryMarshal.Cast<byte, ushort>(recordingSpan.Slice(index, 4));
					terminal.SetSize(size[0], size[1]);
					lock (terminal.Buffer)
					{
						terminal.Buffer.SetSize(size[0], size[1]);
					}
					this.SizeChanged = true;
				}
				break;
			case Record.ChunkType.TERMINAL_SETUP:
				terminal.ParseSetup(recordingSpan.Slice(index, (int)chunkHeader.size));
				break;
		}

		index += (int)chunkHeader.size;

		// Adds the first four bytes of the following chunk to the running Time, unless the chunk
		// just parsed was the last one.
		if (index + 4 <= recordingSpan.Length)
		{
			this.Time += System.BitConverter.ToUInt32(recordingSpan.Slice(index, 4));
		}
	}

	public override void Reset()
	{
		index = 0;
		this.Time = 0;
		playBuffer.Clear();
	}
}

/// <summary>
/// Drives timed playback on a background task started by Connect. It reports progress, size changes
/// and connection state to Upper.
/// </summary>
internal class Player
{
	/// <summary>
	/// Recording summary: the total length in milliseconds, the first terminal size, and the
	/// smallest and largest sizes reached.
	/// </summary>
	public class Info
	{
		public ulong totalTime;

		public int initialColumnCount;
		public int initialRowCount;

		public int maxColumnCount;
		public int maxRowCount;

		public int minColumnCount;
		public int minRowCount;
	}

	/// <summary>
	/// Seek targets in milliseconds. MoveTo may enqueue from any thread, and DoMove on the playback
	/// task drains them.
	/// </summary>
	ConcurrentQueue<ulong> targetTimeQueue = new();
	PlayerData? data;

	bool isPlaying;
	bool isQuit;
	/// <summary>
	/// The current play position in milliseconds. It is only changed on the playback task.
	/// </summary>
	ulong playTime;
	ulong totalTime;

	Terminal terminal;

	Upper upper;

	const int PROGRESS_INTERVAL = 50;
	long lastTimeProgressTick;

	public Player(Terminal terminal, Upper upper)
	{
		this.terminal = terminal;
		this.upper = upper;
	}

	public void Connect()
	{
		_ = Task.Run(() => DoSessionAsync());
	}

	/// <summary>
	/// Seeks to a queued target. Going backwards resets the reader and clears the terminal, then
	/// replays from the start. Events are replayed while their time is at or before the target. A
	/// newer queued target replaces the current one mid-replay, so rapid seeks end at the last
	/// position. Screen updates are paused during the replay, and any size change is reported once
	/// at the end.
	/// </summary>
	void DoMove()
	{
		if (data == null)
		{
			return;
		}
		// DoMove is only called when the queue was seen as non-empty.
		targetTimeQueue.TryDequeue(out var target);
		if (target < playTime)
		{
			data.Reset();

			terminal.ClearAll();
			terminal.Buffer.SetNeedsRedraw();
		}

		terminal.PauseUpdate();
		var sizeChanged = false;
		while (data.Time <= target)
		{
			if (data.IsEnd)
			{
				break;
			}
			data.ParseChunk(terminal);

			sizeChanged |= data.SizeChanged;
			if (targetTimeQueue.TryDequeue(out var newTarget))
			{
				target = newTarget;
			}
		}
		if (sizeChanged)
		{
			var (w, h) = terminal.Buffer.CellCount;
			// Blocks the playback task until the size change has been handled.
			upper.SizeChangedAsync(w, h).GetAwaiter().GetResult();
		}
		terminal.ResumeUpdate();
		playTime = target;
	}

	async Task DoSessionAsync()
	{
		try
		{
			terminal.Init();

			if (upper.VerboseLevel > 0)
			{
				upper.LogVerbose($"Starting terminal player, verbose level: {upper.VerboseLevel}");
			}

			if (upper.VerboseLevel > 0)
			{
				upper.LogVerbose("Turning on session player");
			}

			var playPath = upper.String((int)UpperData.PLAY_PATH, 0);
			if (playPath != null)
			{
				var content = System.IO.File.ReadAllBytes(playPath);
				if (content.Length < 8)
				{
					throw new InvalidDataException("Playback file is invalid");
				}
				if (IsAsciinemaFormat(content))
				{
					data = new PlayerAsciinemaData(content);
				}
				else
				{
					data = new PlayerStandardData(content);
				}
				var info = data.GetInfo();
				this.totalTime = info.totalTime;
			}
			else
			{
				throw new ArgumentException("No file path");
			}

			if (upper.VerboseLevel > 0)
			{
				upper.LogVerbose("File is loaded and ready to play");
			}
			upper.Connected();
			this.lastTimeProgressTick = Environment.TickCount64;

			// Max idle is in milliseconds, and 0 means idle gaps are never shortened.
			var maxIdle = (ulong)upper.Value((int)UpperData.PLAY_MAX_IDLE, 0);
			if (maxIdle == 0)
			{
				maxIdle = ulong.MaxValue;
			}

			// A virtual clock advanced by each planned wait. Each delay is measured against it, so
			// time lost in parsing is caught up and drift does not build up.
			long virtualTick = Environment.TickCount64;
			ulong lastPlayTime = 0;
			while (!isQuit)
			{
				ulong waitInterval = PROGRESS_INTERVAL;

				if (!targetTimeQueue.IsEmpty)
				{
					DoMove();
				}
				else
				{
					if (isPlaying)
					{
						// When playback has waited longer than maxIdle since the last event, it
						// jumps straight to the next event's time to cut the idle gap.
						if (playTime - lastPlayTime > maxIdle)
						{
							playTime = data.Time;
						}
						// Plays every event now due. Reaching the end stops playback and forces a
						// final progress report at totalTime.
						while (data.Time <= playTime)
						{
							if (data.IsEnd)
							{
								isPlaying = false;
								break;
							}
							lastPlayTime = data.Time;
							data.ParseChunk(terminal);
							if (data.IsEnd)
							{
								isPlaying = false;
								SignalCurrentTime(this.totalTime);
								break;
							}
							if (data.SizeChanged)
							{
								var (w, h) = terminal.Buffer.CellCount;
								await upper.SizeChangedAsync(w, h);
							}
						}

						// Waits at most 50 ms, or exactly until the next event if that is sooner.
						// For example, at playTime 1000 with the next event at 1020, the wait is
						// 20 and playTime lands on 1020.
						var remaining = data.Time - playTime;
						if (remaining < PROGRESS_INTERVAL)
						{
							waitInterval = remaining;
						}
						playTime += waitInterval;
						SignalCurrentTime(playTime);
					}

					virtualTick += (long)waitInterval;
					var realDelay = virtualTick - Environment.TickCount64;
					if (realDelay > 0)
					{
						await Task.Delay((int)realDelay);
					}
				}
			}
		}
		catch (Exception ex)
		{
			upper.LogMessage(ex.Message);
			upper.SendResult(ex);
		}

		upper.Disconnected();
	}

	public void Disconnect()
	{
		isQuit = true;
	}

	public void FrameAdvance(bool isReverse)
	{
	}

	public static Info GetSessionInfo(string playPath)
	{
		var content = File.ReadAllBytes(playPath);
		PlayerData data;
		if (IsAsciinemaFormat(content))
		{
			data = new PlayerAsciinemaData(content);
		}
		else
		{
			data = new PlayerStandardData(content);
		}
		return data.GetInfo();
	}

	public ulong GetTotalTime()
	{
		return totalTime;
	}

	/// <summary>
	/// Returns true only if the data opens with a JSON object containing an integer "version" of 2
	/// or more. Any parse error, a missing version, or non-JSON binary data gives false.
	/// </summary>
	public static bool IsAsciinemaFormat(byte[] data)
	{
		try
		{
			var reader = new System.Text.Json.Utf8JsonReader(data);
			reader.Read();
			if (reader.TokenType != System.Text.Json.JsonTokenType.StartObject)
			{
				return false;
			}
			while (true)
			{
				reader.Read();
				if (reader.TokenType == System.Text.Json.JsonTokenType.EndObject)
				{
					break;
				}
				if (reader.TokenType != System.Text.Json.JsonTokenType.PropertyName)
				{
					throw new InvalidDataException();
				}
				var propertyName = reader.GetString()!;
				reader.Read();
				switch (propertyName)
				{
					case "version":
						var version = reader.GetInt32();
						if (version >= 2)
						{
							return true;
						}
						break;
				}
				reader.Skip();
			}
		}
		catch
		{
		}

		return false;
	}

	public void MoveTo(ulong time)
	{
		targetTimeQueue.Enqueue(time);
	}

	/// <summary>
	/// Throttles progress reports to one per 50 ms. A time at or past totalTime is always reported,
	/// so the end position is never dropped.
	/// </summary>
	void SignalCurrentTime(ulong time)
	{
		if (Environment.TickCount64 - lastTimeProgressTick <= PROGRESS_INTERVAL &&
			time < totalTime)
		{
			return;
		}
		upper.CurrentSessionTime(time);
		lastTimeProgressTick = Environment.TickCount64;
	}

	public void Start()
	{
		isPlaying = true;
	}

	public void Stop()
	{
		isPlaying = false;
	}
}
