/*
 * Shows live channel data as a LiveCharts line chart inside a WinForms widget, with a hover
 * readout and, when the widget is small, compact value labels. The constructor pads the widget's
 * data links to one per theme series color and builds one HistogramData per color. All of them
 * share this control's chart, task dispatcher and pause and time-frame settings, which the two
 * property setters push to every channel. WPF mouse and key handlers on the chart keep the hover
 * point, vertical cursor line and per-channel readout rows in step. Resize switches between a full
 * layout with legend and axis labels and a compact one with overlay labels.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using LiveCharts;
using LiveCharts.Configurations;
using LiveCharts.Definitions.Charts;
using LiveCharts.Wpf.Charts.Base;
using FENLAVIK.ExtensionMethods.Generic;
using FENLAVIK.ExtensionMethods.UI;
using FENLAVIK.UI.Model.Main;
using FENLAVIK.UI.Views.Widgets;
using FENLAVIK.UI.Views.Widgets.Histograms;
using FENLAVIK.Util.Events;
using FENLAVIK.Xml.Model.Layout.V2.Widgets;
using Label = System.Windows.Forms.Label;

namespace FENLAVIK.UI.Component.Widgets.Histograms;

public class DigitalReadoutHistogram : BasicControl, IDigitalReadoutHistogramControl, IBasicControl
{
	/// <summary>
	/// Backing field for IsPaused; every channel holds its own copy of the flag.
	/// </summary>
	private bool isPaused;
	private System.Windows.Point mouseHoverPoint;
	private TimeFrame timeFrame;
	private DigitalReadoutHoverVisualElement hoverVisualElement;
	private Line verticalLine;
	private readonly List<HistogramData> channels = new List<HistogramData>();
	private readonly Label labelHistogramName = new Label();
	private readonly Label labelCurrentValue = new Label();
	private readonly Label labelMaxValue = new Label();
	private readonly Label labelMinValue = new Label();
	private System.ComponentModel.IContainer components;
	private LiveCharts.WinForms.CartesianChart chart;
	private ContextMenuStrip chartCtxMenuRightClick;
	private ToolStripMenuItem chartMenuItemAddChannel;
	private ToolStripMenuItem chartMenuItemTimeFrame;

	/// <summary>
	/// The P key handler flips this flag; the setter stores it and then copies it to every channel.
	/// </summary>
	public bool IsPaused
	{
		get => isPaused;
		set
		{
			isPaused = value;
			foreach (HistogramData histogram in channels)
			{
				histogram.IsPaused = value;
			}
		}
	}

	/// <summary>
	/// Work runs only when the value differs, so the global time-frame event and the menu items can
	/// set it repeatedly. TimeFrameChanged is raised before the channels are updated, so handlers
	/// run while the channels still hold the old frame.
	/// </summary>
	public TimeFrame TimeFrame
	{
		get => timeFrame;
		set
		{
			if (timeFrame != value)
			{
				timeFrame = value;
				EventsExtension.InvokeSafe(this, TimeFrameChanged, this, EventArgs.Empty);
				foreach (HistogramData histogram in channels)
				{
					histogram.TimeFrame = value;
				}
			}
		}
	}

	/// <summary>
	/// Position in chart.Base pixel coordinates, written only by Chart_MouseMove and read by the
	/// hover and vertical-line updates.
	/// </summary>
	public System.Windows.Point MouseHoverPoint => mouseHoverPoint;

	private IApplicationModel ApplicationModel { get; set; }

	/// <summary>
	/// This and the next interface members forward IBasicControl's events and geometry to the
	/// inherited Control members.
	/// </summary>
	event EventHandler IBasicControl.Enter
	{
		add
		{
			Enter += value;
		}
		remove
		{
			Enter -= value;
		}
	}

	event EventHandler IBasicControl.Leave
	{
		add
		{
			Leave += value;
		}
		remove
		{
			Leave -= value;
		}
	}

	System.Drawing.Size IBasicControl.Size
	{
		get
		{
			return base.Size;
		}
		set
		{
			base.Size = value;
		}
	}

	event EventHandler IBasicControl.SizeChanged
	{
		add
		{
			SizeChanged += value;
		}
		remove
		{
			SizeChanged -= value;
		}
	}

	System.Drawing.Point IBasicControl.Location
	{
		get
		{
			return base.Location;
		}
		set
		{
			base.Location = value;
		}
	}

	event EventHandler IBasicControl.LocationChanged
	{
		add
		{
			LocationChanged += value;
		}
		remove
		{
			LocationChanged -= value;
		}
	}

	public event EventHandler TimeFrameChanged;

	public event EventHandler AddChannelClick;

	/// <summary>
	/// Order matters: InitializeComponent must create chart and menus before they are configured.
	/// TimeFrame is set while channels is still empty, so its loop reaches no channel yet.
	/// widget.TimeFrame and link colors are written back before the channels are built from widget.
	/// </summary>
	public DigitalReadoutHistogram(IApplicationModel applicationModel, FENLAVIK.Xml.Model.Layout.V2.Widgets.HistogramWidget widget)
	{
		InitializeComponent();
		ShouldGrabFocus = true;
		ApplicationModel = applicationModel;
		// A stored TimeFrame of 0 means unset, so DEFAULT_TIMEFRAME is used and later written back
		// to the widget.
		TimeFrame = ((widget.TimeFrame == 0) ? FENLAVIK.UI.Component.Widgets.Histograms.TimeFrame.DEFAULT_TIMEFRAME : new TimeFrame(widget.TimeFrame));
		chart.Dock = DockStyle.Fill;
		chart.Background = ColorUtils.BrushFromSystemDrawingColor(mainContainer.BackColor);
		base.Resize += DigitalReadoutHistogram_Resize;
		chart.DefaultLegend.Foreground = ColorUtils.BrushFromSystemDrawingColor(Theme.LegendForeground);
		chart.LegendLocation = LegendLocation.Bottom;
		chart.DisableAnimations = true;
		chart.Hoverable = false;
		chart.DataTooltip = null;
		chartMenuItemAddChannel.Text = DigitalReadoutHistogramResources.MenuItemChannels;
		chartMenuItemTimeFrame.Text = DigitalReadoutHistogramResources.MenuItemTimeFrame;
		// One menu item per default frame; Tag carries the TimeFrame, and the click handler reads
		// it back from sender and assigns it through the property setter.
		foreach (TimeFrame timeFrame in FENLAVIK.UI.Component.Widgets.Histograms.TimeFrame.DefaultTimeFrames())
		{
			ToolStripMenuItem toolStripMenuItem = new ToolStripMenuItem();
			toolStripMenuItem.Name = timeFrame.Name;
			toolStripMenuItem.Size = new System.Drawing.Size(152, 22);
			toolStripMenuItem.Text = timeFrame.Name;
			toolStripMenuItem.Tag = timeFrame;
			toolStripMenuItem.Click += delegate(object sender, EventArgs e)
			{
				ToolStripMenuItem toolStripMenuItem2 = (ToolStripMenuItem)sender;
				TimeFrame = (TimeFrame)toolStripMenuItem2.Tag;
			};
			chartMenuItemTimeFrame.DropDownItems.Add(toolStripMenuItem);
		}
		// X values are seconds, so 12.5 is labelled "12.5 s"; separators are turned off.
		chart.AxisX.Add(new Axis
		{
			Title = "",
			LabelFormatter = (double value) => value + " s",
			Separator = new Separator
			{
				IsEnabled = false
			}
		});
		// Pads DataLinks with Id 0 entries until there is one per theme color. For example, 2
		// links and 5 colors adds three, taking colors 2, 3 and 4. If there are already as many
		// links as colors, nothing is added.
		if (widget.DataLinks.Count < Theme.HistogramSeriesColors.Count())
		{
			for (int i = widget.DataLinks.Count; i < Theme.HistogramSeriesColors.Count(); i++)
			{
				ObservableCollection<FENLAVIK.Xml.Model.Layout.V2.Widgets.DataChannel.DataLink> dataLinks = widget.DataLinks;
				FENLAVIK.Xml.Model.Layout.V2.Widgets.DataChannel.DataLink item = new FENLAVIK.Xml.Model.Layout.V2.Widgets.DataChannel.DataLink
				{
					Id = 0,
					Color = Theme.HistogramSeriesColors[i].ToXmlColor()
				};
				dataLinks.Add(item);
			}
		}
		// Persists the default chosen above so the widget no longer holds 0.
		if (widget.TimeFrame == 0)
		{
			widget.TimeFrame = TimeFrame.Value;
		}
		// Any link without a color gets the theme color at its own index.
		for (int j = 0; j < widget.DataLinks.Count; j++)
		{
			if (widget.DataLinks[j].Color == null)
			{
				widget.DataLinks[j].Color = Theme.HistogramSeriesColors[j].ToXmlColor();
			}
		}
		// Builds one channel per theme color, indexed by k. It subscribes to each series' value
		// collection so the hover readout refreshes as samples arrive.
		for (int k = 0; k < Theme.HistogramSeriesColors.Count(); k++)
		{
			HistogramData histogram = new HistogramData(ApplicationModel, base.TaskDispatcher, chart, k, widget);
			((INotifyCollectionChanged)histogram.Series.Values).CollectionChanged += SeriesValues_CollectionChanged;
			channels.Add(histogram);
		}
		// All four overlay labels take channel 0's color. They are created here, shown only in the
		// compact layout, and placed by the AutoSet methods.
		labelCurrentValue.ForeColor = channels[0].Color;
		labelCurrentValue.Text = "0";
		labelCurrentValue.Font = new System.Drawing.Font(labelCurrentValue.Font.FontFamily, labelCurrentValue.Font.Size + 1f, System.Drawing.FontStyle.Bold);
		labelCurrentValue.AutoSize = true;
		labelCurrentValue.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
		labelCurrentValue.Anchor = AnchorStyles.Top | AnchorStyles.Left;
		mainContainer.Controls.Add(labelCurrentValue);
		labelCurrentValue.BringToFront();
		labelMaxValue.ForeColor = channels[0].Color;
		labelMaxValue.Text = "0";
		labelMaxValue.AutoSize = true;
		labelMaxValue.Location = new System.Drawing.Point(mainContainer.Size.Width - 100, 0);
		labelMaxValue.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
		labelMaxValue.Anchor = AnchorStyles.Top | AnchorStyles.Right;
		AutoSetLabelMaxValueLocation();
		mainContainer.Controls.Add(labelMaxValue);
		labelMaxValue.BringToFront();
		labelMinValue.ForeColor = channels[0].Color;
		labelMinValue.Text = "0";
		labelMinValue.AutoSize = true;
		labelMinValue.Location = new System.Drawing.Point(mainContainer.Size.Width - 100, mainContainer.Size.Height);
		labelMinValue.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
		labelMinValue.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		AutoSetLabelMinValueLocation();
		mainContainer.Controls.Add(labelMinValue);
		labelMinValue.BringToFront();
		labelHistogramName.ForeColor = channels[0].Color;
		labelHistogramName.AutoSize = true;
		labelHistogramName.Location = new System.Drawing.Point(mainContainer.Size.Width - 100, mainContainer.Size.Height);
		labelHistogramName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
		labelHistogramName.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		AutoSetLabelHistogramNameLocation();
		mainContainer.Controls.Add(labelHistogramName);
		labelHistogramName.BringToFront();
		// Sized for one row per channel and hidden until the mouse enters the chart.
		hoverVisualElement = new DigitalReadoutHoverVisualElement(channels.Count);
		chart.VisualElements.Add(hoverVisualElement);
		hoverVisualElement.Visibility = Visibility.Hidden;
		((UIElement)chart.Base).MouseEnter += Chart_MouseEnter;
		((UIElement)chart.Base).MouseLeave += Chart_MouseLeave;
		((UIElement)chart.Base).MouseMove += Chart_MouseMove;
		((UIElement)chart.Base).KeyDown += Chart_KeyDown;
		((UIElement)chart.Base).MouseDown += Chart_MouseDown;
		((UIElement)chart.Base).Focusable = true;
		// The vertical cursor line is drawn straight onto the WPF canvas that forms chart.Base's
		// content. It starts hidden at zero length.
		System.Windows.Controls.Canvas canvas = ((System.Windows.Controls.ContentControl)chart.Base).Content as System.Windows.Controls.Canvas;
		verticalLine = new Line();
		verticalLine.Stroke = Brushes.White;
		verticalLine.X1 = 0.0;
		verticalLine.X2 = 0.0;
		verticalLine.Y1 = 0.0;
		verticalLine.Y2 = 0.0;
		verticalLine.Visibility = Visibility.Hidden;
		verticalLine.StrokeThickness = 1.0;
		canvas.Children.Add(verticalLine);
		widgetMenu.HideMenuButton();
		widgetMenu.HideSaveButton();
		// Handler for global time-frame broadcasts; the Disposed handler removes it so the emitter
		// stops calling into a disposed control.
		EventEmitter.Global.On(FENLAVIK.Events.Histogram.TimeFrameChanged, OnTimeFrameChanged);
		this.Disposed += delegate
		{
			EventEmitter.Global.Remove(FENLAVIK.Events.Histogram.TimeFrameChanged, OnTimeFrameChanged);
		};
		Refresh();
	}

	/// <summary>
	/// New or removed samples can change the nearest value under a stationary cursor, so the
	/// readout is rebuilt.
	/// </summary>
	private void SeriesValues_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
	{
		UpdateHoverControl();
	}

	/// <summary>
	/// The global payload is untyped; payloads that are not a TimeFrame are ignored.
	/// </summary>
	private void OnTimeFrameChanged(object sender, object timeFrame)
	{
		if (timeFrame is TimeFrame timeFrame2)
		{
			TimeFrame = timeFrame2;
		}
	}

	/// <summary>
	/// Needs WPF keyboard focus on chart.Base, which Chart_MouseDown requests; the constructor
	/// makes the element focusable.
	/// </summary>
	private void Chart_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
	{
		if (e.Key == Key.P)
		{
			IsPaused = !IsPaused;
		}
	}

	private void Chart_MouseDown(object sender, MouseButtonEventArgs e)
	{
		((UIElement)chart.Base).Focus();
	}

	/// <summary>
	/// A cursor in the left half calls RightAlign, otherwise LeftAlign. For example, with a width
	/// of 400, X = 150 calls RightAlign.
	/// </summary>
	private void Chart_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
	{
		mouseHoverPoint = e.GetPosition(chart.Base);
		if (MouseHoverPoint.X < ((FrameworkElement)chart.Base).ActualWidth / 2.0)
		{
			hoverVisualElement.RightAlign();
		}
		else
		{
			hoverVisualElement.LeftAlign();
		}
		UpdateHoverControl();
		UpdateVerticalLinePosition();
	}

	/// <summary>
	/// Geometry is rewritten only when X changes. The line's height excludes the legend's height so
	/// it stops above the legend.
	/// </summary>
	private void UpdateVerticalLinePosition()
	{
		if (verticalLine.X1 != MouseHoverPoint.X)
		{
			verticalLine.X1 = MouseHoverPoint.X;
			verticalLine.X2 = MouseHoverPoint.X;
			verticalLine.Y1 = 0.0;
			verticalLine.Y2 = ((FrameworkElement)chart.Base).ActualHeight - chart.DefaultLegend.ActualHeight;
		}
	}

	/// <summary>
	/// Rows are cleared as well as hidden, so stale values do not show on the next enter.
	/// </summary>
	private void Chart_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
	{
		hoverVisualElement.Visibility = Visibility.Hidden;
		hoverVisualElement.ClearRows();
		if (verticalLine != null)
		{
			verticalLine.Visibility = Visibility.Hidden;
		}
	}

	private void Chart_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
	{
		hoverVisualElement.Visibility = Visibility.Visible;
		UpdateHoverControl();
		if (verticalLine != null)
		{
			verticalLine.Visibility = Visibility.Visible;
		}
	}

	/// <summary>
	/// Returns at once while the hover element is hidden, so sample updates cost nothing unless the
	/// cursor is over the chart. The pixel point is converted to chart units, where X is seconds.
	/// For each channel with a data link and samples, the loop scans forward from index 1 and keeps
	/// the last sample with Seconds at or before the cursor. It stops at the first later sample, so
	/// it relies on samples being ordered by Seconds. Values use format "F" plus channel 0's
	/// DecimalPlaces; with 2 decimal places, 3.14159 shows as 3.14.
	/// </summary>
	public void UpdateHoverControl()
	{
		if (hoverVisualElement.Visibility != Visibility.Visible)
		{
			return;
		}
		System.Windows.Point point = ((Chart)chart.Base).ConvertToChartValues(MouseHoverPoint);
		hoverVisualElement.X = point.X;
		hoverVisualElement.Y = point.Y;
		hoverVisualElement.ClearRows();
		for (int i = 0; i < channels.Count; i++)
		{
			if (channels[i].DataLinkModel == null || channels[i].Series.Values.Count <= 0)
			{
				continue;
			}
			HistogramValue histogramValue = (HistogramValue)channels[i].Series.Values[0];
			HistogramValue histogramValue2 = null;
			for (int j = 1; j < channels[i].Series.Values.Count; j++)
			{
				HistogramValue histogramValue3 = (HistogramValue)channels[i].Series.Values[j];
				if (!(histogramValue3.Seconds <= point.X))
				{
					break;
				}
				histogramValue2 = histogramValue3;
			}
			// Chooses between the first sample and the last one at or before the cursor using the
			// comparison below. If no sample after the first qualifies, the first sample is shown.
			if (histogramValue != null && histogramValue2 != null)
			{
				if (point.X - histogramValue.Seconds < histogramValue2.Seconds - point.X)
				{
					hoverVisualElement.AddRow(histogramValue.Value.ToString("F" + channels[0].DecimalPlaces), ColorUtils.BrushFromSystemDrawingColor(channels[i].Color));
				}
				else
				{
					hoverVisualElement.AddRow(histogramValue2.Value.ToString("F" + channels[0].DecimalPlaces), ColorUtils.BrushFromSystemDrawingColor(channels[i].Color));
				}
			}
			else if (histogramValue != null)
			{
				hoverVisualElement.AddRow(histogramValue.Value.ToString("F" + channels[0].DecimalPlaces), ColorUtils.BrushFromSystemDrawingColor(channels[i].Color));
			}
		}
	}

	/// <summary>
	/// Shows or hides all four overlay labels together.
	/// </summary>
	public void ToggleLabelsVisibility(bool visible)
	{
		labelCurrentValue.Visible = visible;
		labelMinValue.Visible = visible;
		labelMaxValue.Visible = visible;
		labelHistogramName.Visible = visible;
	}

	/// <summary>
	/// Besides the legend, this sets each channel's IsMinized flag to the opposite of visible.
	/// </summary>
	public void ToggleLegendAndAxisVisibility(bool visible)
	{
		if (visible)
		{
			ShowLegend();
			for (int i = 0; i < channels.Count; i++)
			{
				channels[i].IsMinized = false;
			}
		}
		else
		{
			HideLegend();
			for (int j = 0; j < channels.Count; j++)
			{
				channels[j].IsMinized = true;
			}
		}
	}

	/// <summary>
	/// Collapses the legend and also sets LegendLocation to None.
	/// </summary>
	private void HideLegend()
	{
		chart.DefaultLegend.Visibility = Visibility.Collapsed;
		chart.LegendLocation = LegendLocation.None;
	}

	private void ShowLegend()
	{
		chart.DefaultLegend.Visibility = Visibility.Visible;
		chart.LegendLocation = LegendLocation.Bottom;
	}

	/// <summary>
	/// Places the max label at the top, 20 px from the right edge, clamped at 0. For example, a
	/// width of 300 and a label width of 60 give x = 220. Update runs before Width is read.
	/// </summary>
	private void AutoSetLabelMaxValueLocation()
	{
		labelMaxValue.Update();
		int num = mainContainer.Size.Width - labelMaxValue.Width - 20;
		int num2 = 0;
		labelMaxValue.Location = new System.Drawing.Point((num < 0) ? 0 : num, (num2 < 0) ? 0 : num2);
	}

	/// <summary>
	/// Places the min label 20 px from the right edge, flush with the bottom. For example, 300×200
	/// with a 60×15 label gives (220, 185). Negative coordinates clamp to 0.
	/// </summary>
	private void AutoSetLabelMinValueLocation()
	{
		labelMinValue.Update();
		int num = mainContainer.Size.Width - labelMinValue.Width - 20;
		int num2 = mainContainer.Size.Height - labelMinValue.Height;
		labelMinValue.Location = new System.Drawing.Point((num < 0) ? 0 : num, (num2 < 0) ? 0 : num2);
	}

	/// <summary>
	/// Pins the name label to the bottom-left corner, with y clamped at 0.
	/// </summary>
	private void AutoSetLabelHistogramNameLocation()
	{
		labelHistogramName.Update();
		int num = 0;
		int num2 = mainContainer.Size.Height - labelHistogramName.Height;
		labelHistogramName.Location = new System.Drawing.Point((num < 0) ? 0 : num, (num2 < 0) ? 0 : num2);
	}

	/// <summary>
	/// Compact mode needs both dimensions under 250. For example, 240×300 keeps the full layout.
	/// Only compact mode repositions the labels, since they are hidden otherwise.
	/// </summary>
	public void DigitalReadoutHistogram_Resize(object sender, EventArgs e)
	{
		if (mainContainer.Size.Width < 250 && mainContainer.Size.Height < 250)
		{
			ToggleLegendAndAxisVisibility(visible: false);
			ToggleLabelsVisibility(visible: true);
			if (chart.AxisX.Count > 0)
			{
				chart.AxisX[0].ShowLabels = false;
			}
			AutoSetLabelMaxValueLocation();
			AutoSetLabelMinValueLocation();
			AutoSetLabelHistogramNameLocation();
		}
		else
		{
			ToggleLegendAndAxisVisibility(visible: true);
			ToggleLabelsVisibility(visible: false);
			if (chart.AxisX.Count > 0)
			{
				chart.AxisX[0].ShowLabels = true;
			}
		}
	}

	/// <summary>
	/// Forwards the menu click to AddChannelClick subscribers with the original event args.
	/// </summary>
	private void chartMenuItemAddChannel_Click(object sender, EventArgs e)
	{
		EventsExtension.InvokeSafe(this, AddChannelClick, this, e);
	}

	/// <summary>
	/// Routes through the TimeFrame setter so its change check and event still apply.
	/// </summary>
	private void TimeFrameChangeEvent(TimeFrame timeFrame)
	{
		TimeFrame = timeFrame;
	}

	/// <summary>
	/// Frees the designer container; the global time-frame subscription is removed separately by
	/// the Disposed handler added in the constructor.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// Builds the chart and a two-item context menu attached to it, then sets designer sizes. The
	/// time-frame item's submenu is filled later in the constructor. The BeginInit and
	/// SuspendLayout calls are paired with EndInit and ResumeLayout at the end so layout runs once.
	/// </summary>
	private void InitializeComponent()
	{
		components = new System.ComponentModel.Container();
		chart = new LiveCharts.WinForms.CartesianChart();
		chartCtxMenuRightClick = new ContextMenuStrip(components);
		chartMenuItemAddChannel = new ToolStripMenuItem();
		chartMenuItemTimeFrame = new ToolStripMenuItem();
		((System.ComponentModel.ISupportInitialize)markError).BeginInit();
		mainContainer.SuspendLayout();
		chartCtxMenuRightClick.SuspendLayout();
		SuspendLayout();
		mainContainer.Controls.Add(chart);
		mainContainer.Margin = new Padding(12, 12, 12, 12);
		mainContainer.MinimumSize = new System.Drawing.Size(120, 112);
		mainContainer.Size = new System.Drawing.Size(924, 446);
		mainContainer.Controls.SetChildIndex(chart, 0);
		mainContainer.Controls.SetChildIndex(widgetMenu, 0);
		widgetMenu.Location = new System.Drawing.Point(769, 0);
		widgetMenu.Margin = new Padding(24, 23, 24, 23);
		bottomEdge.Location = new System.Drawing.Point(8, 454);
		bottomEdge.Size = new System.Drawing.Size(924, 8);
		leftEdge.Size = new System.Drawing.Size(8, 462);
		rightEdge.Location = new System.Drawing.Point(932, 0);
		rightEdge.Size = new System.Drawing.Size(8, 462);
		topEdge.Size = new System.Drawing.Size(924, 8);
		chart.ContextMenuStrip = chartCtxMenuRightClick;
		chart.Location = new System.Drawing.Point(0, 0);
		chart.Margin = new Padding(6, 6, 6, 6);
		chart.Name = "chart";
		chart.Size = new System.Drawing.Size(940, 462);
		chart.TabIndex = 0;
		chart.Text = "chart";
		chartCtxMenuRightClick.ImageScalingSize = new System.Drawing.Size(32, 32);
		chartCtxMenuRightClick.Items.AddRange(new ToolStripItem[] { chartMenuItemAddChannel, chartMenuItemTimeFrame });
		chartCtxMenuRightClick.Name = "chartRightClickContextMenuStrip";
		chartCtxMenuRightClick.Size = new System.Drawing.Size(301, 124);
		chartMenuItemAddChannel.Name = "chartMenuItemAddChannel";
		chartMenuItemAddChannel.Size = new System.Drawing.Size(300, 38);
		chartMenuItemAddChannel.Text = "Channels";
		chartMenuItemAddChannel.Click += chartMenuItemAddChannel_Click;
		chartMenuItemTimeFrame.Name = "chartMenuItemTimeFrame";
		chartMenuItemTimeFrame.Size = new System.Drawing.Size(300, 38);
		chartMenuItemTimeFrame.Text = "TimeFrame";
		AutoScaleDimensions = new System.Drawing.SizeF(12f, 25f);
		AutoScaleMode = AutoScaleMode.Font;
		Margin = new Padding(12, 12, 12, 12);
		MinimumSize = new System.Drawing.Size(200, 185);
		Name = "DigitalReadoutHistogram";
		Size = new System.Drawing.Size(940, 462);
		Controls.SetChildIndex(leftEdge, 0);
		Controls.SetChildIndex(rightEdge, 0);
		Controls.SetChildIndex(topEdge, 0);
		Controls.SetChildIndex(bottomEdge, 0);
		Controls.SetChildIndex(mainContainer, 0);
		((System.ComponentModel.ISupportInitialize)markError).EndInit();
		mainContainer.ResumeLayout(false);
		mainContainer.PerformLayout();
		chartCtxMenuRightClick.ResumeLayout(false);
		ResumeLayout(false);
	}
}
