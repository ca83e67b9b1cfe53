/*
 * Adds editing to LargeArray: appending, inserting, filling with a repeated pattern, replacing,
 * deleting and clearing. The elements live in 65536-element blocks rented from
 * ArrayPool<T>.Shared. Growing edits first call AddBlocks to rent enough blocks, then SegmentMove
 * shifts the elements after the edit point, AddData copies the new elements in, and Count is
 * updated. Public methods take logical indices, which are offset by startOffset before AddData and
 * SegmentMove see them. Deleting at index 0 only advances startOffset; front deletions and Clear
 * return blocks to the pool.
 */
using System;
using System.Buffers;

namespace Daldevel.Protocols.Core
{
    class MutableLargeArray<T> : LargeArray<T>
    {
        /// <summary>
        /// Read-only access: index i is shifted by startOffset before the block and position are
        /// taken.
        /// </summary>
        public T this[int i]
        {
            get
            {
                i += this.startOffset;
                return this.blocks[i >> 16][i & 0xffff];
            }
        }

        // Append new data at the end.
        public void Append(ReadOnlySpan<T> data)
        {
            if (data.IsEmpty)
            {
                return;
            }

            // Capacity is reserved first, so AddData copies into blocks that already exist.
            this.AddBlocks(data.Length);
            this.AddData(this.startOffset + this.Count, data);
            this.Count += data.Length;
        }

        // Clear all data.
        public void Clear()
        {
            for (int i = 0; i < this.blocks.Count; i++)
            {
                ArrayPool<T>.Shared.Return(this.blocks[i]);
            }

            this.blocks.Clear();
            this.startOffset = 0;
            this.Count = 0;
        }

        // Delete a segment of data at given position.
        public void Delete(int index, int size)
        {
            // Deleting from the front moves no data: startOffset advances, and each whole block it
            // passes goes back to the pool. E.g. startOffset 65000 and size 1000 give 66000, so
            // one block is freed and startOffset becomes 464.
            if (index == 0)
            {
                this.startOffset += size;

                if (this.startOffset >= BLOCK_SIZE)
                {
                    int freeCount = this.startOffset / BLOCK_SIZE;
                    for (int i = 0; i < freeCount; i++)
                    {
                        ArrayPool<T>.Shared.Return(this.blocks[i]);
                    }

                    this.blocks.RemoveRange(0, freeCount);
                    this.startOffset -= freeCount * BLOCK_SIZE;
                }
            }
            else
            {
                // Elements from index + size up to Count move left by size, over the deleted
                // range.
                int segmentSize = this.Count - index - size;
                this.SegmentMove(this.startOffset + index + size, segmentSize, -size);
            }

            this.Count -= size;
        }

        // Fill a segment at position.
        public void Fill(int insertIndex, int insertSize, ReadOnlySpan<T> data)
        {
            if (data.IsEmpty || insertSize <= 0)
            {
                return;
            }

            // The order matters: reserve blocks, shift the tail right to open the gap, raise
            // Count, then write into the gap.
            this.AddBlocks(insertSize);

            int position = this.startOffset + insertIndex;
            this.SegmentMove(position, this.Count - insertIndex, insertSize);
            this.Count += insertSize;

            // The pattern is copied whole as often as it fits, then a partial copy finishes; e.g.
            // data 'abc' and insertSize 7 give 'abcabca'.
            int loop = insertSize / data.Length;
            for (int i = 0; i < loop; i++)
            {
                this.AddData(position, data);
                position += data.Length;
                insertSize -= data.Length;
            }

            if (insertSize > 0)
            {
                this.AddData(position, data.Slice(0, insertSize));
            }
        }

        // Insert a segment of data at a position.
        public void Insert(int index, ReadOnlySpan<T> data)
        {
            if (data.IsEmpty)
            {
                return;
            }

            this.AddBlocks(data.Length);
            this.SegmentMove(this.startOffset + index, this.Count - index, data.Length);
            this.AddData(this.startOffset + index, data);
            this.Count += data.Length;
        }

        // Replace data at a position
        public void Replace(int replaceIndex, int replaceSize, ReadOnlySpan<T> data)
        {
            // An empty replacement does nothing, so this cannot delete a range.
            if (data.IsEmpty)
            {
                return;
            }

            // If negative, the tail after the replaced range moves left; if zero, it stays; if
            // positive, it moves right. The move happens before the new data is written over the
            // range.
            int sizeIncrement = data.Length - replaceSize;
            if (sizeIncrement > 0)
            {
                this.AddBlocks(data.Length);
            }

            this.SegmentMove(this.startOffset + replaceIndex + replaceSize, this.Count - replaceIndex - replaceSize, sizeIncrement);
            this.AddData(this.startOffset + replaceIndex, data);
            this.Count += sizeIncrement;
        }

