/*
 * Parses one font from a byte array, which may hold a single font or a collection, and builds
 * glyph subsets of it. Load validates the header and returns null for unusable data. The private
 * constructor indexes the table directory. The character map, advance widths and glyph offsets are
 * parsed lazily on first use and cached. GetGlyphId, CanEncode and MeasureWidth answer text
 * queries from these. CreateSubset gathers the glyphs needed for a set of code points, including
 * composite components, renumbers them, rebuilds the tables that depend on glyph ids and hands
 * them to BuildFontFile.
 */
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Text;

internal sealed partial class TrueTypeFont
{
	private readonly byte[] data;

	/// <summary>
	/// Maps each table tag to an absolute offset and a length in data. Only entries that lie fully
	/// inside data are kept.
	/// </summary>
	private readonly Dictionary<string, (int Offset, int Length)> tables;

	/// <summary>
	/// Lazily built caches; null until the matching property is first read.
	/// </summary>
	private Dictionary<int, ushort> characterMap;

	private ushort[] advanceWidths;

	private int[] glyphOffsets;

	private readonly int unitsPerEm;

	private readonly int numGlyphs;

	private readonly bool hasGlyphOutlines;

	public int UnitsPerEm => unitsPerEm;

	public int NumGlyphs => numGlyphs;

	public bool HasGlyphOutlines => hasGlyphOutlines;

	public byte[] FontData => data;

	/// <summary>
	/// offset is where this font's table directory starts: zero for a single font, or the per-font
	/// offset for a collection. The table count is at +4 and the 16-byte records start at +12, each
	/// holding a tag, a checksum, an offset and a length.
	/// </summary>
	private TrueTypeFont(byte[] data, int offset)
	{
		tables = new Dictionary<string, (int, int)>(StringComparer.Ordinal);
		this.data = data;
		ushort tableCount = ReadUInt16(offset + 4);
		for (int i = 0; i < tableCount; i++)
		{
			int entry = offset + 12 + i * 16;
			if (entry + 16 > data.Length)
			{
				break;
			}
			string tag = Encoding.Latin1.GetString(data, entry, 4);
			// Values above int.MaxValue turn negative in this cast, so the range check below drops
			// them.
			int tableOffset = (int)ReadUInt32(entry + 8);
			int tableLength = (int)ReadUInt32(entry + 12);
			if (tableOffset >= 0 && tableLength >= 0 && tableLength <= data.Length - tableOffset)
			{
				// If a tag appears twice, the later record wins.
				tables[tag] = (tableOffset, tableLength);
			}
		}
		if (!tables.TryGetValue("head", out var head) || head.Length < 54)
		{
			unitsPerEm = 1000;
		}
		else
		{
			unitsPerEm = ReadUInt16(head.Offset + 18);
		}
		// A missing or short head table, or a stored value of zero, falls back to 1000 so
		// MeasureWidth never divides by zero.
		if (UnitsPerEm == 0)
		{
			unitsPerEm = 1000;
		}
		if (!tables.TryGetValue("maxp", out var maxp) || maxp.Length < 6)
		{
			numGlyphs = 0;
		}
		else
		{
			numGlyphs = ReadUInt16(maxp.Offset + 4);
		}
		hasGlyphOutlines = tables.ContainsKey("glyf") && tables.ContainsKey("loca");
	}

	public static int GetFontCount(byte[] data)
	{
		if (data.Length < 12)
		{
			return 0;
		}
		// The first tag marks a collection: its font count at byte 8 is capped at 64 and Load
		// reads per-font offsets from byte 12. The three tags in the next case mean a single font;
		// anything else gives 0.
		switch (BinaryPrimitives.ReadUInt32BigEndian(data))
		{
		case 1953784678u:
			return (int)Math.Min(BinaryPrimitives.ReadUInt32BigEndian(data.AsSpan(8)), 64u);
		case 65536u:
		case 1330926671u:
		case 1953658213u:
			return 1;
		default:
			return 0;
		}
	}

