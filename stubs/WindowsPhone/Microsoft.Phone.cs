// Stand-in for the phone's own libraries and its toolkit (Microsoft.Phone.*): the frame and pages, the
// toolkit's MultiselectList, the application bar and service, the SMS composer and the contact store.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Navigation;
using System.Xml.Linq;
using Microsoft.Phone.Shell;
using WindowsPhone;

namespace Microsoft.Phone.Controls
{
    public class PhoneApplicationFrame : ContentControl
    {
        private Stack<PhoneApplicationPage> backStack = new Stack<PhoneApplicationPage>();

        // The phone navigates the frame that the app creates to the start page.
        public PhoneApplicationFrame()
        {
            ConsolePhone.Frame = this;
        }

        public event EventHandler<NavigationEventArgs> Navigated;

        public event EventHandler<NavigationFailedEventArgs> NavigationFailed;

        // Each navigation makes a new instance of the XAML's x:Class.
        internal bool Navigate(Uri source)
        {
            PhoneApplicationPage page;
            // Navigation is synchronous here: the page is built from its XAML and shown, and
            // Navigated and Loaded are raised, all before Navigate returns, whereas the phone
            // finishes a navigation later. A failure that no NavigationFailed handler marks
            // handled is rethrown to the caller.
            try
            {
                System.Reflection.Assembly app = Application.Current.GetType().Assembly;
                XElement xaml = XamlLoader.Read(app, source.OriginalString);
                page = (PhoneApplicationPage)Activator.CreateInstance(app.GetType(xaml.Attribute(XamlLoader.X + "Class").Value, true));
            }
            catch (Exception e)
            {
                NavigationFailedEventArgs failed = new NavigationFailedEventArgs(ConsolePhone.Unwrap(e));
                if (NavigationFailed != null)
                {
                    NavigationFailed(this, failed);
                }
                if (!failed.Handled)
                {
                    throw failed.Exception;
                }
                return false;
            }
            if (Content != null)
            {
                backStack.Push((PhoneApplicationPage)Content);
            }
            Show(page);
            return true;
        }

        internal bool GoBack()
        {
            if (backStack.Count == 0)
            {
                return false;
            }
            Show(backStack.Pop());
            return true;
        }

        private void Show(PhoneApplicationPage page)
        {
            page.NavigationService = new NavigationService(this);
            Content = page;
            if (Navigated != null)
            {
                Navigated(this, new NavigationEventArgs());
            }
            page.RaiseLoaded();
        }
    }

    public class PhoneApplicationPage : ContentControl
    {
        public NavigationService NavigationService { get; internal set; }

        public ApplicationBar ApplicationBar { get; set; }

        protected virtual void OnBackKeyPress(CancelEventArgs e)
        {
        }

        // True when the page cancelled the Back key.
        internal bool BackKeyPress()
        {
            CancelEventArgs e = new CancelEventArgs();
            OnBackKeyPress(e);
            return e.Cancel;
        }
    }

    // The toolkit's list with a selection mode.
    public class MultiselectList : FrameworkElement
    {
        private IEnumerable itemsSource;
        private ObservableCollection<object> selectedItems = new ObservableCollection<object>();
        private bool isSelectionEnabled;

        public MultiselectList()
        {
            selectedItems.CollectionChanged += new NotifyCollectionChangedEventHandler(SelectedItems_CollectionChanged);
        }

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        public event EventHandler<DependencyPropertyChangedEventArgs> IsSelectionEnabledChanged;

        public IEnumerable ItemsSource
        {
            get { return itemsSource; }
            set
            {
                // The toolkit's list takes any IEnumerable, but this setter needs a source that
                // implements INotifyCollectionChanged and throws for any other. Items further
                // needs the source to be an IList.
                itemsSource = value;
                ((INotifyCollectionChanged)value).CollectionChanged += new NotifyCollectionChangedEventHandler(ItemsSource_CollectionChanged);
            }
        }

        // The source itself, so it is always up to date.
        public IList Items
        {
            get { return (IList)itemsSource; }
        }

        public DataTemplate ItemTemplate { get; set; }

        public IList SelectedItems
        {
            get { return selectedItems; }
        }

        public bool IsSelectionEnabled
        {
            get { return isSelectionEnabled; }
            set
            {
                if (value == isSelectionEnabled)
                {
                    return;
                }
                isSelectionEnabled = value;
                if (!value && selectedItems.Count > 0)
                {
                    selectedItems.Clear();
                }
                if (IsSelectionEnabledChanged != null)
                {
                    IsSelectionEnabledChanged(this, new DependencyPropertyChangedEventArgs(value));
                }
            }
        }

        // An item's row, built from ItemTemplate.
        internal FrameworkElement Row(object item)
        {
            FrameworkElement row = ItemTemplate.LoadContent();
            row.DataContext = item;
            return row;
        }

        // A tapped row toggles its selection in selection mode; otherwise the row gets the Tap.
        internal void TapRow(object item, FrameworkElement row)
        {
            if (!isSelectionEnabled)
            {
                row.RaiseTap();
            }
            else if (!selectedItems.Remove(item))
            {
                selectedItems.Add(item);
            }
        }

        private void ItemsSource_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (object item in e.OldItems)
                {
                    selectedItems.Remove(item);
                }
            }
        }

        private void SelectedItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (SelectionChanged != null)
            {
                SelectionChanged(this, new SelectionChangedEventArgs());
            }
        }
    }
}

namespace Microsoft.Phone.Shell
{
    [ContentProperty("Buttons")]
    public class ApplicationBar
    {
        /// <summary>
        /// No limit on the number of buttons is checked here, whereas the phone's ApplicationBar
        /// refuses more than four buttons.
        /// </summary>
        private List<object> buttons = new List<object>();
        private List<object> menuItems = new List<object>();

