using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace RemoteDesktopManager.Tests;

[Collection("Kernel services")]
public class ServiceContainerTests
{
    public interface IGreeter
    {
        string Greet();
    }

    private sealed class Greeter(string text) : IGreeter
    {
        public string Greet() => text;
    }

    public interface INotRegistered
    {
    }

    [Fact]
    public void ResolveReturnsTheLastRegisteredInstanceOfTheType()
    {
        ServiceContainer.Register(typeof(IGreeter), new Greeter("first"));
        Assert.Equal("first", ServiceContainer.Resolve<IGreeter>().Greet());

        ServiceContainer.Register(typeof(IGreeter), new Greeter("second"));
        Assert.Equal("second", ServiceContainer.Resolve<IGreeter>().Greet());
    }

    [Fact]
    public void AServiceNobodyRegisteredResolvesToNull()
    {
        Assert.Null(ServiceContainer.Resolve<INotRegistered>());
    }

    [Fact]
    public void ResourceClassesReadTheirEmbeddedResx()
    {
        Assert.Equal(nameof(UIResources.lblEmail), UIResources.lblEmail);
        Assert.Equal(nameof(MsgResources.InstallationPath), MsgResources.InstallationPath);
        Assert.Equal(nameof(SvgNames.Keepass), SvgNames.Keepass);
        Assert.Equal(nameof(StaticResources.RDM), StaticResources.ResourceManager.GetString("RDM"));
    }

    [Fact]
    public void ImagesOfMissingArtAreBlankPlaceholdersThatKeepTheirName()
    {
        var small = ImageResources.GetSvgSmallImage(SvgNames.Keepass, ImagePaletteType.Normal);
        var large = ImageResources.GetSvgLargeImage(SvgNames.Keepass);

        Assert.Equal(SvgNames.Keepass, small.Name);
        Assert.Equal((16, 32), (small.Width, large.Width));
        Assert.Contains("<svg", ImageResources.GetSvgRaw(SvgNames.Mail, ImagePaletteType.Html));
    }
}