	public static TrueTypeFont Load(byte[] data, int index = 0)
	{
		try
		{
			int count = GetFontCount(data);
			// Returns null for unrecognised data, for an index outside the font count, or when the
			// font lacks cmap or hmtx or reports no glyphs. Every instance therefore has those two
			// tables, which later code indexes directly.
			if (count == 0 || index < 0 || index >= count)
			{
				return null;
			}
			int offset = 0;
			if (BinaryPrimitives.ReadUInt32BigEndian(data) == 1953784678)
			{
				offset = (int)BinaryPrimitives.ReadUInt32BigEndian(data.AsSpan(12 + index * 4));
			}
			if (offset < 0 || offset + 12 > data.Length)
			{
				return null;
			}
			TrueTypeFont font = new TrueTypeFont(data, offset);
			return (font.tables.ContainsKey("cmap") && font.tables.ContainsKey("hmtx") && font.NumGlyphs > 0) ? font : null;
		}
		catch (Exception ex) when (ex is IndexOutOfRangeException || ex is ArgumentOutOfRangeException || ex is OverflowException)
		{
			return null;
		}
	}

	public ushort GetGlyphId(int codePoint)
	{
		if (!CharacterMap.TryGetValue(codePoint, out var glyphId))
		{
			return 0;
		}
		return glyphId;
	}

	/// <summary>
	/// Runes at or below 32 (space and control characters) need no glyph. An empty string returns
	/// true.
	/// </summary>
	public bool CanEncode(string text)
	{
		foreach (var rune in text.EnumerateRunes())
		{
			if (rune.Value > 32 && GetGlyphId(rune.Value) == 0)
			{
				return false;
			}
		}
		return true;
	}

	public float MeasureWidth(string text, float fontSize)
	{
		// Sums widths in font units and scales once at the end. Example: widths 500 + 600 at size
		// 12 with 1000 units per em give 13.2. Unmapped characters contribute glyph 0's width.
		long total = 0L;
		foreach (var rune in text.EnumerateRunes())
		{
			total += GetAdvanceWidth(GetGlyphId(rune.Value));
		}
		return (float)((double)total * (double)fontSize / (double)UnitsPerEm);
	}

	private ushort GetAdvanceWidth(ushort glyphId)
	{
		ushort[] widths = AdvanceWidths;
		if (widths.Length == 0)
		{
			return 0;
		}
		// Glyph ids past the stored metrics reuse the last advance width.
		return widths[Math.Min((int)glyphId, widths.Length - 1)];
	}

	private ushort[] AdvanceWidths
	{
		get
		{
			if (advanceWidths != null)
			{
				return advanceWidths;
			}
			// The metric count comes from hhea at +34 and is clamped to what hmtx can hold at 4
			// bytes per entry. A missing or short hhea gives an empty array, so every width reads
			// as 0.
			int metricCount = ((!tables.TryGetValue("hhea", out var hhea) || hhea.Length < 36) ? 0 : ReadUInt16(hhea.Offset + 34));
			(int Offset, int Length) hmtx = tables["hmtx"];
			metricCount = Math.Min(metricCount, hmtx.Length / 4);
			ushort[] widths = new ushort[metricCount];
			for (int i = 0; i < metricCount; i++)
			{
				widths[i] = ReadUInt16(hmtx.Offset + i * 4);
			}
			return advanceWidths = widths;
		}
	}

	private Dictionary<int, ushort> CharacterMap
	{
		get
		{
			if (characterMap != null)
			{
				return characterMap;
			}
			Dictionary<int, ushort> map = new Dictionary<int, ushort>();
			(int Offset, int Length) cmap = tables["cmap"];
			ushort subtableCount = ReadUInt16(cmap.Offset + 2);
			int bestSubtable = -1;
			int bestScore = -1;
			for (int i = 0; i < subtableCount; i++)
			{
				int record = cmap.Offset + 4 + i * 8;
				ushort platformId = ReadUInt16(record);
				ushort encodingId = ReadUInt16(record + 2);
				int subtableOffset = (int)ReadUInt32(record + 4);
				if (subtableOffset < 0 || cmap.Offset + subtableOffset + 4 > data.Length)
				{
					continue;
				}
				ushort format = ReadUInt16(cmap.Offset + subtableOffset);
				// Scores: platform 3 encoding 10 format 12 = 4, platform 0 format 12 = 3, platform
				// 3 encoding 1 format 4 = 2, platform 0 format 4 = 1, anything else -1. A score
				// must beat -1 to be chosen, and on a tie the earlier subtable stays, so the
				// chosen subtable is always format 4 or 12.
				int score = ((platformId == 0) ? format switch
				{
					12 => 3, 
					4 => 1, 
					_ => -1, 
				} : ((platformId == 3) ? ((encodingId == 1 && format == 4) ? 2 : ((encodingId == 10 && format == 12) ? 4 : (-1))) : (-1)));
				if (score > bestScore)
				{
					bestScore = score;
					bestSubtable = cmap.Offset + subtableOffset;
				}
			}
			if (bestSubtable >= 0)
			{
				if (ReadUInt16(bestSubtable) == 12)
				{
					ReadFormat12(bestSubtable, map);
				}
				else
				{
					ReadFormat4(bestSubtable, map);
				}
			}
			// Code point 0 never maps, so GetGlyphId always returns 0 for it.
			map.Remove(0);
			return characterMap = map;
		}
	}

