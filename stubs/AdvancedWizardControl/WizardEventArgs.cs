// Stand-in for the AdvancedWizardControl library (not served by NuGet here): arguments of the wizard's page events.
using System;
using AdvancedWizardControl.WizardPages;

namespace AdvancedWizardControl.EventArguments
{
    /// <summary>Raised before a page change; a handler may redirect it or refuse it.</summary>
    public class WizardEventArgs : EventArgs
    {
        public WizardEventArgs(int currentPageIndex, int nextPageIndex)
        {
            CurrentPageIndex = currentPageIndex;
            NextPageIndex = nextPageIndex;
        }

        public int CurrentPageIndex { get; }

        public int NextPageIndex { get; set; }

        public bool AllowPageChange { get; set; } = true;
    }

    /// <summary>Raised after a page has become the current page.</summary>
    public class WizardPageChangedEventArgs : EventArgs
    {
        public WizardPageChangedEventArgs(AdvancedWizardPage page)
        {
            Page = page;
        }

        public AdvancedWizardPage Page { get; }
    }
}
