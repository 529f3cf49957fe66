using System;
using System.ComponentModel;
using System.Drawing;

namespace FENLAVIK.UI.Component.Generic.TextBox
{
    /// <summary>
    /// Text box that shows PlaceholderText in PlaceholderTextColor while it is empty and not
    /// focused. The hint is kept in the box itself, so Text reads empty while it shows.
    /// </summary>
    public class PlaceholderTextBox : System.Windows.Forms.TextBox
    {
        private string placeholderText = string.Empty;
        private Color placeholderTextColor = Color.Gray;
        /// <summary>
        /// The colour of real text; Empty until one is set.
        /// </summary>
        private Color textColor = Color.Empty;
        private bool placeholderActive;
        private bool switching;

        public string PlaceholderText
        {
            get => placeholderText;
            set
            {
                placeholderText = value ?? string.Empty;
                if (placeholderActive)
                {
                    SetBaseText(placeholderText);
                }
                else
                {
                    UpdatePlaceholder();
                }
            }
        }

        public Color PlaceholderTextColor
        {
            get => placeholderTextColor;
            set
            {
                placeholderTextColor = value;
                if (placeholderActive)
                {
                    base.ForeColor = value;
                }
            }
        }

        public override Color ForeColor
        {
            get => !textColor.IsEmpty ? textColor : (placeholderActive ? SystemColors.WindowText : base.ForeColor);
            set
            {
                textColor = value;
                if (!placeholderActive)
                {
                    base.ForeColor = value;
                }
            }
        }

        /// <summary>
        /// Empty while the hint shows. Setting the hint text itself (as the designer does) counts
        /// as setting no text.
        /// </summary>
        [Browsable(true)]
        public override string Text
        {
            get => placeholderActive ? string.Empty : base.Text;
            set
            {
                string text = value ?? string.Empty;
                if (text.Length > 0 && text == placeholderText)
                {
                    text = string.Empty;
                }

                if (placeholderActive)
                {
                    if (text.Length == 0)
                    {
                        return;
                    }
                    HidePlaceholder();
                }
                base.Text = text;
                UpdatePlaceholder();
            }
        }

        protected override void OnGotFocus(EventArgs e)
        {
            HidePlaceholder();
            base.OnGotFocus(e);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            UpdatePlaceholder();
        }

        protected override void OnTextChanged(EventArgs e)
        {
            // Swapping the hint in or out is not a change of the user's text.
            if (!switching)
            {
                base.OnTextChanged(e);
            }
        }

        private void UpdatePlaceholder()
        {
            if (!placeholderActive && !Focused && base.Text.Length == 0 && placeholderText.Length > 0)
            {
                placeholderActive = true;
                base.ForeColor = placeholderTextColor;
                SetBaseText(placeholderText);
            }
        }

        private void HidePlaceholder()
        {
            if (placeholderActive)
            {
                placeholderActive = false;
                SetBaseText(string.Empty);
                base.ForeColor = textColor;
            }
        }

        private void SetBaseText(string text)
        {
            switching = true;
            try
            {
                base.Text = text;
            }
            finally
            {
                switching = false;
            }
        }
    }
}
