/*
 * A 64-byte vertex made of sixteen floats at fixed offsets: a four-float position, a three-float
 * normal, RGBA color, two texture coordinate pairs and one padding float.
 */
using System.Runtime.InteropServices;

namespace WaykSharee
{
    [StructLayout(LayoutKind.Explicit)]
    public struct Vertex
    {
        /// <summary>
        /// 16 floats × 4 bytes = 64. The offset constants repeat the FieldOffset values, so
        /// NormalOffset is 16 because four position floats come first.
        /// </summary>
        public const int SizeInBytes = 64;

        public const int PositionOffset = 0;
        public const int NormalOffset = 16;
        /// <summary>
        /// 28 = 16 + 3 × 4, because the normal has no W component.
        /// </summary>
        public const int ColorOffset = 28;
        public const int Texture0Offset = 44;
        public const int Texture1Offset = 52;
        public const int PaddingOffset = 60;

        [FieldOffset(0)]
        public float PositionX;

        [FieldOffset(4)]
        public float PositionY;

        [FieldOffset(8)]
        public float PositionZ;

        [FieldOffset(12)]
        public float PositionW;

        [FieldOffset(16)]
        public float NormalX;

        [FieldOffset(20)]
        public float NormalY;

        [FieldOffset(24)]
        public float NormalZ;

        [FieldOffset(28)]
        public float ColorR;

        [FieldOffset(32)]
        public float ColorG;

        [FieldOffset(36)]
        public float ColorB;

        [FieldOffset(40)]
        public float ColorA;

        [FieldOffset(44)]
        public float Texture0X;

        [FieldOffset(48)]
        public float Texture0Y;

        [FieldOffset(52)]
        public float Texture1X;

        [FieldOffset(56)]
        public float Texture1Y;

        /// <summary>
        /// Padding fills bytes 60–63, which brings the layout up to SizeInBytes.
        /// </summary>
        [FieldOffset(60)]
        public float Padding;
    }
}
