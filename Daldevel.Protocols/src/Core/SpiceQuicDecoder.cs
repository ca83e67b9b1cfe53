/*
 * Decodes a SPICE QUIC compressed image from a byte span into a SkiaSharp BGRA8888 bitmap. Decode
 * reads a five-word header and picks a bit depth and channel count from the image type. It then
 * rebuilds each row: every residual is read as a Golomb-Rice code whose parameter comes from an
 * adaptive per-context bucket model, mapped back to a signed difference, and added to a prediction
 * from the left and upper neighbours. Flat stretches arrive as run lengths instead. The bit-reader
 * fields are per-instance state used by all reading methods, so an instance decodes one image at a
 * time, in stream order: all colour rows first, then all alpha rows with their own CommonState.
 */
#nullable enable
using System;
using System.Buffers.Binary;
using System.Runtime.CompilerServices;
using SkiaSharp;

namespace Daldevel.Protocols.Core
{
    /// <summary>
    /// Décodeur QUIC (Quite Universal Image Codec) de SPICE.
    /// Décode des images GRAY, RGB 555, RGB 24 bits et RGBA 32 bits en BGRA32.
    /// </summary>
    /// <remarks>
    /// <list type="bullet">
    ///   <item><description>GRAY: un canal 8 bits.</description></item>
    ///   <item><description>16-bit RGB 555: trois canaux 5 bits (famille 5bpc).</description></item>
    ///   <item><description>24-bit RGB: trois canaux 8 bits (famille 8bpc); 32-bit RGBA ajoute un canal alpha décodé séparément.</description></item>
    /// </list>
    /// Le flux de bits est lu par mots 32 bits little-endian.
    /// Les canaux de couleur sont décodés ensemble, pixel par pixel, avec un état adaptatif et un codage run-length communs;
    /// le canal alpha utilise son propre état.
    /// </remarks>
    internal class SpiceQuicDecoder
    {
        /// <summary>
        /// Compared against the first little-endian 32-bit word of the buffer.
        /// </summary>
        private const uint QUIC_MAGIC = 0x43495551; // 'QUIC'
        /// <summary>
        /// Sizes the per-family arrays, which are indexed by Golomb parameter 0..bpc-1, so any bpc
        /// up to 8 fits.
        /// </summary>
        private const int MAXNUMCODES = 8; // Codes adaptatifs non-RLE pour le modèle adaptatif (codes de Golomb)
        private const int DEFevol = 3;
        private const int DEFwmistart = 0;
        /// <summary>
        /// Upper bound for WmIdx: Bppmask[6] = 63, so at most 63 pixels are skipped between two
        /// model updates.
        /// </summary>
        private const int DEFwmimax = 6;
        /// <summary>
        /// Number of pixels (run pixels included) after which WmIdx advances one step.
        /// </summary>
        private const int DEFwminext = 2048;
        /// <summary>
        /// Used both as the 32-bit word width of the bit reader and as the number of run-length
        /// states indexed into J.
        /// </summary>
        private const int MELCSTATES = 32;
        /// <summary>
        /// Tabrand pre-increments the seed, so with 255 the first call reads entry 256 &amp; 0xFF =
        /// 0.
        /// </summary>
        private const uint TABRAND_INITIAL_SEED = 255;
        /// <summary>
        /// Also serves as the byte mask in CountLeadingZeros.
        /// </summary>
        private const int TABRAND_SEEDMASK = 0xFF;
        /// <summary>
        /// Maps a run state (MelcState 0..31) to MelcLen, the number of remainder bits. MelcOrder
        /// is 2^MelcLen, the run length added per unary 1 bit in that state.
        /// </summary>
        private static readonly int[] J =
        {
            0, 0, 0, 0,
            1, 1, 1, 1,
            2, 2, 2, 2,
            3, 3, 3, 3,
            4, 4,
            5, 5,
            6, 6,
            7, 7,
            8, 9, 10, 11, 12, 13, 14, 15
        };
        /// <summary>
        /// Bppmask[i] has the low i bits set, e.g. Bppmask[5] = 31; filled by the static
        /// constructor.
        /// </summary>
        private static readonly uint[] Bppmask = new uint[33];
        /// <summary>
        /// Number of leading zero bits of each byte value, e.g. Lzeroes[0x10] = 3 and Lzeroes[0] =
        /// 8.
        /// </summary>
        private static readonly byte[] Lzeroes = new byte[256];
        /// <summary>
        /// Indexed with the seed masked to a byte; the wait counts between model updates come from
        /// this table, so decoder and encoder must read the same entries in the same order.
        /// </summary>
        private static readonly uint[] TabrandChaos =
        {
            46495042u, 893548311u, 794435923u, 2453991765u,
            2077388039u, 894197842u, 1462934312u, 697534094u,
            1826128012u, 343623392u, 2581292719u, 3811265708u,
            459739748u, 2638427270u, 1654964626u, 101227083u,
            2654850628u, 3668700691u, 572794346u, 2758751005u,
            3445133904u, 2344099199u, 3367450297u, 898927923u,
            3618406352u, 1606297603u, 754696453u, 20823118u,
            2050458127u, 972590750u, 3990194068u, 3305596553u,
            4239238564u, 1690498157u, 3015324227u, 2306127097u,
            1510321853u, 548392192u, 971157512u, 2292288069u,
            1611390505u, 4086766286u, 4084927083u, 1883326811u,
            1891043243u, 113180603u, 1107690783u, 3778825955u,
            3248980775u, 2443839100u, 2190866218u, 1932072870u,
            495393613u, 1078522166u, 4051963518u, 1784694977u,
            1768732442u, 2146763203u, 264646923u, 1474361405u,
            2361552500u, 296035746u, 2489922759u, 2094565616u,
            2409465348u, 1334241083u, 72483606u, 3740181004u,
            4057920662u, 1734898312u, 4114662834u, 574624900u,
            880305546u, 3258472262u, 26713132u, 1571648456u,
            52557195u, 4043234286u, 2458021343u, 676064371u,
            1528437109u, 64953873u, 546717185u, 2709319979u,
            1947039598u, 2812723004u, 28691684u, 286829174u,
            4235176970u, 3465707163u, 12526951u, 2154766700u,
            3165032534u, 2036061161u, 3386656087u, 2301212354u,
            2023576300u, 1061142336u, 3105452904u, 2743866805u,
            3283373992u, 3397596080u, 3085489552u, 3196092395u,
            3210707808u, 3651022684u, 925444321u, 2088074316u,
            230011220u, 3223248386u, 533229176u, 523863486u,
            3028311159u, 13140218u, 2538347282u, 900399636u,
            3000796173u, 1526771255u, 3541282854u, 2992674461u,
            2135722105u, 389334227u, 1225164337u, 3119947809u,
            1803959919u, 3471171263u, 704170491u, 1407019136u,
            1924534819u, 526887421u, 168782227u, 333811993u,
            298623278u, 4268451686u, 381087740u, 2542899140u,
            3266880867u, 2498950977u, 200969370u, 3511909096u,
            3252303004u, 2268881098u, 2499828613u, 2606499854u,
            3163208665u, 3790254546u, 1840025712u, 1319758833u,
            3771674836u, 519421307u, 3512796222u, 1563402978u,
            4284300462u, 2263719815u, 715250337u, 3178437172u,
            2660191010u, 2982332026u, 3256309961u, 2709659997u,
            3434092872u, 2367065591u, 69438718u, 915160508u,
            183164069u, 3134331940u, 175242981u, 2680543346u,
            1421955782u, 4231173251u, 1736652874u, 3990568476u,
            1710820912u, 2286604440u, 3464587098u, 1261907837u,
            1757387321u, 1128554270u, 1090050251u, 2429922486u,
            1288729218u, 882830086u, 211637042u, 1376462063u,
            2147615815u, 1737974929u, 798170275u, 4271572277u,
            4241687072u, 1638524620u, 2760366295u, 1065115089u,
            2097227717u, 1224023317u, 1625204849u, 3383303351u,
            1488272307u, 2640186157u, 1649047732u, 819719707u,
            2615091943u, 502645401u, 760628135u, 4108137983u,
            63606742u, 1404337880u, 1865161130u, 4272996852u,
            1239761976u, 790984678u, 3213322601u, 1917062825u,
            4195069880u, 1962259360u, 2111002573u, 2311983960u,
            1861406170u, 511141875u, 2797510619u, 1331661048u,
            3130608186u, 147483493u, 3767089176u, 2650841450u,
            4096523407u, 2574446300u, 1956416337u, 851468126u,
            3607527519u, 1811658703u, 3642821136u, 832691095u,
            2453312857u, 933732854u, 94341217u, 3393797730u,
            1695907457u, 2405722077u, 2877685663u, 2469507058u,
            2249636341u, 3988608661u, 4001245617u, 825934927u,
            3103985967u, 1127151177u, 3691656896u, 1640967098u,
            2168932645u, 2830550957u, 3998822878u, 3002602893u,
            1509651465u, 775813869u, 2599574079u, 3791574229u
        };
        /// <summary>
        /// Trigger value for halving bucket counters, indexed by WmIdx; WmIdx never exceeds
        /// DEFwmimax (6), so only the first seven entries are read.
        /// </summary>
        private static readonly ushort[] BestTrigTab =
        {
            110, 550, 900, 800, 550, 400, 350, 250, 140, 160, 140
        };