        void AddBlocks(int sizeIncrement)
        {
            // Free slots after the data, less SAFEGUARD spare elements. E.g. one block,
            // startOffset 0 and Count 65000 leave 528, so growing by 1000 adds (472 + 65535) /
            // 65536 = 1 block.
            int remainSize = this.blocks.Count * BLOCK_SIZE - this.startOffset - this.Count - SAFEGUARD;
            if (sizeIncrement > remainSize)
            {
                int extraBlockCount = (sizeIncrement - remainSize + BLOCK_SIZE - 1) / BLOCK_SIZE;
                for (int i = 0; i < extraBlockCount; i++)
                {
                    this.blocks.Add(ArrayPool<T>.Shared.Rent(BLOCK_SIZE));
                }
            }
        }

        /// <summary>
        /// index is physical, with startOffset already added. The first copy fills up to the end of
        /// the current block; later copies start at position 0 of the following blocks.
        /// </summary>
        void AddData(int index, ReadOnlySpan<T> data)
        {
            int page = index >> 16;
            int pos = index & 0xffff;
            int addSize = (data.Length < BLOCK_SIZE - pos) ? data.Length : BLOCK_SIZE - pos;
            Span<T> tempSpan = new Span<T>(this.blocks[page], pos, addSize);
            data.Slice(0, addSize).CopyTo(tempSpan);

            data = data.Slice(addSize);

            while (data.Length > 0)
            {
                page++;
                addSize = (data.Length < BLOCK_SIZE) ? data.Length : BLOCK_SIZE;

                tempSpan = new Span<T>(this.blocks[page]);
                data.Slice(0, addSize).CopyTo(tempSpan);
                data = data.Slice(addSize);
            }
        }

        void SegmentMove(int segmentIndex, int segmentSize, int moveOffset)
        {
            if (moveOffset == 0 || segmentSize == 0)
            {
                return;
            }

            // Moving right copies from the end backwards and moving left copies from the start
            // forwards, so overlapping elements are read before they are overwritten.
            if (moveOffset > 0)
            {
                int srcBlockIndex = segmentIndex;
                int srcIndex = srcBlockIndex + segmentSize;
                int destIndex = srcIndex + moveOffset;

                while (srcIndex > srcBlockIndex)
                {
                    int srcPos = srcIndex & 0xffff;
                    // A position of 0 means the index sits exactly on a block boundary, so the
                    // whole preceding block (65536 elements) can be copied backwards from it.
                    if (srcPos == 0)
                    {
                        srcPos = 256 * 256;
                    }

                    int destPos = destIndex & 0xffff;
                    if (destPos == 0)
                    {
                        destPos = 256 * 256;
                    }

                    // Each step copies the largest piece that stays within one source block and
                    // one destination block. E.g. moving [65530, 65540) right by 10 copies 4
                    // elements first, then the remaining 6.
                    int copy = (srcPos > destPos) ? destPos : srcPos;
                    copy = (copy > segmentSize) ? segmentSize : copy;

                    int from = srcIndex - copy;
                    int to = destIndex - copy;

                    Array.Copy(this.blocks[from >> 16],
                        from & 0xffff,
                        this.blocks[to >> 16],
                        to & 0xffff,
                        copy);

                    srcIndex -= copy;
                    destIndex -= copy;
                    segmentSize -= copy;
                }
            }
            else
            {
                int srcIndex = segmentIndex;
                int destIndex = srcIndex + moveOffset;
                int lastIndex = srcIndex + segmentSize;

                while (srcIndex < lastIndex)
                {
                    // Room left in the current source and destination blocks; the smaller of the
                    // two, capped by what remains, is copied in each step.
                    int srcPos = 256 * 256 - (srcIndex & 0xffff);
                    int destPos = 256 * 256 - (destIndex & 0xffff);
                    int copy = (srcPos > destPos) ? destPos : srcPos;
                    copy = (copy > segmentSize) ? segmentSize : copy;

                    Array.Copy(this.blocks[srcIndex >> 16],
                        srcIndex & 0xffff,
                        this.blocks[destIndex >> 16],
                        destIndex & 0xffff,
                        copy);

                    srcIndex += copy;
                    destIndex += copy;
                    segmentSize -= copy;
                }
            }
        }
    }
}