	private void ReadFormat4(int subtable, Dictionary<int, ushort> map)
	{
		// Segment arrays follow the 14-byte header: end codes, a 2-byte pad, start codes, deltas,
		// then range offsets.
		int segCount = ReadUInt16(subtable + 6) / 2;
		int endCodes = subtable + 14;
		int startCodes = endCodes + segCount * 2 + 2;
		int idDeltas = startCodes + segCount * 2;
		int idRangeOffsets = idDeltas + segCount * 2;
		for (int i = 0; i < segCount; i++)
		{
			int endCode = ReadUInt16(endCodes + i * 2);
			int startCode = ReadUInt16(startCodes + i * 2);
			int idDelta = ReadUInt16(idDeltas + i * 2);
			int idRangeOffset = ReadUInt16(idRangeOffsets + i * 2);
			if (startCode > endCode || startCode == 65535)
			{
				continue;
			}
			for (int code = startCode; code <= endCode && code != 65535; code++)
			{
				ushort glyphId;
				if (idRangeOffset == 0)
				{
					// Delta addition wraps modulo 65536. Example: code 65 with delta 65475 gives
					// (65 + 65475) & 0xFFFF = 4.
					glyphId = (ushort)((uint)(code + idDelta) & 0xFFFFu);
				}
				else
				{
					// A range offset is relative to its own slot. Example: slot at 200, offset 10,
					// code two past the start reads the glyph id at 200 + 10 + 4 = 214.
					int glyphIndexPosition = idRangeOffsets + i * 2 + idRangeOffset + (code - startCode) * 2;
					if (glyphIndexPosition + 2 > data.Length)
					{
						continue;
					}
					glyphId = ReadUInt16(glyphIndexPosition);
					if (glyphId != 0)
					{
						glyphId = (ushort)((uint)(glyphId + idDelta) & 0xFFFFu);
					}
				}
				if (glyphId != 0)
				{
					map[code] = glyphId;
				}
			}
		}
	}

	private void ReadFormat12(int subtable, Dictionary<int, ushort> map)
	{
		// The group count is capped at 200000 and code points at 1114111, the highest Unicode
		// value. Groups spanning more than 65536 codes are skipped, and glyph ids that do not fit
		// in a ushort are dropped.
		int groupCount = (int)Math.Min(ReadUInt32(subtable + 12), 200000u);
		for (int i = 0; i < groupCount; i++)
		{
			int group = subtable + 16 + i * 12;
			if (group + 12 > data.Length)
			{
				break;
			}
			int startCode = (int)Math.Min(ReadUInt32(group), 1114111u);
			int endCode = (int)Math.Min(ReadUInt32(group + 4), 1114111u);
			uint startGlyph = ReadUInt32(group + 8);
			if (startCode > endCode || endCode - startCode > 65535)
			{
				continue;
			}
			for (int code = startCode; code <= endCode; code++)
			{
				uint glyphId = startGlyph + (uint)(code - startCode);
				if (glyphId != 0 && glyphId < 65536)
				{
					map[code] = (ushort)glyphId;
				}
			}
		}
	}

