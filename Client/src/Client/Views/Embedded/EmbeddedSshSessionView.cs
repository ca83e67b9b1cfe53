/*
 * Lays out an SSH session: a toolbar docked on top, and under it a grid holding an SFTP explorer
 * column, a splitter and the hosted GTK terminal, with a transfers row and its splitter below. The
 * explorer and transfers panels are built lazily on first initialize or toggle and hidden by
 * collapsing their column or row to zero. The last user-dragged sizes are kept in explorerWidth
 * and transfersHeight. Most entry points post to the UI thread, and each Core method checks
 * disposed, so work queued after PrepareForClose does nothing. PrepareForClose itself runs
 * synchronously.
 */
using System;
using Client.Views.Controls;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Threading;
using Daldevel.CynoNor;
using Daldevel.RemoteDesktopManager.CynoNor;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;

namespace Client.Views.Embedded;

public sealed class EmbeddedSshSessionView : UserControl
{
    private const double ExplorerMinimumWidth = 260.0;
    private const double InitialExplorerWidth = 500.0;
    private const double InitialTransfersHeight = 180.0;
    private const double TransfersMinimumHeight = 100.0;
    private readonly Border explorerBorder;
    private readonly ColumnDefinition explorerColumn;
    private readonly GridSplitter explorerSplitter;
    private readonly EmbeddedSshTerminalView sessionView;
    private readonly GtkNativeControlHost terminalHost;
    private readonly Control toolbar;
    private readonly Border transfersBorder;
    private readonly RowDefinition transfersRow;
    private readonly GridSplitter transfersSplitter;
    private bool disposed;
    private Control? fileExplorerView;
    private SimplifiedFileExplorerViewModel? fileExplorerViewModel;
    private bool fileTransferInitialized;
    private Control? fileTransfersView;
    /// <summary>
    /// Last explorer width and transfers height the user left, restored when the panels are shown
    /// again.
    /// </summary>
    private double explorerWidth = InitialExplorerWidth;
    private bool sftpVisible;
    private double transfersHeight = InitialTransfersHeight;

    public EmbeddedSshSessionView(
        EmbeddedSshTerminalView sessionView,
        SshShellToolbarViewModel toolbarViewModel)
    {
        this.sessionView = sessionView;
        Focusable = true;

        toolbar = CreateView(toolbarViewModel);
        toolbar.HorizontalAlignment = HorizontalAlignment.Stretch;

        // Starts at zero pixels with zero minimum so the explorer takes no room until SFTP is
        // shown.
        explorerColumn = new ColumnDefinition(0.0, GridUnitType.Pixel)
        {
            MinWidth = 0
        };
        explorerSplitter = new GridSplitter
        {
            IsVisible = false,
            ResizeDirection = GridResizeDirection.Columns
        };
        explorerBorder = new Border
        {
            ClipToBounds = true,
            IsVisible = false
        };
        explorerBorder.Bind(
            Border.BackgroundProperty,
            new DynamicResourceExtension("MainControlBackground"));

        // Passing the terminal as focus target makes the host focus it whenever the host becomes
        // visible.
        terminalHost = new GtkNativeControlHost(
            this.sessionView.NativeTerminalContainer,
            this.sessionView.Terminal);
        // The Auto middle column sizes to the splitter, so it collapses to nothing while the
        // splitter is hidden.
        Grid terminalContent = new Grid
        {
            ClipToBounds = true,
            ColumnDefinitions =
            {
                explorerColumn,
                new ColumnDefinition(0.0, GridUnitType.Auto),
                new ColumnDefinition(1.0, GridUnitType.Star)
            }
        };
        Grid.SetColumn(explorerBorder, 0);
        Grid.SetColumn(explorerSplitter, 1);
        Grid.SetColumn(terminalHost, 2);
        terminalContent.Children.Add(explorerBorder);
        terminalContent.Children.Add(explorerSplitter);
        terminalContent.Children.Add(terminalHost);

        transfersRow = new RowDefinition(0.0, GridUnitType.Pixel)
        {
            MinHeight = 0
        };
        transfersSplitter = new GridSplitter
        {
            IsVisible = false,
            ResizeDirection = GridResizeDirection.Rows
        };
        transfersBorder = new Border
        {
            ClipToBounds = true,
            IsVisible = false
        };
        transfersBorder.Bind(
            Border.BackgroundProperty,
            new DynamicResourceExtension("MainControlBackground"));

        Grid contentGrid = new Grid
        {
            ClipToBounds = true,
            RowDefinitions =
            {
                new RowDefinition(1.0, GridUnitType.Star),
                new RowDefinition(0.0, GridUnitType.Auto),
                transfersRow
            }
        };
        Grid.SetRow(terminalContent, 0);
        Grid.SetRow(transfersSplitter, 1);
        Grid.SetRow(transfersBorder, 2);
        contentGrid.Children.Add(terminalContent);
        contentGrid.Children.Add(transfersSplitter);
        contentGrid.Children.Add(transfersBorder);

        DockPanel root = new DockPanel();
        DockPanel.SetDock(toolbar, Dock.Top);
        root.Children.Add(toolbar);
        root.Children.Add(contentGrid);
        Border rootBorder = new Border
        {
            Child = root,
            ClipToBounds = true
        };
        rootBorder.Bind(
            Border.BackgroundProperty,
            new DynamicResourceExtension("MainControlBackground"));
        Content = rootBorder;
        // Every handler hooked here is unhooked in PrepareForCloseCore.
        GotFocus += OnGotFocus;
        explorerBorder.SizeChanged += OnExplorerSizeChanged;
        transfersBorder.SizeChanged += OnTransfersSizeChanged;
        terminalHost.NativeContentAllocated += OnNativeContentAllocated;
    }

