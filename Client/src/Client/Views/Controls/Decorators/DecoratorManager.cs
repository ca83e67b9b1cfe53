namespace Client.Views.Controls.Decorators;

/// <summary>
/// The main window's decorators, one of each style, created on first use: the window shows the one
/// its UI style option names.
/// </summary>
public static class DecoratorManager
{
    private static RibbonControlDecorator ribbonControlDecorator;

    private static MainMenuControlDecorator mainMenuControlDecorator;

    public static RibbonControlDecorator RibbonControlDecorator => ribbonControlDecorator ??= new RibbonControlDecorator();

    public static MainMenuControlDecorator MainMenuControlDecorator => mainMenuControlDecorator ??= new MainMenuControlDecorator();
}
