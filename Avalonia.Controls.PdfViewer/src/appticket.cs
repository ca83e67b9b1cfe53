/*
 * Holds an app ticket's identity, product, edition and optional issue and expiry times. Each value
 * is set only in an object initializer and is read-only afterwards.
 */
#nullable enable


internal class AppTicket
{
    /// <summary>
    /// Strings default to empty, so an instance built without them still returns non-null values.
    /// </summary>
    private readonly string _appId = "";
    private readonly string _product = "";
    private readonly string _edition = "";

    public string AppId
    {
        get => _appId;
        init => _appId = value;
    }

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
    /// Null means the time is absent; TicketSerializer writes it as -1 and reads any negative value
    /// back as null.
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
