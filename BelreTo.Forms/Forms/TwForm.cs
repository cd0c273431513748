/*
 * Builds a window with its own title bar on top of SizableForm. A top panel holding an icon, a
 * title label and picture-box buttons replaces the system caption, while the real border is forced
 * to None. Pressing and dragging the panel or the title moves the form by the offset from the
 * point where the press happened. The buttons minimize, maximize or restore, and close on a left
 * click, and they swap their images on hover. When the handle is created, controls are translated
 * through LanguageComponent. On load, the form fits the container below the bar, sets up the
 * buttons from MinimizeBox and MaximizeBox, and pushes TwStyle into matching child controls.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using BelreTo.Controls;
using BelreTo.Styles;
using BelreTo.Utils;

namespace BelreTo.Forms
{
  public partial class TwForm : SizableForm
  {
    private bool mouseDown;
    /// <summary>
    /// The point of a left-button press, relative to the control that received it (the panel or the
    /// title label).
    /// </summary>
    private System.Drawing.Point mouseDownLocation;
    /// <summary>
    /// Applied to child controls only in OnLoad, so SetTwStyle has to be called before the form
    /// loads to have any effect.
    /// </summary>
    private ITwStyle TwStyle = new TwDefaultStyle();
    private bool showTitleBar = true;
    public TwLanguageComponent LanguageComponent { get; set; }
    /// <summary>
    /// Stores the requested style for SizableForm's resize logic and keeps the native border at
    /// None. Setting Sizable therefore gives a resizable window with a painted frame.
    /// </summary>
    public new FormBorderStyle FormBorderStyle
    {
      get
      {
        return FormBorderStyleExt;
      }
      set
      {
        FormBorderStyleExt = value;
        base.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
      }
    }
    public new FormStartPosition StartPosition { get { return base.StartPosition; } set { base.StartPosition = value; } }
    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Always)]
    [System.ComponentModel.Bindable(true)]
    [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
    public bool ShowTitleBar
    {
      get { TopPanel.Visible = showTitleBar; return showTitleBar; }
      set
      {
        showTitleBar = value;
        TopPanel.Visible = showTitleBar;
        if (showTitleBar)
        {
          // Docked to the bottom, the container leaves room above it for the bar. UpdateFormSize
          // sets its height to the form height minus the bar.
          ContainterForm.Dock = System.Windows.Forms.DockStyle.Bottom;
        }
        else
        {
          ContainterForm.Dock = DockStyle.Fill;
        }

      }
    }
    public new String Text
    {
      get
      {
        return base.Text;
      }
      set
      {
        base.Text = value;
        formTitle.Text = value;
        // The label is as wide as the form minus 150 DPI-scaled pixels, which leaves the
        // right-hand side for the buttons.
        formTitle.Size = new Size(this.Width - TwUtil.GetDPIScaledValue(150), formTitle.Height);
      }
    }
    public new Icon Icon
    {
      get
      {
        return base.Icon;
      }
      set
      {
        base.Icon = value;
        // Mirrors the icon into the title bar as a bitmap.
        windowIcon.BackgroundImage = base.Icon.ToBitmap();
      }
    }
    public void SetTwStyle(ITwStyle twStyle)
    {
      this.TwStyle = twStyle;
    }

    public TwForm()
    {
      InitializeComponent();
      base.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
      TopPanel.BackColor = Color.White;
      formTitle.MouseDown += new MouseEventHandler(this.titleBarPanel_MouseDown);
      formTitle.MouseUp += new MouseEventHandler(this.titleBarPanel_MouseUp);
      formTitle.MouseMove += new MouseEventHandler(this.titleBarPanel_MouseMove);
      formTitle.MouseDoubleClick += new MouseEventHandler(this.titleBarPanel_MouseDoubleClick);
    }
    private void UpdateControlsScaling()
    {
      var padding = 10;
      if (ShowIcon)
      {
        padding = 32;
      }

      // The title starts at 10 pixels, or at 32 when the icon is shown, multiplied by the DPI
      // factor. For example, with the icon and a factor of 1.5, x is 48.
      formTitle.Location = new Point((int)(padding * TwUtil.GetDPIScalingFactor()), formTitle.Location.Y);

    }
    private void UpdateFormSize()
    {
      // These overrides can already run while the base constructor sets sizes, before
      // InitializeComponent has created TopPanel and formTitle, hence the null checks.
      if (ContainterForm != null && TopPanel != null)
      {
        if (WindowState == FormWindowState.Maximized || TwUtil.IsAeroEnabled())
        {
          ContainterForm.Height = this.Height - TopPanel.Height;
        }
        else
        {
          // The 2 pixels account for the 1-pixel padding at the top and bottom. For example, a
          // 450-pixel form with a 32-pixel bar gives 416, or 418 when maximized or when Aero is
          // on.
          ContainterForm.Height = this.Height - TopPanel.Height - 2;
        }
      }
      if (formTitle != null)
      {
        formTitle.Size = new Size(this.Width - TwUtil.GetDPIScaledValue(150), formTitle.Height);
      }
    }

    protected override void OnSizeChanged(EventArgs e)
    {
      // Both size events refit the container and title, so either path leaves the layout
      // consistent.
      UpdateFormSize();
      base.OnSizeChanged(e);
    }

    protected override void OnResize(EventArgs e)
    {
      UpdateFormSize();
      base.OnResize(e);
    }

    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
      // Font autoscaling resizes the container after the form, so it is fitted again here.
      UpdateFormSize();
      windowIcon.Visible = ShowIcon;
      UpdateControlsScaling();
      formMinimizeButton.Visible = MinimizeBox;
      formMinimizeButton.Enabled = MinimizeBox;
      formMaximizeButton.Visible = MaximizeBox;
      formMaximizeButton.Enabled = MaximizeBox;
      // With the maximize button hidden, minimize moves into its slot so there is no gap next to
      // close.
      if (!formMaximizeButton.Visible)
      {
        formMinimizeButton.Location = formMaximizeButton.Location;
      }
      // Walks the whole control tree after loading so that the style reaches nested controls.
      UpdateChildComponentTwStyle(Controls);
    }

    protected override void OnHandleCreated(EventArgs e)
    {
      base.OnHandleCreated(e);
      // Translation happens only if LanguageComponent was set before the handle exists. Setting it
      // later is not picked up here.
      LoadTranslation();
    }

    private void LoadTranslation()
    {
      if (LanguageComponent != null)
      {
        TwLanguage.LanguageManager.TranslateControls(this, LanguageComponent.RegistryId);

        TranslateConstantClasses();
      }
    }

    internal void TranslateConstantClasses()
    {
      // The caller has already checked LanguageComponent for null, so only the list of type names
      // can be missing.
      if (LanguageComponent.TranslationStringsTypes == null)
        return;

      foreach (string typeName in LanguageComponent.TranslationStringsTypes)
      {
        try
        {
          // A name that cannot be resolved is skipped. An exception for one type is written to the
          // console, and the loop goes on with the next name.
          Type t = GetType(typeName);
          if (t != null)
            TwLanguage.LanguageManager.TranslateConstantClass(t, LanguageComponent.RegistryId);
        }
        catch (Exception e)
        {
          Console.WriteLine("TranslateConstantClasses: " + e.Message);
        }
      }
    }
    public static Type GetType(string typeName)
    {
      // Try Type.GetType() first. This will work with types defined
      // in the same assembly as the caller, etc.
      var type = System.Type.GetType(typeName);

      // If it worked, then we're done here
      if (type != null)
        return type;

      // Otherwise look for the type in every assembly loaded so far
      foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
      {
        // The first loaded assembly that knows the name wins. Only assemblies already loaded are
        // searched.
        type = assembly.GetType(typeName);
        if (type != null)
          return type;
      }

      return null;
    }
    private void UpdateChildComponentTwStyle(System.Windows.Forms.Control.ControlCollection controls)
    {
      foreach (Control ctrl in controls)
      {
        // Matching is on exact type, so subclasses of these controls are neither styled nor given
        // special handling here.
        if (ctrl.GetType() == typeof(TwFlatTabControl))
        {
          foreach (Control child in ((TwFlatTabControl)ctrl).TabPages)
          {
            UpdateChildComponentTwStyle(child.Controls);
          }
        }
        else if (ctrl.GetType() == typeof(TwPageView) || ctrl.GetType() == typeof(TwImagePageView))
        {
          ((TwPageView)ctrl).SetTwStyle(TwStyle);
        }
        else if (ctrl.GetType() == typeof(TwButton))
        {
          ((TwButton)ctrl).SetTwStyle(TwStyle);
        }
        UpdateChildComponentTwStyle(ctrl.Controls);
      }
    }

    #region Window dragging and Customize Title Bar
    MouseButtons GetMouseButton(MouseEventArgs e)
    {
      return e.Button;
    }

    private void formCloseButton_MouseEnter(object sender, EventArgs e)
    {
      formCloseButton.Image = BelreTo.Properties.TWUIResources.FormButtonCloseMouseOver;
      formCloseButton.Refresh();
    }
    private void formCloseButton_MouseLeave(object sender, EventArgs e)
    {
      formCloseButton.Image = BelreTo.Properties.TWUIResources.FromButtonClose;
      formCloseButton.Refresh();
    }
    private void formMaximizeButton_MouseEnter(object sender, EventArgs e)
    {
      formMaximizeButton.Image = BelreTo.Properties.TWUIResources.FromButtonMinimizeMaximizeMouseOver;
      formMaximizeButton.Refresh();
    }
    private void formMaximizeButton_MouseLeave(object sender, EventArgs e)
    {
      formMaximizeButton.Image = BelreTo.Properties.TWUIResources.FormButtonMinimizeMaximize;
      formMaximizeButton.Refresh();
    }
    private void formMinimizeButton_MouseEnter(object sender, EventArgs e)
    {
      formMinimizeButton.Image = BelreTo.Properties.TWUIResources.FromButtonMinimizeToTaskbarMouseOver;
    }
    private void formMinimizeButton_MouseLeave(object sender, EventArgs e)
    {
      formMinimizeButton.Image = BelreTo.Properties.TWUIResources.FormButtonMinimizeToTaskbar;
    }
    private void formMinimizeButton_Click(object sender, EventArgs e)
    {
      // The cast relies on the PictureBox click carrying mouse arguments. Only the left button
      // acts.
      if (GetMouseButton((MouseEventArgs)e) == System.Windows.Forms.MouseButtons.Left)
      {
        this.WindowState = FormWindowState.Minimized;
      }
    }
    private void formCloseButton_Click(object sender, EventArgs e)
    {
      if (GetMouseButton((MouseEventArgs)e) == System.Windows.Forms.MouseButtons.Left)
      {
        Close();
      }
    }
    private void formMaximizeButton_Click(object sender, EventArgs e)
    {
      if (GetMouseButton((MouseEventArgs)e) == System.Windows.Forms.MouseButtons.Left)
      {
        if (WindowState == FormWindowState.Maximized)
        {
          WindowState = FormWindowState.Normal;
        }
        else
        {
          WindowState = FormWindowState.Maximized;
        }
      }
    }
    private void titleBarPanel_MouseDoubleClick(object sender, MouseEventArgs e)
    {
      // Double-clicking the bar toggles maximize only when MaximizeBox allows it.
      if (!MaximizeBox)
        return;
      if (WindowState == FormWindowState.Maximized)
      {
        WindowState = FormWindowState.Normal;
      }
      else
      {
        WindowState = FormWindowState.Maximized;
      }
    }
    private void titleBarPanel_MouseDown(Object sender, MouseEventArgs e)
    {
      if (e.Button == MouseButtons.Left)
      {
        mouseDownLocation = e.Location;
        mouseDown = true;
      }
    }
    private void titleBarPanel_MouseUp(Object sender, MouseEventArgs e)
    {
      if (e.Button == MouseButtons.Left)
      {
        mouseDownLocation = e.Location;
        mouseDown = false;
      }
    }
    private void titleBarPanel_MouseMove(Object sender, MouseEventArgs e)
    {
      if ((mouseDown == true) && (e.Button == System.Windows.Forms.MouseButtons.Left))
      {
        // The event position is relative to a control that moves with the form, so adding its
        // offset from the press point keeps the pointer on the same spot. For example, pressing at
        // (40,10) and moving to (45,12) shifts the form by (5,2).
        this.Left = e.X + this.Left - mouseDownLocation.X;
        this.Top = e.Y + this.Top - mouseDownLocation.Y;
      }
    }
    #endregion
  }
}
