// Stand-in for the phone that loads AiQunFa: a console phone. It creates the app, raises Launching and
// opens the manifest's start page; after each input it prints what RootVisual shows, and it takes one
// input a line: a Button's Content, a list row's name, an ApplicationBar item's Text, or "back".
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.UserData;

namespace WindowsPhone
{
    public static class ConsolePhone
    {
        internal static TextWriter Output = Console.Out;
        internal static PhoneApplicationFrame Frame;
        private static bool running;

        // WindowsPhone <app assembly> <contact store file>
        public static void Main(string[] args)
        {
            Run(Assembly.LoadFrom(args[0]), args[1], Console.In, Console.Out);
        }

        public static void Run(Assembly app, string contactStore, TextReader input, TextWriter output)
        {
            SynchronizationContext before = SynchronizationContext.Current;
            PhoneThread thread = new PhoneThread();
            SynchronizationContext.SetSynchronizationContext(thread);
            Output = output;
            Contacts.Store = contactStore;
            running = true;
            string start = XamlLoader.Read(app, "WMAppManifest.xml").Descendants("DefaultTask").First().Attribute("NavigationPage").Value;
            Do(delegate()
            {
                Activator.CreateInstance(app.GetTypes().First(t => t.IsSubclassOf(typeof(Application))));
                PhoneApplicationService.Current.RaiseLaunching();
                Frame.Navigate(new Uri("/" + start, UriKind.Relative));
            });
            while (running)
            {
                // Work the app started (requests, searches, BeginInvoke) ends before the next input.
                Action next;
                while (running && (next = thread.Next()) != null)
                {
                    Do(next);
                }
                if (!running)
                {
                    break;
                }
                Show();
                string line = input.ReadLine();
                if (line == null)
                {
                    Do(Close);
                    break;
                }
                output.WriteLine("> " + line);
                Do(delegate()
                {
                    Input(line.Trim());
                });
            }
            SynchronizationContext.SetSynchronizationContext(before);
        }

        // An exception from the app goes to Application.UnhandledException; unhandled, it ends the app.
        private static void Do(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Exception exception = Unwrap(e);
                if (Application.Current == null || !Application.Current.RaiseUnhandledException(exception))
                {
                    Output.WriteLine("[unhandled] " + exception.GetType().Name + ": " + exception.Message);
                    Output.WriteLine("(the app has ended)");
                    running = false;
                }
            }
        }

        internal static Exception Unwrap(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null)
            {
                e = e.InnerException;
            }
            return e;
        }

        private static void Close()
        {
            PhoneApplicationService.Current.RaiseClosing();
            Output.WriteLine("(the app has ended)");
            running = false;
        }

        private static void Input(string line)
        {
            PhoneApplicationPage page = (PhoneApplicationPage)Frame.Content;
            if (line == "back")
            {
                if (!page.BackKeyPress() && !Frame.GoBack())
                {
                    Close();
                }
                return;
            }
            if (Tap(page, line))
            {
                return;
            }
            if (page.ApplicationBar != null)
            {
                foreach (ApplicationBarMenuItem item in page.ApplicationBar.Buttons.Cast<ApplicationBarMenuItem>().Concat(page.ApplicationBar.MenuItems.Cast<ApplicationBarMenuItem>()))
                {
                    if (item.Text == line)
                    {
                        item.Tap();
                        return;
                    }
                }
            }
            Output.WriteLine("(nothing to tap: " + line + ")");
        }

        private static bool Tap(UIElement element, string line)
        {
            Button button = element as Button;
            if (button != null && line.Equals(button.Content))
            {
                button.RaiseClick();
                return true;
            }
            MultiselectList list = element as MultiselectList;
            if (list != null)
            {
                foreach (object item in list.Items)
                {
                    FrameworkElement row = list.Row(item);
                    if (Texts(row).Contains(line))
                    {
                        list.TapRow(item, row);
                        return true;
                    }
                }
            }
            foreach (UIElement child in element.Visuals())
            {
                if (Tap(child, line))
                {
                    return true;
                }
            }
            return false;
        }

        // The screen, from RootVisual: nothing shows before the app sets it.
        private static void Show()
        {
            PhoneApplicationFrame root = Application.Current.RootVisual as PhoneApplicationFrame;
            if (root == null)
            {
                return;
            }
            Output.WriteLine("[screen]");
            foreach (string text in Texts(root))
            {
                if (text != "")
                {
                    Output.WriteLine("  " + text);
                }
            }
            ApplicationBar bar = ((PhoneApplicationPage)root.Content).ApplicationBar;
            if (bar != null)
            {
                foreach (ApplicationBarMenuItem item in bar.Buttons)
                {
                    Output.WriteLine("  button: " + item.Text + (item.IsEnabled ? "" : " (disabled)"));
                }
                foreach (ApplicationBarMenuItem item in bar.MenuItems)
                {
                    Output.WriteLine("  menu: " + item.Text + (item.IsEnabled ? "" : " (disabled)"));
                }
            }
        }

        // A line for each text, button and check box; a list shows a line a row, marked "(*)" when
        // selected in selection mode.
        private static List<string> Texts(UIElement element)
        {
            List<string> texts = new List<string>();
            if (element is TextBlock)
            {
                texts.Add(((TextBlock)element).Text ?? "");
            }
            else if (element is Button)
            {
                texts.Add("[" + ((Button)element).Content + "]");
            }
            else if (element is CheckBox)
            {
                texts.Add((((CheckBox)element).IsChecked ? "[x] " : "[ ] ") + ((CheckBox)element).Content);
            }
            MultiselectList list = element as MultiselectList;
            if (list != null)
            {
                foreach (object item in list.Items)
                {
                    string mark = !list.IsSelectionEnabled ? "" : list.SelectedItems.Contains(item) ? "(*) " : "( ) ";
                    texts.Add(mark + string.Join(" | ", Texts(list.Row(item))));
                }
            }
            foreach (UIElement child in element.Visuals())
            {
                texts.AddRange(Texts(child));
            }
            return texts;
        }
    }

    // The phone's one thread: what the app posts to it (BeginInvoke, completed requests and searches)
    // waits in a queue; it counts the operations still running.
    internal class PhoneThread : SynchronizationContext
    {
        private BlockingCollection<Action> queue = new BlockingCollection<Action>();
        private int running;

        public override void Post(SendOrPostCallback d, object state)
        {
            queue.Add(delegate()
            {
                d(state);
            });
        }

        public override void OperationStarted()
        {
            Interlocked.Increment(ref running);
        }

        public override void OperationCompleted()
        {
            Interlocked.Decrement(ref running);
        }

        // The next posted action, waiting while an operation runs; null when all is done.
        internal Action Next()
        {
            Action next;
            // A phone takes taps while requests run. Here input waits until every started
            // operation has completed, so the output follows a fixed order.
            while (Volatile.Read(ref running) > 0)
            {
                if (queue.TryTake(out next, 100))
                {
                    return next;
                }
            }
            return queue.TryTake(out next) ? next : null;
        }
    }
}
