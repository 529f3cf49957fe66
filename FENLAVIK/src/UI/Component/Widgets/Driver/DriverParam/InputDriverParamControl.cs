/*
 * Hosts a themed text box that fills the inherited content panel, re-raises its key presses and
 * text changes as this control's own events, and cancels validation while the text does not parse
 * as a float. SetInput and SetTextBackColor apply their changes through InvokeIfRequired, and
 * SetInput replaces the text without raising InputTextChanged.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using IContainer = System.ComponentModel.IContainer;
using CancelEventArgs = System.ComponentModel.CancelEventArgs;
using FENLAVIK.ExtensionMethods.UI;
using Action = System.Action;
using FENLAVIK.UI.Views.Widgets.Driver.DriverParam;
using FENLAVIK.ExtensionMethods.Generic;

namespace FENLAVIK.UI.Component.Widgets.Driver.DriverParam
{
	public class InputDriverParamControl : DriverParamControl, IInputDriverParamControl
	{
		private System.ComponentModel.IContainer? components;
		private TextBox inputTextBox = new();

		public InputDriverParamControl()
		{
			InitializeComponent();

			contentPanel.Controls.Add(inputTextBox);
			inputTextBox.Dock = DockStyle.Fill;
			inputTextBox.ForeColor = Theme.DriveConfigForeColor;
			inputTextBox.BackColor = Theme.DriveConfigBackColor;
			inputTextBox.BorderStyle = BorderStyle.FixedSingle;
			ThemeApplicator.ApplyInput(inputTextBox);
			// The text is cleared before the handlers are attached, so this initial assignment
			// raises no InputTextChanged.
			inputTextBox.Text = "";

			// set input validating event
			inputTextBox.Validating += InputTextBox_Validating;

			// set input key press event
			inputTextBox.KeyPress += InputTextBox_KeyPress;

			// set input text changed event
			inputTextBox.TextChanged += InputTextBox_TextChanged;

			Disposed += InputDriverParamControl_Disposed;
		}

		private void InputTextBox_TextChanged(object? sender, EventArgs e)
		{
			// The forwarded sender is the inner text box, not this control.
			this.InvokeSafe(InputTextChanged, sender, e);
		}

		private void InputDriverParamControl_Disposed(object? sender, EventArgs e)
		{
			textToolTip.Dispose();
			// Handlers are detached on disposal so the text box no longer calls back into this
			// control.
			inputTextBox.TextChanged -= InputTextBox_TextChanged;
			inputTextBox.Validating -= InputTextBox_Validating;
			inputTextBox.KeyPress -= InputTextBox_KeyPress;
		}

		public event EventHandler<KeyPressEventArgs>? InputKeyPress;

		public event EventHandler? InputTextChanged;

		public string Input => inputTextBox.Text;

		private void InputTextBox_KeyPress(object? sender, KeyPressEventArgs e)
		{
			this.InvokeSafe(InputKeyPress, sender, e);
		}

		private void InputTextBox_Validating(object? sender, CancelEventArgs e)
		{
			TextBox textBox = (TextBox)sender!;

			// Parsing uses the current culture, and empty text also fails, so a blank box cancels
			// validation just as "abc" does.
			e.Cancel = !float.TryParse(textBox.Text, out _);
		}

		public void SetInput(string label)
		{
			this.InvokeIfRequired((Action)(() =>
			{
				// Detaching around the assignment keeps InputTextChanged listeners from seeing
				// this programmatic update.
				inputTextBox.TextChanged -= InputTextBox_TextChanged;
				inputTextBox.Text = label;
				inputTextBox.TextChanged += InputTextBox_TextChanged;
			}));
		}

		public void SetTextBackColor(Color color)
		{
			this.InvokeIfRequired((Action)(() =>
			{
				inputTextBox.BackColor = color;
			}));
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		private void InitializeComponent()
		{
			SuspendLayout();
			AutoScaleDimensions = new SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			Name = "InputDriverParamControl";
			ResumeLayout(false);
		}

		#endregion
	}
}