        /// <summary>
        /// Bppmask and Lzeroes must be filled before CreateFamily runs, because the family tables
        /// read Bppmask.
        /// </summary>
        static SpiceQuicDecoder()
        {
            Bppmask[0] = 0;
            for (int i = 1; i <= MELCSTATES; i++)
            {
                // The last entry is set explicitly because C# masks a 32-bit shift count to 5
                // bits, so 1 << 32 would give 1 and the mask would become 0.
                Bppmask[i] = (uint)((i == MELCSTATES) ? unchecked((int)0xFFFFFFFF) : ((1 << i) - 1));
            }

            // Table des zéros de tête pour les octets 0-255
            for (int b = 0; b < 256; b++)
            {
                int zeros = 0;
                // Counts zero bits from bit 7 down to the first set bit; a zero byte falls through
                // all eight tests and gives 8.
                for (int i = 7; i >= 0; i--)
                {
                    if ((b & (1 << i)) != 0) break;
                    zeros++;
                }
                Lzeroes[b] = (byte)zeros;
            }

            Family8bpc = CreateFamily(8);
            Family5bpc = CreateFamily(5);
        }

        /// <summary>
        /// Builds the code tables for one bit depth. Each Golomb parameter (depth) gets a unary
        /// prefix limit (codewordRange), beyond which an escape code of fixed length is used. For
        /// bpc 8, depth 0: codewordRange = 26 - 8 = 18, NGRCodewords = 18, the escape covers 256 -
        /// 18 = 238 values with CeilLog2(238) = 8 suffix bits, the escape length is 26, and the
        /// prefix mask is Bppmask[14].
        /// </summary>
        private static QuicFamily CreateFamily(int bpc)
        {
            var fam = new QuicFamily { Bpc = bpc };

            int bigRatio = 6 * 4 + 2;
            uint pixelMask = Bppmask[bpc];

            for (int depth = 0; depth < bpc; depth++)
            {
                int codewordRange = bigRatio - bpc;
                // Clamps the prefix range at high depths, e.g. bpc 8, depth 7: Bppmask[1] = 1, so
                // codewordRange = 1, NGRCodewords = 128, the suffix is 7 bits and the escape
                // length is 8.
                if (codewordRange > (int)Bppmask[bpc - depth]) codewordRange = (int)Bppmask[bpc - depth];

                // Count of values not reachable by a short Golomb code at this depth, which sets
                // the escape suffix length.
                int notGRRange = (int)pixelMask + 1 - (codewordRange << depth);

                fam.NGRCodewords[depth] = (uint)(codewordRange << depth);
                fam.NotGRSuffixLen[depth] = CeilLog2((uint)notGRRange);
                fam.NotGRCwlen[depth] = codewordRange + fam.NotGRSuffixLen[depth];
                // Low 32 - codewordRange bits set: a window larger than this has a 1 within its
                // first codewordRange bits, so the unary prefix is short enough for a plain Golomb
                // code.
                fam.NotGRPrefixMask[depth] = Bppmask[MELCSTATES - codewordRange];
            }

            uint halfPixels = pixelMask >> 1;
            for (uint sym = 0; sym <= pixelMask; sym++)
            {
                // Folds signed differences into codes 0,1,2,...: for bpc 8, 0→0, 255 (−1)→1, 1→2;
                // XlatL2U is the inverse, e.g. 1→255 and 2→1.
                fam.XlatU2L[sym] = (byte)((sym <= halfPixels) ? sym << 1 : ((pixelMask - sym) << 1) + 1);
                fam.XlatL2U[sym] = ((sym & 1) != 0) ? pixelMask - (sym >> 1) : sym >> 1;
            }

            return fam;
        }

