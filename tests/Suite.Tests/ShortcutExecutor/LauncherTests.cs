/*
 * Runs the ZQS_ShortcutExecutor launcher under dotnet with a PATH whose first entry holds a shell
 * script named ZQS.exe. The script writes each argument it receives on its own line in the file
 * named by ZQS_RECORD. Each test compares that record with the arguments it gave the launcher.
 */
using System.Diagnostics;
using Xunit;

namespace Suite.Tests.ShortcutExecutor;

// The launcher starts "ZQS.exe" from PATH; a recording script of that name stands first on PATH.
public class LauncherTests
{
    private static string[] RunLauncher(params string[] args)
    {
        string dir = Directory.CreateTempSubdirectory("zqs").FullName;
        string record = Path.Combine(dir, "args.txt");
        string standIn = Path.Combine(dir, "ZQS.exe");
        // One printf per argument keeps an argument that contains spaces on a single line. The
        // final touch creates the record even when there are no arguments, which the
        // empty-argument test relies on.
        File.WriteAllText(standIn, "#!/bin/sh\nfor a in \"$@\"; do printf '%s\\n' \"$a\" >> \"$ZQS_RECORD\"; done\ntouch \"$ZQS_RECORD\"\n");
        File.SetUnixFileMode(standIn, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);

        var psi = new ProcessStartInfo("dotnet") { UseShellExecute = false };
        psi.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "ZQS_ShortcutExecutor.dll"));
        foreach (string arg in args) psi.ArgumentList.Add(arg);
        psi.Environment["PATH"] = dir + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH");
        psi.Environment["ZQS_RECORD"] = record;
        // The launcher itself must exit with code 0 before its record is read.
        using (Process launcher = Process.Start(psi)!) { launcher.WaitForExit(); Assert.Equal(0, launcher.ExitCode); }

        // The launcher does not wait for the started program: wait for its record.
        for (int i = 0; i < 100 && !File.Exists(record); i++) Thread.Sleep(100);
        // The record exists after the first argument is written, so this pause lets the remaining
        // lines arrive.
        Thread.Sleep(200);
        return File.ReadAllLines(record);
    }

    [Fact]
    public void PassesEachArgumentAsGivenIncludingOneWithASpace()
    {
        Assert.Equal(new[] { "--open", "C:\\My Projects\\a.zqs", "-x" }, RunLauncher("--open", "C:\\My Projects\\a.zqs", "-x"));
    }

    [Fact]
    public void StartsTheSuiteWithNoArgumentWhenGivenNone()
    {
        Assert.Empty(RunLauncher());
    }
}
