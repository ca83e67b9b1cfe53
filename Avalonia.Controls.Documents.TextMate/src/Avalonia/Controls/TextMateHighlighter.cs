using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.TextModel.Formatting;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using TextMateSharp.Grammars;
using TextMateSharp.Registry;
using TextMateSharp.Themes;
using FontStyle = Avalonia.Media.FontStyle;
using TextDecorationFlags = Avalonia.Controls.Documents.TextModel.Formatting.TextDecorationFlags;

namespace Avalonia.Controls;

/// <summary>
/// A <see cref="CodeHighlighter"/> that uses TextMateSharp (a C# port of <c>vscode-textmate</c>) and the
/// Textmate grammar files shipped in <c>TextMateSharp.Grammars</c> for lexing.
/// </summary>
/// <remarks>
/// <para>
/// This is a <strong>grammar-based lexer</strong>. It also gives you:
/// </para>
/// <list type="bullet">
///   <item>
///     <term>Background tinting for git diffs.</term>
///     <description>
///       Tokens that the diff grammar scopes as inserted or deleted lines get a green or red tinted
///       background when the theme doesn't define one.
///     </description>
///   </item>
/// </list>
/// </remarks>
public sealed class TextMateHighlighter : CodeHighlighter
{
    private readonly RegistryOptions _options;
    private readonly Registry _registry;
    private ThemeName _themeName;
    private Theme _theme;
    private Dictionary<uint, ISolidColorBrush> _brushCache = new();
    

    /// <summary>
    /// Initializes a new <see cref="TextMateHighlighter"/> using <see cref="ThemeName.LightPlus"/>.
    /// </summary>
    public TextMateHighlighter() : this(ThemeName.LightPlus)
    {
    }

    /// <summary>
    /// Initializes a new <see cref="TextMateHighlighter"/> using the specified <paramref name="themeName"/>.
    /// </summary>
    /// <param name="themeName">The TextMate theme to use.</param>
    public TextMateHighlighter(ThemeName themeName)
    {
        _themeName = themeName;
        _options = new RegistryOptions(themeName);
        _registry = new Registry(_options);
        _theme = _registry.GetTheme();
    }

    /// <summary>
    /// Gets the underlying TextMateSharp theme registry.
    /// </summary>
    public IRegistryOptions RegistryOptions => _options;

    /// <summary>
    /// Gets the underlying TextMateSharp registry if you need to load more grammars.
    /// </summary>
    public Registry Registry => _registry;
    
    /// <summary>
    /// Gets or sets the TextMate theme.
    /// </summary>
    /// <remarks>
    /// Setting this to a new value assigns a new theme and invalidates the hightlighter cache so that
    /// tokens can be re-colored. The grammar itself doesn't depend on the theme, so a re-lex is not
    /// required.
    /// </remarks>
    public ThemeName Theme
    {
        get => _themeName;
        set
        {
            if (_themeName == value)
                return;
            _themeName = value;
            // The new theme is loaded and applied before the cache is replaced, so a failing load
            // leaves the old theme and its cached brushes in place.
            var rawTheme = _options.LoadTheme(value);
            _registry.SetTheme(rawTheme);
            _theme = _registry.GetTheme();
            // Old colors don't match the new theme's. Clear the brush cache and signal that
            // the code needs to be rehighlighted with these new colors.
            _brushCache = new();
            // Subscribers are told only after the new theme and the empty cache are both in place.
            OnInvalidated();
        }
    }

    /// <summary>
    /// This takes a language id (e.g. <c>"cs"</c>, <c>"python"</c>, <c>"jsonc"</c>) and normalizes it
    /// to an extension for use with the TextMate extension system.
    /// </summary>
    /// <param name="languageId">The language id to resolve.</param>
    /// <returns>The dot-prefixed file extension used by <see cref="RegistryOptions.GetLanguageByExtension"/>,
    /// or <c>"source"</c> when no language id is given.</returns>
    private static string ResolveExtension(string languageId)
    {
        // Null, empty or whitespace ids map to "source", which has no leading dot, unlike every
        // other result here.
        if (string.IsNullOrWhiteSpace(languageId))
            return "source";
        // Ids are trimmed and lower-cased before matching, so " Py " resolves to ".py" and an
        // unlisted "JSONC" falls through to ".jsonc".
        var id = languageId.Trim().ToLowerInvariant();
        return id switch
        {
            "cs" or "c#" or "csharp" => ".cs",
            "js" or "javascript" => ".js",
            "ts" or "typescript" => ".ts",
            "py" or "python" => ".py",
            "cc" or "cpp" or "c++" or "c" => ".cpp",
            "java" => ".java",
            "xml" => ".xml",
            _ => "." + id,
        };
    }

