/*
 * Checks the bin folder beside the launcher against the table in Files, then starts one of two
 * client executables from that folder. Main calls CheckFiles first. Any exception from the check
 * or from starting the process gives exit code 1, plus a warning box unless /verify was passed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Windows.Forms;

internal static class Launcher
{
    private static void CheckFiles(string dir)
    {
        using (SHA256 sha = SHA256.Create())
        {
            foreach (string path in Directory.GetFiles(dir))
            {
                string name = Path.GetFileName(path);
                // Log files are skipped here, so any number of them may sit in the folder; every
                // other file's name must match a table entry, ignoring case.
                if (!Path.GetExtension(path).Equals(".log", StringComparison.OrdinalIgnoreCase))
                {
                    bool found = false;
                    for (int i = 0; i < Files.List.GetLength(0); i++)
                        if (name.Equals(Files.List[i, 0], StringComparison.OrdinalIgnoreCase))
                            found = true;
                    if (!found)
                        throw new InvalidDataException(name);
                }
            }
            // This runs after the name loop, so an unknown file is reported before an extra
            // subfolder.
            if (Directory.GetDirectories(dir).Length != 0)
                throw new InvalidDataException("Dodatkowy katalog w bin");
            for (int i = 0; i < Files.List.GetLength(0); i++)
            {
                // File.OpenRead throws if a listed file is missing, and Main handles that the same
                // way as a hash mismatch.
                using (FileStream fs = File.OpenRead(Path.Combine(dir, Files.List[i, 0])))
                {
                    // The digest as hex with the dashes removed is 64 characters, matching the
                    // form stored in the table.
                    string hash = BitConverter.ToString(sha.ComputeHash(fs)).Replace("-", "");
                    if (!String.Equals(hash, Files.List[i, 1], StringComparison.OrdinalIgnoreCase))
                        throw new InvalidDataException(Files.List[i, 0]);
                }
            }
        }
    }

    [STAThread]
    private static int Main(string[] args)
    {
        // This is read before the try so the catch can decide whether to show the dialog.
        bool verify = Array.IndexOf(args, "/verify") >= 0;
        try
        {
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "bin");
            CheckFiles(dir);
            if (verify)
                return 0;
            // Holding Shift at start selects the GL build, the same as passing /gl.
            bool gl = Array.IndexOf(args, "/gl") >= 0 || (Control.ModifierKeys & Keys.Shift) != 0;
            string exe = Path.Combine(dir, gl ? "otclient_gl.exe" : "otclient_dx.exe");
            ProcessStartInfo startInfo = new ProcessStartInfo(exe);
            // The client starts with bin as its current directory.
            startInfo.WorkingDirectory = dir;
            startInfo.UseShellExecute = false;
            Process.Start(startInfo);
            // The launcher exits as soon as the process is started and does not wait for the
            // client.
            return 0;
        }
        catch (Exception ex)
        {
            if (!verify)
                MessageBox.Show(
                    "Nie udało się uruchomić gry. Rozpakuj oryginalną paczkę do pustego folderu." + "\n\n" +
                    ex.Message,
                    "Quaranix", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return 1;
        }
    }
}