        /// <summary>
        /// Returns the number of bits needed to count val values, e.g. 238 → 8 and 256 → 8; 0 and 1
        /// give 0.
        /// </summary>
        private static int CeilLog2(uint val)
        {
            if (val <= 1) return 0;
            int bits = 0;
            val--;
            for (; val > 0; val >>= 1) bits++;
            return bits;
        }

        /// <summary>
        /// Builds the context-to-bucket table. Contexts are grouped in runs of 1, 2, 4, ... and the
        /// last group takes the remainder, so several contexts share one Bucket. For bpc 8 the
        /// sizes are 1,2,4,8,16,32,64,129 (eight buckets, 256 contexts); for bpc 5 they are
        /// 1,2,4,8,17.
        /// </summary>
        private static Bucket[] CreateGroupedBuckets(int bpc)
        {
            int numCodes = 1 << bpc;
            var runLengths = new System.Collections.Generic.List<int>();
            int totalFilled = 0;
            int currentBase = 1;

            // Valeur initiale: un seul code
            for (int i = 0; i < 1; i++)
            {
                if (totalFilled >= numCodes) break;
                runLengths.Add(currentBase);
                totalFilled += currentBase;
            }

            // Les groupes suivants doublent de taille; le dernier prend le reste
            while (totalFilled < numCodes)
            {
                currentBase *= 2;
                for (int i = 0; i < 1 && totalFilled < numCodes; i++)
                {
                    int size = numCodes - totalFilled;
                    // The remainder is taken whole once it is smaller than twice the current group
                    // size, e.g. 129 left when the size reaches 128.
                    if (size < currentBase * 2)
                    {
                        runLengths.Add(size);
                        totalFilled += size;
                    }
                    else
                    {
                        runLengths.Add(currentBase);
                        totalFilled += currentBase;
                    }
                }
            }

            int uniqueCount = runLengths.Count;
            var uniqueBuckets = new Bucket[uniqueCount];
            for (int i = 0; i < uniqueCount; i++)
                uniqueBuckets[i] = new Bucket(bpc);

            // Assignation des buckets aux codes
            var assignments = new Bucket[numCodes];
            int currentCode = 0;
            for (int i = 0; i < uniqueCount && currentCode < numCodes; i++)
            {
                for (int j = 0; j < runLengths[i] && currentCode < numCodes; j++)
                    assignments[currentCode++] = uniqueBuckets[i];
            }

            return assignments;
        }

