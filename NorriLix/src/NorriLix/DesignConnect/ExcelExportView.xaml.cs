/*
 * Code-behind for a modal dialog that exposes three dependency properties for binding: a prompt,
 * an entered text and a nullable append flag. The caller reads them after the dialog returns, and
 * the OK handler reports acceptance through DialogResult.
 */
using System.Windows;
using System.Windows.Controls;

namespace NorriLix.DesignConnect
{
	/// <summary>
	/// Interaction logic for ExcelExportView.xaml
	/// </summary>
	public partial class ExcelExportView : Window
	{
		public static readonly DependencyProperty PromptStringProperty = DependencyProperty.Register("PromptString", typeof(string), typeof(Window));
		public static readonly DependencyProperty TextStringProperty = DependencyProperty.Register("TextString", typeof(string), typeof(Window));
		public static readonly DependencyProperty IsAppendProperty = DependencyProperty.Register("IsAppend", typeof(bool?), typeof(Window));

		public string PromptString
		{
			get { return this.GetValue(PromptStringProperty) as string; }
			set { this.SetValue(PromptStringProperty, value); }
		}

		public string TextString
		{
			get { return this.GetValue(TextStringProperty) as string; }
			set { this.SetValue(TextStringProperty, value); }
		}

		public bool? IsAppend
		{
			get { return this.GetValue(IsAppendProperty) as bool?; }
			set { this.SetValue(IsAppendProperty, value); }
		}

		public ExcelExportView()
		{
			InitializeComponent();
			// Append starts selected, so a caller that reads IsAppend with no user change gets
			// true.
			IsAppend = true;
		}

		private void OkButton_Click(object sender, RoutedEventArgs e)
		{
			// Setting DialogResult on a window shown with ShowDialog ends that call, which then
			// returns true.
			this.DialogResult = true;
			this.Visibility = Visibility.Hidden;
		}
	}
}
