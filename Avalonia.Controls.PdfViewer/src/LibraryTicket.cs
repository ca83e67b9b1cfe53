/*
 * Carries a library ticket's product, edition and optional issue and expiry times; each value is
 * set only through an object initializer and is read-only afterwards.
 */
#nullable enable


internal class LibraryTicket
{
    /// <summary>
    /// Strings default to empty, so an instance built without them still returns non-null values.
    /// </summary>
    private readonly string _product = "";
    private readonly string _edition = "";

    public string Product
    {
        get => _product;
        init => _product = value;
    }

    public string Edition
    {
        get => _edition;
        init => _edition = value;
    }

    /// <summary>
    /// Null marks an absent time; TicketSerializer stores it as -1 seconds.
    /// </summary>
    public System.Nullable<System.DateTimeOffset> IssuedAt
    {
        get => _issuedAt;
        init => _issuedAt = value;
    }

    public System.Nullable<System.DateTimeOffset> ExpiresAt
    {
        get => _expiresAt;
        init => _expiresAt = value;
    }

    private readonly System.Nullable<System.DateTimeOffset> _issuedAt;
    private readonly System.Nullable<System.DateTimeOffset> _expiresAt;
}
