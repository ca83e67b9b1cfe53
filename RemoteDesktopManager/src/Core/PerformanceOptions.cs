namespace Core
{
    /// <summary>
    /// Performance options.
    /// Contains detailed description of parameters.
    /// Constants enumeration.
    /// </summary>
    public enum PerformanceOptions
    {
        /// <summary>
        /// No options.
        /// </summary>
        TS_PERF_DISABLE_NOTHING = 0x00000000,
        /// <summary>
        /// Disallows the redirection of the wallpaper. When the wallpaper is disabled, a black background is shown.
        /// </summary>
        TS_PERF_DISABLE_WALLPAPER = 0x00000001,
        /// <summary>
        /// Disables full-window drag. Only the window outline is displayed when the window is moved.
        /// </summary>
        TS_PERF_DISABLE_FULLWINDOWDRAG = 0x00000002,
        /// <summary>
        /// Disables menu animations.
        /// </summary>
        TS_PERF_DISABLE_MENUANIMATIONS = 0x00000004,
        /// <summary>
        /// Disables theming. Window controls and user interface (UI) are drawn in the classic Microsoft  Windows 98 style.
        /// </summary>
        TS_PERF_DISABLE_THEMING = 0x00000008,
        /// <summary>
        /// Disables cursor shadows. To improve responsiveness of the display and conserve network bandwidth, 
        /// consider disabling this feature.
        /// </summary>
        TS_PERF_DISABLE_CURSOR_SHADOW = 0x00000020,
        /// <summary>
        /// Disables cursor blinking. When disabled, the cursor appears to stay solid on the screen.
        /// </summary>
        TS_PERF_DISABLE_CURSORSETTINGS = 0x00000040,
        /// <summary>
        ///  Enables font smoothing.
        /// </summary>
        TS_PERF_ENABLE_FONT_SMOOTHING = 0x00000080,
        /// <summary>
        /// Enables Desktop Composition redirection.
        /// </summary>
        TS_PERF_ENABLE_DESKTOP_COMPOSITION = 0x00000100,
    }
}