        /// <summary>
        /// Initialise le flux de bits: le mot 0 est chargé dans <c>_ioWord</c>, les mots suivants sont lus
        /// en little-endian à la demande. Un mot au-delà de la fin est lu comme zéro.
        /// </summary>
        private void InitDecodeIo(ReadOnlySpan<byte> data)
        {
            // The bytes are copied so the reader does not depend on the caller's span after this
            // call.
            _ioData = data.ToArray();
            // Trailing bytes that do not fill a whole word are never read.
            _ioWordCount = data.Length / 4;
            _ioNowIndex = 0;
            _ioWord = ReadIoWordAt(0);
            _ioNowIndex = 1;
            // _ioNextWord starts as word 0 with no available bits, so the first DecodeEatBits ORs
            // word 0 over bits the window already holds, then pulls in word 1.
            _ioNextWord = _ioWord;
            _ioAvailableBits = 0;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private uint ReadIoWordAt(int index)
        {
            // Words past the end read as zero, so a short stream decodes zero bits instead of
            // failing here.
            if (index >= _ioWordCount) return 0;
            int byteOff = index * 4;
            return BinaryPrimitives.ReadUInt32LittleEndian(_ioData.AsSpan(byteOff));
        }

        /// <summary>
        /// Loads the following word into _ioNextWord and advances the index; past the end it loads
        /// zero.
        /// </summary>
        private void ReadIoWord()
        {
            _ioNextWord = (_ioNowIndex < _ioWordCount) ? ReadIoWordAt(_ioNowIndex) : 0;
            _ioNowIndex++;
        }

        /// <summary>
        /// Consumes len bits. _ioWord is a 32-bit window whose top bit is the next unread bit; the
        /// low _ioAvailableBits bits of _ioNextWord have not yet entered it. Example: available 3,
        /// len 5 → the three pending bits are ORed in shifted left by 2 (higher overlapping bits
        /// are identical, so OR is harmless), a new word is read, available becomes 30, and its top
        /// 2 bits fill the window's low end.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private void DecodeEatBits(int len)
        {
            _ioWord <<= len;
            int remaining = _ioAvailableBits - len;
            if (remaining >= 0)
            {
                _ioAvailableBits = remaining;
                // With no bits pending, the window ends exactly at the end of _ioNextWord, so
                // ORing it unshifted replaces a shift by 32, which C# would mask to a shift by 0.
                if (remaining > 0)
                    _ioWord |= _ioNextWord >> _ioAvailableBits;
                else
                    _ioWord |= _ioNextWord;
            }
            else
            {
                remaining = -remaining;
                _ioWord |= _ioNextWord << remaining;
                ReadIoWord();
                _ioAvailableBits = MELCSTATES - remaining;
                if (_ioAvailableBits < MELCSTATES)
                    _ioWord |= _ioNextWord >> _ioAvailableBits;
            }
        }

        /// <summary>
        /// Split into two 16-bit steps because a single 32-bit shift of a uint shifts by 0 in C#.
        /// </summary>
        private void DecodeEat32Bits()
        {
            DecodeEatBits(16);
            DecodeEatBits(16);
        }

        /// <summary>
        /// Décode un code de Golomb-Rice de paramètre <paramref name="l"/>, ou le code d'échappement
        /// de longueur fixe lorsque le préfixe est trop long.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private uint GolombDecode(QuicFamily family, int l, out int codewordLen)
        {
            // The window is read without consuming it; the caller eats codewordLen bits
            // afterwards.
            uint bits = _ioWord;
            if (bits > family.NotGRPrefixMask[l])
            {
                // Plain Golomb-Rice: zeros is the unary quotient and the l bits after the
                // terminating 1 are the remainder. Example: l = 2, window 00110... → zeros 2,
                // length 5, value (2 << 2) | 2 = 10.
                int zeros = CountLeadingZeros(bits);
                int len = zeros + 1 + l;
                codewordLen = len;
                return (uint)(zeros << l) | ((bits >> (MELCSTATES - len)) & Bppmask[l]);
            }
            else
            {
                // Escape: a fixed-length code whose trailing NotGRSuffixLen bits are added to
                // NGRCodewords[l]. Example: bpc 8, l = 0, length 26 → value 18 plus the last 8 of
                // those 26 bits.
                int len = family.NotGRCwlen[l];
                codewordLen = len;
                return family.NGRCodewords[l] + ((bits >> (MELCSTATES - len)) & Bppmask[family.NotGRSuffixLen[l]]);
            }
        }

        /// <summary>
        /// Leading zeros of a 32-bit value, one byte at a time through Lzeroes. Example: 0x00012345
        /// → 8 from the top byte plus 7 from 0x01 = 15; zero returns 32.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static int CountLeadingZeros(uint bits)
        {
            if (bits == 0) return MELCSTATES;
            int zeros = Lzeroes[bits >> 24];
            if (zeros < 8) return zeros;
            zeros += Lzeroes[(bits >> 16) & TABRAND_SEEDMASK];
            if (zeros < 16) return zeros;
            zeros += Lzeroes[(bits >> 8) & TABRAND_SEEDMASK];
            if (zeros < 24) return zeros;
            zeros += Lzeroes[bits & TABRAND_SEEDMASK];
            return zeros;
        }

        /// <summary>
        /// Adds to each parameter's counter the code length curval would have cost with it, and
        /// records the cheapest as BestCode. Example with fresh counters, bpc 8, curval 5: depths
        /// 0..7 cost 6,4,4,4,5,6,7,8. Counting down with a strict &lt;, ties keep the higher depth,
        /// so BestCode becomes 3.
        /// </summary>
        private static void UpdateModel(CommonState state, Channel ch, Bucket bucket, byte curval)
        {
            int numCodes = ch.Bpc;
            int[] counters = bucket.Counters;

            int bestCode = numCodes - 1;
            int bestCost;

            // The highest parameter seeds bestCost; the loop below then compares each lower
            // parameter against it.
            if (curval < ch.Family.NGRCodewords[numCodes - 1])
                bestCost = counters[numCodes - 1] += (curval >> (numCodes - 1)) + 1 + (numCodes - 1);
            else
                bestCost = counters[numCodes - 1] += ch.Family.NotGRCwlen[numCodes - 1];

            for (int depth = numCodes - 2; depth >= 0; depth--)
            {
                int cost = (curval < ch.Family.NGRCodewords[depth])
                    ? (curval >> depth) + 1 + depth
                    : ch.Family.NotGRCwlen[depth];
                int current = (counters[depth] += cost);
                if (current < bestCost)
                {
                    bestCost = current;
                    bestCode = depth;
                }
            }

            bucket.BestCode = bestCode;

            // Once the best accumulated cost exceeds the current trigger, all counters are halved
            // so recent symbols weigh more.
            if (bestCost > (int)state.WmTriggerVal)
            {
                for (int c = 0; c < numCodes; c++)
                    counters[c] >>= 1;
            }
        }

        /// <summary>
        /// Decodes one folded residual using the Golomb parameter of the bucket for this context
        /// and advances the stream past it.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private byte DecodeRawSymbol(Channel ch, byte context)
        {
            var bucket = ch.BucketPtrs[context];
            uint code = GolombDecode(ch.Family, bucket.BestCode, out int codewordLen);
            DecodeEatBits(codewordLen);
            // Any decoded value above the channel range wraps into it, e.g. 273 becomes 17 for 8
            // bits.
            return (byte)(code & ch.BpcMask);
        }

        /// <summary>
        /// Decodes a run length. Each leading 1 bit adds MelcOrder and moves to the next state (at
        /// most 31), so later 1s add longer steps. A 0 ends the prefix, then MelcLen remainder bits
        /// are added and the state steps back once. Example from state 0 (MelcLen 0): bits 110 give
        /// 1 + 1 = 2, and the state ends at 1.
        /// </summary>
        private int DecodeStateRun(CommonState state)
        {
            int runLen = 0;
            for (; ; )
            {
                // Complementing the top byte turns leading ones into leading zeros, so Lzeroes
                // counts the 1 bits of the prefix.
                int leading = Lzeroes[(byte)~(_ioWord >> 24)];
                for (int i = 1; i <= leading; i++)
                {
                    runLen += (int)state.MelcOrder;
                    if (state.MelcState < 31)
                    {
                        state.MelcLen = J[++state.MelcState];
                        state.MelcOrder = 1u << state.MelcLen;
                    }
                }
                // Fewer than 8 ones means the terminating 0 lies in this byte and is consumed with
                // them; eight ones consume the byte and the scan continues.
                if (leading != 8)
                {
                    DecodeEatBits(leading + 1);
                    break;
                }
                DecodeEatBits(8);
            }

            if (state.MelcLen > 0)
            {
                runLen += (int)(_ioWord >> (MELCSTATES - state.MelcLen));
                DecodeEatBits(state.MelcLen);
            }

            // The state drops by one at the end of every run, so runs that end early shorten the
            // next steps.
            if (state.MelcState > 0)
            {
                state.MelcLen = J[--state.MelcState];
                state.MelcOrder = 1u << state.MelcLen;
            }

            return runLen;
        }

        /// <summary>
        /// Pre-increments the seed and reads the table entry at its low byte.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static uint Tabrand(ref uint seed)
        {
            return TabrandChaos[++seed & TABRAND_SEEDMASK];
        }

        /// <summary>
        /// Called after each decoded pixel. When the wait counter hits zero, a new wait is drawn
        /// from TabrandChaos masked by Bppmask[WmIdx], and each channel's bucket is updated with
        /// the current symbol. The bucket comes from the same context used to decode it: the left
        /// pixel's folded value, or 0 at x = 0. At WmIdx 0 the mask is 0, so every pixel updates
        /// the model.
        /// </summary>
        private static void HandlePixelModelUpdate(CommonState state, Channel[] channels, int numCh, int pixelIndex)
        {
            if (state.WaitCount > 0)
            {
                state.WaitCount--;
            }
            else
            {
                uint mask = Bppmask[state.WmIdx];
                state.WaitCount = Tabrand(ref state.TabrandSeed) & mask;
                for (int ch = 0; ch < numCh; ch++)
                {
                    var channel = channels[ch];
                    byte context = pixelIndex > 0 ? channel.CorrelateRow[pixelIndex - 1] : (byte)0;
                    var bucket = channel.BucketPtrs[context];
                    UpdateModel(state, channel, bucket, channel.CorrelateRow[pixelIndex]);
                }
            }

            // Every DEFwminext pixels WmIdx rises, up to 6, widening the random gaps between
            // updates and switching the halving trigger.
            state.WmLeft--;
            if (state.WmLeft <= 0 && state.WmIdx < DEFwmimax)
            {
                state.WmIdx++;
                state.WmTriggerVal = BestTrigTab[Math.Min(state.WmIdx, BestTrigTab.Length - 1)];
                state.WmLeft = DEFwminext;
            }
        }

        /// <summary>
        /// Ligne 0 pour le décodeur multicanal: mise à jour du modèle à chaque pixel, canaux
        /// entrelacés par pixel.
        /// </summary>
        private void UncompressRow0Multi(Channel[] channels, int numCh, byte[][] rows, int width, CommonState state)
        {
            // The first pixel of row 0 has no neighbour: its decoded difference, unfolded, is the
            // pixel value itself, and its context is 0.
            if (width <= 0) return;
            for (int ch = 0; ch < numCh; ch++)
            {
                byte decoded = DecodeRawSymbol(channels[ch], 0);
                channels[ch].CorrelateRow[0] = decoded;
                rows[ch][0] = (byte)(channels[ch].Family.XlatL2U[decoded] & channels[ch].BpcMask);
            }
            HandlePixelModelUpdate(state, channels, numCh, 0);

            for (int x = 1; x < width; x++)
            {
                for (int ch = 0; ch < numCh; ch++)
                {
                    var channel = channels[ch];
                    byte context = channel.CorrelateRow[x - 1];
                    byte decoded = DecodeRawSymbol(channel, context);
                    channel.CorrelateRow[x] = decoded;
                    // Adds the unfolded difference to the left pixel modulo 2^bpc; + binds tighter
                    // than &. Example for bpc 8: left 200, symbol 1 → XlatL2U 255 → (200 + 255) &
                    // 255 = 199.
                    rows[ch][x] = (byte)(channel.Family.XlatL2U[decoded] + rows[ch][x - 1] & channel.BpcMask);
                }
                HandlePixelModelUpdate(state, channels, numCh, x);
            }
        }

        /// <summary>
        /// Decodes a later row of the interleaved colour channels. A run is tried at x &gt; 2 when,
        /// in every channel, the two upper pixels at x-1 and x are equal and the two previous
        /// pixels of this row are equal. Otherwise each channel predicts from the average of the
        /// left and upper pixels.
        /// </summary>
        private void UncompressRowMulti(Channel[] channels, int numCh, byte[][] prevRows, byte[][] curRows, int width, CommonState state)
        {
            if (width <= 0) return;
            for (int ch = 0; ch < numCh; ch++)
            {
                var channel = channels[ch];
                byte decoded = DecodeRawSymbol(channel, 0);
                channel.CorrelateRow[0] = decoded;
                // The first pixel of a later row is predicted from the pixel above. Its context is
                // 0, as for the first pixel of row 0.
                curRows[ch][0] = (byte)(channel.Family.XlatL2U[decoded] + prevRows[ch][0] & channel.BpcMask);
            }
            HandlePixelModelUpdate(state, channels, numCh, 0);

            int runIndex = 0;
            for (int x = 1; x < width; x++)
            {
                if (x > 2 && runIndex != x)
                {
                    bool prevEqual = true;
                    for (int ch = 0; ch < numCh; ch++)
                    {
                        if (prevRows[ch][x - 1] != prevRows[ch][x])
                        {
                            prevEqual = false;
                            break;
                        }
                    }

                    // The current-row test is only evaluated when the upper row already matched in
                    // every channel.
                    bool curEqual = prevEqual;
                    for (int ch = 0; curEqual && ch < numCh; ch++)
                    {
                        if (curRows[ch][x - 1] != curRows[ch][x - 2])
                        {
                            curEqual = false;
                            break;
                        }
                    }

                    if (curEqual)
                    {
                        runIndex = x;
                        // A run copies the left pixel to the next runLength positions; the copy is
                        // clamped to the row width.
                        int runEnd = x + DecodeStateRun(state);
                        if (runEnd > width) runEnd = width;
                        for (; x < runEnd; x++)
                        {
                            for (int ch = 0; ch < numCh; ch++)
                                curRows[ch][x] = curRows[ch][x - 1];
                            // Run pixels count toward the WmIdx schedule but never decrement
                            // WaitCount or update buckets.
                            state.WmLeft--;
                            if (state.WmLeft <= 0 && state.WmIdx < DEFwmimax)
                            {
                                state.WmIdx++;
                                state.WmTriggerVal = BestTrigTab[Math.Min(state.WmIdx, BestTrigTab.Length - 1)];
                                state.WmLeft = DEFwminext;
                            }
                        }
                        // If the run did not reach the end of the row, the pixel at x that ends it
                        // is decoded below in the same iteration.
                        if (x >= width) break;
                    }
                }

                for (int ch = 0; ch < numCh; ch++)
                {
                    var channel = channels[ch];
                    byte context = channel.CorrelateRow[x - 1];
                    byte decoded = DecodeRawSymbol(channel, context);
                    channel.CorrelateRow[x] = decoded;
                    // Prediction is floor((left + above) / 2) since + binds tighter than >>, e.g.
                    // left 10, above 13 → 11; the difference is then added modulo 2^bpc.
                    curRows[ch][x] = (byte)(channel.Family.XlatL2U[decoded]
                        + (curRows[ch][x - 1] + prevRows[ch][x] >> 1) & channel.BpcMask);
                }
                HandlePixelModelUpdate(state, channels, numCh, x);
            }
        }

        /// <summary>
        /// Same as UncompressRow0Multi for one channel; the one-element array lets
        /// HandlePixelModelUpdate be shared.
        /// </summary>
        private void UncompressRow0Single(Channel ch, byte[] row, int width, CommonState state)
        {
            if (width <= 0) return;
            // Chemin à canal unique (GRAY, ou canal alpha en RGBA): mise à jour du modèle à chaque pixel.
            Channel[] single = { ch };
            byte decoded = DecodeRawSymbol(ch, 0);
            ch.CorrelateRow[0] = decoded;
            row[0] = (byte)(ch.Family.XlatL2U[decoded] & ch.BpcMask);
            HandlePixelModelUpdate(state, single, 1, 0);

            for (int x = 1; x < width; x++)
            {
                byte context = ch.CorrelateRow[x - 1];
                decoded = DecodeRawSymbol(ch, context);
                ch.CorrelateRow[x] = decoded;
                row[x] = (byte)(ch.Family.XlatL2U[decoded] + row[x - 1] & ch.BpcMask);
                HandlePixelModelUpdate(state, single, 1, x);
            }
        }

        /// <summary>
        /// Single-channel form of UncompressRowMulti, using the same run test, run decoding and
        /// average prediction.
        /// </summary>
        private void UncompressRowSingle(Channel ch, byte[] prevRow, byte[] curRow, int width, CommonState state)
        {
            if (width <= 0) return;
            Channel[] single = { ch };
            byte decoded = DecodeRawSymbol(ch, 0);
            ch.CorrelateRow[0] = decoded;
            curRow[0] = (byte)(ch.Family.XlatL2U[decoded] + prevRow[0] & ch.BpcMask);
            HandlePixelModelUpdate(state, single, 1, 0);

            int runIndex = 0;
            for (int x = 1; x < width; x++)
            {
                if (x > 2 && runIndex != x && prevRow[x - 1] == prevRow[x] && curRow[x - 1] == curRow[x - 2])
                {
                    runIndex = x;
                    int runEnd = Math.Min(x + DecodeStateRun(state), width);
                    // The value to repeat is taken before the loop, since every run pixel copies
                    // the pixel left of the run.
                    byte prev = curRow[x - 1];
                    for (; x < runEnd; x++)
                    {
                        curRow[x] = prev;
                        state.WmLeft--;
                        if (state.WmLeft <= 0 && state.WmIdx < DEFwmimax)
                        {
                            state.WmIdx++;
                            state.WmTriggerVal = BestTrigTab[Math.Min(state.WmIdx, BestTrigTab.Length - 1)];
                            state.WmLeft = DEFwminext;
                        }
                    }
                    if (x >= width) break;
                }

                byte context = ch.CorrelateRow[x - 1];
                decoded = DecodeRawSymbol(ch, context);
                ch.CorrelateRow[x] = decoded;
                curRow[x] = (byte)(ch.Family.XlatL2U[decoded]
                    + (curRow[x - 1] + prevRow[x] >> 1) & ch.BpcMask);
                HandlePixelModelUpdate(state, single, 1, x);
            }
        }

        /// <summary>
        /// Décode un tampon d'image QUIC SPICE en BGRA32. Les canaux sont décodés par ligne
        /// (plans R, G, B, A) puis entrelacés dans l'ordre B G R A.
        /// </summary>
        public unsafe SKBitmap? Decode(ReadOnlySpan<byte> data, int expectedWidth, int expectedHeight)
        {
            // Twenty bytes is the five-word header: magic, version, type, width, height.
            if (data.Length < 20) return null;

            InitDecodeIo(data);
            // Each header field is read from the window before its 32 bits are consumed.
            uint magic = _ioWord; DecodeEat32Bits();
            if (magic != QUIC_MAGIC) return null;

            DecodeEat32Bits(); // version

            uint imageType = _ioWord; DecodeEat32Bits();
            uint width = _ioWord; DecodeEat32Bits();
            uint height = _ioWord; DecodeEat32Bits();

            if (width == 0 || height == 0) return null;
            // Bounds the width so width * 4 and both casts to int stay in range.
            if (width > int.MaxValue / 4 || height > int.MaxValue) return null;
            // The size check only applies when both expected dimensions are positive; otherwise
            // any header size is accepted.
            if (expectedWidth > 0 && expectedHeight > 0
                && (width != (uint)expectedWidth || height != (uint)expectedHeight)) return null;
            int width_ = (int)width, height_ = (int)height;

            int bpc;
            int colorChannels;
            bool hasAlpha = false;
            // Types 3 and 4 decode alike. Type 5 adds an 8-bit alpha channel as index 3, decoded
            // after all colour rows.
            switch (imageType)
            {
                case 1: bpc = 8; colorChannels = 1; break; // GRAY
                case 2: bpc = 5; colorChannels = 3; break; // 16-bit RGB 555
                case 3:
                case 4: bpc = 8; colorChannels = 3; break; // 24-bit RGB
                case 5: bpc = 8; colorChannels = 3; hasAlpha = true; break; // 32-bit RGBA
                default: return null;
            }

            int numChannels = hasAlpha ? colorChannels + 1 : colorChannels;
            var channels = new Channel[numChannels];
            for (int i = 0; i < numChannels; i++)
            {
                // Colour channels use the type's bit depth; the alpha channel is always 8 bits.
                channels[i] = new Channel(i < colorChannels ? bpc : 8);
                channels[i].InitForWidth(width_);
            }

            var commonState = new CommonState();
            commonState.Init();
            // Alpha has its own adaptive and run-length state. Its rows are decoded from the same
            // bit stream after all colour rows, so that order must match the
            // encoder.
            CommonState? alphaState = hasAlpha ? new CommonState() : null;
            alphaState?.Init();

            // Tampons de rangée par canal (pré-alloués, intervertis sans copie).
            var prevRows = new byte[numChannels][];
            var curRows = new byte[numChannels][];
            for (int ch = 0; ch < numChannels; ch++)
            {
                prevRows[ch] = new byte[width_];
                curRows[ch] = new byte[width_];
            }

            // Chemin multicanal: canaux et tampons des seuls canaux de couleur.
            var chanChannels = new Channel[colorChannels];
            var chanPrevRows = new byte[colorChannels][];
            var chanCurRows = new byte[colorChannels][];
            for (int ch = 0; ch < colorChannels; ch++)
            {
                chanChannels[ch] = channels[ch];
                chanPrevRows[ch] = prevRows[ch];
                chanCurRows[ch] = curRows[ch];
            }


            // Alpha is stored unpremultiplied; types without alpha are marked opaque.
            var alphaType = hasAlpha ? SKAlphaType.Unpremul : SKAlphaType.Opaque;
            var bmp = new SKBitmap(width_, height_, SKColorType.Bgra8888, alphaType);
            var pixels = bmp.GetPixels();
            if (pixels == IntPtr.Zero)
            {
                bmp.Dispose();
                return null;
            }
            var dst = (byte*)pixels.ToPointer();
            // First pass: colour (or gray) rows only. Each row is written into the bitmap as soon
            // as it is decoded.
            for (int y = 0; y < height_; y++)
            {
                try
                {
                    // Only GRAY reaches the single-channel path here, since RGBA has
                    // colourChannels 3.
                    if (numChannels == 1 && !hasAlpha)
                    {
                        if (y == 0) UncompressRow0Single(channels[0], curRows[0], width_, commonState);
                        else UncompressRowSingle(channels[0], prevRows[0], curRows[0], width_, commonState);
                    }
                    else
                    {
                        if (y == 0) UncompressRow0Multi(chanChannels, colorChannels, chanCurRows, width_, commonState);
                        else UncompressRowMulti(chanChannels, colorChannels, chanPrevRows, chanCurRows, width_, commonState);
                    }
                }
                catch (Exception ex)
                {
                    bmp.Dispose();
                    // The bitmap is released and any decoding error is rethrown with the failing
                    // row.
                    throw new InvalidOperationException($"QUIC: erreur de décodage à la ligne {y}/{height_}: {ex.Message}", ex);
                }

                // Computed in long because y * width * 4 can exceed int for large images, e.g.
                // 40000 × 20000.
                long dstRowOffset = (long)y * width_ * 4;
                // For type 5, curRows[3] has not been decoded yet in this pass; the alpha pass
                // below then writes byte 3 of each pixel.
                switch (imageType)
                {
                    case 1:
                        fixed (byte* pr = curRows[0])
                            SpiceSimd.ReplicationGrisVersBgra(pr, dst + dstRowOffset, width_);
                        break;
                    case 2:
                        fixed (byte* pr = curRows[0], pg = curRows[1], pb = curRows[2])
                            SpiceSimd.EntrelacerRgb5VersBgra(pr, pg, pb, dst + dstRowOffset, width_);
                        break;
                    case 3:
                    case 4:
                        fixed (byte* pr = curRows[0], pg = curRows[1], pb = curRows[2])
                            SpiceSimd.EntrelacerRgbVersBgra(pr, pg, pb, dst + dstRowOffset, width_);
                        break;
                    case 5:
                        fixed (byte* pr = curRows[0], pg = curRows[1], pb = curRows[2], pa = curRows[3])
                            SpiceSimd.EntrelacerRgbaVersBgra(pr, pg, pb, pa, dst + dstRowOffset, width_);
                        break;
                }

                // Permutez simplement la rangée actuelle dans la rangée précédente.
                for (int ch = 0; ch < numChannels; ch++)
                {
                    (prevRows[ch], curRows[ch]) = (curRows[ch], prevRows[ch]);
                }
                // Resynchronise les tampons des canaux de couleur après l'échange.
                for (int ch = 0; ch < colorChannels; ch++)
                {
                    chanPrevRows[ch] = prevRows[ch];
                    chanCurRows[ch] = curRows[ch];
                }
            }

            // Second pass over the same bit stream: alpha rows with their own state, predictor and
            // runs, written into byte 3 of each BGRA pixel.
            if (hasAlpha)
            {
                for (int y = 0; y < height_; y++)
                {
                    try
                    {
                        if (y == 0) UncompressRow0Single(channels[3], curRows[3], width_, alphaState!);
                        else UncompressRowSingle(channels[3], prevRows[3], curRows[3], width_, alphaState!);
                    }
                    catch (Exception ex)
                    {
                        bmp.Dispose();
                        throw new InvalidOperationException($"QUIC: erreur de décodage à la ligne {y}/{height_}: {ex.Message}", ex);
                    }

                    // Byte 3 of each BGRA pixel is alpha; the colour bytes written in the first
                    // pass are left as they are.
                    long dstRowOffset = (long)y * width_ * 4;
                    for (int x = 0; x < width_; x++)
                        dst[dstRowOffset + (long)x * 4 + 3] = curRows[3][x];
                    (prevRows[3], curRows[3]) = (curRows[3], prevRows[3]);
                }
            }

            // The caller owns the bitmap.
            return bmp;
        }

        /// <summary>
        /// Tables de codage d'une famille (8 ou 5 bits par canal).
        /// </summary>
        private sealed class QuicFamily
        {
            /// <summary>
            /// Bits per channel of this family, 8 or 5.
            /// </summary>
            public int Bpc;
            /// <summary>
            /// Per Golomb parameter: value of the first escape code (codewordRange &lt;&lt; depth).
            /// </summary>
            public uint[] NGRCodewords = new uint[MAXNUMCODES];
            /// <summary>
            /// Per parameter: total length of an escape code, prefix plus suffix.
            /// </summary>
            public int[] NotGRCwlen = new int[MAXNUMCODES];
            /// <summary>
            /// Per parameter: a window above this value has a short enough unary prefix for a plain
            /// code.
            /// </summary>
            public uint[] NotGRPrefixMask = new uint[MAXNUMCODES];
            /// <summary>
            /// Per parameter: number of suffix bits carrying the escape value.
            /// </summary>
            public int[] NotGRSuffixLen = new int[MAXNUMCODES];
            public byte[] XlatU2L = new byte[256];
            /// <summary>
            /// Folded code to residual; for bpc 5 only the first 32 entries are filled.
            /// </summary>
            public uint[] XlatL2U = new uint[256];
        }

        /// <summary>
        /// Bucket de compteurs du modèle adaptatif partagé par plusieurs contextes.
        /// </summary>
        private sealed class Bucket
        {
            /// <summary>
            /// Golomb parameter used for the next symbol in any context sharing this bucket; reset
            /// to Bpc - 1.
            /// </summary>
            public int BestCode;
            /// <summary>
            /// Accumulated code-length cost per parameter, halved when the best exceeds the
            /// trigger.
            /// </summary>
            public int[] Counters;

            public Bucket(int numCodes) { Counters = new int[numCodes]; }
        }

        /// <summary>
        /// État adaptatif commun (attente aléatoire, seuils de mise à jour et machine à états RLE).
        /// </summary>
        private sealed class CommonState
        {
            /// <summary>
            /// Pixels left before the next model update.
            /// </summary>
            public uint WaitCount;
            /// <summary>
            /// Position in TabrandChaos; advanced once per model update.
            /// </summary>
            public uint TabrandSeed;
            /// <summary>
            /// Halving threshold from BestTrigTab[WmIdx].
            /// </summary>
            public uint WmTriggerVal;
            public int WmIdx;
            /// <summary>
            /// Pixels left before WmIdx advances.
            /// </summary>
            public int WmLeft;
            /// <summary>
            /// Run state 0..31, with MelcLen = J[MelcState] and MelcOrder = 2^MelcLen.
            /// </summary>
            public int MelcState;
            public int MelcLen;
            public uint MelcOrder;

            /// <summary>
            /// Must be called before decoding, since a new instance has zeroed fields.
            /// </summary>
            public void Init()
            {
                WaitCount = 0;
                TabrandSeed = TABRAND_INITIAL_SEED;
                WmIdx = 0;
                WmLeft = DEFwminext;
                WmTriggerVal = BestTrigTab[0];
                MelcState = 0;
                MelcLen = J[0];
                MelcOrder = 1u << J[0];
            }
        }

        /// <summary>
        /// État de décodage d'un canal: famille de codage, buckets par contexte
        /// et ligne de corrélation.
        /// </summary>
        private sealed class Channel
        {
            /// <summary>
            /// Bit depth, also the number of Golomb parameters tried by UpdateModel.
            /// </summary>
            public int Bpc;
            public uint BpcMask;
            /// <summary>
            /// Shared static family; buckets and the correlation row belong to this channel alone.
            /// </summary>
            public QuicFamily Family;
            /// <summary>
            /// Context-to-bucket table from CreateGroupedBuckets, indexed by the left pixel's
            /// folded value.
            /// </summary>
            public Bucket[] BucketPtrs;
            /// <summary>
            /// Folded symbols of the current row, read as the context of the next pixel.
            /// </summary>
            public byte[] CorrelateRow;

            /// <summary>
            /// InitForWidth must follow before decoding, since CorrelateRow starts empty.
            /// </summary>
            public Channel(int bpc)
            {
                Bpc = bpc;
                BpcMask = Bppmask[bpc];
                Family = bpc == 8 ? Family8bpc : Family5bpc;
                BucketPtrs = CreateGroupedBuckets(bpc);
                CorrelateRow = Array.Empty<byte>();
            }

            /// <summary>
            /// Allocates the correlation row and resets each bucket; the set visits each shared
            /// bucket once, although many contexts point to it.
            /// </summary>
            public void InitForWidth(int width)
            {
                CorrelateRow = new byte[width];
                var seenBuckets = new System.Collections.Generic.HashSet<Bucket>();
                foreach (var bucket in BucketPtrs)
                {
                    if (seenBuckets.Add(bucket))
                    {
                        bucket.BestCode = Bpc - 1;
                        Array.Clear(bucket.Counters);
                    }
                }
            }
        }

        /// <summary>
        /// Built once in the static constructor and shared by every channel of that depth.
        /// </summary>
        private readonly static QuicFamily Family8bpc;
        private readonly static QuicFamily Family5bpc;

        // État du flux de bits.
        private byte[] _ioData = Array.Empty<byte>();
        /// <summary>
        /// 32-bit window whose top bit is the next unread bit of the stream.
        /// </summary>
        private uint _ioWord;
        /// <summary>
        /// Last word read; its low _ioAvailableBits bits have not yet entered the window.
        /// </summary>
        private uint _ioNextWord;
        private int _ioAvailableBits;
        /// <summary>
        /// Index of the next word to load into _ioNextWord.
        /// </summary>
        private int _ioNowIndex;
        /// <summary>
        /// Whole 32-bit words in the input; reads at or past this index give zero.
        /// </summary>
        private int _ioWordCount;
    }
}
