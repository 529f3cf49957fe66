// Stand-in for the AdvancedWizardControl library (not served by NuGet here): a wizard control that shows
// one page at a time above a button bar with Help, Back, Next, Finish and Cancel.
using System;
using System.Drawing;
using System.Windows.Forms;
using AdvancedWizardControl.Enums;
using AdvancedWizardControl.EventArguments;
using AdvancedWizardControl.WizardPages;

namespace AdvancedWizardControl.Wizard
{
    public class AdvancedWizard : UserControl
    {
        private const int Spacing = 6;

        private readonly Panel buttonBar;
        private readonly Button helpButton, backButton, nextButton, finishButton, cancelButton;
        private AdvancedWizardPage currentPage;

        private bool backButtonEnabled = true, nextButtonEnabled = true, finishButtonEnabled = true;
        private bool showCancelButton = true, showFinishButton = true, showHelpButton;
        private string nextButtonText = "Next >", finishButtonText = "Finish";
        private bool currentPageIsFinishPage, touchScreen, buttonsVisible = true;
        private FlatStyle flatStyle = FlatStyle.Standard;

        public AdvancedWizard()
        {
            WizardPages = new WizardPageCollection(this);
            helpButton = CreateButton("Help", (s, e) => Help?.Invoke(this, EventArgs.Empty));
            backButton = CreateButton("< Back", (s, e) => Navigate(false));
            nextButton = CreateButton(nextButtonText, (s, e) => ClickNext());
            finishButton = CreateButton(finishButtonText, (s, e) => Finish?.Invoke(this, EventArgs.Empty));
            cancelButton = CreateButton("Cancel", (s, e) => Cancel?.Invoke(this, EventArgs.Empty));
            buttonBar = new Panel { Dock = DockStyle.Bottom };
            buttonBar.Controls.AddRange(new Control[] { helpButton, backButton, nextButton, finishButton, cancelButton });
            buttonBar.Layout += (s, e) => LayoutButtons();
            buttonBar.Paint += (s, e) => e.Graphics.DrawLine(SystemPens.ControlDark, 0, 0, buttonBar.Width, 0);
            Controls.Add(buttonBar);
            UpdateButtons();
        }

        public event EventHandler<WizardEventArgs> Next;

        public event EventHandler<WizardEventArgs> Back;

        public event EventHandler Finish;

        public event EventHandler Cancel;

        public event EventHandler Help;

        public event EventHandler<WizardPageChangedEventArgs> PageChanged;

        public WizardPageCollection WizardPages { get; }

        public AdvancedWizardPage CurrentPage => currentPage;

        /// <summary>Back is enabled only when this is set and the current page is not the first.</summary>
        public bool BackButtonEnabled { get => backButtonEnabled; set { backButtonEnabled = value; UpdateButtons(); } }

        public bool NextButtonEnabled { get => nextButtonEnabled; set { nextButtonEnabled = value; UpdateButtons(); } }

        /// <summary>Finish is enabled only when this is set and the current page is a finish page.</summary>
        public bool FinishButtonEnabled { get => finishButtonEnabled; set { finishButtonEnabled = value; UpdateButtons(); } }

        public string BackButtonText { get => backButton.Text; set => backButton.Text = value; }

        public string NextButtonText { get => nextButtonText; set { nextButtonText = value; UpdateButtons(); } }

        public string FinishButtonText { get => finishButtonText; set { finishButtonText = value; UpdateButtons(); } }

        public string CancelButtonText { get => cancelButton.Text; set => cancelButton.Text = value; }

        public string HelpButtonText { get => helpButton.Text; set => helpButton.Text = value; }

        /// <summary>Shows the Cancel button.</summary>
        public bool CancelButton { get => showCancelButton; set { showCancelButton = value; UpdateButtons(); } }

        /// <summary>Shows a separate Finish button; without it, Next turns into Finish on a finish page.</summary>
        public bool FinishButton { get => showFinishButton; set { showFinishButton = value; UpdateButtons(); } }

        /// <summary>Shows the Help button.</summary>
        public bool HelpButton { get => showHelpButton; set { showHelpButton = value; UpdateButtons(); } }

        public bool ButtonsVisible { get => buttonsVisible; set { buttonsVisible = value; buttonBar.Visible = value; } }

        public ButtonLayoutKind ButtonLayout { get; set; }

        public FlatStyle FlatStyle { get => flatStyle; set { flatStyle = value; UpdateButtons(); } }

        /// <summary>Enter presses Next (or Finish) and Escape presses Cancel.</summary>
        public bool ProcessKeys { get; set; }

        /// <summary>Larger buttons for touch screens.</summary>
        public bool TouchScreen { get => touchScreen; set { touchScreen = value; UpdateButtons(); } }

        /// <summary>Marks the current page as a finish page; reset on every page change. The last page always is one.</summary>
        public bool CurrentPageIsFinishPage { get => currentPageIsFinishPage; set { currentPageIsFinishPage = value; UpdateButtons(); } }

