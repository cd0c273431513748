/*
 * Turns a Windows Forms window into a frame whose outline it paints itself and whose edges it
 * resizes through its own hit testing. When desktop composition (Aero) is on, it also pairs itself
 * with a TwSizableAeroForm shadow window. OnShown creates that window once. OnMove,
 * OnVisibleChanged, Hide and DestroyHandle keep it in step with this form. Derived forms put their
 * content in ContainterForm, which fills the area inside Padding. They record the border style
 * they logically want in FormBorderStyleExt, and IsFixedDialog reads that field to decide whether
 * the edges may resize the window.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using BelreTo.Styles;
using BelreTo.Utils;

namespace BelreTo.Forms
{
  public partial class SizableForm : Form
  {
    /// <summary>
    /// Passed by reference to DwmExtendFrameIntoClientArea, so the fields keep the native order:
    /// left, right, top, bottom.
    /// </summary>
    public struct MARGINS
    {
      public int leftWidth;
      public int rightWidth;
      public int topHeight;
      public int bottomHeight;
    }

    #region Window Styles
    /// <summary>
    /// Thickness of the padding ring that keeps the content off the painted outline. The
    /// constructor sets it to 0 when Aero is on, and OnResize reapplies it whenever the window is
    /// not maximized.
    /// </summary>
    private readonly int FormPadding = 1;
    private const int CS_DROPSHADOW = 0x00020000;
    private const int WM_NCPAINT = 0x85;
    private const int WM_PAINT = 0xf;
    private const int WM_ACTIVATEAPP = 0x1C;
    private const int WM_ACTIVATE = 6;
    #endregion
    private const uint WM_NCHITTEST = 0x84;
    private const uint WM_MOUSEMOVE = 0x0200;

    //- Keeps our file cleaner about which var means what on the WM_NCHITTEST
    private const uint HTLEFT = 10;
    private const uint HTRIGHT = 11;
    private const uint HTBOTTOMRIGHT = 17;
    private const uint HTBOTTOM = 15;
    private const uint HTBOTTOMLEFT = 16;
    private const uint HTTOP = 12;
    private const uint HTTOPLEFT = 13;
    private const uint HTTOPRIGHT = 14;
    /// <summary>
    /// Thickness of each resize band. The edge boxes in WndProc use 20 (twice this value) so that
    /// each side band stops where the corner squares begin.
    /// </summary>
    private const int RESIZE_HANDLE_SIZE = 10;

    #region Functions Import
    [DllImport("Gdi32.dll", EntryPoint = "CreateRoundRectRgn")]
    private static extern IntPtr CreateRoundRectRgn
    (
        int nLeftRect,     // x-coordinate of upper-left corner
        int nTopRect,      // y-coordinate of upper-left corner
        int nRightRect,    // x-coordinate of lower-right corner
        int nBottomRect,   // y-coordinate of lower-right corner
        int nWidthEllipse, // width of ellipse
        int nHeightEllipse // height of ellipse
    );

    [DllImport("dwmapi.dll")]
    public static extern int DwmExtendFrameIntoClientArea(IntPtr hWnd, ref MARGINS pMarInset);

    [DllImport("dwmapi.dll")]
    public static extern int DwmSetWindowAttribute(IntPtr hwnd, int attr, ref int attrValue, int attrSize);

    [DllImport("dwmapi.dll")]
    public static extern int DwmIsCompositionEnabled(ref int pfEnabled);
    #endregion
    /// <summary>
    /// Stays null until OnShown creates the shadow, which is why every member that uses it checks
    /// for null first.
    /// </summary>
    private TwSizableAeroForm shadowForm;
    protected UserControl ContainterForm = new UserControl();
    /// <summary>
    /// Returns the shadow window once it exists, and this form itself before that or when Aero is
    /// off.
    /// </summary>
    public Form ShadowForm
    {
      get => shadowForm ?? (Form)this;
      set
      {
      }
    }
    /// <summary>
    /// The border style the form logically has. IsFixedDialog reads it, so the default Sizable
    /// leaves the edge resize enabled.
    /// </summary>
    protected FormBorderStyle FormBorderStyleExt = FormBorderStyle.Sizable;

    private ITwStyle style = new TwDefaultStyle();

    public SizableForm()
    {

      // With user painting, all-in-WM_PAINT and double buffering, OnPaint draws everything through
      // a buffer. ResizeRedraw repaints the whole window on every resize, so the outline follows
      // the new edges.
      SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
      if (TwUtil.IsAeroEnabled())
      {
        FormPadding = 0;
      }
      InitializeComponent();
      // Set after InitializeComponent so the style colour overrides anything the designer
      // assigned.
      BackColor = style.GetControlForeColor();
      ControlBox = false;
      MinimizeBox = false;
      MaximizeBox = false;
      Padding = new Padding(FormPadding);
      ContainterForm.BackColor = BackColor;
      ContainterForm.Dock = DockStyle.Fill;
      Controls.Add(ContainterForm);
      // Caps the size at the working area of the screen holding the form's bounds at construction
      // time. It is not recomputed if the form later moves to another screen.
      MaximumSize = Screen.FromRectangle(Bounds).WorkingArea.Size;
    }

    protected override void OnHandleCreated(EventArgs e)
    {
      base.OnHandleCreated(e);
    }

    protected override void WndProc(ref Message m)
    {
      bool handled = false;
      switch (m.Msg)
      {
        // Breaks out with handled still false, so the base handler still processes this message.
        case WM_NCPAINT:
          break;
        case (int)WM_NCHITTEST:
        case (int)WM_MOUSEMOVE:
          Size formSize = this.Size;
          // LParam packs x in its low 16 bits and y in its high 16 bits, which is how the
          // Point(int) constructor splits it.
          Point screenPoint = new Point(m.LParam.ToInt32());
          // WM_NCHITTEST gives screen coordinates, WM_MOUSEMOVE client ones.
          Point clientPos = m.Msg == (int)WM_NCHITTEST ? this.PointToClient(screenPoint) : screenPoint;
          // Eight boxes in client coordinates, built from the full window size. For an 800x450
          // form, HTBOTTOM covers x 10–789 and y 440–449, and HTBOTTOMRIGHT is the 10x10 square at
          // (790, 440). Rectangle.Contains excludes the right and bottom edges, so no two boxes
          // overlap and the order of the loop does not matter.
          Dictionary<uint, Rectangle> boxes = new Dictionary<uint, Rectangle>();
          boxes.Add(HTBOTTOMLEFT, new Rectangle(0, formSize.Height - RESIZE_HANDLE_SIZE, RESIZE_HANDLE_SIZE, RESIZE_HANDLE_SIZE));
          boxes.Add(HTBOTTOM, new Rectangle(RESIZE_HANDLE_SIZE, formSize.Height - RESIZE_HANDLE_SIZE, formSize.Width - 20, RESIZE_HANDLE_SIZE));
          boxes.Add(HTBOTTOMRIGHT, new Rectangle(formSize.Width - RESIZE_HANDLE_SIZE, formSize.Height - RESIZE_HANDLE_SIZE, RESIZE_HANDLE_SIZE, RESIZE_HANDLE_SIZE));
          boxes.Add(HTRIGHT, new Rectangle(formSize.Width - RESIZE_HANDLE_SIZE, RESIZE_HANDLE_SIZE, RESIZE_HANDLE_SIZE, formSize.Height - 20));
          boxes.Add(HTTOPRIGHT, new Rectangle(formSize.Width - RESIZE_HANDLE_SIZE, 0, RESIZE_HANDLE_SIZE, RESIZE_HANDLE_SIZE));
          boxes.Add(HTTOP, new Rectangle(RESIZE_HANDLE_SIZE, 0, formSize.Width - 20, RESIZE_HANDLE_SIZE));
          boxes.Add(HTTOPLEFT, new Rectangle(0, 0, RESIZE_HANDLE_SIZE, RESIZE_HANDLE_SIZE));
          boxes.Add(HTLEFT, new Rectangle(0, RESIZE_HANDLE_SIZE, RESIZE_HANDLE_SIZE, formSize.Height - 20));
          foreach (KeyValuePair<uint, Rectangle> hitBox in boxes)
          {
            // Fixed border styles never report an edge code, so such windows cannot be resized
            // from here.
            if (hitBox.Value.Contains(clientPos) && !IsFixedDialog())
            {
              // Returning an HT edge code makes Windows run its own resize loop, and the hit test
              // is not passed on to the base; a mouse move always is.
              m.Result = (IntPtr)hitBox.Key;
              handled = m.Msg == (int)WM_NCHITTEST;
              break;
            }
          }
          break;
      }
      // Unmatched points, mouse moves and every other message reach the default processing.
      if (!handled)
        base.WndProc(ref m);
    }
    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
      e.Graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
      // Not affected by the Padding ring; it fills the whole window before the outline is drawn.
      e.Graphics.FillRectangle(Brushes.Red, 0, 0, this.Width, this.Height);
      using (Pen pen = new Pen(style.GetControlHighlightColor(), 3f))
      {
        // A 3-pixel pen is centred on the path. Inset by 1 and shrunk by 3, the stroke runs from
        // the window's edge inward without spilling past the right or bottom side.
        e.Graphics.DrawRectangle(pen, 1, 1, this.Width - 3, this.Height - 3);
      }
    }
    #region Events
    protected override void OnMove(EventArgs e)
    {
      base.OnMove(e);
      if (shadowForm != null)
      {
        // Keeps the shadow aligned each time this form moves.
        shadowForm.UpdateSizeLoc();
      }
    }

    protected override void OnResize(EventArgs e)
    {
      if (WindowState == FormWindowState.Maximized)
      {
        // Padding changes before base.OnResize, so the layout that follows already uses the new
        // value.
        Padding = new Padding(0);
      }
      else
      {
        Padding = new Padding(FormPadding);
      }
      base.OnResize(e);
    }

    protected override void DestroyHandle()
    {
      // The shadow is disposed after this form's own handle is gone.
      base.DestroyHandle();
      if (shadowForm != null)
      {
        shadowForm.Dispose();
      }
    }

    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
    }

    protected override void OnShown(EventArgs e)
    {
      base.OnShown(e);
      // The shadow is created at most once, and never in the designer.
      if (!DesignMode && TwUtil.IsAeroEnabled() && shadowForm == null)
      {
        ShowAero();
        // Hiding first goes through OnVisibleChanged, which also hides the shadow.
        // Show(shadowForm) then makes the shadow this form's owner, so Windows keeps this form
        // above it, and the shadow is shown again through the same handler.
        Visible = false;
        Show(shadowForm);
      }
    }

    private bool IsFixedDialog()
    {
      // Only Sizable and SizableToolWindow count as resizable. Every other value, None included,
      // is treated as fixed.
      if (FormBorderStyleExt == FormBorderStyle.Sizable || FormBorderStyleExt == FormBorderStyle.SizableToolWindow)
      {
        return false;
      }
      return true;
    }

    private void ShowAero()
    {
      shadowForm = new TwSizableAeroForm();
      shadowForm.ChildForm = this;
      shadowForm.Text = this.Text;
      shadowForm.FixedSizeMode = IsFixedDialog();
      // The shadow is 16 wider and 9 taller than this form and sits 8 to the left and 1 above it.
      // For an 800x450 form at (100,100), that gives 816x459 at (92,99): a margin of 8 at the
      // sides, 1 on top and 8 at the bottom. The minimum and maximum sizes get the same offsets,
      // so the limits stay consistent.
      shadowForm.Size = new Size(this.Size.Width + 16, this.Size.Height + 9);
      shadowForm.MinimumSize = new Size(this.MinimumSize.Width + 16, this.MinimumSize.Height + 9);
      shadowForm.MaximumSize = new Size(this.MaximumSize.Width + 16, this.MaximumSize.Height + 9);
      shadowForm.WindowState = this.WindowState;
      shadowForm.ShowInTaskbar = false;
      shadowForm.TopMost = this.TopMost;
      // Manual start position makes Windows honour the Location set on the next line.
      shadowForm.StartPosition = FormStartPosition.Manual;
      shadowForm.Location = new Point(this.Location.X - 8, this.Location.Y - 1);           
      shadowForm.Show();
    }

    protected override void OnVisibleChanged(EventArgs e)
    {
      base.OnVisibleChanged(e);
      if (shadowForm != null)
      {
        shadowForm.Visible = this.Visible;
      }
    }

    /// <summary>
    /// Declared with new rather than override. A call made through a plain Form reference skips
    /// this method, but the shadow is still hidden through OnVisibleChanged.
    /// </summary>
    public new void Hide()
    {
      base.Hide();
      if (shadowForm != null)
      {
        shadowForm.Hide();
      }
    }
    #endregion
  }
}