        public IList Buttons
        {
            get { return buttons; }
        }

        public IList MenuItems
        {
            get { return menuItems; }
        }
    }

    public class ApplicationBarMenuItem
    {
        public ApplicationBarMenuItem()
        {
            IsEnabled = true;
        }

        public string Text { get; set; }

        public bool IsEnabled { get; set; }

        public event EventHandler Click;

        // A disabled item does nothing.
        internal void Tap()
        {
            if (IsEnabled && Click != null)
            {
                Click(this, EventArgs.Empty);
            }
        }
    }

    public class ApplicationBarIconButton : ApplicationBarMenuItem
    {
        public Uri IconUri { get; set; }
    }

    public enum IdleDetectionMode
    {
        Enabled,
        Disabled
    }

    public class LaunchingEventArgs : EventArgs
    {
    }

    public class ActivatedEventArgs : EventArgs
    {
    }

    public class DeactivatedEventArgs : EventArgs
    {
    }

    public class ClosingEventArgs : EventArgs
    {
    }

    public class PhoneApplicationService
    {
        private static PhoneApplicationService current;

        public PhoneApplicationService()
        {
            current = this;
        }

        public static PhoneApplicationService Current
        {
            get { return current; }
        }

        public IdleDetectionMode UserIdleDetectionMode { get; set; }

        public event EventHandler<LaunchingEventArgs> Launching;

        /// <summary>
        /// Activated and Deactivated never fire in this stub, whereas the phone raises them when
        /// the app resumes or leaves the foreground.
        /// </summary>
        public event EventHandler<ActivatedEventArgs> Activated;

        public event EventHandler<DeactivatedEventArgs> Deactivated;

        public event EventHandler<ClosingEventArgs> Closing;

        internal void RaiseLaunching()
        {
            if (Launching != null)
            {
                Launching(this, new LaunchingEventArgs());
            }
        }

        internal void RaiseClosing()
        {
            if (Closing != null)
            {
                Closing(this, new ClosingEventArgs());
            }
        }
    }
}

namespace Microsoft.Phone.Tasks
{
    // Stands in for the phone's SMS composer: it shows To and Body.
    public class SmsComposeTask
    {
        public string To { get; set; }

        public string Body { get; set; }

        public void Show()
        {
            // Nothing opens and the app is not deactivated, unlike the phone's task, which hands
            // over to the messaging app.
            ConsolePhone.Output.WriteLine("[SmsComposeTask] To: " + To);
            ConsolePhone.Output.WriteLine("Body: " + Body);
        }
    }
}

namespace Microsoft.Phone.UserData
{
    public enum FilterKind
    {
        /// <summary>
        /// Only None exists here, whereas the phone's FilterKind also has DisplayName, PhoneNumber
        /// and others.
        /// </summary>
        None
    }

    public enum PhoneNumberKind
    {
        Mobile,
        Home,
        Work,
        Company,
        Pager,
        HomeFax,
        WorkFax
    }

    public class ContactPhoneNumber
    {
        internal ContactPhoneNumber(PhoneNumberKind kind, string phoneNumber)
        {
            Kind = kind;
            PhoneNumber = phoneNumber;
        }

        public PhoneNumberKind Kind { get; private set; }

        public string PhoneNumber { get; private set; }
    }

    public class Contact
    {
        private List<ContactPhoneNumber> phoneNumbers = new List<ContactPhoneNumber>();

        internal Contact(string displayName)
        {
            DisplayName = displayName;
        }

        public string DisplayName { get; private set; }

        public IEnumerable<ContactPhoneNumber> PhoneNumbers
        {
            get { return phoneNumbers; }
        }

        internal void Add(ContactPhoneNumber number)
        {
            phoneNumbers.Add(number);
        }
    }

    public class ContactsSearchEventArgs : EventArgs
    {
        /// <summary>
        /// Only Results is carried here, whereas the phone's arguments also carry State, Filter and
        /// FilterKind.
        /// </summary>
        internal ContactsSearchEventArgs(IEnumerable<Contact> results)
        {
            Results = results;
        }

        public IEnumerable<Contact> Results { get; private set; }
    }

    // The phone's contact store: a text file, one contact a line, "display name;Kind=number;Kind=number".
    public class Contacts
    {
        internal static string Store;

        public event EventHandler<ContactsSearchEventArgs> SearchCompleted;

        // FilterKind.None, the one kind there is, finds every contact.
        public void SearchAsync(string filter, FilterKind filterKind, object state)
        {
            // Unlike the phone, this stub reads the file during the call, so a missing file or a
            // bad line throws here. Only SearchCompleted is posted to the caller's synchronization
            // context.
            AsyncOperation search = AsyncOperationManager.CreateOperation(state);
            List<Contact> results = new List<Contact>();
            foreach (string line in File.ReadAllLines(Store))
            {
                if (line.Trim() == "")
                {
                    continue;
                }
                string[] fields = line.Split(';');
                Contact contact = new Contact(fields[0].Trim());
                for (int i = 1; i < fields.Length; i++)
                {
                    string[] number = fields[i].Split('=');
                    contact.Add(new ContactPhoneNumber((PhoneNumberKind)Enum.Parse(typeof(PhoneNumberKind), number[0].Trim()), number[1].Trim()));
                }
                results.Add(contact);
            }
            search.PostOperationCompleted(delegate(object s)
            {
                if (SearchCompleted != null)
                {
                    SearchCompleted(this, new ContactsSearchEventArgs(results));
                }
            }, null);
        }
    }
}

namespace Microsoft.Phone.Info
{
    /// <summary>
    /// This class is empty here, whereas the phone's DeviceStatus has static members for memory,
    /// power and hardware.
    /// </summary>
    public static class DeviceStatus
    {
    }
}
