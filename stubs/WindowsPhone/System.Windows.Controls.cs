// Stand-in for Silverlight's controls (System.Windows.Controls) that AiQunFa's XAML and code name.
using System.Collections.Generic;
using System.Windows.Markup;

namespace System.Windows.Controls
{
    [ContentProperty("Children")]
    public class Panel : FrameworkElement
    {
        private List<UIElement> children = new List<UIElement>();

        public List<UIElement> Children
        {
            get { return children; }
        }

        internal override IEnumerable<UIElement> Visuals()
        {
            return children;
        }
    }

    public class Grid : Panel
    {
    }

    public class StackPanel : Panel
    {
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; }
    }

    [ContentProperty("Content")]
    public class ContentControl : FrameworkElement
    {
        public object Content { get; set; }

        internal override IEnumerable<UIElement> Visuals()
        {
            UIElement content = Content as UIElement;
            return content == null ? new UIElement[0] : new UIElement[] { content };
        }
    }

    public class Button : ContentControl
    {
        public event EventHandler<RoutedEventArgs> Click;

        internal void RaiseClick()
        {
            if (Click != null)
            {
                Click(this, new RoutedEventArgs());
            }
        }
    }

    public class CheckBox : ContentControl
    {
        /// <summary>
        /// IsChecked is a plain bool here, whereas Silverlight's IsChecked is a nullable bool with
        /// a third, indeterminate state.
        /// </summary>
        public bool IsChecked { get; set; }
    }

    public class SelectionChangedEventArgs : RoutedEventArgs
    {
    }
}
