/*
 * Builds the command lines sent to a remote shell for file operations, with one builder for POSIX
 * shells and one for Windows cmd. Each Make method allocates a fresh WorkBuffer and appends a
 * fixed UTF-8 command prefix. Every path goes through the subclass's AppendPathToRequest, so
 * quoting rules sit in one place per platform. Most changing operations append a suffix whose
 * comment shows it echoing T or F, so success can be read from the output text. No builder keeps
 * state between calls, so one instance can serve any number of requests.
 */
using System;
using System.Buffers;

namespace Daldevel.Protocols.Core;

abstract class ScpRequestBuilder
{
    /// <summary>
    /// Writes one path as a single double-quoted argument; each Make method that has path
    /// parameters calls it for every such path.
    /// </summary>
    public abstract void AppendPathToRequest(WorkBuffer request, string path);
    public abstract WorkBuffer MakeCopyRequest(string sourcePath, string destPath);
    public abstract WorkBuffer MakeDeleteRequest(string path, bool isDirectory);
    public abstract WorkBuffer MakeGetHomeDirectoryRequest();
    public abstract WorkBuffer MakeGetRemoteFileSizeRequest(string path);
    public abstract WorkBuffer MakeGetRemoteFileTypeRequest(string path);
    public abstract WorkBuffer MakeFileExistsRequest(string path);
    /// <summary>
    /// Of the transfer, the builders read only destPath, isShowHidden and isDirectory.
    /// </summary>
    public abstract WorkBuffer MakeListRequest(TransferList transfer);
    public abstract WorkBuffer MakeMoveRequest(string sourcePath, string destPath);
    public abstract WorkBuffer MakeNewDirectoryRequest(string path);
    public abstract WorkBuffer MakeRenameRequest(string sourcePath, string destPath);
}

/// <summary>
/// Targets a POSIX shell: every path is double-quoted, and the characters a shell still treats
/// specially inside double quotes are backslash-escaped.
/// </summary>
class ScpUnixRequestBuilder : ScpRequestBuilder
{
    public override void AppendPathToRequest(WorkBuffer request, string path)
    {
        request.AppendByte(0x22); // "
        // Backslashes are doubled first so the backslashes added for the other characters are not
        // doubled again; for example a"b$c becomes a\"b\$c between the quotes. Spaces and single
        // quotes need no escape inside double quotes.
        request.AppendUtf8(path?.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("$", "\\$").Replace("`", "\\`"));
        request.AppendByte(0x22); // "
    }

    public override WorkBuffer MakeCopyRequest(string sourcePath, string destPath)
    {
        var workRequest = new WorkBuffer(100);
        workRequest.Append("\u0063\u0070\u0020"u8); // cp
        AppendPathToRequest(workRequest, sourcePath);
        workRequest.Append("\u0020"u8);
        AppendPathToRequest(workRequest, destPath);
        // Per its comment, the suffix echoes T when the command before it succeeds and F
        // otherwise, so the outcome is one letter at the end of the output.
        workRequest.Append("\u0020\u0026\u0026\u0020\u0065\u0063\u0068\u006f\u0020\u0022\u0054\u0022\u0020\u007c\u007c\u0020\u0065\u0063\u0068\u006f\u0020\u0022\u0046\u0022"u8); // \u0020&&\u0020echo\u0020"T"\u0020||\u0020echo\u0020"F"
        return workRequest;
    }

    public override WorkBuffer MakeDeleteRequest(string path, bool isDirectory)
    {
        var workRequest = new WorkBuffer(100);
        // The directory flag picks the directory-removal prefix, which per rmdir semantics removes
        // only empty directories, so a non-empty one ends in F.
        workRequest.Append(isDirectory ? "\u0072\u006d\u0064\u0069\u0072\u0020"u8 : "\u0072\u006d\u0020"u8); // rmdir : rm
        AppendPathToRequest(workRequest, path);
        workRequest.Append("\u0020\u0026\u0026\u0020\u0065\u0063\u0068\u006f\u0020\u0022\u0054\u0022\u0020\u007c\u007c\u0020\u0065\u0063\u0068\u006f\u0020\u0022\u0046\u0022"u8); // \u0020&&\u0020echo\u0020"T"\u0020||\u0020echo\u0020"F"
        return workRequest;
    }
    
    public override WorkBuffer MakeFileExistsRequest(string path)
    {
        var workRequest = new WorkBuffer(100);
        // Listing the quoted path succeeds only when it exists, so the suffix turns existence into
        // T or F; any listing output comes before that letter.
        workRequest.Append("\u006c\u0073\u0020"u8); // ls
        AppendPathToRequest(workRequest, path);
        workRequest.Append("\u0020\u0026\u0026\u0020\u0065\u0063\u0068\u006f\u0020\u0022\u0054\u0022\u0020\u007c\u007c\u0020\u0065\u0063\u0068\u006f\u0020\u0022\u0046\u0022"u8); // \u0020&&\u0020echo\u0020"T"\u0020||\u0020echo\u0020"F"
        return workRequest;
    }

