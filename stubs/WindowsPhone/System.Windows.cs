// Stand-in for the phone's Silverlight runtime (System.Windows and the namespaces beside it): only the
// types and members that AiQunFa's code and XAML reach.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Windows.Interop;
using System.Windows.Threading;
using WindowsPhone;

namespace System.Windows
{
    public class DependencyObject
    {
        private Dispatcher dispatcher = new Dispatcher(SynchronizationContext.Current ?? new SynchronizationContext());

        public Dispatcher Dispatcher
        {
            get { return dispatcher; }
        }
    }

    public class UIElement : DependencyObject
    {
        public event EventHandler<Input.GestureEventArgs> Tap;

        internal void RaiseTap()
        {
            if (Tap != null)
            {
                Tap(this, new Input.GestureEventArgs());
            }
        }

        // What the element holds on screen.
        internal virtual IEnumerable<UIElement> Visuals()
        {
            return new UIElement[0];
        }
    }

    public class FrameworkElement : UIElement
    {
        private ResourceDictionary resources = new ResourceDictionary();
        private object dataContext;
        internal Dictionary<string, object> Names = new Dictionary<string, object>();
        internal List<KeyValuePair<PropertyInfo, string>> Bindings = new List<KeyValuePair<PropertyInfo, string>>();

        public event EventHandler<RoutedEventArgs> Loaded;

        public ResourceDictionary Resources
        {
            get { return resources; }
        }

        // Bindings read their path from the data context, which the elements inside share.
        public object DataContext
        {
            get { return dataContext; }
            set
            {
                // Values are copied once, when the context is set, so a null context throws here
                // and a later change to the item is not shown. Silverlight's bindings accept null
                // and follow change notifications.
                dataContext = value;
                foreach (KeyValuePair<PropertyInfo, string> binding in Bindings)
                {
                    binding.Key.SetValue(this, value.GetType().GetProperty(binding.Value).GetValue(value));
                }
                foreach (UIElement child in Visuals())
                {
                    ((FrameworkElement)child).DataContext = value;
                }
            }
        }

        public object FindName(string name)
        {
            object found;
            Names.TryGetValue(name, out found);
            return found;
        }

        internal void RaiseLoaded()
        {
            if (Loaded != null)
            {
                Loaded(this, new RoutedEventArgs());
            }
        }
    }

    public class ResourceDictionary : Dictionary<object, object>
    {
    }

    // Its content is built for each item, with the item as DataContext.
    public class DataTemplate : DependencyObject
    {
        internal XamlLoader Loader;
        internal Xml.Linq.XElement Content;

        internal FrameworkElement LoadContent()
        {
            return (FrameworkElement)Loader.Build(Content);
        }
    }

    public class Application
    {
        private static Application current;
        private ResourceDictionary resources = new ResourceDictionary();
        private SilverlightHost host = new SilverlightHost();
        private List<object> applicationLifetimeObjects = new List<object>();

        public Application()
        {
            current = this;
        }

        public static Application Current
        {
            get { return current; }
        }

        public ResourceDictionary Resources
        {
            get { return resources; }
        }

        public SilverlightHost Host
        {
            get { return host; }
        }

        public IList ApplicationLifetimeObjects
        {
            get { return applicationLifetimeObjects; }
        }

        public UIElement RootVisual { get; set; }

        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            XamlLoader.Load(component, resourceLocator.OriginalString);
        }

        // True when a handler marked the exception handled.
        internal bool RaiseUnhandledException(Exception exception)
        {
            ApplicationUnhandledExceptionEventArgs e = new ApplicationUnhandledExceptionEventArgs(exception);
            if (UnhandledException != null)
            {
                UnhandledException(this, e);
            }
            return e.Handled;
        }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception exception)
        {
            ExceptionObject = exception;
        }

        public Exception ExceptionObject { get; private set; }

        public bool Handled { get; set; }
    }

    public class RoutedEventArgs : EventArgs
    {
    }

    /// <summary>
    /// Only NewValue is given here, whereas Silverlight's arguments also give OldValue and
    /// Property.
    /// </summary>
    public class DependencyPropertyChangedEventArgs : EventArgs
    {
        internal DependencyPropertyChangedEventArgs(object newValue)
        {
            NewValue = newValue;
        }

        public object NewValue { get; private set; }
    }

    /// <summary>
    /// Only OK exists here, whereas Silverlight also has OKCancel, and its MessageBoxResult has
    /// Cancel and more.
    /// </summary>
    public enum MessageBoxButton
    {
        OK
    }

    public enum MessageBoxResult
    {
        OK
    }

    // Prints its caption and text, and answers OK.
    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText)
        {
            return Show(messageBoxText, "", MessageBoxButton.OK);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            // This returns without waiting, whereas the phone's MessageBox blocks until the user
            // dismisses it.
            ConsolePhone.Output.WriteLine("[MessageBox]" + (caption == "" ? "" : " " + caption));
            ConsolePhone.Output.WriteLine(messageBoxText.TrimEnd());
            return MessageBoxResult.OK;
        }
    }
}

namespace System.Windows.Interop
{
    public class SilverlightHost
    {
        private Settings settings = new Settings();

        public Settings Settings
        {
            get { return settings; }
        }
    }

    public class Settings
    {
        /// <summary>
        /// The value is stored only, and no frame rate counter is drawn.
        /// </summary>
        public bool EnableFrameRateCounter { get; set; }
    }
}

namespace System.Windows.Threading
{
    // Runs an action later on the phone's own thread.
    public class Dispatcher
    {
        private SynchronizationContext context;

        internal Dispatcher(SynchronizationContext context)
        {
            this.context = context;
        }

        /// <summary>
        /// This returns nothing, whereas Silverlight's BeginInvoke returns a DispatcherOperation.
        /// </summary>
        public void BeginInvoke(Action a)
        {
            context.Post(delegate(object state)
            {
                a();
            }, null);
        }
    }
}

namespace System.Windows.Input
{
    public class GestureEventArgs : RoutedEventArgs
    {
    }
}

namespace System.Windows.Navigation
{
    public class NavigationService
    {
        private Microsoft.Phone.Controls.PhoneApplicationFrame frame;

        internal NavigationService(Microsoft.Phone.Controls.PhoneApplicationFrame frame)
        {
            this.frame = frame;
        }

        public bool Navigate(Uri source)
        {
            return frame.Navigate(source);
        }
    }

    /// <summary>
    /// These arguments carry nothing here, whereas the platform's arguments give the Uri and the
    /// new Content.
    /// </summary>
    public class NavigationEventArgs : EventArgs
    {
    }

    public class NavigationFailedEventArgs : EventArgs
    {
        internal NavigationFailedEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; private set; }

        public bool Handled { get; set; }
    }
}

namespace System.Windows.Markup
{
    // Names the member that an element's XAML content goes to.
    [AttributeUsage(AttributeTargets.Class)]
    internal sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}

namespace System.Windows.Ink
{
    public class Stroke
    {
    }
}

namespace System.Windows.Media.Animation
{
    public class Storyboard
    {
    }
}
