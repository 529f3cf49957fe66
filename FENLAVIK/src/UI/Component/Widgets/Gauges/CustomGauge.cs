using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Controls;
using System.Windows.Media;
using FENLAVIK.UI.Model.Main;
using FENLAVIK.ExtensionMethods.Generic;
using FENLAVIK.Util.ComponentModel;
using FENLAVIK.UI;
using FENLAVIK.Models.Data.DataLink;
using System.Windows;
using System.Drawing;
using FENLAVIK.UI.Views.Widgets;
using FENLAVIK.UI.Views.Widgets.Gauge;
using Microsoft.VisualBasic; // for InputBox
using FENLAVIK.Xml.Model.Layout.V2.Widgets;
using System.Linq;
using System.Windows.Controls.Primitives;

namespace FENLAVIK.UI.Component.Widgets.Gauges {
	/// <summary>
	/// Gauge widget.<br/>
	/// Displays a rounded dial with styled-colored progress bar.
	/// </summary>
	public class CustomGauge : DataModelWidgetControl<DataLinkModel>, IGaugeControl, IBasicControl {

		// gauge sections
		private AngularSection lowSection ;
		private AngularSection normalSection;
		private AngularSection maxSection;

		// gauge divisions
		private int divisions;

		// Gauge lower and upper values
		private double minValue;
		private double maxValue;

		// running value
		private double value;

		// Gauge warnings values
		private double minWarning = double.NegativeInfinity;
		private double maxWarning = double.PositiveInfinity;
		
		// UI: TextBlock for Value >> Widget Canvas
		private TextBlock ValueTextBlock { get; set; }

		/// <summary>
		/// Gets invoked when a property value, linked to the datamodel will've changed.
		/// </summary>
		public event EventHandler MinValueChanged;

		/// <summary>
		/// Gets invoked when a property value, linked to the datamodel will've changed.
		/// </summary>
		public event EventHandler MaxValueChanged;

		/// <summary>
		/// Gets invoked when a property value, linked to the datamodel will've changed.
		/// </summary>
		public event EventHandler MinWarningChanged;

		/// <summary>
		/// Gets invoked when a property value, linked to the datamodel will've changed.
		/// </summary>
		public event EventHandler MaxWarningChanged;

		/// <summary>
		/// Gets invoked when a property value, linked to the datamodel will've changed.
		/// </summary>
		public event EventHandler DivisionsChanged;

		/// <summary>
		/// Gets or sets the number of divisions
		/// </summary>
		public int Divisions {
			get {
				return divisions;
			}
			set {
				// Events and the section resize fire only on a real change.
				if(divisions != value) {
					divisions = value;
					this.InvokeSafe(DivisionsChanged, this, EventArgs.Empty);

					UpdateSections();
				}
			}
		}

		/// <summary>
		/// Gets or sets the minimum value.
		/// </summary>
		public double MinValue {
			get {
				return minValue;
			}

			set {
				// A value equal to the current maximum is silently ignored, and no event is
				// raised.
				if(MaxValue == value)
					return; // can't have both values set to the same

				if(minValue != value) {
					minValue = value;
					this.InvokeSafe(MinValueChanged, this, EventArgs.Empty);

					angularGauge.FromValue = minValue;

					// Resizing the gauge sections
					UpdateSections();
				}
			}
		}

		/// <summary>
		/// Gets or sets the maximum value.
		/// </summary>
		public double MaxValue {
			get {
				return maxValue;
			}

			set {
				// A value equal to the current minimum is silently ignored, and no event is
				// raised.
				if(MinValue == value)
					return; // can't have both values set to the same

				if(maxValue != value) {
					maxValue = value;
					this.InvokeSafe(MaxValueChanged, this, EventArgs.Empty);

					angularGauge.ToValue = maxValue;

					// Resizing the gauge sections
					UpdateSections();
				}
			}
		}

		/// <summary>
		/// Gets or sets the actual gauge value.
		/// </summary>
		public double Value {
			get {
				return value;
			}

			set {
				// There is no change check and no event here. The needle is moved on every set.
				this.value = value;
				angularGauge.Value = value;
			}
		}