	public byte[] CreateSubset(IEnumerable<int> codePoints)
	{
		if (!HasGlyphOutlines)
		{
			return null;
		}
		int[] offsets = GlyphOffsets;
		(int Offset, int Length) glyf = tables["glyf"];
		// Glyph 0 is always kept. Because the set is sorted, the renumbering below keeps old id 0
		// as new id 0 and preserves the old order. Example: {0, 5, 9} becomes 0, 1, 2.
		SortedSet<ushort> glyphs = new SortedSet<ushort> { 0 };
		SortedDictionary<int, ushort> usedCodePoints = new SortedDictionary<int, ushort>();
		foreach (int codePoint in codePoints)
		{
			ushort glyphId = GetGlyphId(codePoint);
			// Code points without a glyph, or whose glyph id is not below NumGlyphs, are left out
			// of both the glyph set and the new cmap.
			if (glyphId != 0 && glyphId < NumGlyphs)
			{
				usedCodePoints[codePoint] = glyphId;
				CollectGlyph(glyphId, glyphs, offsets, glyf);
			}
		}
		Dictionary<ushort, ushort> glyphMap = new Dictionary<ushort, ushort>();
		foreach (ushort glyphId in glyphs)
		{
			glyphMap[glyphId] = (ushort)glyphMap.Count;
		}
		MemoryStream glyfStream = new MemoryStream();
		// The new loca uses 4-byte offsets with one extra final entry. An empty glyph gets the
		// same offset as the next glyph, so its length is zero. Each glyph is padded to a 4-byte
		// boundary.
		byte[] loca = new byte[(glyphs.Count + 1) * 4];
		int index = 0;
		foreach (ushort glyphId in glyphs)
		{
			BinaryPrimitives.WriteUInt32BigEndian(loca.AsSpan(index * 4), (uint)glyfStream.Length);
			(int Offset, int Length) range = GetGlyphRange(glyphId, offsets, glyf);
			if (range.Length > 0)
			{
				byte[] glyph = new byte[range.Length];
				Array.Copy(data, range.Offset, glyph, 0, range.Length);
				// A negative first int16 marks a composite glyph; its component ids are rewritten
				// to the new numbering.
				if (BinaryPrimitives.ReadInt16BigEndian(glyph) < 0)
				{
					RemapComponents(glyph, glyphMap);
				}
				glyfStream.Write(glyph);
				while (glyfStream.Length % 4 != 0L)
				{
					glyfStream.WriteByte(0);
				}
			}
			index++;
		}
		BinaryPrimitives.WriteUInt32BigEndian(loca.AsSpan(index * 4), (uint)glyfStream.Length);
		// Every kept glyph gets a full width and bearing pair, which is why hhea's metric count is
		// set to the glyph count.
		byte[] hmtx = new byte[glyphs.Count * 4];
		index = 0;
		foreach (ushort glyphId in glyphs)
		{
			BinaryPrimitives.WriteUInt16BigEndian(hmtx.AsSpan(index * 4), GetAdvanceWidth(glyphId));
			BinaryPrimitives.WriteInt16BigEndian(hmtx.AsSpan(index * 4 + 2), GetLeftSideBearing(glyphId));
			index++;
		}
		byte[] head = CopyTable("head");
		// Zeroes the head field at +8 and sets the field at +50 to 1, which GlyphOffsets reads as
		// the 4-byte loca format this subset writes.
		BinaryPrimitives.WriteUInt32BigEndian(head.AsSpan(8), 0u);
		BinaryPrimitives.WriteInt16BigEndian(head.AsSpan(50), 1);
		byte[] hhea = CopyTable("hhea");
		BinaryPrimitives.WriteUInt16BigEndian(hhea.AsSpan(34), (ushort)glyphs.Count);
		byte[] maxp = CopyTable("maxp");
		BinaryPrimitives.WriteUInt16BigEndian(maxp.AsSpan(4), (ushort)glyphs.Count);
		SortedDictionary<string, byte[]> fontTables = new SortedDictionary<string, byte[]>(StringComparer.Ordinal)
		{
			["cmap"] = BuildCmap(usedCodePoints, glyphMap),
			["glyf"] = glyfStream.ToArray(),
			["head"] = head,
			["hhea"] = hhea,
			["hmtx"] = hmtx,
			["loca"] = loca,
			["maxp"] = maxp,
			["post"] = BuildPost()
		};
		// These tables are copied unchanged when present.
		string[] optionalTables = new string[5] { "OS/2", "name", "cvt ", "fpgm", "prep" };
		foreach (string tag in optionalTables)
		{
			if (tables.ContainsKey(tag))
			{
				fontTables[tag] = CopyTable(tag);
			}
		}
		return BuildFontFile(fontTables);
	}

