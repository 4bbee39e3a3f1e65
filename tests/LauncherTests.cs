/*
 * Runs the launcher's private Main by reflection against stand-in files written to the bin folder
 * beside the test assembly, with their own table put into Files.List for the time of each test.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

/// <summary>
/// Each test rebuilds a bin folder under the test base directory with three files, writes their
/// names and SHA-256 hashes into the launcher's Files.List table, then calls the launcher's
/// non-public static Main by reflection and checks its return code. xUnit makes a new instance per
/// test, so the constructor sets up the folder and table each time and Dispose puts the table back.
/// </summary>
public class LauncherTests : IDisposable
{
    private static readonly Type LauncherType = Type.GetType("Launcher, Launcher");
    private static readonly FieldInfo ListField = Type.GetType("Files, Launcher").GetField("List");
    private readonly object original = ListField.GetValue(null);
    private readonly string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "bin");
    private readonly string marker = Path.Combine(Path.GetTempPath(), "launcher-marker.txt");

    public LauncherTests()
    {
        if (Directory.Exists(dir))
            Directory.Delete(dir, true);
        Directory.CreateDirectory(dir);
        // Removing the marker keeps the start test from reading a file left by an earlier run.
        File.Delete(marker);
        string[] names = { "data.zip", "otclient_dx.exe", "otclient_gl.exe" };
        string[,] list = new string[names.Length, 2];
        using (SHA256 sha = SHA256.Create())
        {
            for (int i = 0; i < names.Length; i++)
            {
                // Each exe is a shell script that writes its own name and working directory to the
                // marker file.
                string text = names[i] == "data.zip" ? "data"
                    : "#!/bin/sh\necho \"$(basename \"$0\") $PWD\" > " + marker + "\n";
                File.WriteAllText(Path.Combine(dir, names[i]), text);
                list[i, 0] = names[i];
                // Hex of the UTF-8 bytes with dashes removed and lowercased, e.g. "AB-CD" becomes
                // "abcd".
                list[i, 1] = BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "").ToLowerInvariant();
            }
        }
        ListField.SetValue(null, list);
    }

    public void Dispose()
    {
        ListField.SetValue(null, original);
    }

    private static int Run(params string[] args)
    {
        // The args array is wrapped in an object array so Invoke passes it as Main's single
        // parameter.
        return (int)LauncherType.GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static)
            .Invoke(null, new object[] { args });
    }

    [Fact]
    public void VerifyAcceptsGoodFolderAndRejectsEachFault()
    {
        File.WriteAllText(Path.Combine(dir, "client.log"), "log");
        Assert.Equal(0, Run("/verify"));

        File.WriteAllText(Path.Combine(dir, "extra.dll"), "x");
        Assert.Equal(1, Run("/verify"));
        File.Delete(Path.Combine(dir, "extra.dll"));

        Directory.CreateDirectory(Path.Combine(dir, "sub"));
        Assert.Equal(1, Run("/verify"));
        Directory.Delete(Path.Combine(dir, "sub"));

        File.Move(Path.Combine(dir, "data.zip"), Path.Combine(dir, "data.log"));
        Assert.Equal(1, Run("/verify"));
        File.Move(Path.Combine(dir, "data.log"), Path.Combine(dir, "data.zip"));

        // Same name, new content, so only the hash differs.
        File.WriteAllText(Path.Combine(dir, "data.zip"), "changed");
        Assert.Equal(1, Run("/verify"));
    }

    [Theory]
    [InlineData("/gl", "otclient_gl.exe")]
    [InlineData("", "otclient_dx.exe")]
    public void StartsTheChosenClientInBin(string arg, string exe)
    {
        // The scripts need the execute bit before Main can start them.
        Process.Start("chmod", "+x " + Path.Combine(dir, "otclient_dx.exe") + " " + Path.Combine(dir, "otclient_gl.exe")).WaitForExit();
        Assert.Equal(0, Run(arg));
        // Waits at most 100 × 100 ms = 10 s, and the next sleep lets the script finish writing.
        for (int i = 0; i < 100 && !File.Exists(marker); i++)
            Thread.Sleep(100);
        Thread.Sleep(100);
        // The script's PWD shows the client was started with bin as its working directory.
        Assert.Equal(exe + " " + dir, File.ReadAllText(marker).Trim());
    }

    [Fact]
    public void BrokenInstallShowsWarningAndReturnsOne()
    {
        File.Delete(Path.Combine(dir, "data.zip"));
        string caption = null;
        // Main blocks on a dialog, so this thread polls for open forms, keeps the caption and
        // closes each form through BeginInvoke on its own thread.
        Thread closer = new Thread(() =>
        {
            for (int i = 0; i < 100 && caption == null; i++)
            {
                Thread.Sleep(100);
                foreach (Form form in Application.OpenForms)
                {
                    caption = form.Text;
                    form.BeginInvoke(new Action(form.Close));
                }
            }
        });
        closer.Start();
        Assert.Equal(1, Run());
        closer.Join();
        Assert.Equal("Quaranix", caption);
    }
}
