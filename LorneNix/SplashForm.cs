/*
 * Shows a borderless splash window that paints the version over a stretched background image and
 * starts the socket server as soon as it is built. A WinForms timer hides the window after 5000 ms
 * and then stops itself, so the tick acts once and the form is hidden, not closed. This form stops
 * the server only in its FormClosing handler.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// This class display Splash screen on App Initialization
/// </summary>
public sealed class SplashForm : Form
{
    private IContainer components;
    private System.Windows.Forms.Timer hideTimer = new System.Windows.Forms.Timer();

    public SplashForm()
    {
        InitializeComponent();
        CenterToScreen();
        ScanSocketHost.StartServer();
        hideTimer.Tick += (object sender, EventArgs e) => { this.Hide(); hideTimer.Stop(); };
        hideTimer.Interval = 5000;
        this.Paint += SplashForm_Paint;
        hideTimer.Start();
    }

    private void SplashForm_Paint(object sender, PaintEventArgs e)
    {
        // The font made for this paint is released after it.
        using (Font font = new Font(ConstantData.LoadingScreenFont, 8))
        {
            e.Graphics.DrawString(string.Format(ConstantData.LoadingScreenText, System.Reflection.Assembly.GetExecutingAssembly().GetName().Version),
                    font, Brushes.Black, new Point(5, 2));
        }

    }

    private void startupFormClosing(object sender, FormClosingEventArgs e)
    {
        ScanSocketHost.StopServer();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SplashForm));
        this.SuspendLayout();
        // 
        // SplashForm
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.BackgroundImage = ImageResources.AppSplashScreen;
        this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
        this.ClientSize = new System.Drawing.Size(280, 209);
        this.DoubleBuffered = true;
        this.ForeColor = System.Drawing.Color.DarkOrange;
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
        this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "SplashScreen";
        this.Text = "TWAIN Source";
        this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.startupFormClosing);
        this.ResumeLayout(false);

    }

    #endregion
}
