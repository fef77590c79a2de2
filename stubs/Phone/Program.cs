// The stand-in phone: a console program that installs and opens PhoneListener on the Android stand-in
// (stubs/Android), then takes typed commands, one a line, from standard input (see README.md). Each command runs on
// the main thread; "wait" lets the phone run on while no command comes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Android;
using Android.OS;
using Android.Telephony;
using Xamarin.Forms;

static class Program
{
    const string Usage = "usage: show | tap <button text> | pick <n> <item index> | type <n> <text> | grant | deny | lock | unlock | ring|answer|hangup <number> | back | open | wait <ms> | quit";

    static bool isOpen = true;

    static void Main(string[] args)
    {
        var data = Path.Combine(Path.GetTempPath(), "phonelistener-phone");
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--sdk")
                Phone.Sdk = int.Parse(args[i + 1]);
            else if (args[i] == "--data")
                data = args[i + 1];
        }
        Environment.SetEnvironmentVariable("PHONE_DATA", data);

        Phone.Install(typeof(PhoneListener.Droid.MainActivity).Assembly, Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml"));
        Phone.Open();
        new Thread(ReadCommands).Start();
        Looper.MainLooper.Loop();
    }

    static void ReadCommands()
    {
        string line;
        while ((line = Console.ReadLine()?.Trim()) != null && line != "quit")
        {
            if (line.StartsWith("wait "))
                Thread.Sleep(int.TryParse(line.Substring(5), out var ms) ? ms : 0);
            else if (line.Length > 0)
            {
                OnMainThread(() => Run(line));
                // Work that the command posted runs before the next command.
                OnMainThread(() => { });
            }
        }
        Environment.Exit(0);
    }

    static void OnMainThread(Action action)
    {
        using (var done = new ManualResetEventSlim())
        {
            Looper.MainLooper.Enqueue(() => { action(); done.Set(); }, 0);
            done.Wait();
        }
    }

    static void Run(string line)
    {
        var command = line.Split(' ')[0];
        var argument = line.Substring(command.Length).Trim();
        var page = isOpen ? Application.Current.MainPage : null;
        var views = page?.Descendants().ToList() ?? new List<Element>();
        var index = argument.Split(' ')[0];
        var rest = argument.Substring(index.Length).Trim();
        T Nth<T>() => int.TryParse(index, out var n) ? views.OfType<T>().ElementAtOrDefault(n - 1) : default;

        switch (command)
        {
            case "show":
                foreach (var view in views)
                    Show(view);
                break;
            case "tap" when views.OfType<Button>().FirstOrDefault(b => b.Text == argument) is Button button:
                if (button.IsEnabled)
                    button.SendClicked();
                break;
            case "pick" when Nth<Picker>() is Picker picker && int.TryParse(rest, out var item):
                picker.SelectedIndex = item;
                break;
            case "type" when Nth<Entry>() is Entry entry:
                entry.Text = rest;
                break;
            case "grant":
            case "deny":
                Phone.Answer(command == "grant");
                break;
            case "lock":
            case "unlock":
                Phone.Locked = command == "lock";
                break;
            case "ring" when argument.Length > 0:
                Phone.Call(CallState.Ringing, argument);
                break;
            case "answer" when argument.Length > 0:
                Phone.Call(CallState.Offhook, argument);
                break;
            case "hangup" when argument.Length > 0:
                Phone.Call(CallState.Idle, argument);
                break;
            case "back":
                page?.SendDisappearing();
                isOpen = false;
                break;
            case "open" when !isOpen:
                isOpen = true;
                Phone.Open();
                break;
            case "open":
                break;
            default:
                Phone.Print(Usage);
                break;
        }
    }

    static void Show(Element view)
    {
        switch (view)
        {
            case Label label:
                Phone.Print("LABEL " + label.Text);
                break;
            case Picker picker:
                Phone.Print("PICKER " + (picker.SelectedIndex < 0 ? "" : picker.Items[picker.SelectedIndex]));
                break;
            case Entry entry:
                Phone.Print("ENTRY " + entry.Text);
                break;
            case Button button:
                Phone.Print("BUTTON " + button.Text + (button.IsEnabled ? " enabled" : " disabled"));
                break;
        }
    }
}