	private int[] GlyphOffsets
	{
		get
		{
			if (glyphOffsets != null)
			{
				return glyphOffsets;
			}
			(int Offset, int Length) head = tables["head"];
			// A non-zero value at head +50 selects 4-byte loca entries. In the 2-byte format each
			// stored value is half the offset, hence the multiplication by 2. The count is limited
			// both by NumGlyphs + 1 and by the loca length.
			bool longOffsets = ReadUInt16(head.Offset + 50) != 0;
			(int Offset, int Length) loca = tables["loca"];
			int count = Math.Min(NumGlyphs + 1, longOffsets ? (loca.Length / 4) : (loca.Length / 2));
			int[] offsets = new int[count];
			for (int i = 0; i < count; i++)
			{
				offsets[i] = (longOffsets ? ((int)ReadUInt32(loca.Offset + i * 4)) : (ReadUInt16(loca.Offset + i * 2) * 2));
			}
			return glyphOffsets = offsets;
		}
	}

	private (int Offset, int Length) GetGlyphRange(ushort glyphId, int[] offsets, (int Offset, int Length) glyf)
	{
		// Out-of-range ids, zero-length glyphs and ranges that end past glyf all return length 0.
		if (glyphId + 1 >= offsets.Length)
		{
			return (Offset: 0, Length: 0);
		}
		int start = offsets[glyphId];
		int end = offsets[glyphId + 1];
		if (end <= start || end > glyf.Length)
		{
			return (Offset: 0, Length: 0);
		}
		return (Offset: glyf.Offset + start, Length: end - start);
	}

	private void CollectGlyph(ushort glyphId, SortedSet<ushort> glyphs, int[] offsets, (int Offset, int Length) glyf)
	{
		// Add returns false for glyphs already seen, which stops repeats and loops between
		// composite glyphs.
		if (!glyphs.Add(glyphId))
		{
			return;
		}
		(int Offset, int Length) range = GetGlyphRange(glyphId, offsets, glyf);
		int start = range.Offset;
		int length = range.Length;
		// Only composite glyphs with at least their 10-byte header are walked for components.
		if (length < 10 || ReadInt16(start) >= 0)
		{
			return;
		}
		int position = start + 10;
		while (position + 4 <= start + length)
		{
			ushort flags = ReadUInt16(position);
			ushort componentGlyph = ReadUInt16(position + 2);
			CollectGlyph(componentGlyph, glyphs, offsets, glyf);
			// Flag 1 makes the two arguments 2 bytes each instead of 1. Flag 8 adds one 2-byte
			// scale, 0x40 adds two and 0x80 adds four. Flag 0x20 means another component follows.
			position += 4 + (((flags & 1) != 0) ? 4 : 2);
			if ((flags & 8) != 0)
			{
				position += 2;
			}
			else if ((flags & 0x40) != 0)
			{
				position += 4;
			}
			else if ((flags & 0x80) != 0)
			{
				position += 8;
			}
			if ((flags & 0x20) == 0)
			{
				break;
			}
		}
	}

	private static void RemapComponents(byte[] glyph, Dictionary<ushort, ushort> glyphMap)
	{
		int position = 10;
		while (position + 4 <= glyph.Length)
		{
			ushort flags = BinaryPrimitives.ReadUInt16BigEndian(glyph.AsSpan(position));
			ushort oldGlyph = BinaryPrimitives.ReadUInt16BigEndian(glyph.AsSpan(position + 2));
			// Uses the same walk as CollectGlyph. Any component id missing from glyphMap is
			// written as 0.
			BinaryPrimitives.WriteUInt16BigEndian(glyph.AsSpan(position + 2), glyphMap.TryGetValue(oldGlyph, out var newGlyph) ? newGlyph : ((ushort)0));
			position += 4 + (((flags & 1) != 0) ? 4 : 2);
			if ((flags & 8) != 0)
			{
				position += 2;
			}
			else if ((flags & 0x40) != 0)
			{
				position += 4;
			}
			else if ((flags & 0x80) != 0)
			{
				position += 8;
			}
			if ((flags & 0x20) == 0)
			{
				break;
			}
		}
	}

