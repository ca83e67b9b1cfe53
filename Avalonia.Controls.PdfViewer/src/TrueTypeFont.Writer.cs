using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;

internal sealed partial class TrueTypeFont
{
	/// <summary>
	/// Lays the tables out as a TrueType file: the offset table, one record per table in tag order,
	/// then each table padded to four bytes, and finally head's checkSumAdjustment.
	/// </summary>
	private static byte[] BuildFontFile(SortedDictionary<string, byte[]> fontTables)
	{
		int count = fontTables.Count;
		int entrySelector = 0;
		while ((2 << entrySelector) <= count)
		{
			entrySelector++;
		}
		int searchRange = (1 << entrySelector) * 16;
		int offset = 12 + count * 16;
		using MemoryStream output = new();
		byte[] header = new byte[offset];
		BinaryPrimitives.WriteUInt32BigEndian(header.AsSpan(0), 0x00010000u);
		BinaryPrimitives.WriteUInt16BigEndian(header.AsSpan(4), (ushort)count);
		BinaryPrimitives.WriteUInt16BigEndian(header.AsSpan(6), (ushort)searchRange);
		BinaryPrimitives.WriteUInt16BigEndian(header.AsSpan(8), (ushort)entrySelector);
		BinaryPrimitives.WriteUInt16BigEndian(header.AsSpan(10), (ushort)(count * 16 - searchRange));
		int record = 12;
		int headOffset = -1;
		foreach (KeyValuePair<string, byte[]> table in fontTables)
		{
			for (int i = 0; i < 4; i++)
			{
				header[record + i] = (byte)(i < table.Key.Length ? table.Key[i] : ' ');
			}
			BinaryPrimitives.WriteUInt32BigEndian(header.AsSpan(record + 4), ComputeChecksum(table.Value));
			BinaryPrimitives.WriteUInt32BigEndian(header.AsSpan(record + 8), (uint)offset);
			BinaryPrimitives.WriteUInt32BigEndian(header.AsSpan(record + 12), (uint)table.Value.Length);
			if (table.Key == "head")
			{
				headOffset = offset;
			}
			offset += (table.Value.Length + 3) & ~3;
			record += 16;
		}
		output.Write(header);
		foreach (byte[] table in fontTables.Values)
		{
			output.Write(table);
			output.Write(new byte[((table.Length + 3) & ~3) - table.Length]);
		}
		byte[] file = output.ToArray();
		if (headOffset >= 0)
		{
			BinaryPrimitives.WriteUInt32BigEndian(file.AsSpan(headOffset + 8), 0xB1B0AFBAu - ComputeChecksum(file));
		}
		return file;
	}
}