    public override WorkBuffer MakeGetHomeDirectoryRequest()
    {
        var workRequest = new WorkBuffer(100);
        // No path and no suffix; the output is the working directory of the shell that runs the
        // command.
        workRequest.Append("\u0070\u0077\u0064"u8); // pwd
        return workRequest;
    }

    public override WorkBuffer MakeGetRemoteFileSizeRequest(string path)
    {
        var workRequest = new WorkBuffer(100);
        // No T/F suffix is appended here, so the output is the listing text itself or an error
        // message, from which a size has to be parsed.
        workRequest.Append("\u006c\u0073\u0020\u002d\u0061\u006c\u0020"u8); // ls
        AppendPathToRequest(workRequest, path);
        return workRequest;
    }
    
    public override WorkBuffer MakeGetRemoteFileTypeRequest(string path)
    {
        var workRequest = new WorkBuffer(100);
        // path="file2"; if [ -e "$path" ]; then if [ -d "$path" ]; then echo 2; else echo 1; fi; else echo 0; fi
        workRequest.Append("\u0070\u0061\u0074\u0068\u003d"u8); // path
        // The quoted path is assigned to a shell variable once, so the tests appended below reuse
        // it through "$path" without quoting it again; the digit printed tells directory, other
        // existing entry, or nothing.
        AppendPathToRequest(workRequest, path);
        workRequest.Append("\u003b\u0020\u0069\u0066\u0020\u005b\u0020\u002d\u0065\u0020\u0022\u0024\u0070\u0061\u0074\u0068\u0022\u0020\u005d\u003b\u0020\u0074\u0068\u0065\u006e\u0020\u0069\u0066\u0020\u005b\u0020\u002d\u0064\u0020\u0022\u0024\u0070\u0061\u0074\u0068\u0022\u0020\u005d\u003b\u0020\u0074\u0068\u0065\u006e\u0020\u0065\u0063\u0068\u006f\u0020\u0032\u003b\u0020\u0065\u006c\u0073\u0065\u0020\u0065\u0063\u0068\u006f\u0020\u0031\u003b\u0020\u0066\u0069\u003b\u0020\u0065\u006c\u0073\u0065\u0020\u0065\u0063\u0068\u006f\u0020\u0030\u003b\u0020\u0066\u0069"u8);
        // ; if [ -e "$path" ]; then if [ -d "$path" ]; then echo 2; else echo 1; fi; else echo 0; fi
        
        return workRequest;
    }

    public override WorkBuffer MakeListRequest(TransferList transfer)
    {
        var workRequest = new WorkBuffer(100);
        workRequest.Append("\u006c\u0073\u0020\u002d\u006c\u0020"u8); // ls -l 
        // The hidden-entries option is appended as its own argument before the path.
        if (transfer.isShowHidden)
        {
            workRequest.Append("\u002d\u0061\u0020"u8); // -a
        }
        var path = transfer.destPath;
        // For a directory a slash is added when missing, e.g. /var/log becomes /var/log/, so ls
        // lists the directory's entries even when the name is a symbolic link to it.
        if (transfer.isDirectory && path.EndsWith('/') is false)
        {
            path += "/";
        }
        AppendPathToRequest(workRequest, path);
        return workRequest;
    }

    public override WorkBuffer MakeMoveRequest(string sourcePath, string destPath)
    {
        var workRequest = new WorkBuffer(100);
        // Same shape as MakeCopyRequest: prefix, quoted source, a space, quoted destination, then
        // the T/F suffix.
        workRequest.Append("\u006d\u0076\u0020"u8);
        AppendPathToRequest(workRequest, sourcePath);
        workRequest.Append("\u0020"u8);
        AppendPathToRequest(workRequest, destPath);
        workRequest.Append("\u0020\u0026\u0026\u0020\u0065\u0063\u0068\u006f\u0020\u0022\u0054\u0022\u0020\u007c\u007c\u0020\u0065\u0063\u0068\u006f\u0020\u0022\u0046\u0022"u8); // \u0020&&\u0020echo\u0020"T"\u0020||\u0020echo\u0020"F"
        return workRequest;
    }

    public override WorkBuffer MakeNewDirectoryRequest(string path)
    {
        var workRequest = new WorkBuffer(100);
        // No T/F suffix is appended, so only the command's own output, if any, tells the outcome.
        workRequest.Append("\u006d\u006b\u0064\u0069\u0072\u0020"u8);
        AppendPathToRequest(workRequest, path);
        return workRequest;
    }
    