		/// <summary>
		/// Gets or sets the minimum warning value.
		/// </summary>
		public double MinWarning {
			get {
				return minWarning;
			}

			set {
				// Range limits
				if(value <= MinValue || value >= MaxValue)
					return;
				if(minWarning != value) {
					minWarning = value;
					this.InvokeSafe(MinWarningChanged, this, EventArgs.Empty);

					// resizing sections -- as usually needed
					UpdateSections();
				}
			}
		}

		/// <summary>
		/// Gets or sets the maximum warning value.
		/// </summary>
		public double MaxWarning {
			get {
				return maxWarning;
			}

			set {
				// Range limits
				if(value <= MinValue || value >= MaxValue)
					return;

				if(maxWarning != value) {
					maxWarning = value;
					this.InvokeSafe(MaxWarningChanged, this, EventArgs.Empty);

					// resizing sections -- as usually needed
					UpdateSections();
				}
			}
		}

		/// <summary>
		/// Recomputes the three coloured bands from the range and warning limits. With range 0..100
		/// and warnings 20 and 80, the bands are low 0..20, normal 20..80 and high 80..100. With no
		/// warnings set (the infinities), normal spans 0..100 and both warning bands collapse to
		/// 0..0.
		/// </summary>
		private void UpdateSections() {
			SuspendLayout();

			// normal section's lower limit is the highest between MinValue and MinWarning
			double normalSectionFrom = MinValue;
			if(normalSectionFrom < MinWarning)
				normalSectionFrom = MinWarning;

			// ... and the upper limit is the lowest between MaxValue and MaxWarning
			double normalSectionTo = MaxValue;
			if(normalSectionTo > MaxWarning)
				normalSectionTo = MaxWarning;

			// Setting up normal section
			normalSection.FromValue = normalSectionFrom;
			normalSection.ToValue = normalSectionTo;

			// Warning sections
			if (minWarning >= MinValue) {
				lowSection.FromValue = MinValue;
				lowSection.ToValue = minWarning;
			} else {
				lowSection.FromValue = 0.0;
				lowSection.ToValue = 0.0;
			}

			if (maxWarning <= MaxValue) {
				maxSection.FromValue = maxWarning;
				maxSection.ToValue = MaxValue;
			} else {
				maxSection.FromValue = 0.0;
				maxSection.ToValue = 0.0;
			}

			// Calcular el TickStep
			var tickStep = (MaxValue - MinValue) / Divisions;
			if (tickStep != 0.0)
				angularGauge.TickStep = tickStep;

			// Remove tick labels (0,1,2,3...)
			angularGauge.LabelsStep = MaxValue - MinValue;

			ResumeLayout(false);
		}

		public void RefreshDataLinkModel() {
			// refreshing sync/async, safe operations
			TaskDispatcher.ScheduleAction(UI_RefreshDataLinkModel);

			TaskDispatcher.ScheduleAction(UI_RefreshValue);
		}

