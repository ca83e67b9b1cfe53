/// <summary>
/// License verification keys.
/// </summary>
internal class LicenseKeys
{
    /// <summary>
    /// Public key used to verify licenses.
    /// </summary>
    public const string LicensePublicKey = "AwAAAAEAAQABAACgpSO+w/QBhAQh/mIrABLp/ipR7I1l2D+LmGbPImxNuqvgDzHWPxF0ROFcihnhjIGtXjvt2/OxfhJHbtZ7MuOL8m2YlaBj5R7Mk1n9HyFn4I/FF9aNbiPiJTVXj68MgSmJH7ySnL8lK9itQNyQI4D+wpOMz604AcGw1G9uZZzgRHxJoEmlMK+9TtNLvj8yK02Jxq9A2UEWEBXCgpBKAb2bZN+B/nMUPIjsf3mK1SgFjr8BXJ78gvw8O0yEstfMU9ZeoEieeeOWLYm2DjL7P/7Hg7ukc2sgv6v+J4lTpOKktVq000f4nvFFaTcOTEB0zts1ulJpUqJ+olFZw+ocEjP6";
}