    internal void DisconnectFileExplorer()
    {
        fileExplorerViewModel?.Disconnect();
    }

    internal void FocusTerminal()
    {
        terminalHost.FocusContent();
    }

    internal void InitializeFileTransfer()
    {
        // forceVisible is false, so the connection's StartSFTPMinimized setting decides whether
        // the explorer opens visible.
        Dispatcher.UIThread.Post(() => InitializeFileTransferCore(false));
    }

    /// <summary>
    /// Runs synchronously (Invoke, not Post) so teardown is finished before the caller continues.
    /// </summary>
    internal void PrepareForClose()
    {
        if (Dispatcher.UIThread.CheckAccess())
        {
            PrepareForCloseCore();
            return;
        }

        Dispatcher.UIThread.Invoke(PrepareForCloseCore);
    }

    internal void ResetDisconnectedState()
    {
        Dispatcher.UIThread.Post(ResetDisconnectedStateCore);
    }

    internal void ShowTransfers()
    {
        Dispatcher.UIThread.Post(ShowTransfersCore);
    }

    internal void ToggleFileTransfer()
    {
        Dispatcher.UIThread.Post(ToggleFileTransferCore);
    }

    internal void ToggleToolbarVisibility()
    {
        Dispatcher.UIThread.Post(() =>
        {
            if (!disposed)
            {
                toolbar.IsVisible = !toolbar.IsVisible;
            }
        });
    }

    /// <summary>
    /// When ViewLocator has no view, a ContentControl shows the view model instead; either way the
    /// view model becomes the DataContext.
    /// </summary>
    private static Control CreateView(object viewModel)
    {
        BaseAvaloniaView? view = ViewLocator.GetViewForViewModel(viewModel.GetType());

        if (view is null)
        {
            ContentControl content = new ContentControl
            {
                Content = viewModel
            };
            content.DataContext = viewModel;
            return content;
        }

        view.DataContext = viewModel;
        return view;
    }

    /// <summary>
    /// A remembered width below the minimum is raised, e.g. 200 gives Max(200, 260) = 260. Hiding
    /// the explorer also hides the transfers row.
    /// </summary>
    private void ApplySftpVisibility()
    {
        explorerColumn.MinWidth = sftpVisible ? ExplorerMinimumWidth : 0.0;
        explorerColumn.Width = sftpVisible
            ? new GridLength(Math.Max(explorerWidth, ExplorerMinimumWidth))
            : new GridLength(0.0);
        explorerBorder.IsVisible = sftpVisible;
        explorerSplitter.IsVisible = sftpVisible;

        if (!sftpVisible)
        {
            HideTransfers();
        }
    }

    /// <summary>
    /// Both view models share one SFTPBehaviors instance. The transfers panel hides itself through
    /// HidePanel, and each new transfer reveals it through ProgressAdded. Connect runs last, after
    /// both views are attached.
    /// </summary>
    private void CreateModernFileTransfer()
    {
        SFTPBehaviors behaviors = new SFTPBehaviors(sessionView.Engine, sessionView.Connection);
        FileExplorerTransfersViewModel fileTransfersViewModel =
            new FileExplorerTransfersViewModel(
                sessionView.Engine,
                sessionView.Connection,
                behaviors)
            {
                HidePanel = HideTransfers
            };
        fileExplorerViewModel = new SimplifiedFileExplorerViewModel(
            sessionView.Engine,
            sessionView.Connection,
            behaviors,
            sessionView.Terminal,
            fileTransfersViewModel);
        fileExplorerViewModel.ProgressAdded += OnProgressAdded;
        fileExplorerView = CreateView(fileExplorerViewModel);
        fileTransfersView = CreateView(fileTransfersViewModel);
        explorerBorder.Child = fileExplorerView;
        transfersBorder.Child = fileTransfersView;
        fileExplorerViewModel.Connect();
    }

