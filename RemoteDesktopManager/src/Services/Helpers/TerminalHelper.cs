/*
 * Finds commands and graphical terminal emulators on a Linux desktop and builds ProcessStartInfo
 * or Process objects that run a command inside one. Lookups go through RunCommand, which runs
 * 'command -v' or 'which' through GLib in DefaultShell, a shell name read once from a native
 * library. CreateExternalStartInfo, CreateExternalProcess and ToExternalStartInfo pick an emulator
 * (the argument, then the configured option, then the first installed entry of the emulators
 * list). They pass it to MakeExternalCommandString, which wraps the command in bash -c and formats
 * the arguments that emulator expects.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

namespace Services.Helpers;

public static class TerminalHelper
{
    /// <summary>
    /// GetCommandPath returns an empty string for an empty name and null for a rejected or missing
    /// one; both count as absent here.
    /// </summary>
    public static bool CommandExist(string commandName)
    {
        return !string.IsNullOrEmpty(GetCommandPath(commandName));
    }

    /// <summary>
    /// Returns null when no emulator is found; in that case MakeExternalCommandString has already
    /// shown an error.
    /// </summary>
    public static ProcessStartInfo CreateExternalStartInfo(string executable, string arguments = null, string emulator = null, bool keepOpen = false)
    {
        emulator = emulator ?? GetDefaultTerminalEmulator();
        // Passed by ref because MakeExternalCommandString reduces the emulator to a file name or a
        // resolved link target, and the start info must launch that value.
        var externalCommand = MakeExternalCommandString(ref emulator, executable, arguments, keepOpen);

        if (!string.IsNullOrEmpty(externalCommand))
        {
            return new ProcessStartInfo(emulator, externalCommand);
        }
        return null;
    }

    public static string[] GetAvailableTerminalEmulators()
    {
        // The first entry comes from $TERMINAL and may be null; GetCommandPath then returns empty,
        // so it is filtered out.
        return emulators.Where(emulator => !string.IsNullOrEmpty(GetCommandPath(emulator))).ToArray();
    }

    /// <summary>
    /// Searches PATH directly instead of spawning a shell: it returns every match in PATH order,
    /// null for an empty name, and an empty array when PATH is unset.
    /// </summary>
    public static string[] GetCommandPaths(string commandName)
    {
        if (string.IsNullOrEmpty(commandName))
        {
            return null;
        }
        var paths = new List<string>();
        var values = Environment.GetEnvironmentVariable("PATH");
        foreach (var path in values?.Split(Path.PathSeparator) ?? Array.Empty<string>())
        {
            var fullPath = Path.Combine(path, commandName);
            if (File.Exists(fullPath))
            {
                paths.Add(fullPath);
            }
        }
        return paths.ToArray();
    }

    public static string GetCommandPath(string commandName)
    {
        if (string.IsNullOrEmpty(commandName))
        {
            return string.Empty;
        }

        // Only letters, digits and . _ + / - pass, so the name cannot close the single quotes in
        // the shell command built below.
        if (!IsSafeCommandName(commandName))
        {
            return null;
        }

        // GLib splits this line with shell quoting, so the quotes keep "command -v name" as the
        // single argument after -c.
        if (!RunCommand(DefaultShell, new string[] { "-c", $"'command -v {commandName}'" }, out var stdout, out _))
        {
            return null;
        }

        // The true result only means the process was spawned; the exit status is discarded, and an
        // unknown command shows up as empty output.
        var result = stdout.TrimEnd();
        if (string.IsNullOrEmpty(result))
        {
            return null;
        }

        return result;
    }

    public static string GetCommandPathFromWhich(string commandName)
    {
        if (string.IsNullOrEmpty(commandName))
        {
            return string.Empty;
        }

        if (!IsSafeCommandName(commandName))
        {
            return null;
        }

        if (!RunCommand(DefaultShell, new string[] { "-c", $"'which {commandName}'" }, out var stdout, out _))
        {
            return null;
        }

        var result = stdout.TrimEnd();
        if (string.IsNullOrEmpty(result))
        {
            return null;
        }

        return result;
    }

    public static string GetDefaultTerminalEmulator()
    {
        // A configured emulator wins even if it is not installed; the list is probed only when the
        // option is null.
        return OptionManager.Options.DefaultTerminalEmulator ?? GetFirstTerminalEmulator();
    }

    public static string GetFirstTerminalEmulator()
    {
        // Probes the emulators array in order, spawning a shell lookup for each entry until one
        // exists.
        return emulators.FirstOrDefault(CommandExist);
    }

    public static Process CreateExternalProcess(string command = null, string arguments = null, string emulator = null, bool keepOpen = false)
    {
        // With no command, the terminal opens DefaultShell itself.
        var startInfo = CreateExternalStartInfo(command ?? DefaultShell, arguments, emulator, keepOpen);
        if (startInfo == null)
        {
            return null;
        }

        // EnableRaisingEvents lets callers handle Exited; the process is returned unstarted.
        return new Process { StartInfo = startInfo, EnableRaisingEvents = true };
    }

    public static bool RunCommand(string command, string[] args, out string stdout, out string sterr)
    {
        return GLib.Process.SpawnCommandLineSync($"{command} {string.Join(" ", args)}", out stdout, out sterr, out var _);
    }

    public static void ToExternalStartInfo(this ProcessStartInfo startInfo, string emulator = null, bool keepOpen = false)
    {
        emulator = emulator ?? GetDefaultTerminalEmulator();
        // Joins the existing program and arguments into one command line, then replaces both
        // fields so the emulator runs it.
        var command = $"{startInfo.FileName} {startInfo.Arguments}";

        var externalCommand = MakeExternalCommandString(ref emulator, command);
        startInfo.FileName = emulator;
        startInfo.Arguments = externalCommand;
    }

    private static bool IsSafeCommandName(string commandName)
    {
        // Example: "gnome-terminal" matches, while "a b" or "x;rm" fails because of the space or
        // semicolon.
        return Regex.IsMatch(commandName, @"^[A-Za-z0-9._+/\-]+$");
    }

    private static string MakeExternalCommandString(ref string emulator, string command, string arguments = null, bool keepOpen = false)
    {
        if (string.IsNullOrEmpty(emulator))
        {
            UIManager.ShowErrorMessage(string.Format(MsgResources.UnableToFindTheXApplicationMakeSureItSInstalled, OptionManager.Options.DefaultTerminalEmulator));
            return null;
        }

        // Strips any directory, e.g. "/usr/bin/kitty" becomes "kitty", so the name comparisons
        // below match.
        emulator = Path.GetFileName(emulator);

        if (!string.IsNullOrEmpty(arguments))
        {
            command += $" {arguments}";
        }
        if (keepOpen)
        {
            // Waits for one key press before the shell exits, so the window stays open to show the
            // output.
            command += $" ; echo {MsgResources.PressAnyKeyToContinue} ; read -n 1";
        }

        if (emulator == "x-terminal-emulator")
        {
            // x-terminal-emulator is an alternatives link; following it to the final target picks
            // the real terminal's argument style.
            var commandPath = GetCommandPath(emulator);
            var linkTarget = string.IsNullOrEmpty(commandPath) ? null : File.ResolveLinkTarget(commandPath, true)?.FullName;
            emulator = linkTarget ?? emulator;
            // The gnome-terminal wrapper is mapped back to gnome-terminal so it gets the default
            // -e form.
            if (Path.GetFileName(emulator) == "gnome-terminal.wrapper")
            {
                emulator = "gnome-terminal";
            }
        }
        // Each ' becomes '\'' (close the quote, add an escaped quote, reopen), e.g. echo it's
        // turns into bash -c 'echo it'\''s'.
        command = "bash -c '" + command.Replace("'", "'\\''") + "'";
        var result = string.Empty;

        switch (Path.GetFileName(emulator))
        {
            // tilda takes the whole command as one double-quoted string after -c.
            case "tilda":
                result = "-c \"" + EscapeForDoubleQuotes(command) + "\"";
                break;
            case "kitty":
            case "Eterm":
            case "urxvt":
            case "alacritty":
            case "st":
            case "rxvt":
            case "wezterm":
                // These terminals get -e followed by the command with no added double quotes.
                result = "-e " + command;
                break;
            default:
                // Other terminals get -e with the whole command as one escaped, double-quoted
                // argument.
                result = "-e \"" + EscapeForDoubleQuotes(command) + "\"";
                break;
        }
        return result;
    }

    /// <summary>
    /// Escapes a string so it can sit inside double quotes: backslashes before a quote are doubled
    /// and one more is added, and backslashes elsewhere are kept.
    /// </summary>
    private static string EscapeForDoubleQuotes(string value)
    {
        var builder = new StringBuilder();
        var backslashes = 0;
        foreach (var c in value)
        {
            // Backslashes are counted rather than copied, because their output depends on the
            // character that follows.
            if (c == '\\')
            {
                backslashes++;
                continue;
            }
            // Example: in a\"b the quote follows one backslash, so 1*2+1 = 3 backslashes are
            // written, giving a\\\"b.
            builder.Append('\\', c == '"' ? backslashes * 2 + 1 : backslashes);
            backslashes = 0;
            builder.Append(c);
        }
        // Trailing backslashes are doubled so they do not escape the closing double quote added by
        // the caller.
        builder.Append('\\', backslashes * 2);
        return builder.ToString();
    }

    // Terminal emulator is a wrapper tool that starts a shell or other program
    // in a graphical window with virtual terminal emulation.
    private static readonly string[] emulators =
    {
        Environment.GetEnvironmentVariable("TERMINAL"),
        "x-terminal-emulator", // Debian, Ubuntu, Linux Mint
        "mate-terminal",
        "gnome-terminal",
        "terminator",
        "xfce4-terminal",
        "urxvt", // or "rxvt-unicode"
        "rxvt",
        "termit",
        "Eterm",
        "aterm",
        "uxterm",
        "xterm",
        "roxterm",
        "termite",
        "lxterminal",
        "terminology",
        "st",
        "qterminal",
        "lilyterm", // Manjaro Linux
        "tilix",
        "terminix",
        "konsole",
        "kitty",
        "guake",
        "tilda",
        "alacritty",
        "wezterm",
    };

    [DllImport(Lib, EntryPoint = "get_default_shell")]
    private static extern string get_default_shell();

    private const string Lib = "libEmbeddedTerminal.so";
    /// <summary>
    /// Set once when the class is first initialized, by calling into the native library.
    /// </summary>
    public static string DefaultShell { get; } = get_default_shell();
}
