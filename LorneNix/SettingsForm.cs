/*
 * Shows and edits the shared application settings. On load it fills the path, the two port boxes
 * and the maximum BMP resolution from SettingsStore. Save parses the numbers, writes them back
 * into that same shared object, persists it and closes the form. Browse opens a folder picker that
 * starts at the current path text, and InitializeComponent wires all three handlers.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using BelreTo.Forms;
using BelreTo.Controls;
using BelreTo.Styles;

public sealed class SettingsForm : TwForm
{
    private IContainer components;
    private Label labelSelectedPath;
    private TwTextBox textBoxPath;
    private TwButton buttonBrowsePath;
    private Label labelPort;
    private Label labelTo;
    private TwTextBox textBoxFromPortNum;
    private TwTextBox textBoxToPortNum;
    private TwButton buttonSettingsSave;
    private TwTextBox textBoxMaxBMPResolution;
    private Label labelMaximumBMPResolution;

    public SettingsForm()
    {
        InitializeComponent();
        // InitializeComponent has already set the title to "Configuration setting", so the
        // formatted assembly version is appended after it.
        base.Text += string.Format(ConstantData.FormText, System.Reflection.Assembly.GetExecutingAssembly().GetName().Version);
    }

    private void buttonBrowsePath_Click(object sender, EventArgs e)
    {
        FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog()
        {
            Description = Constant.SELECT_RESIDENT_DATA_SOURCE_PATH,
            ShowNewFolderButton = true,
            RootFolder = Environment.SpecialFolder.MyComputer,
            SelectedPath = this.textBoxPath.Text
        };

        // Cancel or any other non-OK result leaves the typed path as it was.
        if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
        {
            this.textBoxPath.Text = folderBrowserDialog.SelectedPath;
        }
        folderBrowserDialog.Dispose();
    }

    private void settingsForm_Load(object sender, EventArgs e)
    {
        // Every line reads the same static object, so LoadSettings or SetSettings must have run
        // before the form opens, or GetSettings returns null and these lines throw.
        this.textBoxPath.Text = SettingsStore.GetSettings().SaveLocallyFolder;
        this.textBoxFromPortNum.Text = SettingsStore.GetSettings().FromPort.ToString();
        this.textBoxToPortNum.Text = SettingsStore.GetSettings().ToPort.ToString();
        this.textBoxMaxBMPResolution.Text = SettingsStore.GetSettings().MaxBMPResolution.ToString();
    }

    /// <summary>
    /// int.Parse throws on empty or non-numeric text. The numbers are parsed before any field is
    /// stored, so a failure leaves the shared settings unchanged and the form open. Nothing checks
    /// that the from port is not greater than the to port.
    /// </summary>
    private void buttonSettingsSave_Click(object sender, EventArgs e)
    {
        int fromPort = int.Parse(this.textBoxFromPortNum.Text);
        int toPort = int.Parse(this.textBoxToPortNum.Text);
        int maxBMPResolution = int.Parse(this.textBoxMaxBMPResolution.Text);
        SettingsStore.GetSettings().SaveLocallyFolder = this.textBoxPath.Text;
        SettingsStore.GetSettings().FromPort = fromPort;
        SettingsStore.GetSettings().ToPort = toPort;
        SettingsStore.GetSettings().MaxBMPResolution = maxBMPResolution;
        // SaveSettings logs write failures instead of throwing, so the form closes even when the
        // file was not written.
        SettingsStore.SaveSettings();
        this.Close();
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

    /// <summary>
    /// Gives each text box its own TwDefaultStyle and adds all controls. Each SetChildIndex(x, 0)
    /// call moves that control to the front, so ContainterForm, moved first, ends up behind every
    /// later control.
    /// </summary>
    private void InitializeComponent()
    {
        TwDefaultStyle twDefaultStyle1 = new TwDefaultStyle();
        TwDefaultStyle twDefaultStyle2 = new TwDefaultStyle();
        TwDefaultStyle twDefaultStyle3 = new TwDefaultStyle();
        TwDefaultStyle twDefaultStyle4 = new TwDefaultStyle();
        this.labelSelectedPath = new System.Windows.Forms.Label();
        this.textBoxPath = new BelreTo.Controls.TwTextBox();
        this.buttonBrowsePath = new BelreTo.Controls.TwButton();
        this.labelPort = new System.Windows.Forms.Label();
        this.labelTo = new System.Windows.Forms.Label();
        this.textBoxFromPortNum = new BelreTo.Controls.TwTextBox();
        this.textBoxToPortNum = new BelreTo.Controls.TwTextBox();
        this.buttonSettingsSave = new BelreTo.Controls.TwButton();
        this.textBoxMaxBMPResolution = new BelreTo.Controls.TwTextBox();
        this.labelMaximumBMPResolution = new System.Windows.Forms.Label();
        this.SuspendLayout();
        // 
        // ContainterForm
        // 
        this.ContainterForm.Size = new System.Drawing.Size(675, 287);
        // 
        // labelSelectedPath
        // 
        this.labelSelectedPath.AutoSize = true;
        this.labelSelectedPath.Location = new System.Drawing.Point(28, 69);
        this.labelSelectedPath.Name = "labelSelectedPath";
        this.labelSelectedPath.Size = new System.Drawing.Size(96, 13);
        this.labelSelectedPath.TabIndex = 2;
        this.labelSelectedPath.Text = "Resident dsp path:";
        // 
        // textBoxPath
        // 
        this.textBoxPath.BackColor = System.Drawing.Color.White;
        this.textBoxPath.Font = new System.Drawing.Font("Segoe UI", 8F);
        this.textBoxPath.Location = new System.Drawing.Point(28, 88);
        this.textBoxPath.Name = "textBoxPath";
        this.textBoxPath.ReadOnly = false;
        this.textBoxPath.Size = new System.Drawing.Size(497, 32);
        this.textBoxPath.Style = twDefaultStyle1;
        this.textBoxPath.TabIndex = 3;
        this.textBoxPath.Text = string.Empty;
        // 
        // buttonBrowsePath
        // 
        this.buttonBrowsePath.BackColor = System.Drawing.Color.FromArgb(0, 120, 215);
        this.buttonBrowsePath.ConfirmButtonStyle = true;
        this.buttonBrowsePath.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(0, 120, 215);
        this.buttonBrowsePath.FlatAppearance.BorderSize = 0;
        this.buttonBrowsePath.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(0, 120, 215);
        this.buttonBrowsePath.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
        this.buttonBrowsePath.Font = new System.Drawing.Font("Segoe UI", 9F);
        this.buttonBrowsePath.ForeColor = System.Drawing.Color.White;
        this.buttonBrowsePath.Location = new System.Drawing.Point(547, 88);
        this.buttonBrowsePath.Name = "buttonBrowsePath";
        this.buttonBrowsePath.Size = new System.Drawing.Size(100, 32);
        this.buttonBrowsePath.TabIndex = 4;
        this.buttonBrowsePath.Text = "Browse";
        this.buttonBrowsePath.UseVisualStyleBackColor = false;
        this.buttonBrowsePath.Click += new System.EventHandler(this.buttonBrowsePath_Click);
        // 
        // labelPort
        // 
        this.labelPort.AutoSize = true;
        this.labelPort.Location = new System.Drawing.Point(28, 140);
        this.labelPort.Name = "labelPort";
        this.labelPort.Size = new System.Drawing.Size(54, 13);
        this.labelPort.TabIndex = 5;
        this.labelPort.Text = "TCP/IP:";
        // 
        // labelTo
        // 
        this.labelTo.AutoSize = true;
        this.labelTo.Location = new System.Drawing.Point(235, 140);
        this.labelTo.Name = "labelTo";
        this.labelTo.Size = new System.Drawing.Size(44, 13);
        this.labelTo.TabIndex = 6;
        this.labelTo.Text = "To Port:";
        // 
        // textBoxFromPortNum
        // 
        this.textBoxFromPortNum.BackColor = System.Drawing.Color.White;
        this.textBoxFromPortNum.Font = new System.Drawing.Font("Segoe UI", 8F);
        this.textBoxFromPortNum.Location = new System.Drawing.Point(31, 157);
        this.textBoxFromPortNum.Name = "textBoxFromPortNum";
        this.textBoxFromPortNum.ReadOnly = false;
        this.textBoxFromPortNum.Size = new System.Drawing.Size(113, 32);
        this.textBoxFromPortNum.Style = twDefaultStyle2;
        this.textBoxFromPortNum.TabIndex = 7;
        this.textBoxFromPortNum.Text = string.Empty;
        // 
        // textBoxToPortNum
        // 
        this.textBoxToPortNum.BackColor = System.Drawing.Color.White;
        this.textBoxToPortNum.Font = new System.Drawing.Font("Segoe UI", 8F);
        this.textBoxToPortNum.Location = new System.Drawing.Point(238, 157);
        this.textBoxToPortNum.Name = "textBoxToPortNum";
        this.textBoxToPortNum.ReadOnly = false;
        this.textBoxToPortNum.Size = new System.Drawing.Size(113, 32);
        this.textBoxToPortNum.Style = twDefaultStyle3;
        this.textBoxToPortNum.TabIndex = 8;
        this.textBoxToPortNum.Text = string.Empty;
        // 
        // buttonSettingsSave
        // 
        this.buttonSettingsSave.BackColor = System.Drawing.Color.FromArgb(0, 120, 215);
        this.buttonSettingsSave.ConfirmButtonStyle = true;
        this.buttonSettingsSave.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(0, 120, 215);
        this.buttonSettingsSave.FlatAppearance.BorderSize = 0;
        this.buttonSettingsSave.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(0, 120, 215);
        this.buttonSettingsSave.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
        this.buttonSettingsSave.Font = new System.Drawing.Font("Segoe UI", 9F);
        this.buttonSettingsSave.ForeColor = System.Drawing.Color.White;
        this.buttonSettingsSave.Location = new System.Drawing.Point(289, 272);
        this.buttonSettingsSave.Name = "buttonSettingsSave";
        this.buttonSettingsSave.Size = new System.Drawing.Size(100, 32);
        this.buttonSettingsSave.TabIndex = 9;
        this.buttonSettingsSave.Text = "Save";
        this.buttonSettingsSave.UseVisualStyleBackColor = false;
        this.buttonSettingsSave.Click += new System.EventHandler(this.buttonSettingsSave_Click);
        // 
        // textBoxMaxBMPResolution
        // 
        this.textBoxMaxBMPResolution.BackColor = System.Drawing.Color.White;
        this.textBoxMaxBMPResolution.Font = new System.Drawing.Font("Segoe UI", 8F);
        this.textBoxMaxBMPResolution.Location = new System.Drawing.Point(34, 234);
        this.textBoxMaxBMPResolution.Name = "textBoxMaxBMPResolution";
        this.textBoxMaxBMPResolution.ReadOnly = false;
        this.textBoxMaxBMPResolution.Size = new System.Drawing.Size(110, 32);
        this.textBoxMaxBMPResolution.Style = twDefaultStyle4;
        this.textBoxMaxBMPResolution.TabIndex = 10;
        this.textBoxMaxBMPResolution.Text = string.Empty;
        // 
        // labelMaximumBMPResolution
        // 
        this.labelMaximumBMPResolution.AutoSize = true;
        this.labelMaximumBMPResolution.Location = new System.Drawing.Point(31, 218);
        this.labelMaximumBMPResolution.Name = "labelMaximumBMPResolution";
        this.labelMaximumBMPResolution.Size = new System.Drawing.Size(152, 13);
        this.labelMaximumBMPResolution.TabIndex = 11;
        this.labelMaximumBMPResolution.Text = "Maximum BMP resolution:";
        // 
        // settingsForm
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(677, 321);
        this.Controls.Add(this.labelMaximumBMPResolution);
        this.Controls.Add(this.textBoxMaxBMPResolution);
        this.Controls.Add(this.buttonSettingsSave);
        this.Controls.Add(this.textBoxToPortNum);
        this.Controls.Add(this.textBoxFromPortNum);
        this.Controls.Add(this.labelTo);
        this.Controls.Add(this.labelPort);
        this.Controls.Add(this.buttonBrowsePath);
        this.Controls.Add(this.textBoxPath);
        this.Controls.Add(this.labelSelectedPath);
        this.Name = "settingsForm";
        this.Text = "Configuration setting";
        this.Load += new System.EventHandler(this.settingsForm_Load);
        this.Controls.SetChildIndex(this.ContainterForm, 0);
        this.Controls.SetChildIndex(this.labelSelectedPath, 0);
        this.Controls.SetChildIndex(this.textBoxPath, 0);
        this.Controls.SetChildIndex(this.buttonBrowsePath, 0);
        this.Controls.SetChildIndex(this.labelPort, 0);
        this.Controls.SetChildIndex(this.labelTo, 0);
        this.Controls.SetChildIndex(this.textBoxFromPortNum, 0);
        this.Controls.SetChildIndex(this.textBoxToPortNum, 0);
        this.Controls.SetChildIndex(this.buttonSettingsSave, 0);
        this.Controls.SetChildIndex(this.textBoxMaxBMPResolution, 0);
        this.Controls.SetChildIndex(this.labelMaximumBMPResolution, 0);
        this.ResumeLayout(false);
        this.PerformLayout();

    }

    #endregion
}