		/// <summary>
		/// Constructor; produces a gauge, but needs to be <see cref="IBasicControl.Size"/> in order <br/>
		/// to work properly.
		/// </summary>
		public CustomGauge(IApplicationModel applicationModel, GaugeWidget widget) : base(applicationModel) {

			// Initializing controls
			InitializeComponent();

			//auto check pixel scale
			PixelLayoutScaling.Apply(this, "CustomGauge", true);
			
			ShouldGrabFocus = true;

			DataModelChangeNotifier.DataId = widget.DataLink;

			// Using layout engine for better experience
			SuspendLayout();

			// NameLabel
			nameLabel.ForeColor = Theme.DigitalReadOutForeOnlineColor;
			nameLabel.BackColor = System.Drawing.Color.Transparent;

			// Gauge
			angularGauge.BackColor = System.Drawing.Color.Transparent;
			angularGauge.NeedleFill = ColorUtils.BrushFromSystemDrawingColor(Theme.DigitalReadOutForeOnlineColor);

			angularGauge.TicksForeground = System.Windows.Media.Brushes.White;
			angularGauge.Base.Foreground = System.Windows.Media.Brushes.White;

			angularGauge.Base.FontWeight = System.Windows.FontWeights.Bold;
			angularGauge.Base.FontSize = 16;

			angularGauge.SectionsInnerRadius = 0.9;
			angularGauge.DisableAnimations = true;

			//Widget properties passed through the constructor
			if (widget.Divisions <= 0)
				widget.Divisions = 1;
			divisions = widget.Divisions;

			// An empty or inverted range is widened to one unit above the minimum, so 5..5 becomes
			// 5..6. This keeps the tick step and section maths positive.
			if (widget.MinValue >= widget.MaxValue) {
				widget.MaxValue = widget.MinValue + 1;
			}
			minWarning = widget.MinWarning.HasValue ? widget.MinWarning.Value : Double.NegativeInfinity;
			maxWarning = widget.MaxWarning.HasValue ? widget.MaxWarning.Value : Double.PositiveInfinity;

			minValue = widget.MinValue;
			maxValue = widget.MaxValue;

			angularGauge.FromValue = MinValue;
			angularGauge.ToValue = MaxValue;

			var gaugeRange = angularGauge.ToValue - angularGauge.FromValue;
			var TickStep = gaugeRange / Divisions;
			// Falls back to 1.0 if the computed step is not positive.
			angularGauge.TickStep = TickStep > 0 ? TickStep : 1.0;

			// Remove tick labels (0,1,2,3...)
			angularGauge.LabelsStep = MaxValue - MinValue;

			//Inicializa los valores de las bandas de color del arco
			lowSection = new AngularSection { Fill = ColorUtils.BrushFromSystemWindowsMediaColor(System.Windows.Media.Colors.Gray) };
			angularGauge.Sections.Add(lowSection);
			normalSection = new AngularSection { Fill = ColorUtils.BrushFromSystemWindowsMediaColor(System.Windows.Media.Colors.Aqua) };
			angularGauge.Sections.Add(normalSection);
			maxSection = new AngularSection { Fill = ColorUtils.BrushFromSystemDrawingColor(Theme.DigitalReadOutForeOnlineColor) };
			angularGauge.Sections.Add(maxSection);
			UpdateSections();

			// gauge starts in 0
			Value = 0;

			//raiseSize changed in order to update the gauge value text location
			angularGauge.Base.SizeChanged += Gauge_SizeChanged;

			ValueTextBlock = new TextBlock();
			this.ValueTextBlock.Text = "##";

			// gauge has no menu button
			widgetMenu.HideMenuButton();
			widgetMenu.HideSaveButton();

			//disposing validation
			this.Disposed += CustomGauge_Disposed;

			ResumeLayout(false);
		}

		/// <summary>
		/// The handler is attached on model change, so it is removed here to stop updates reaching
		/// a disposed control.
		/// </summary>
		private void CustomGauge_Disposed(object sender, EventArgs e) {
			//Event removal
			if(DataModel != null)
				DataModel.PropertyChanged -= DataLinkModel_PropertyChanged;
		}

		protected override void OnDataModelChanging(DataLinkModel model) {
			// Detaches from the outgoing model, so a later model swap does not leave this gauge
			// handling two models' events.
			if(model != null)
				model.PropertyChanged -= DataLinkModel_PropertyChanged;

			base.OnDataModelChanging(model);
		}

		protected override void OnDataModelChanged(DataLinkModel model) {
			if(model != null)
				model.PropertyChanged += DataLinkModel_PropertyChanged;

			RefreshDataLinkModel();

			base.OnDataModelChanged(model);
		}

		/// <summary>
		/// Resizing moves the dial centre, so the label is re-centred.
		/// </summary>
		private void Gauge_SizeChanged(object sender, SizeChangedEventArgs e) {
			//Use for update the text location
			DrawValueTextBlock(true);
		}

		/// <summary>
		/// Keeps a value label centred under the dial, inside the gauge's WPF canvas. The label is
		/// added to the canvas the first time this is called.
		/// </summary>
		private void DrawValueTextBlock(bool forceLayout = false) {
			Canvas gaugeCanvas = this.angularGauge.Base.Content as System.Windows.Controls.Canvas;
			bool contains = gaugeCanvas.Children.Contains(ValueTextBlock);

			// Two decimals, so 3.14159 shows as "3.14".
			var newText = angularGauge.Value.ToString("F" + 2.ToString());
			// Skips the work when nothing visible would change. A size change passes forceLayout
			// so the label is repositioned even when the text is unchanged.
			if (!forceLayout && contains && ValueTextBlock.Text == newText)
				return;

			//updating text and force layout update
			ValueTextBlock.Text = newText;
			// The layout pass comes before ActualWidth is read for centring.
			ValueTextBlock.Arrange(default(Rect));

			Canvas.SetLeft(ValueTextBlock, angularGauge.Base.ActualWidth / 2 - ValueTextBlock.ActualWidth / 2);
			// The label sits 20 units below the dial centre.
			Canvas.SetTop(ValueTextBlock, angularGauge.Base.ActualHeight / 2 + 20);

			if (!contains) {
				//location register
				System.Windows.Controls.Panel.SetZIndex(ValueTextBlock, gaugeCanvas.Children.Count);
				gaugeCanvas.Children.Add(ValueTextBlock);
			}
		}

