/*
 * Frames a Windows Forms control with a title, a comment and a close button, whose look comes from
 * the "FormUCStyle" style. The constructor applies that style. OnApplyTemplate then finds the
 * template's named parts and binds each one to the matching dependency property on this instance,
 * so later property changes reach the template. Clicking the close button raises CloseEvent with
 * this control as sender.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace TalsaTix.WPF.Controls
{
    public class UCForm : UserControl
    {
        /// <summary>
        /// Registered with a null default, so the property holds no Windows Forms control until one
        /// is assigned.
        /// </summary>
        public static readonly DependencyProperty FormContentProperty =
            DependencyProperty.Register(
             "FormContent",
             typeof(System.Windows.Forms.Control),
             typeof(UCForm),
             new PropertyMetadata(null)
         );

        public System.Windows.Forms.Control FormContent
        {
            get { return (System.Windows.Forms.Control)GetValue(FormContentProperty); }
            set { SetValue(FormContentProperty, value); }
        }

        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register(
             "Title",
             typeof(string),
             typeof(UCForm),
             new PropertyMetadata(null)
         );
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// Comment defaults to an empty string, while Title and the tooltip default to null.
        /// </summary>
        public static readonly DependencyProperty CommentProperty =
            DependencyProperty.Register(
             "Comment",
             typeof(string),
             typeof(UCForm),
             new PropertyMetadata("")
         );
        public string Comment
        {
            get { return (string)GetValue(CommentProperty); }
            set { SetValue(CommentProperty, value); }
        }

        public static readonly DependencyProperty CloseButtonToolTipProperty =
            DependencyProperty.Register(
             "CloseButtonToolTip",
             typeof(string),
             typeof(UCForm),
             new PropertyMetadata(null)
         );
        public string CloseButtonToolTip
        {
            get { return (string)GetValue(CloseButtonToolTipProperty); }
            set { SetValue(CloseButtonToolTipProperty, value); }
        }

        /// <summary>
        /// Defaults to Visible, so the close button shows unless a caller hides it.
        /// </summary>
        public static readonly DependencyProperty CloseButtonVisibilityProperty =
            DependencyProperty.Register(
             "CloseButtonVisibility",
             typeof(Visibility),
             typeof(UCForm),
             new PropertyMetadata(Visibility.Visible)
         );
        public Visibility CloseButtonVisibility
        {
            get { return (Visibility)GetValue(CloseButtonVisibilityProperty); }
            set { SetValue(CloseButtonVisibilityProperty, value); }
        }

        public delegate void CloseEventHandler(object sender, RoutedEventArgs e);
        public event CloseEventHandler CloseEvent;
        private void RaiseCloseEvent(object sender, RoutedEventArgs e)
        {
            // With no subscribers the event field is null, and invoking it would throw, so the
            // call is skipped.
            if (this.CloseEvent != null)
                this.CloseEvent(sender, e);
        }

        public UCForm()
        {
            // FindResource throws if the key cannot be resolved, so the style must be reachable
            // from this control's or the application's resources when the control is constructed.
            this.Style =
            (Style)this.FindResource("FormUCStyle");
        }

        public override void OnApplyTemplate()
        {
            // Each part is optional: a template without one skips that wiring, but a part with the
            // name and a different type would make the cast throw.
            var closeButton = this.GetTemplateChild("CloseButton");
            if (closeButton != null)
            {
                ((Button)closeButton).Click += FormClose_Click;
                // The source is set to this control rather than taken from DataContext, so the
                // binding follows the control's own property even when the DataContext is
                // something else.
                var tipBinding = new Binding("CloseButtonToolTip");
                tipBinding.Source = this;
                ((Button)closeButton).SetBinding(Button.ToolTipProperty, tipBinding);
                var visibilityBinding = new Binding("CloseButtonVisibility");
                visibilityBinding.Source = this;
                ((Button)closeButton).SetBinding(Button.VisibilityProperty, visibilityBinding);
            }
            var titleLabel = this.GetTemplateChild("TitleLabel");
            if (titleLabel != null)
            {
                var titleBinding = new Binding("Title");
                titleBinding.Source = this;
                ((Label)titleLabel).SetBinding(Label.ContentProperty, titleBinding);
            }
            
            var commentLabel = this.GetTemplateChild("CommentLabel");
            if (commentLabel != null)
            {
                var commentBinding = new Binding("Comment");
                commentBinding.Source = this;
                ((Label)commentLabel).SetBinding(Label.ContentProperty, commentBinding);
            }

            base.OnApplyTemplate();
        }

        /// <summary>
        /// Passes this control instead of the button as sender, so subscribers receive the UCForm.
        /// </summary>
        private void FormClose_Click(object sender, RoutedEventArgs e)
        {
            this.RaiseCloseEvent(this, e);
        }
    }
}
