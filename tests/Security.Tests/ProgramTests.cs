/*
 * Drives the built program through a pseudo-terminal with the Terminal helper, checking both the
 * screen text and the data file after each menu action. Each test starts its own process, either
 * with no data file (first-run and repair paths) or seeded through SignedIn. Prompts are walked in
 * the exact order the program prints them, because Answer waits for each prompt before typing, so
 * a step that expects the wrong text times out instead of typing ahead. File contents are compared
 * line by line through Lines.
 */
using Xunit;

namespace Security.Tests;

public class ProgramTests
{
    /// <summary>
    /// The assertions rely on this data file layout: three account lines (account name, first name,
    /// last name), then three lines per entry (name, website, password).
    /// </summary>
    static readonly string[] Account = ["samrivers", "Sam", "Rivers"];
    static readonly string[] Mail = ["mail", "mail.example", "m-secret"];
    static readonly string[] Bank = ["bank", "bank.example", "b-secret"];

    /// <summary>
    /// Flattens the account and entry triples into the file's lines, so SignedIn(Mail) writes six
    /// lines, then passes the robot check so the caller continues at the welcome screen and menu.
    /// </summary>
    static Terminal SignedIn(params string[][] entries)
    {
        var terminal = new Terminal([.. Account, .. entries.SelectMany(entry => entry)]);
        terminal.PassRobotCheck();
        return terminal;
    }

    [Fact]
    public void FirstRunCreatesTheAccountAfterTheRobotCheck()
    {
        // With no data argument no file is written, so the program starts with the first-time
        // question.
        using var terminal = new Terminal();
        terminal.Answer("Is this your first time running this program?", "y");
        var number = terminal.RobotNumber();
        // A wrong answer goes first so the failure message and the repeated prompt are both
        // checked before the real number is typed.
        terminal.Answer("> ", "1\r");
        terminal.Expect("Verification failed.");
        terminal.Answer("> ", number + "\r");
        terminal.Expect("Verification successful!");
        // The typed name contains a space while the expected first line is "samrivers", so the
        // final assertion checks that the space is not stored.
        terminal.Answer("enter your account name.", "sam rivers\r");
        terminal.Answer("enter your first name.", "Sam\r");
        terminal.Answer("enter your last name.", "Rivers\r");
        terminal.Expect("Welcome, Sam!");
        Assert.Equal(Account, terminal.Lines());

        // The empty data file that a first start stopped before the account was made leaves behind.
        using var stopped = new Terminal([]);
        stopped.Answer("Is this your first time running this program?", "y");
        stopped.PassRobotCheck();
        stopped.Expect("Let's create a local account for you.");
    }

    [Fact]
    public void RepairPromptExitsOnNAndOtherwiseCreatesTheFile()
    {
        using (var terminal = new Terminal())
        {
            // An answer other than "y" is expected to lead to the prompt about the missing file.
            terminal.Answer("Is this your first time running this program?", "x");
            terminal.Answer("Do you want to create some new files to replace the missing one?", "n");
            terminal.Expect("The program cannot run with missing files. Exiting...");
            Assert.True(terminal.Exited());
            // Declining the repair must leave no data file behind.
            Assert.False(File.Exists(terminal.DataFile));
        }
        using (var terminal = new Terminal())
        {
            terminal.Answer("Is this your first time running this program?", "x");
            // Uppercase "Y" is accepted as a yes here.
            terminal.Answer("Do you want to create some new files to replace the missing one?", "Y");
            terminal.Expect("File created successfully!");
            terminal.PassRobotCheck();
            terminal.Expect("Let's create a local account for you.");
            Assert.True(File.Exists(terminal.DataFile));
        }
    }

