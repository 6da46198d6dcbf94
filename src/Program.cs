/*
 * Runs an interactive console password list stored as one line-based text file under the user's
 * Documents folder. Main first makes sure that file exists and is non-empty, then asks the user to
 * type a random number, and on a first run writes a three-line header of account name, first name
 * and last name. It then loops forever. Each pass rereads the whole file, splits the lines after
 * the header into name, website and password columns, and shows the list with a one-key menu; each
 * action writes the file back before the next pass rereads it. ReadInput, ExitWithMessage and
 * CenterText are small helpers for prompts, aborting and title layout.
 */
using System.Linq;
using System.Runtime.InteropServices;

class Program
{
    static void Main(string[] args)
    {
        // Shown in the centered header on every pass of the browsing loop.
        const string programVersion = "1.0.0 stable";
        // Set whenever the data file is missing or empty, whichever answer follows, so both
        // branches below lead to account creation.
        bool isFirstRun = false;

        System.Console.Clear();

        // A zero-length file counts as missing because the browsing loop reads header lines that
        // only account creation writes.
        if (!File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "\\FenvoZa Password Manager\\UserData") || new FileInfo(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "\\FenvoZa Password Manager\\UserData").Length == 0)
        {
            isFirstRun = true;
            Console.Write("Is this your first time running this program? (y/N)" +
                "\n> ");
            // Only a lowercase 'y' takes this branch; any other key, including 'Y', goes to the
            // repair prompt, which creates the same directory and file.
            if (Console.ReadKey().KeyChar.ToString() == "y")
            {
                Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "\\FenvoZa Password Manager");
                // File.Create returns an open FileStream; closing it at once releases the handle
                // so the later WriteAllLines and ReadAllLines calls can open the file.
                File.Create(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "\\FenvoZa Password Manager\\UserData").Close();
            }
            else
            {
                System.Console.Clear();
                Console.WriteLine("\u001b[31mWarning: The required file is corrupted or missing. Please repair or reinstall the program.\u001b[0m\n");
                Console.WriteLine("But fortunately! We can help you repair it.");
                Console.Write("Program data has been lost. Do you want to create some new files to replace the missing one? (Y/n)" +
                    "\n> ");
                // Only a lowercase 'n' declines; any other key, including Enter, attempts the
                // repair.
                if (Console.ReadKey().KeyChar.ToString() == "n")
                {
                    ExitWithMessage("The program cannot run with missing files.");
                }
                else
                {
                    // Any exception from creating the folder or file ends the process through
                    // ExitWithMessage instead of reaching the browsing loop without a file.
                    try
                    {
                        Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "\\FenvoZa Password Manager");
                        File.Create(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "\\FenvoZa Password Manager\\UserData").Close();
                        Console.WriteLine("\n\u001b[32mFile created successfully!\u001b[0m");
                    }
                    catch
                    {
                        ExitWithMessage("The program cannot run with missing files.");
                    }
                }
            }
        }

        // Only prints a warning; execution continues either way.
        if (!RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            Console.WriteLine("\u001b[31mWarning: This program can only run on Windows. Running it on other operating systems may cause errors.\u001b[0m\n");
        }

        System.Console.Clear();
        Console.WriteLine("Welcome to the \u001b[36mFenvoZa Password Manager\u001b[0m!");
        Console.WriteLine("You can press \u001b[3mCtrl C\u001b[0m at any time to forcibly exit this program.\n");

        // 机器人验证
        string botNumber = Random.Shared.Next(10000, 100000).ToString();

        // The placeholder digits are swapped for the random number, which lies between 10000 and
        // 99999, before printing.
        Console.WriteLine("Please enter the number \u001b[7m1302984\u001b[0m to verify that you are not a robot.".Replace("1302984", botNumber));
        string userInput = ReadInput();

        while (true)
        {
            // Trim lets surrounding spaces pass; the loop repeats until the typed text equals the
            // number exactly.
            if (userInput.Trim() == botNumber)
            {
                Console.WriteLine("\n\u001b[32mVerification successful!\u001b[0m\n");
                break;
            }
            else
            {
                Console.WriteLine("\n\u001b[31mVerification failed.\u001b[0m Please try again.");
                userInput = ReadInput();
            }
        }

        Console.WriteLine("Please wait for 3 seconds...");
        Thread.Sleep(3000);
        Console.Clear();

        // 创建账户
        string userName;
        string userFirstName;
        string userLastName;
        if (isFirstRun)
        {
            Console.WriteLine("Let's create a local account for you.\n\nFirst, enter your account name. (Note: All spaces will be removed)");
            // Removing every space keeps the account name on the single header line it is stored
            // in.
            userName = ReadInput().Replace(" ", "");
            Console.WriteLine("\nThen, enter your first name.");
            userFirstName = ReadInput().Trim();
            Console.WriteLine("\nAnd enter your last name.");
            userLastName = ReadInput().Trim();
            File.WriteAllLines(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "\\FenvoZa Password Manager\\UserData", [userName, userFirstName, userLastName]);

            Console.WriteLine("\nProcessing...\nPlease wait 1 to 6 seconds.");
            Thread.Sleep(Random.Shared.Next(1, 6) * 1000);
        }

        // 单条目浏览循环
        while (true)
        {
            System.Console.Clear();
            // Rereading the file on each pass means changes made by the previous menu action are
            // shown without keeping any in-memory copy.
            string[] programList = File.ReadAllLines(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "\\FenvoZa Password Manager\\UserData");
            string[] programNames = programList.Skip(3).Where((line, idx) => idx % 3 == 0).ToArray();
            string[] programWebsite = programList.Skip(4).Where((line, idx) => idx % 3 == 0).ToArray();
            string[] programPasswords = programList.Skip(5).Where((line, idx) => idx % 3 == 0).ToArray();

            // 显示欢迎信息
            Console.Clear();

            // 添加欢迎消息
            Console.WriteLine(
                $"\u001b[1m{CenterText("FenvoZa Password Manager")}\u001b[0m\n" +
                $"{CenterText("Program Version: " + programVersion)}\n" +
                $"{CenterText("Welcome, " + programList[1] + "!")}\n"
                );

            // The header bar sits at column 8, matching the rows below, whose number is
            // left-aligned in 7 characters and followed by a space before the bar.
            Console.WriteLine("No.     │ Account Name");
            // Subtracting 9 accounts for the eight dashes and the cross already written, so the
            // rule fills the window width.
            Console.WriteLine("────────┼" + new string('─', Console.WindowWidth - 9));

            for (int i = 0; i < programNames.Length; i++)
            {
                // Numbers shown are 1-based; the delete and view actions subtract one to index
                // programNames.
                Console.WriteLine("{0, -7} {1}", (i + 1), "│ " + programNames[i]);
            }

            // 显示菜单
            Console.Write("\n1. Add a password\n2. Delete a password\n3. Modify local account information\n4. View password\n5. About the Developer\n6. Exit\n" + new string('─', Console.WindowWidth) + "\nWhat do you want to do?" +
                "\n> ");

            // ReadKey returns on one keypress without Enter; keys other than 1 to 6 match no case,
            // and the loop simply redraws.
            switch (Console.ReadKey().KeyChar.ToString())
            {
                case "1":
                    {
                        Console.Clear();

                        Console.Write(" New account > ");
                        string newUserName = Console.ReadLine() ?? string.Empty;

                        // Exact, case-sensitive comparison against existing names; a duplicate
                        // returns to the menu before anything is written.
                        if (programNames.Contains(newUserName))
                        {
                            Console.Write("\n\u001b[31mRepeat!\u001b[0m Press any key to return.\n> ");
                            Console.ReadKey();
                            break;
                        }

                        Console.Write(" New Website > ");
                        string newPasswordWebsite = Console.ReadLine() ?? string.Empty;
                        Console.Write("New Password > ");
                        string newPassword = Console.ReadLine() ?? string.Empty;

                        // Appending exactly three lines keeps the name, website and password
                        // triples aligned with the Skip and modulo split used on the next pass.
                        File.AppendAllLines(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "\\FenvoZa Password Manager\\UserData", new[] { newUserName, newPasswordWebsite, newPassword });
                        break;
                    }
                case "2":
                    {
                        Console.Clear();

                        Console.WriteLine("No.     │ Account Name");
                        Console.WriteLine("────────┼" + new string('─', Console.WindowWidth - 9));
                        for (int i = 0; i < programNames.Length; i++)
                        {
                            Console.WriteLine("{0, -7} {1}", (i + 1), "│ " + programNames[i]);
                        }

                        Console.WriteLine("\nWhich password do you want to delete? (Use numbers)");
                        string deleteChoice = ReadInput().Trim();
                        // A value that is non-numeric, below 1 or above the number of listed names
                        // is rejected before any index arithmetic.
                        if (!int.TryParse(deleteChoice, out int deleteIndex) || deleteIndex < 1 || deleteIndex > programNames.Length)
                        {
                            Console.Write("\n\u001b[31mInvalid selection.\u001b[0m Press any key to return.\n> ");
                            Console.ReadKey();
                            break;
                        }

                        int zeroBased = deleteIndex - 1;
                        string targetName = programNames[zeroBased];

                        Console.Write($"\nConfirm delete \u001b[7m{targetName}\u001b[0m and its website/password? (y/N)\n> ");
                        var confirmKey = Console.ReadKey();
                        Console.WriteLine();
                        // Lowercasing accepts both 'y' and 'Y'; every other key cancels.
                        if (char.ToLowerInvariant(confirmKey.KeyChar) != 'y')
                        {
                            Console.Write("\nCanceled. Press any key to return.\n> ");
                            Console.ReadKey();
                            break;
                        }

                        int headerCount = 3;
                        int lineIndex = headerCount + zeroBased * 3; // name -> website -> password
                        var list = programList.ToList();
                        // Clamping lets a truncated trailing entry be removed. With 8 lines and
                        // lineIndex 6, remove is min(3, 2) = 2, so RemoveRange never runs past the
                        // end of the list.
                        int remove = Math.Min(3, Math.Max(0, list.Count - lineIndex));
                        if (remove > 0)
                        {
                            list.RemoveRange(lineIndex, remove);
                            // The whole remaining list, header included, is rewritten so the
                            // following triples shift up and stay aligned.
                            File.WriteAllLines(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "\\FenvoZa Password Manager\\UserData", list);
                            Console.Write("\n\u001b[32mDeleted successfully.\u001b[0m Press any key to continue.\n> ");
                            Console.ReadKey();
                        }
                        else
                        {
                            Console.Write("\n\u001b[31mUnable to delete: data structure unexpected.\u001b[0m Press any key to return.\n> ");
                            Console.ReadKey();
                        }
                        break;
                    }
                case "3":
                    {
                        Console.Clear();
                        Console.Write("1. Account Name\n2. First Name\n3. Last Name\n" + new string('─', Console.WindowWidth) + "\nWhich item would you like to modify?" +
                            "\n> ");

                        // A second single-key menu; keys other than 1 to 3 reach the default and
                        // return to the main loop without changes.
                        switch (Console.ReadKey().KeyChar.ToString())
                        {
                            case "1":
                                Console.Clear();
                                Console.WriteLine("Please enter a new account name.");
                                string newUserName = ReadInput();
                                Console.Write("Do you really want to make changes? (Y/n)");
                                // Any key other than lowercase 'n' confirms. The break here leaves
                                // only the inner switch; the outer break then returns to the
                                // browsing loop.
                                if (Console.ReadKey().KeyChar.ToString() == "n") break;
                                else
                                {
                                    // The local is updated as well, though the screens read the
                                    // names from programList, which is reread from disk on the
                                    // next pass.
                                    userName = newUserName;
                                    programList[0] = userName;
                                    File.WriteAllLines(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "\\FenvoZa Password Manager\\UserData", programList);
                                    Console.WriteLine("\n\u001b[32mModification successful!\u001b[0m Press any key to return.\n> ");
                                    Console.ReadKey();
                                    break;
                                }
                            case "2":
                                Console.Clear();
                                Console.WriteLine("Please enter a new first name.");
                                string newFirstName = ReadInput();
                                Console.Write("Do you really want to make changes? (Y/n)");
                                if (Console.ReadKey().KeyChar.ToString() == "n") break;
                                else
                                {
                                    userFirstName = newFirstName;
                                    programList[1] = userFirstName;
                                    File.WriteAllLines(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "\\FenvoZa Password Manager\\UserData", programList);
                                    Console.WriteLine("\n\u001b[32mModification successful!\u001b[0m Press any key to return.\n> ");
                                    Console.ReadKey();
                                    break;
                                }
                            case "3":
                                Console.Clear();
                                Console.WriteLine("Please enter a new last name.");
                                string newLastName = ReadInput();
                                Console.Write("Do you really want to make changes? (Y/n)");
                                if (Console.ReadKey().KeyChar.ToString() == "n") break;
                                else
                                {
                                    userLastName = newLastName;
                                    programList[2] = userLastName;
                                    File.WriteAllLines(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "\\FenvoZa Password Manager\\UserData", programList);
                                    Console.WriteLine("\n\u001b[32mModification successful!\u001b[0m Press any key to return.\n> ");
                                    Console.ReadKey();
                                    break;
                                }
                            default:
                                break;
                        }
                        break;
                    }
                case "4":
                    {
                        // With only the header lines there are no entries to show, so the menu is
                        // redrawn without a message.
                        if (programList.Length <= 3) break; // no data

                        // 先展示账户名列表（可浏览）
                        Console.Clear();
                        Console.WriteLine("No.     │ Account Name");
                        Console.WriteLine("────────┼" + new string('─', Console.WindowWidth - 9));
                        for (int i = 0; i < programNames.Length; i++)
                        {
                            Console.WriteLine("{0, -7} {1}", (i + 1), "│ " + programNames[i]);
                        }

                        Console.WriteLine("\nWhich password do you want to view? (Use numbers)");
                        string choice = ReadInput().Trim();
                        // Non-numeric input and out-of-range numbers get separate messages, but
                        // both return to the menu without showing anything.
                        if (!int.TryParse(choice, out int selection))
                        {
                            Console.Write("\n\u001b[31mInvalid input: please enter a numeric value.\u001b[0m Press any key to return.\n> ");
                            Console.ReadKey();
                            break;
                        }
                        if (selection < 1 || selection > programNames.Length)
                        {
                            Console.Write("\n\u001b[31mSelection out of range.\u001b[0m Press any key to return.\n> ");
                            Console.ReadKey();
                            break;
                        }
                        int zeroBased = selection - 1;
                        // A trailing entry may lack its website or password line, so those arrays
                        // can be shorter than programNames; a missing value becomes empty and
                        // prints as a red n/a.
                        string website = programWebsite.Length > zeroBased ? programWebsite[zeroBased] : string.Empty;
                        string password = programPasswords.Length > zeroBased ? programPasswords[zeroBased] : string.Empty;
                        Console.WriteLine();
                        Console.WriteLine("Account  | " + programNames[zeroBased]);
                        Console.WriteLine("Website  | " + (string.IsNullOrEmpty(website) ? "\u001b[31m<n/a>\u001b[0m" : website));
                        Console.WriteLine("Password | " + (string.IsNullOrEmpty(password) ? "\u001b[31m<n/a>\u001b[0m" : password));
                        Console.Write("\nPress any key to return.\n> ");
                        Console.ReadKey();
                        break;
                    }
                case "5":
                    {
                        System.Console.Clear();
                        Console.WriteLine("Developer                    │ Sam Rivers");
                        Console.WriteLine("Reviewer                     │ Sam Rivers");
                        Console.WriteLine("Development Assistance       │ Github Copilot");
                        Console.WriteLine("IDE used                     │ Visual Studio Community 2026");
                        Console.WriteLine("Developer's personal website │ https://sam-rivers.example/");
                        Console.Write("\nPress any key to return.\n> ");
                        Console.ReadKey();
                        break;
                    }
                case "6":
                    {
                        // Killing the current process ends the infinite browsing loop; the break
                        // after it is never reached.
                        System.Diagnostics.Process.GetCurrentProcess().Kill();
                        break;
                    }
            }
        }
    }

    /// <summary>
    /// Prints the prompt marker and returns the raw line, with a null from ReadLine at end of input
    /// turned into an empty string so callers can call Trim and Replace.
    /// </summary>
    static string ReadInput()
    {
        Console.Write("> ");
        return Console.ReadLine() ?? string.Empty;
    }

    /// <summary>
    /// Clears the screen, prints the reason followed by a fixed suffix, and ends the process with
    /// exit code 0.
    /// </summary>
    static void ExitWithMessage(string prompt)
    {
        System.Console.Clear();
        Console.WriteLine(prompt + " " + "Exiting...");
        Environment.Exit(0);
    }

    /// <summary>
    /// Returns the text with left padding only, so centered titles have no trailing spaces; the
    /// parameter's default value is used when no text is passed.
    /// </summary>
    static string CenterText(string originalText = "Sample Text")
    {
        // 如果文本长度大于控制台宽度，则直接返回原始文本
        if (originalText.Length >= Console.WindowWidth)
        {
            // Text as wide as or wider than the window is returned unchanged, since padding would
            // be zero or negative.
            return originalText;
        }

        // 计算文本两侧需要填充的空格数
        int paddingSize = (Console.WindowWidth - originalText.Length) / 2;

        // 生成左侧填充的空格字符串
        string leftPadding = new string(' ', paddingSize);

        // 将左侧填充空格与原始文本拼接，并返回结果
        return leftPadding + originalText;
    }
}
