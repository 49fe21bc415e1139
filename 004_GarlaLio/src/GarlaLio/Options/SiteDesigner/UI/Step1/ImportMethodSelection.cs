/*
 * Builds the first wizard step's WPF content in code and binds it to a view model that also serves
 * as the DataContext. The access code box writes to the view model on every keystroke. The
 * read-only file box only shows the name the view model sets after the browse button picks a file.
 * Init hands the shared wizard data to the view model. A failure when browsing or opening the user
 * guide is tracked and not shown to the user.
 */
namespace GarlaLio.Options.SiteDesigner.UI.Step1
{
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Documents;
    using Telvonex.OptimizerCommon.Tracking;

    /// <summary>
    /// Step 1 content: an access code box, or a local project file chosen with the browse button,
    /// and a link to the user guide.
    /// </summary>
    internal class ImportMethodSelection : UserControl
    {
        public ImportMethodSelection()
        {
            ViewModel = new ImportMethodSelectionViewModel();
            DataContext = ViewModel;

            var codeBox = new TextBox { Width = 200, Margin = new Thickness(0, 4, 0, 12), HorizontalAlignment = HorizontalAlignment.Left };
            // PropertyChanged pushes every keystroke to AccessCodeInput, instead of waiting for
            // the box to lose focus.
            codeBox.SetBinding(TextBox.TextProperty, new Binding(nameof(ImportMethodSelectionViewModel.AccessCodeInput)) { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });

            var fileBox = new TextBox { Width = 200, IsReadOnly = true, Margin = new Thickness(0, 0, 8, 0) };
            // One-way binding, because the box is read-only and its text comes only from the view
            // model.
            fileBox.SetBinding(TextBox.TextProperty, new Binding(nameof(ImportMethodSelectionViewModel.FileNameTextBoxInput)) { Mode = BindingMode.OneWay });
            var browseButton = new Button { Content = Properties.Resources.Browse, Padding = new Thickness(8, 2, 8, 2) };
            browseButton.Click += BrowseButton_Click;
            var filePanel = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 4, 0, 12) };
            filePanel.Children.Add(fileBox);
            filePanel.Children.Add(browseButton);

            var link = new Hyperlink(new Run(Properties.Resources.SiteDesignerUserGuide));
            link.Click += (sender, e) => OpenDocumentation();

            var panel = new StackPanel { Margin = new Thickness(12) };
            panel.Children.Add(new TextBlock { Text = Properties.Resources.SiteDesignerAccessCode });
            panel.Children.Add(codeBox);
            panel.Children.Add(new TextBlock { Text = Properties.Resources.SiteDesignerProjectFile });
            panel.Children.Add(filePanel);
            panel.Children.Add(new TextBlock(link));

            // Both properties hold the same panel, so enabling or disabling MainContent affects
            // the whole step.
            MainContent = panel;
            Content = panel;
        }

        public ImportMethodSelectionViewModel ViewModel { get; }

        /// <summary>
        /// The step's content, enabled only while the step is shown.
        /// </summary>
        public FrameworkElement MainContent { get; }

        public void Init(SiteDesignImportWizardData sharedData)
        {
            // The view model reads and writes the wizard's shared data through this reference.
            ViewModel.SharedData = sharedData;
        }

        private void BrowseButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ViewModel.OpenLocalDesignFile();
            }
            catch (Exception exception)
            {
                // Only tracked. The file box keeps its previous text.
                Tracker.Instance.TrackException(exception);
            }
        }

        private static void OpenDocumentation()
        {
            try
            {
                // The documentation address is handed to the shell, which opens it with its
                // default handler.
                Process.Start(ImportMethodSelectionViewModel.DocumentationUrl);
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception);
            }
        }
    }
}