    /// <summary>
    /// Clearing fileTransferInitialized lets a later initialize or toggle build everything anew.
    /// </summary>
    private void DisposeModernFileTransfer()
    {
        if (fileExplorerViewModel is not null)
        {
            fileExplorerViewModel.ProgressAdded -= OnProgressAdded;
            fileExplorerViewModel.Disconnect();
            fileExplorerViewModel.Dispose();
            fileExplorerViewModel = null;
        }

        if (fileExplorerView is not null)
        {
            fileExplorerView.DataContext = null;
            fileExplorerView = null;
        }

        if (fileTransfersView is not null)
        {
            fileTransfersView.DataContext = null;
            fileTransfersView = null;
        }

        explorerBorder.Child = null;
        transfersBorder.Child = null;
        fileTransferInitialized = false;
    }

    /// <summary>
    /// Reposts itself when called off the UI thread, as can happen through the transfers view
    /// model's HidePanel. transfersHeight is kept for the next show.
    /// </summary>
    private void HideTransfers()
    {
        if (!Dispatcher.UIThread.CheckAccess())
        {
            Dispatcher.UIThread.Post(HideTransfers);
            return;
        }

        transfersRow.MinHeight = 0.0;
        transfersRow.Height = new GridLength(0.0);
        transfersBorder.IsVisible = false;
        transfersSplitter.IsVisible = false;
    }

    /// <summary>
    /// Does nothing once built, so repeated InitializeFileTransfer posts create one explorer.
    /// </summary>
    private void InitializeFileTransferCore(bool forceVisible)
    {
        if (disposed || fileTransferInitialized)
        {
            return;
        }

        CreateModernFileTransfer();
        fileTransferInitialized = true;
        sftpVisible = forceVisible || !sessionView.Connection.Terminal.StartSFTPMinimized;
        ApplySftpVisibility();
    }

    /// <summary>
    /// Sizes under the minimum are ignored, so collapsing the column to zero never overwrites the
    /// remembered width.
    /// </summary>
    private void OnExplorerSizeChanged(object? sender, SizeChangedEventArgs e)
    {
        if (sftpVisible && e.NewSize.Width >= ExplorerMinimumWidth)
        {
            explorerWidth = e.NewSize.Width;
        }
    }

    /// <summary>
    /// Only focus landing on this control or the terminal host itself is forwarded to the terminal;
    /// focus moving into the toolbar or explorer stays there.
    /// </summary>
    private void OnGotFocus(object? sender, RoutedEventArgs e)
    {
        if (e.Source == this || e.Source == terminalHost)
        {
            sessionView.FocusContent();
        }
    }

    private void OnNativeContentAllocated(int width, int height)
    {
        sessionView.UpdateHostedAllocation(width, height);
    }

    private void OnProgressAdded(
        object? sender,
        FileExplorerTransferEventArgs e)
    {
        ShowTransfers();
    }

    private void OnTransfersSizeChanged(object? sender, SizeChangedEventArgs e)
    {
        if (transfersBorder.IsVisible && e.NewSize.Height >= TransfersMinimumHeight)
        {
            transfersHeight = e.NewSize.Height;
        }
    }

    private void PrepareForCloseCore()
    {
        if (disposed)
        {
            return;
        }

        disposed = true;
        GotFocus -= OnGotFocus;
        explorerBorder.SizeChanged -= OnExplorerSizeChanged;
        transfersBorder.SizeChanged -= OnTransfersSizeChanged;
        terminalHost.NativeContentAllocated -= OnNativeContentAllocated;
        terminalHost.ReleaseContent();
        DisposeModernFileTransfer();
        toolbar.DataContext = null;
    }

    /// <summary>
    /// Collapses both panels and tears down the file explorer, so the next initialize reconnects
    /// with fresh view models.
    /// </summary>
    private void ResetDisconnectedStateCore()
    {
        if (disposed)
        {
            return;
        }

        sftpVisible = false;
        ApplySftpVisibility();
        HideTransfers();
        DisposeModernFileTransfer();
    }

    /// <summary>
    /// Ignored before the file transfer is built. Height follows the remembered value with a floor,
    /// e.g. 80 becomes 100.
    /// </summary>
    private void ShowTransfersCore()
    {
        if (disposed || !fileTransferInitialized)
        {
            return;
        }

        transfersRow.MinHeight = TransfersMinimumHeight;
        transfersRow.Height = new GridLength(Math.Max(transfersHeight, TransfersMinimumHeight));
        transfersBorder.IsVisible = true;
        transfersSplitter.IsVisible = true;
    }

    /// <summary>
    /// The first toggle builds the panels and forces them visible; later toggles flip visibility
    /// only.
    /// </summary>
    private void ToggleFileTransferCore()
    {
        if (disposed)
        {
            return;
        }

        if (!fileTransferInitialized)
        {
            InitializeFileTransferCore(true);
            return;
        }

        sftpVisible = !sftpVisible;
        ApplySftpVisibility();
    }
}