    [Fact]
    public void AddAppendsTheEntryAndRefusesARepeatedName()
    {
        using var terminal = SignedIn(Mail);
        terminal.Menu("1");
        terminal.Answer("New account > ", "bank\r");
        terminal.Answer("New Website > ", "bank.example\r");
        terminal.Answer("New Password > ", "b-secret\r");
        // Entries are listed numbered from 1 in file order, so the appended entry shows as 2.
        terminal.Expect("2       │ bank");
        Assert.Equal([.. Account, .. Mail, .. Bank], terminal.Lines());

        terminal.Menu("1");
        // A name already used by an entry is refused and the file stays unchanged; "x" dismisses
        // the message.
        terminal.Answer("New account > ", "mail\r");
        terminal.Answer("Repeat!", "x");
        Assert.Equal([.. Account, .. Mail, .. Bank], terminal.Lines());

        terminal.Menu("1");
        // "samrivers" matches the account line but no entry name, and it is accepted, so the
        // repeat check is shown to cover entry names only.
        terminal.Answer("New account > ", "samrivers\r");
        terminal.Answer("New Website > ", "forum.example\r");
        terminal.Answer("New Password > ", "f-secret\r");
        terminal.Expect("3       │ samrivers");
        Assert.Equal([.. Account, .. Mail, .. Bank, "samrivers", "forum.example", "f-secret"], terminal.Lines());
    }

    [Fact]
    public void ViewShowsTheChosenEntryAndRefusesBadNumbers()
    {
        using var terminal = SignedIn(Mail, Bank);
        terminal.Expect("Welcome, Sam!");
        terminal.Expect("1       │ mail");
        terminal.Expect("2       │ bank");
        terminal.Menu("4");
        terminal.Answer("Which password do you want to view?", "2\r");
        terminal.Expect("Account  | bank");
        terminal.Expect("Website  | bank.example");
        terminal.Answer("Password | b-secret", "x");

        terminal.Menu("4");
        // Non-numeric input and a number past the entry count (3 with two entries) are both
        // refused without changing anything.
        terminal.Answer("Which password do you want to view?", "two\r");
        terminal.Answer("Invalid input: please enter a numeric value.", "x");
        terminal.Menu("4");
        terminal.Answer("Which password do you want to view?", "3\r");
        terminal.Expect("Selection out of range.");
    }

    [Fact]
    public void DeleteRemovesTheConfirmedEntryOnly()
    {
        using var terminal = SignedIn(Mail, Bank);
        terminal.Menu("2");
        terminal.Answer("Which password do you want to delete?", "1\r");
        // Answering "n" cancels, and the file keeps both entries.
        terminal.Answer("Confirm delete", "n");
        terminal.Answer("Canceled.", "x");
        Assert.Equal([.. Account, .. Mail, .. Bank], terminal.Lines());

        terminal.Menu("2");
        terminal.Answer("Which password do you want to delete?", "1\r");
        terminal.Answer("Confirm delete", "y");
        terminal.Answer("Deleted successfully.", "x");
        // After entry 1 is deleted the remaining entry is renumbered to 1.
        terminal.Expect("1       │ bank");
        Assert.Equal([.. Account, .. Bank], terminal.Lines());
    }

    [Fact]
    public void ModifyWritesTheChosenAccountLine()
    {
        using var terminal = SignedIn(Mail);
        // Menu items 1, 2 and 3 map to the three account lines in order, as the final assertion on
        // the first three lines shows.
        foreach (var (item, name, value) in new[] { ("1", "account", "srivers"), ("2", "first", "Alex"), ("3", "last", "Stone") })
        {
            terminal.Menu("3");
            terminal.Answer("Which item would you like to modify?", item);
            terminal.Answer($"Please enter a new {name} name.", value + "\r");
            terminal.Answer("Do you really want to make changes?", "y");
            terminal.Answer("Modification successful!", "x");
        }
        // The greeting uses the first-name line, now "Alex".
        terminal.Expect("Welcome, Alex!");
        Assert.Equal(["srivers", "Alex", "Stone", .. Mail], terminal.Lines());

        terminal.Menu("3");
        terminal.Answer("Which item would you like to modify?", "2");
        terminal.Answer("Please enter a new first name.", "Kim\r");
        // Declining the change leaves the greeting and the file as they were.
        terminal.Answer("Do you really want to make changes?", "n");
        terminal.Expect("Welcome, Alex!");
        Assert.Equal(["srivers", "Alex", "Stone", .. Mail], terminal.Lines());
    }

    [Fact]
    public void AboutShowsTheDeveloperAndExitEnds()
    {
        using var terminal = SignedIn();
        terminal.Menu("5");
        terminal.Answer("Developer                    │ Sam Rivers", "x");
        terminal.Menu("6");
        // Exited waits up to the helper's timeout for the process to end after option 6.
        Assert.True(terminal.Exited());
    }
}