	private short GetLeftSideBearing(ushort glyphId)
	{
		(int Offset, int Length) hmtx = tables["hmtx"];
		int metricCount = AdvanceWidths.Length;
		if (glyphId < metricCount)
		{
			return ReadInt16(hmtx.Offset + glyphId * 4 + 2);
		}
		// Glyphs past the metric count take their bearing from the trailing array of 2-byte
		// values. A position outside hmtx gives 0.
		int position = hmtx.Offset + metricCount * 4 + (glyphId - metricCount) * 2;
		if (position + 2 > hmtx.Offset + hmtx.Length)
		{
			return 0;
		}
		return ReadInt16(position);
	}

	private byte[] CopyTable(string tag)
	{
		(int Offset, int Length) table = tables[tag];
		int offset = table.Offset;
		int length = table.Length;
		byte[] copy = new byte[length];
		Array.Copy(data, offset, copy, 0, length);
		return copy;
	}

	private static byte[] BuildCmap(SortedDictionary<int, ushort> codePoints, Dictionary<ushort, ushort> glyphMap)
	{
		List<(int CodePoint, ushort GlyphId)> bmpMappings = new List<(int CodePoint, ushort GlyphId)>();
		List<(int CodePoint, ushort GlyphId)> allMappings = new List<(int CodePoint, ushort GlyphId)>();
		foreach (var (codePoint, glyphId) in codePoints)
		{
			ushort newGlyphId = glyphMap[glyphId];
			allMappings.Add((codePoint, newGlyphId));
			// The format 4 subtable only holds code points up to 65534, because 65535 is reserved
			// for its terminating segment. The format 12 subtable holds all of them.
			if (codePoint < 65535)
			{
				bmpMappings.Add((codePoint, newGlyphId));
			}
		}
		int segCount = bmpMappings.Count + 1;
		// Each code point is its own segment. Size is a 14-byte header, a 2-byte pad and four
		// arrays of 2 bytes per segment. Range offsets stay zero, so glyph ids come only from the
		// deltas.
		byte[] format4 = new byte[16 + segCount * 8];
		int entrySelector = (int)Math.Floor(Math.Log2(segCount));
		// Example: 3 mappings give segCount 4, entrySelector 2, searchRange 8 and a range shift of
		// 0.
		int searchRange = 2 << entrySelector;
		BinaryPrimitives.WriteUInt16BigEndian(format4.AsSpan(0), 4);
		BinaryPrimitives.WriteUInt16BigEndian(format4.AsSpan(2), (ushort)format4.Length);
		BinaryPrimitives.WriteUInt16BigEndian(format4.AsSpan(6), (ushort)(segCount * 2));
		BinaryPrimitives.WriteUInt16BigEndian(format4.AsSpan(8), (ushort)searchRange);
		BinaryPrimitives.WriteUInt16BigEndian(format4.AsSpan(10), (ushort)entrySelector);
		BinaryPrimitives.WriteUInt16BigEndian(format4.AsSpan(12), (ushort)(segCount * 2 - searchRange));
		int endCodes = 14;
		int startCodes = endCodes + segCount * 2 + 2;
		int idDeltas = startCodes + segCount * 2;
		for (int i = 0; i < bmpMappings.Count; i++)
		{
			(int CodePoint, ushort GlyphId) mapping = bmpMappings[i];
			int codePoint = mapping.CodePoint;
			ushort glyphId = mapping.GlyphId;
			BinaryPrimitives.WriteUInt16BigEndian(format4.AsSpan(endCodes + i * 2), (ushort)codePoint);
			BinaryPrimitives.WriteUInt16BigEndian(format4.AsSpan(startCodes + i * 2), (ushort)codePoint);
			// The delta is stored modulo 65536. Example: code 65 mapping to glyph 3 stores 65474,
			// and 65 + 65474 wraps back to 3.
			BinaryPrimitives.WriteUInt16BigEndian(format4.AsSpan(idDeltas + i * 2), (ushort)(((uint)(glyphId - codePoint)) & 0xFFFFu));
		}
		int last = bmpMappings.Count;
		BinaryPrimitives.WriteUInt16BigEndian(format4.AsSpan(endCodes + last * 2), 65535);
		BinaryPrimitives.WriteUInt16BigEndian(format4.AsSpan(startCodes + last * 2), 65535);
		// The terminating 65535 segment maps to (65535 + 1) & 0xFFFF = 0.
		BinaryPrimitives.WriteUInt16BigEndian(format4.AsSpan(idDeltas + last * 2), 1);
		byte[] format12 = new byte[16 + allMappings.Count * 12];
		BinaryPrimitives.WriteUInt16BigEndian(format12.AsSpan(0), 12);
		BinaryPrimitives.WriteUInt32BigEndian(format12.AsSpan(4), (uint)format12.Length);
		BinaryPrimitives.WriteUInt32BigEndian(format12.AsSpan(12), (uint)allMappings.Count);
		for (int j = 0; j < allMappings.Count; j++)
		{
			(int CodePoint, ushort GlyphId) mapping = allMappings[j];
			int codePoint = mapping.CodePoint;
			ushort glyphId = mapping.GlyphId;
			BinaryPrimitives.WriteUInt32BigEndian(format12.AsSpan(16 + j * 12), (uint)codePoint);
			BinaryPrimitives.WriteUInt32BigEndian(format12.AsSpan(20 + j * 12), (uint)codePoint);
			BinaryPrimitives.WriteUInt32BigEndian(format12.AsSpan(24 + j * 12), glyphId);
		}
		// The 20-byte header is a version, a count of 2, and two 8-byte records for (3, 1) format
		// 4 and (3, 10) format 12. Each record points to its subtable's offset.
		byte[] cmap = new byte[20 + format4.Length + format12.Length];
		BinaryPrimitives.WriteUInt16BigEndian(cmap.AsSpan(2), 2);
		int format4Offset = 20;
		int format12Offset = format4Offset + format4.Length;
		BinaryPrimitives.WriteUInt16BigEndian(cmap.AsSpan(4), 3);
		BinaryPrimitives.WriteUInt16BigEndian(cmap.AsSpan(6), 1);
		BinaryPrimitives.WriteUInt32BigEndian(cmap.AsSpan(8), (uint)format4Offset);
		BinaryPrimitives.WriteUInt16BigEndian(cmap.AsSpan(12), 3);
		BinaryPrimitives.WriteUInt16BigEndian(cmap.AsSpan(14), 10);
		BinaryPrimitives.WriteUInt32BigEndian(cmap.AsSpan(16), (uint)format12Offset);
		format4.CopyTo(cmap, format4Offset);
		format12.CopyTo(cmap, format12Offset);
		return cmap;
	}