    /// <summary>
    /// This will resolve a cached immutable brush for the given color so that re-used tokens don't
    /// allocate a fresh brush each time.
    /// </summary>
    /// <param name="parsed">The parsed color.</param>
    /// <returns>An immutable brush representing <paramref name="parsed"/>.</returns>
    private ISolidColorBrush GetBrush(Color parsed)
    {
        // The packed ARGB value is the key, so equal colors parsed from different strings share
        // one brush.
        var key = parsed.ToUInt32();
        if (!_brushCache.TryGetValue(key, out var brush))
        {
            brush = new ImmutableSolidColorBrush(parsed);
            _brushCache[key] = brush;
        }

        return brush;
    }

    /// <summary>
    /// This will produce a highlighted <see cref="TextDocument"/> for the given code line.
    /// </summary>
    /// <param name="codeLine">The code line characters.</param>
    /// <param name="languageId">The language id hint.</param>
    /// <returns>A populated <see cref="TextDocument"/> containing colored runs.</returns>
    protected override TextDocument Highlight(ReadOnlySpan<char> codeLine, string languageId)
    {
        // The snapshot always gets one paragraph, so even an empty line or an unrecognised
        // language yields a document with a single (possibly empty) paragraph.
        var builder = Documents.Serialization.Snapshot.DocumentSnapshotBuilder.Create();
        builder.AddParagraph();       

        if (codeLine.Length == 0)
        {
            return BuildHighlightDocument(builder);
        }

        // TextMate's API works in terms of strings
        var lineText = codeLine.ToString();

        // Map the simple language id to a TextMate grammar by mapping the simple id to an extension
        var extension = ResolveExtension(languageId ?? string.Empty);
        // When no grammar is registered for the extension, the whole line is emitted once as
        // unstyled text.
        var language = _options.GetLanguageByExtension(extension);

        if (language is null)
        {
            builder.AddText(lineText);
            return BuildHighlightDocument(builder);
        }

        var scope = _options.GetScopeByLanguageId(language.Id);
        // A known language can still lack a loadable grammar, so this second null check also falls
        // back to plain text.
        var grammar = _registry.LoadGrammar(scope);

        if (grammar is null)
        {
            builder.AddText(lineText);
            return BuildHighlightDocument(builder);
        }

        var lineTokens = grammar.TokenizeLine(lineText);
        foreach (var token in lineTokens.Tokens)
        {
            var startUtf16 = token.StartIndex;
            // EndIndex is clamped to the line length so Substring never reads past the end; a
            // token that ends up with zero or negative length is skipped.
            var endUtf16 = Math.Min(lineText.Length, token.EndIndex);
            var length = endUtf16 - startUtf16;
            if (length <= 0)
                continue;
            var span = lineText.Substring(startUtf16, length);

            // We'll produce run formatting for this token by building up the styling information
            uint? foregroundArgb = null;
            uint? backgroundArgb = null;
            FontWeight? weight = null;
            FontStyle? style = null;
            TextDecorationFlags? decorations = null;

            // A parse or match failure keeps whatever styling earlier rules already set for this
            // token instead of dropping the token.
            try
            {
                // Every matching rule is applied in order, so a later rule's colors overwrite
                // earlier ones, while italic, bold and decorations, once set, are never cleared by
                // a later rule.
                foreach (var rule in _theme.Match(token.Scopes))
                {
                    if (rule.foreground != 0)
                    {
                        var colorText = _theme.GetColor(rule.foreground);
                        var parsed = Color.Parse(colorText);
                        foregroundArgb = parsed.ToUInt32();
                        // The brush is created only to warm the cache; the run itself carries the
                        // raw ARGB value.
                        GetBrush(parsed);
                    }

                    if (rule.background != 0)
                    {
                        var colorText = _theme.GetColor(rule.background);
                        var parsed = Color.Parse(colorText);
                        backgroundArgb = parsed.ToUInt32();
                        // Cache the brush for this color as well.
                        GetBrush(parsed);
                    }

                    // vscode-textmate uses -1 to indicate "no font style declared by this rule"
                    var fontStyle = rule.fontStyle;
                    if (fontStyle != TextMateSharp.Themes.FontStyle.NotSet)
                    {
                        if ((fontStyle & TextMateSharp.Themes.FontStyle.Italic) != 0)
                            style = Avalonia.Media.FontStyle.Italic;
                        if ((fontStyle & TextMateSharp.Themes.FontStyle.Bold) != 0)
                            weight = Avalonia.Media.FontWeight.Bold;

                        // Underline / strikethrough in TextMate live in the same fontStyle bitmask.
                        var underline = (fontStyle & TextMateSharp.Themes.FontStyle.Underline) != 0;
                        var strike = (fontStyle & TextMateSharp.Themes.FontStyle.Strikethrough) != 0;
                        // The decorations value is replaced rather than combined, so the last rule
                        // that sets underline or strikethrough decides both flags.
                        if (underline && strike)
                            decorations = TextDecorationFlags.Underline | TextDecorationFlags.Strikethrough;
                        else if (underline)
                            decorations = TextDecorationFlags.Underline;
                        else if (strike)
                            decorations = TextDecorationFlags.Strikethrough;
                    }
                }
            }
            catch
            {
                // If the theme chokes on this token, just render it with whatever styling was resolved so far
                // so that the user can continue to see their code.
            }

            // The diff grammar (`source.diff`) scopes inserted and deleted lines but themes usually only give
            // them a foreground color, so a background color is synthesized to indicate the change.
            if (token.Scopes is not null)
            {
                bool isInserted = false;
                bool isDeleted = false;
                foreach (var s in token.Scopes)
                {
                    if (string.Equals(s, "markup.inserted.diff", StringComparison.Ordinal))
                        isInserted = true;
                    if (string.Equals(s, "markup.deleted.diff", StringComparison.Ordinal))
                        isDeleted = true;
                    if (isInserted && isDeleted)
                        break;
                }

                // A background from the theme always wins; one is synthesized only when no rule
                // supplied it.
                if ((isInserted || isDeleted) && !backgroundArgb.HasValue)
                    backgroundArgb = SynthesizeDiffRowBackground(foregroundArgb, isInserted, isDeleted);
            }

            // Only tokens with at least one resolved attribute become formatted runs, which keeps
            // unstyled text as plain text.
            if ((foregroundArgb != null || backgroundArgb != null || weight != null || style != null || decorations != null))
            {
                var te = new TextElementFormatting
                {
                    ForegroundArgb = foregroundArgb,
                    BackgroundArgb = backgroundArgb,
                    FontWeight = weight,
                    FontStyle = style,
                };

                var id = new InlineFormatting
                {
                    TextDecorations = decorations,
                };

                builder.AddRun(span.AsMemory(), id, te);
            }
            else
            {
                // No styling resolved: add the plain text.
                builder.AddText(span);
            }
        }


        return BuildHighlightDocument(builder);
    }

