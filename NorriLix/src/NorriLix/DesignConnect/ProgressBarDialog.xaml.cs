/*
 * Progress window with a prompt text and a percentage, both held as dependency properties.
 * Percentage has no registered default, so it reads as 0 until set.
 */
using System.Windows;
using System.Windows.Controls;

namespace NorriLix.DesignConnect
{
    /// <summary>
    /// Interaction logic for ProgressBarDialog.xaml
    /// </summary>
    public partial class ProgressBarDialog : Window
    {
        public static readonly DependencyProperty ProgressPromptProperty = DependencyProperty.Register("ProgressPrompt", typeof(string), typeof(Window));
        public static readonly DependencyProperty PercentageProperty = DependencyProperty.Register("Percentage", typeof(double), typeof(Window));

        public ProgressBarDialog()
        {
            this.InitializeComponent();
            // With the window as its own DataContext, bindings in its XAML follow ProgressPrompt
            // and Percentage as the caller sets them.
            this.DataContext = this;
        }

        public string ProgressPrompt
        {
            get { return this.GetValue(ProgressPromptProperty) as string; }
            set { this.SetValue(ProgressPromptProperty, value); }
        }
        public double Percentage
        {
            get { return (double)this.GetValue(PercentageProperty); }
            set { this.SetValue(PercentageProperty, value); }
        }
    }
}