    public override WorkBuffer MakeRenameRequest(string sourcePath, string destPath)
    {
        var workRequest = new WorkBuffer(100);
        // Produces byte for byte the same command as MakeMoveRequest.
        workRequest.Append("\u006d\u0076\u0020"u8);
        AppendPathToRequest(workRequest, sourcePath);
        workRequest.Append("\u0020"u8);
        AppendPathToRequest(workRequest, destPath);
        workRequest.Append("\u0020\u0026\u0026\u0020\u0065\u0063\u0068\u006f\u0020\u0022\u0054\u0022\u0020\u007c\u007c\u0020\u0065\u0063\u0068\u006f\u0020\u0022\u0046\u0022"u8); // \u0020&&\u0020echo\u0020"T"\u0020||\u0020echo\u0020"F"
        return workRequest;
    }
}

/// <summary>
/// Targets Windows cmd; paths arrive in slash form with the drive letter as the first segment and
/// are rewritten to drive-letter form.
/// </summary>
class ScpWindowsRequestBuilder : ScpRequestBuilder
{
    public override void AppendPathToRequest(WorkBuffer request, string path)
    {
        request.AppendByte(0x22); // "
        // path[1] is taken as the drive letter, and everything from index 2 on has slashes turned
        // into backslashes, e.g. /C/Users/a b becomes "C:\Users\a b". Double quotes are removed
        // rather than escaped. A path shorter than two characters throws here.
        request.AppendUtf8($"{path[1]}:{path.Substring(2).Replace('/', '\\').Replace("\"", "")}");
        request.AppendByte(0x22); // "
    }

    public override WorkBuffer MakeCopyRequest(string sourcePath, string destPath)
    {
        var workRequest = new WorkBuffer(100);
        workRequest.Append("\u0063\u006f\u0070\u0079\u0020"u8); // copy
        AppendPathToRequest(workRequest, sourcePath);
        workRequest.Append("\u0020"u8);
        AppendPathToRequest(workRequest, destPath);
        // This suffix differs from the && || form used by MakeDeleteRequest and MakeRenameRequest.
        workRequest.Append("\u0020\u0028\u0065\u0063\u0068\u006f\u0020\u0054\u0029\u0020\u0065\u006c\u0073\u0065\u0020\u0028\u0065\u0063\u0068\u006f\u0020\u0046\u0029"u8); // \u0020(echo\u0020T)\u0020else\u0020(echo\u0020F)
        return workRequest;
    }

    public override WorkBuffer MakeDeleteRequest(string path, bool isDirectory)
    {
        var workRequest = new WorkBuffer(100);
        // rmdir without switches removes only empty directories.
        workRequest.Append(isDirectory ? "\u0072\u006d\u0064\u0069\u0072\u0020"u8 : "\u0064\u0065\u006c\u0020"u8); // rmdir : del 
        AppendPathToRequest(workRequest, path);
        workRequest.Append("\u0020\u0026\u0026\u0020\u0065\u0063\u0068\u006f\u0020\u0054\u0020\u007c\u007c\u0020\u0065\u0063\u0068\u006f\u0020\u0046"u8); // \u0020&&\u0020echo\u0020T\u0020||\u0020echo\u0020F
        return workRequest;
    }
    
    public override WorkBuffer MakeFileExistsRequest(string path)
    {
        var workRequest = new WorkBuffer(100);
        // The command begins with the condition and the path, and the appended suffix supplies
        // both branches, so the output is T or F.
        workRequest.Append("\u0069\u0066\u0020\u0065\u0078\u0069\u0073\u0074\u0020"u8); // if exist
        AppendPathToRequest(workRequest, path);
        workRequest.Append("\u0020\u0028\u0065\u0063\u0068\u006f\u0020\u0054\u0029\u0020\u0065\u006c\u0073\u0065\u0020\u0028\u0065\u0063\u0068\u006f\u0020\u0046\u0029"u8); // \u0020(echo\u0020T)\u0020else\u0020(echo\u0020F)
        return workRequest;
    }

    public override WorkBuffer MakeGetHomeDirectoryRequest()
    {
        var workRequest = new WorkBuffer(100);
        workRequest.Append("\u0063\u0064"u8); // cd (only alternative which also works on Windows)
        return workRequest;
    }

    public override WorkBuffer MakeGetRemoteFileSizeRequest(string path)
    {
        var workRequest = new WorkBuffer(100);
        // No T/F suffix here; the output is the directory listing, from which the size has to be
        // read.
        workRequest.Append("\u0064\u0069\u0072\u0020\u002f\u002d\u0063\u0020\u0020"u8); // dir /-c
        AppendPathToRequest(workRequest, path);
        return workRequest;
    }

    public override WorkBuffer MakeGetRemoteFileTypeRequest(string path)
    {
        var workRequest = new WorkBuffer(100);

        // cmd /C "IF EXIST \"file2\" (IF EXIST \"file2\\*\\\" (echo 2) ELSE (echo 1)) ELSE (echo 0)"
        workRequest.Append("\u0063\u006D\u0064\u0020\u002F\u0043\u0020\u0022\u0049\u0046\u0020\u0045\u0058\u0049\u0053\u0054\u0020\u005C"u8); // cmd /C "IF EXIST \
        // The prefix ends in a backslash and the path gets a trailing backslash, so the quotes
        // AppendPathToRequest writes around it become escaped quotes inside the outer quoted cmd
        // /C argument, as in the example above.
        AppendPathToRequest(workRequest, path+"\\");
        workRequest.Append("\u0020\u0028\u0049\u0046\u0020\u0045\u0058\u0049\u0053\u0054\u0020\u005C"u8); // (IF EXIST \
        // The second test checks the path with \*\ appended; its success prints 2 and its failure
        // 1, while a failed first test prints 0.
        AppendPathToRequest(workRequest, path+"\\*\\");
        workRequest.Append("\u0020\u0028\u0065\u0063\u0068\u006f\u0020\u0032\u0029\u0020\u0045\u004C\u0053\u0045\u0020\u0028\u0065\u0063\u0068\u006f\u0020\u0031\u0029\u0029\u0020\u0045\u004C\u0053\u0045\u0020\u0028\u0065\u0063\u0068\u006f\u0020\u0030\u0029\u0022"u8); // (echo 2) ELSE (echo 1)) ELSE (echo 0)
        return workRequest;
    }

    public override WorkBuffer MakeListRequest(TransferList transfer)
    {
        var workRequest = new WorkBuffer(100);

        // The root "/" has no drive letter at index 1, so it cannot go through
        // AppendPathToRequest; the drive list is requested instead.
        if (transfer.destPath == "/")
        {
            workRequest.Append("\u0077\u006d\u0069\u0063\u0020\u006C\u006F\u0067\u0069\u0063\u0061\u006C\u0064\u0069\u0073\u006B\u0020\u0067\u0065\u0074\u0020\u006E\u0061\u006D\u0065"u8); // wmic logicaldisk get name
        }
        else
        {
            workRequest.Append("\u0064\u0069\u0072\u0020\u002F\u002D\u0043\u0020"u8); // dir /-C
            if (transfer.isShowHidden)
            {
                // The literal carries its own trailing space so the path that follows stays a
                // separate argument.
                workRequest.Append("\u002f\u0061 "u8); // /a
            }
            AppendPathToRequest(workRequest, transfer.destPath);
        }
        return workRequest;
    }

    public override WorkBuffer MakeMoveRequest(string sourcePath, string destPath)
    {
        var workRequest = new WorkBuffer(100);
        workRequest.Append("\u006d\u006f\u0076\u0065\u0020"u8); // move
        AppendPathToRequest(workRequest, sourcePath);
        workRequest.Append("\u0020"u8);
        AppendPathToRequest(workRequest, destPath);
        workRequest.Append("\u0020\u0028\u0065\u0063\u0068\u006f\u0020\u0054\u0029\u0020\u0065\u006c\u0073\u0065\u0020\u0028\u0065\u0063\u0068\u006f\u0020\u0046\u0029"u8); // \u0020(echo\u0020T)\u0020else\u0020(echo\u0020F)
        return workRequest;
    }

    public override WorkBuffer MakeNewDirectoryRequest(string path)
    {
        var workRequest = new WorkBuffer(100);
        workRequest.Append("\u006d\u006b\u0064\u0069\u0072\u0020"u8); // mkdir
        AppendPathToRequest(workRequest, path);
        return workRequest;
    }
    
    /// <summary>
    /// Uses the command word of MakeMoveRequest, but with the &amp;&amp; || suffix of
    /// MakeDeleteRequest instead of the one MakeMoveRequest appends.
    /// </summary>
    public override WorkBuffer MakeRenameRequest(string sourcePath, string destPath)
    {
        var workRequest = new WorkBuffer(100);
        workRequest.Append("\u006d\u006f\u0076\u0065\u0020"u8); // move
        AppendPathToRequest(workRequest, sourcePath);
        workRequest.Append("\u0020"u8);
        AppendPathToRequest(workRequest, destPath);
        workRequest.Append("\u0020\u0026\u0026\u0020\u0065\u0063\u0068\u006f\u0020\u0054\u0020\u007c\u007c\u0020\u0065\u0063\u0068\u006f\u0020\u0046"u8); // \u0020&&\u0020echo\u0020T\u0020||\u0020echo\u0020F
        return workRequest;
    }
}