    /// <summary>
    /// This computes the background color to apply to a git-diff row.
    /// </summary>
    /// <param name="lineForeground">The token's foreground color, if any.</param>
    /// <param name="isInserted">Whether the token was scoped as an inserted line.</param>
    /// <param name="isDeleted">Whether the token was scoped as a deleted line.</param>
    /// <returns>An ARGB color, <c>uint</c>.</returns>
    private static uint SynthesizeDiffRowBackground(uint? lineForeground, bool isInserted, bool isDeleted)
    {
        var addAccent = Color.FromArgb(0xFF, 0x2E, 0xCC, 0x71); // fixed green accent for inserted lines
        var delAccent = Color.FromArgb(0xFF, 0xFF, 0x63, 0x84); // fixed red accent for deleted lines
        // When a token is scoped both inserted and deleted, the inserted accent is used.
        var accent = isInserted ? addAccent : delAccent;

        // Blend the known foreground color towards the accent.
        if (lineForeground is not null)
        {
            var src = Color.FromUInt32(lineForeground.Value);

            // Each channel moves 70% of the way to the accent: a foreground red of 0 with the
            // green accent's 0x2E (46) gives 0.3*0 + 0.7*46 = 32.2, truncated to 32.
            byte blendR = BlendChannel(src.R, accent.R, 0.70);
            byte blendG = BlendChannel(src.G, accent.G, 0.70);
            byte blendB = BlendChannel(src.B, accent.B, 0.70);
            // Only the hue comes from the blend; alpha is fixed at 0x27 so the tint stays
            // translucent behind the text.
            return Color.FromArgb(0x27 /* ~15% of 255  */, blendR, blendG, blendB).ToUInt32();
        }

        // Without a foreground color, fall back to fixed translucent defaults.
        return isInserted ? Color.Parse("#27e6ffed").ToUInt32() : Color.Parse("#27ffeef0").ToUInt32();
    }

    /// <summary>
    /// Blends two color channels (which is a simple computation) where <paramref name="t"/>=1 represents
    /// <paramref name="b"/> and <paramref name="t"/>=0 returns <paramref name="a"/> unchanged.
    /// </summary>
    /// <param name="a">The source channel value.</param>
    /// <param name="b">The accent (target) channel value.</param>
    /// <param name="t">The blend factor in <c>[0,1]</c>.</param>
    /// <returns>The clamped byte result.</returns>
    internal static byte BlendChannel(byte a, byte b, double t)
    {
        // The cast truncates toward zero; with t in [0,1] the result already lies between a and b,
        // and the clamps only matter for t outside that range.
        int change = (int)(a * (1 - t) + b * t);
        if (change < 0) change = 0;
        if (change > 255) change = 255;
        return (byte)change;
    }
    
}