        /// <summary>Does what a click on Next does: Finish on a finish page without a Finish button, otherwise the next page.</summary>
        public void ClickNext()
        {
            if (!showFinishButton && IsFinishPage)
            {
                Finish?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                Navigate(true);
            }
        }

        internal void OnPageAdded(AdvancedWizardPage page)
        {
            page.Dock = DockStyle.Fill;
            if (page.Parent != this)
            {
                Controls.Add(page);
            }
            if (currentPage == null)
            {
                ShowPage(page);
            }
            else
            {
                page.Visible = false;
                UpdateButtons();
            }
        }

        internal void OnPageRemoved(AdvancedWizardPage page, int index)
        {
            if (page.Parent == this)
            {
                Controls.Remove(page);
            }
            if (page == currentPage)
            {
                currentPage = null;
                if (WizardPages.Count > 0)
                {
                    ShowPage(WizardPages[Math.Min(index, WizardPages.Count - 1)]);
                }
            }
            UpdateButtons();
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            if (e.Control is AdvancedWizardPage page)
            {
                page.Visible = page == currentPage;
            }
            // The button bar docks first, so pages filling the rest stay above it.
            buttonBar.SendToBack();
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (ProcessKeys && keyData == Keys.Enter && nextButton.Enabled)
            {
                ClickNext();
                return true;
            }
            if (ProcessKeys && keyData == Keys.Escape && showCancelButton)
            {
                Cancel?.Invoke(this, EventArgs.Empty);
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        private bool IsFinishPage => currentPageIsFinishPage
            || (currentPage != null && WizardPages.IndexOf(currentPage) == WizardPages.Count - 1);

        /// <summary>
        /// Raises Next or Back, whose handler may refuse the change or pick another page, then shows
        /// the chosen page. Back is switched on after a move unless the handler set it itself.
        /// </summary>
        private void Navigate(bool forward)
        {
            int index = WizardPages.IndexOf(currentPage);
            if (index < 0 || (!forward && index == 0))
            {
                return;
            }
            int target = forward ? index + 1 : Math.Min(currentPage.PreviousPage, index - 1);
            var args = new WizardEventArgs(index, target);
            bool backBefore = backButtonEnabled;
            (forward ? Next : Back)?.Invoke(this, args);
            target = args.NextPageIndex;
            if (!args.AllowPageChange || target < 0 || target >= WizardPages.Count || target == index)
            {
                return;
            }
            AdvancedWizardPage page = WizardPages[target];
            if (forward)
            {
                page.PreviousPage = index;
            }
            if (backButtonEnabled == backBefore)
            {
                backButtonEnabled = target > 0;
            }
            ShowPage(page);
        }

        private void ShowPage(AdvancedWizardPage page)
        {
            currentPage = page;
            currentPageIsFinishPage = false;
            foreach (AdvancedWizardPage each in WizardPages)
            {
                each.Visible = each == page;
            }
            page.BringToFront();
            buttonBar.SendToBack();
            UpdateButtons();
            PageChanged?.Invoke(this, new WizardPageChangedEventArgs(page));
        }

        private void UpdateButtons()
        {
            if (buttonBar == null)
            {
                return;   // still in the constructor
            }
            int index = currentPage == null ? -1 : WizardPages.IndexOf(currentPage);
            bool finishPage = index >= 0 && IsFinishPage;
            backButton.Enabled = backButtonEnabled && index > 0;
            finishButton.Visible = showFinishButton;
            finishButton.Enabled = finishButtonEnabled && finishPage;
            if (showFinishButton || !finishPage)
            {
                nextButton.Text = nextButtonText;
                nextButton.Enabled = nextButtonEnabled && index >= 0 && !finishPage;
            }
            else
            {
                nextButton.Text = finishButtonText;
                nextButton.Enabled = finishButtonEnabled;
            }
            finishButton.Text = finishButtonText;
            cancelButton.Visible = showCancelButton;
            helpButton.Visible = showHelpButton;
            foreach (Control button in buttonBar.Controls)
            {
                ((Button)button).FlatStyle = flatStyle;
            }
            LayoutButtons();
        }

        private void LayoutButtons()
        {
            var size = touchScreen ? new Size(100, 40) : new Size(75, 23);
            buttonBar.Height = size.Height + 2 * 8 + 1;
            int top = 1 + (buttonBar.Height - 1 - size.Height) / 2;
            int right = buttonBar.Width - 8;
            foreach (Button button in new[] { cancelButton, finishButton, nextButton, backButton })
            {
                if ((button == cancelButton && !showCancelButton) || (button == finishButton && !showFinishButton))
                {
                    continue;
                }
                right -= size.Width;
                button.Bounds = new Rectangle(right, top, size.Width, size.Height);
                right -= Spacing;
            }
            helpButton.Bounds = new Rectangle(8, top, size.Width, size.Height);
        }

        private static Button CreateButton(string text, EventHandler click)
        {
            var button = new Button { Text = text, UseVisualStyleBackColor = true };
            button.Click += click;
            return button;
        }
    }
}
