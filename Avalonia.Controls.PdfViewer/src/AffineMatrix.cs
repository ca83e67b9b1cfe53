/// <summary>
/// 2D affine transformation matrix.
/// </summary>
internal struct AffineMatrix
{
    /// <summary>
    /// M11, M12, M21 and M22 hold the linear part and OffsetX, OffsetY the translation; each
    /// factory below sets all six fields explicitly.
    /// </summary>
    public float M11;
    public float M12;
    public float M21;
    public float M22;
    public float OffsetX;
    public float OffsetY;

    public static AffineMatrix Identity => new AffineMatrix
    {
        M11 = 1f, M12 = 0f, M21 = 0f, M22 = 1f, OffsetX = 0f, OffsetY = 0f
    };

    /// <summary>
    /// Only the diagonal M11 and M22 get the factors; the shear terms and offsets stay zero.
    /// </summary>
    public static AffineMatrix CreateScale(float scaleX, float scaleY)
    {
        return new AffineMatrix
        {
            M11 = scaleX, M12 = 0f, M21 = 0f, M22 = scaleY, OffsetX = 0f, OffsetY = 0f
        };
    }

    public static AffineMatrix CreateTranslation(float offsetX, float offsetY)
    {
        return new AffineMatrix
        {
            M11 = 1f, M12 = 0f, M21 = 0f, M22 = 1f, OffsetX = offsetX, OffsetY = offsetY
        };
    }
}