	private byte[] BuildPost()
	{
		byte[] post = new byte[32];
		// Only the fixed 32-byte header is copied, so nothing stored past it in the source table
		// is carried over. The version field is then overwritten.
		if (tables.TryGetValue("post", out var table) && table.Length >= 32)
		{
			Array.Copy(data, table.Offset, post, 0, 32);
		}
		BinaryPrimitives.WriteUInt32BigEndian(post.AsSpan(0), 196608u);
		return post;
	}

	/// <summary>
	/// Sums the table as big-endian 32-bit words, zero-padding the last partial word. Example:
	/// bytes 01 02 03 04 05 give 0x01020304 + 0x05000000 = 0x06020304.
	/// </summary>
	private static uint ComputeChecksum(byte[] table)
	{
		uint sum = 0u;
		for (int i = 0; i < table.Length; i += 4)
		{
			uint word = 0u;
			for (int j = 0; j < 4; j++)
			{
				byte value = (i + j < table.Length) ? table[i + j] : ((byte)0);
				word = (word << 8) | value;
			}
			sum += word;
		}
		return sum;
	}

	private ushort ReadUInt16(int offset)
	{
		return BinaryPrimitives.ReadUInt16BigEndian(data.AsSpan(offset));
	}

	private short ReadInt16(int offset)
	{
		return BinaryPrimitives.ReadInt16BigEndian(data.AsSpan(offset));
	}

	private uint ReadUInt32(int offset)
	{
		return BinaryPrimitives.ReadUInt32BigEndian(data.AsSpan(offset));
	}
}