		private void DataLinkModel_PropertyChanged(object sender, PropertyValueChangedEventArgs e) {
			if (e.PropertyName.Equals(nameof(DataLinkModel.Value))) {
				var value = e.NewValue;
				// Only float payloads trigger a refresh. Other value types for the Value property
				// are ignored.
				if (value is float floatValue) {
					TaskDispatcher.ScheduleAction(UI_RefreshValue);
				}
			}
		}

		public void UI_RefreshValue() {
			// The refresh is queued, so the control may already be disposed when it runs.
			if (IsDisposed || Disposing)
				return;
			if (DataModel != null) {
				// An out-of-range reading leaves the needle where it was. The text is still
				// redrawn, but it shows the needle value, so it also stays at the last in-range
				// value.
				if (DataModel.Value >= MinValue && DataModel.Value <= MaxValue) {
					this.Value = DataModel.Value;
				}
				DrawValueTextBlock();
			}
		}

		private void CM_SetMinValueHandler(object sender, EventArgs e) {
			// Input data processing
			String min;
			// An empty result (Cancel) fails parsing and leaves everything unchanged.
			min = Interaction.InputBox("Set value", "Please enter a lower limit for " + DataModel.Name, MinValue.ToString());
			float minFloatValue;
			// Is it a valid value?
			if (float.TryParse(min, out minFloatValue)) {
				// Check if min >= max
				if (minFloatValue <= MaxValue) {
					// Both the model and the widget are updated, so the limit is kept with the
					// data link.
					DataModel.MinValue = minFloatValue;
					MinValue = minFloatValue;
				}
				else {
					System.Windows.Forms.MessageBox.Show("Minimum value must be lower than Maximum value.", "Invalid value", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		private void CM_SetMaxValueHandler(object sender, EventArgs e) {
			// Input data processing
			String max;
			max = Interaction.InputBox("Set value", "Please enter an upper limit for " + DataModel.Name, MaxValue.ToString());
			float maxFloatValue;
			// Is it a valid value?
			if (float.TryParse(max, out maxFloatValue)) {
				// Check if max >= min
				if (maxFloatValue >= minValue) {
					DataModel.MaxValue = maxFloatValue;
					MaxValue = maxFloatValue;
				} else {
					System.Windows.Forms.MessageBox.Show("Maximum value must be greater than Minimum value.", "Invalid value", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		private void CM_SetDivisionsHandler(object sender, EventArgs e) {
			// Input data processing
			String strDivisions;
			strDivisions = Interaction.InputBox("Set value", "Please enter the number of Gauge divisions for " + DataModel.Name, Divisions.ToString());
			int intDivisions;
			// Is it a valid value?
			if (int.TryParse(strDivisions, out intDivisions)) {
				// Check if positive
				if (intDivisions > 0) {
					Divisions = intDivisions;
				} else {
					System.Windows.Forms.MessageBox.Show("Divisions value must be a positive number (Ex: 1,5,10).", "Invalid value", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		private void CM_SetMinWarningHandler(object sender, EventArgs e) {
			// Input data processing
			String currentValue;
			currentValue = Interaction.InputBox("Set value", "Please enter a minimum warning limit for " + DataModel.Name, MinWarning.ToString());
			float newValue;
			// Is it a valid value?
			if (float.TryParse(currentValue, out newValue))
				MinWarning = newValue;
		}

		private void CM_SetMaxWarningHandler(object sender, EventArgs e) {
			// Input data processing
			String currentValue;
			currentValue = Interaction.InputBox("Set value", "Please enter a maximum warning limit for " + DataModel.Name, MaxWarning.ToString());
			float newValue;
			// Is it a valid value?
			if (float.TryParse(currentValue, out newValue))
				MaxWarning = newValue;}

		/// <summary>
		/// Updates UI values based on <see cref="DataModel"/>.<br/>
		/// This method is thread-safe and will be automatically called by <see cref="FENLAVIK.UI.TaskDispatcher"/>
		/// </summary>
		public void UI_RefreshDataLinkModel() {
			// disposal validation
			if (Disposing || IsDisposed)
				return;

			// The previous menu is kept here and disposed only after the new one is assigned, so
			// the control never holds a disposed menu.
			var tempMenu = ContextMenu;

			System.Windows.Forms.ContextMenu menu;

			// Model has DataId
			if (DataModel != null) {
				nameLabel.Text = DataModel.Name;

				menu = new System.Windows.Forms.ContextMenu();
				menu.MenuItems.Add(
					new System.Windows.Forms.MenuItem("Display", new[]{
					new System.Windows.Forms.MenuItem("Set Min Value", CM_SetMinValueHandler),
					new System.Windows.Forms.MenuItem("Set Max Value", CM_SetMaxValueHandler),
					new System.Windows.Forms.MenuItem("Set Divisions", CM_SetDivisionsHandler),
					new System.Windows.Forms.MenuItem("Set Min Warning", CM_SetMinWarningHandler),
					new System.Windows.Forms.MenuItem("Set Max Warning", CM_SetMaxWarningHandler)
				}));

				ContextMenu = menu;
			}
			// Model doesn't have DataId
			else {
				// Without a model the handlers would dereference DataModel, so an empty menu is
				// installed instead.
				nameLabel.Text = "???";
				ContextMenu = new System.Windows.Forms.ContextMenu(); // empty
			}
			
			tempMenu?.Dispose();
		}

		private LiveCharts.WinForms.AngularGauge angularGauge;
		private System.Windows.Forms.Label nameLabel;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing) {
			if(disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
            this.angularGauge = new LiveCharts.WinForms.AngularGauge();
            this.nameLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.markError)).BeginInit();
            this.mainContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainContainer
            // 
            this.mainContainer.Controls.Add(this.nameLabel);
            this.mainContainer.Controls.Add(this.angularGauge);
            this.mainContainer.Size = new System.Drawing.Size(300, 300);
            this.mainContainer.Controls.SetChildIndex(this.angularGauge, 0);
            this.mainContainer.Controls.SetChildIndex(this.nameLabel, 0);
            // 
            // angularGauge
            // 
            this.angularGauge.Dock = System.Windows.Forms.DockStyle.Fill;
            this.angularGauge.Location = new System.Drawing.Point(0, 0);
            this.angularGauge.Name = "angularGauge";
            this.angularGauge.Size = new System.Drawing.Size(300, 300);
            this.angularGauge.TabIndex = 0;
            this.angularGauge.Text = "angularGauge";
            // 
            // nameLabel
            // 
            this.nameLabel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.nameLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.nameLabel.Location = new System.Drawing.Point(0, 275);
            this.nameLabel.Name = "nameLabel";
            this.nameLabel.Size = new System.Drawing.Size(300, 25);
            this.nameLabel.TabIndex = 2;
            this.nameLabel.Text = "nameLabel";
            this.nameLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // CustomGauge
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.MinimumSize = new System.Drawing.Size(100, 100);
            this.Name = "CustomGauge";
            this.Size = new System.Drawing.Size(300, 300);
            ((System.ComponentModel.ISupportInitialize)(this.markError)).EndInit();
            this.mainContainer.ResumeLayout(false);
            this.mainContainer.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        // UI interface compatibility
        event EventHandler IBasicControl.Enter {
			add {
				this.Enter += value;
			}
			remove {
				this.Enter -= value;
			}
		}

		event EventHandler IBasicControl.Leave {
			add {
				this.Leave += value;
			}
			remove {
				this.Leave -= value;
			}
		}

		System.Drawing.Size IBasicControl.Size {
			get {
				return this.Size;
			}
			set {
				this.Size = value;
			}
		}

		event EventHandler IBasicControl.SizeChanged {
			add {
				this.SizeChanged += value;
			}
			remove {
				this.SizeChanged -= value;
			}
		}

		System.Drawing.Point IBasicControl.Location {
			get {
				return this.Location;
			}
			set {
				this.Location = value;
			}
		}

		event EventHandler IBasicControl.LocationChanged {
			add {
				this.LocationChanged += value;
			}
			remove {
				this.LocationChanged -= value;
			}
		}
	}
}
