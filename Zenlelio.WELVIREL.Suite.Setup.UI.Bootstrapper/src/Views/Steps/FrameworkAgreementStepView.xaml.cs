/*
 * Loads the framework agreement into the step's rich text box as RTF when the view is built. It
 * picks a file in the application base folder for the current UI language and otherwise falls back
 * to the EN file. If neither file exists, the box keeps only its XAML content.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;

namespace Zenlelio.WELVIREL.Suite.Setup.UI.Bootstrapper.Views.Steps
{
    [ExcludeFromCodeCoverage]
    public partial class FrameworkAgreementStepView
    {
        internal const string FRAMEWORK_AGREEMENT_FILE_NAME_PREFIX = "ZENLELIO_Framework_Agreement_ZQS_";
        internal const string FRAMEWORK_AGREEMENT_FILE_EXTENSION = ".rtf";
        internal const string DEFAULT_CULTURE = "EN";

        public FrameworkAgreementStepView()
        {
            this.InitializeComponent();

            // All three strings make up the file name for now e.g. "ZENLELIO_Framework_Agreement_ZQS_EN.rtf"
            // If no file exists for the current culture, display the file for the default culture
            var filePath = GetFrameworkAgreementFilePath();

            if (System.IO.File.Exists(filePath))
            {
                // The using declaration closes the stream when the constructor returns.
                using var fs = System.IO.File.OpenRead(filePath);

                // Selecting everything first makes Selection.Load replace the whole document
                // instead of inserting at the caret.
                this.FrameworkAgreementTextBox.SelectAll();
                this.FrameworkAgreementTextBox.Selection.Load(fs, System.Windows.DataFormats.Rtf);
                // Collapses the selection to its start, so the loaded text is not left
                // highlighted.
                this.FrameworkAgreementTextBox.Selection.Select(this.FrameworkAgreementTextBox.Selection.Start, this.FrameworkAgreementTextBox.Selection.Start);
            }
        }

        private string? GetFrameworkAgreementFilePath()
        {
            // The name is prefix + upper-cased two-letter language + .rtf, so a German UI culture
            // gives the prefix followed by DE.rtf.
            var filePath = Path.Combine(AppContext.BaseDirectory, FRAMEWORK_AGREEMENT_FILE_NAME_PREFIX + CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToUpper() + FRAMEWORK_AGREEMENT_FILE_EXTENSION);

            if (!File.Exists(filePath))
            {
                filePath = Path.Combine(AppContext.BaseDirectory, FRAMEWORK_AGREEMENT_FILE_NAME_PREFIX + DEFAULT_CULTURE + FRAMEWORK_AGREEMENT_FILE_EXTENSION);

                if (!File.Exists(filePath))
                {
                    // Null means neither file exists; File.Exists(null) returns false, so the
                    // constructor then loads nothing.
                    filePath = null;
                }
            }

            return filePath;
        }
    }
}
