/*
 * Starts the program under `script` with a fixed 100x30 terminal and a private HOME, and copies
 * its output on a background task into a shared buffer. Expect and Answer move a cursor through
 * that buffer so each wait matches only output after the previous match, which makes the order of
 * calls significant. Dispose kills the process tree if it still runs and deletes the temporary
 * home.
 */
using System.Diagnostics;
using System.Text;

namespace Security.Tests;

// Runs the built program in a pseudo-terminal (util-linux `script`), since it reads single key presses,
// with HOME set to a fresh folder whose Documents folder receives the data file.
sealed class Terminal : IDisposable
{
    /// <summary>
    /// Shared limit for Expect and for Exited.
    /// </summary>
    static readonly TimeSpan Timeout = TimeSpan.FromSeconds(60);

    readonly string home = Directory.CreateTempSubdirectory("security-").FullName;
    readonly StringBuilder screen = new();
    readonly Process process;
    /// <summary>
    /// Index in screen up to which Expect has consumed output; it is only read or moved under the
    /// lock.
    /// </summary>
    int seen;

    public Terminal(string[]? data = null)
    {
        Directory.CreateDirectory(Path.Combine(home, "Documents"));
        // Null means no data file at all, while an empty array writes an empty file.
        if (data != null) File.WriteAllLines(DataFile, data);

        // exec replaces the shell so the program itself runs under `script`; with -c the command
        // is run, -q quiet, -f flush, -e exit code of the child, and /dev/null discards the
        // typescript.
        var program = "stty cols 100 rows 30; exec dotnet " + Path.Combine(AppContext.BaseDirectory, "Security.dll");
        var start = new ProcessStartInfo("script", ["-qfec", program, "/dev/null"])
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            StandardOutputEncoding = Encoding.UTF8,
        };
        start.Environment["HOME"] = home;
        process = Process.Start(start)!;
        // Keys must reach the program immediately because it reads single key presses.
        process.StandardInput.AutoFlush = true;
        // Reads until the stream ends (Read returns 0); the lock is needed since Expect reads the
        // buffer concurrently.
        Task.Run(() =>
        {
            var buffer = new char[4096];
            int read;
            while ((read = process.StandardOutput.Read(buffer, 0, buffer.Length)) > 0)
                lock (screen) screen.Append(buffer, 0, read);
        });
    }

    public string DataFile => Path.Combine(home, "Documents") + "\\FenvoZa Password Manager\\UserData";

    public string[] Lines() => File.ReadAllLines(DataFile);

    // Waits for the text after what earlier calls have seen, and returns what came before it.
    public string Expect(string text)
    {
        for (var clock = Stopwatch.StartNew(); clock.Elapsed < Timeout; Thread.Sleep(50))
        {
            lock (screen)
            {
                var all = screen.ToString();
                // If seen is 120 and the text starts at 150, characters 120..150 are returned and
                // seen becomes 150 plus the text length.
                int at = all.IndexOf(text, seen, StringComparison.Ordinal);
                if (at < 0) continue;
                var before = all[seen..at];
                seen = at + text.Length;
                return before;
            }
        }
        // The message shows only output not yet consumed.
        lock (screen) throw new TimeoutException($"\"{text}\" never appeared after:\n{screen.ToString(seen, screen.Length - seen)}");
    }

    public void Answer(string prompt, string keys)
    {
        Expect(prompt);
        process.StandardInput.Write(keys);
    }

    public void Menu(string key) => Answer("What do you want to do?", key);

    public string RobotNumber()
    {
        // The number is printed between the ANSI reverse-video and reset sequences, so the text
        // between them is returned.
        Expect("Please enter the number \u001b[7m");
        return Expect("\u001b[0m");
    }

    public void PassRobotCheck()
    {
        Answer("> ", RobotNumber() + "\r");
        Expect("Verification successful!");
    }

    public bool Exited() => process.WaitForExit(Timeout);

    public void Dispose()
    {
        // Killing the whole tree also ends the dotnet child of `script`.
        if (!process.HasExited) process.Kill(true);
        process.WaitForExit();
        Directory.Delete(home, true);
    }
}
