/*
 * A user control that shows a vertical stack of tool strip buttons inside a scrolling panel, and
 * passes mouse-wheel scrolling on to that panel. Buttons are made on the inner tool strip, and the
 * interface methods wrap them in StackViewButton. The constructor must run InitializeComponent
 * before any button is added, because that method creates both the panel and the strip.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using System.IO;
using System.Drawing;
using FENLAVIK.UI.Views.Generic.StackStrip;

namespace FENLAVIK.UI.Component.Generic.StackStrip
{
  public class StackView : UserControl, IStackView
  {
    private System.ComponentModel.IContainer components;
    public StackStripPanel panel1;
    private StackToolStrip stackToolStrip;

    public StackView()
    {
      InitializeComponent();
    }
    protected override void OnMouseWheel(MouseEventArgs e)
    {
      base.OnMouseWheel(e);
      // Cursor.Position is in screen coordinates, so it is converted to the panel's client
      // coordinates. The wheel scrolls the panel only while the pointer is over it.
      if (panel1.ClientRectangle.Contains(panel1.PointToClient(Cursor.Position)))
      {
        panel1.DoMouseWheel(e);
      }
    }
    public ToolStripButton AddToolBarButton(string text)
    {
      return stackToolStrip.AddButton(text);
    }
    public ToolStripButton AddToolBarBmpButton(string text, Stream imageStream)
    {
      return stackToolStrip.AddBmpButton(text, imageStream);
    }
    public ToolStripButton AddToolBarSvgButton(string text,Stream imageStream)
    {
      return stackToolStrip.AddSvgButton(text, imageStream);
    }
    public IStackViewButton AddButton(string text)
    {
      return new StackViewButton(AddToolBarButton(text));
    }
    public IStackViewButton AddBmpButton(string text, Stream imageStream)
    {
      return new StackViewButton(AddToolBarBmpButton(text,imageStream));
    }
    public IStackViewButton AddSvgButton(string text, Stream imageStream)
    {
      return new StackViewButton(AddToolBarSvgButton(text,imageStream));
    }
    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }
    private void InitializeComponent()
    {
      panel1 = new StackStripPanel();
      stackToolStrip = new StackToolStrip();
      panel1.SuspendLayout();
      SuspendLayout();
      panel1.AutoScroll = true;
      panel1.Controls.Add(stackToolStrip);
      panel1.Dock = DockStyle.Fill;
      panel1.Location = new Point(0, 0);
      panel1.Name = "panel1";
      panel1.Size = new Size(150, 150);
      panel1.TabIndex = 1;
      stackToolStrip.CanOverflow = false;
      stackToolStrip.GripStyle = ToolStripGripStyle.Hidden;
      stackToolStrip.LayoutStyle = ToolStripLayoutStyle.VerticalStackWithOverflow;
      stackToolStrip.Location = new Point(0, 0);
      stackToolStrip.Name = "stackStrip";
      stackToolStrip.Size = new Size(150, 27);
      stackToolStrip.Stretch = true;
      stackToolStrip.TabIndex = 0;
      stackToolStrip.Text = "stackToolStrip1";
      AutoScaleDimensions = new SizeF(6f, 13f);
      AutoScaleMode = AutoScaleMode.Font;
      Controls.Add(panel1);
      Name = "StackView";
      panel1.ResumeLayout(false);
      panel1.PerformLayout();
      ResumeLayout(false);
    }
  }
}
