/*
 * Stores a long sequence of T in fixed blocks of 65536 elements. startOffset marks where element 0
 * sits in the first block, so logical index i lives at block (i + startOffset) >> 16, position (i
 * + startOffset) & 0xffff. Reads return a view into a block when possible and a pooled copy when a
 * range crosses blocks; derived types fill and edit the blocks.
 */
using System;
using System.Buffers;
using System.Collections.Generic;

namespace Daldevel.Protocols.Core
{
    class LargeArray<T>
    {
        protected const int BLOCK_SIZE = 256 * 256;
        protected const int SAFEGUARD = 8;
        protected int startOffset;

        public int Count
        {
            get;
            protected set;
        }

        protected readonly List<T[]> blocks = new List<T[]>();

        protected LargeArray()
        {
        }

        /// <summary>
        /// Gives a one-element span so the slot can be read or written in place. E.g. startOffset
        /// 100 and index 65500 map to block 1, position 64.
        /// </summary>
        public Span<T> At(int index)
        {
            index += startOffset;
            return new Span<T>(this.blocks[index >> 16], index & 0xffff, 1);
        }

        public ReadOnlyMemory<T> GetData(int index, int size)
        {
            if (index >= this.Count)
            {
                return ReadOnlyMemory<T>.Empty;
            }

            int offset = index + this.startOffset;

            // A range that ends inside its starting block is returned as a view, without copying.
            if (this.Count > 0 && size <= BLOCK_SIZE - (offset & 0xffff))
            {
                return new ReadOnlyMemory<T>(this.blocks[offset >> 16], offset & 0xffff, size);
            }

            return this.GetTemp(offset, size);
        }

        ReadOnlyMemory<T> GetTemp(int index, int size)
        {
            // Rent may hand back a longer array, so the result is cut to the copied length.
            T[] result = ArrayPool<T>.Shared.Rent(size);
            int block = index >> 16;
            int blockPos = index & 0xffff;
            int blockSpace = BLOCK_SIZE - blockPos;
            int copySize = (size < blockSpace) ? size : blockSpace;

            Array.Copy(this.blocks[block], blockPos, result, 0, copySize);
            size -= copySize;
            int resultPos = copySize;

            while (size > 0)
            {
                block++;
                copySize = (size < BLOCK_SIZE) ? size : BLOCK_SIZE;
                Array.Copy(this.blocks[block], 0, result, resultPos, copySize);
                size -= copySize;
                resultPos += copySize;
            }

            return new ReadOnlyMemory<T>(result, 0, resultPos);
        }
    }
}
