/*
 * Dialog that asks for a master key of at most eight characters, masked with asterisks. The caller
 * presets m_MasterKey, and Load copies it into the box. Each edit enables OK only while
 * MainForm.isnumeric accepts the text. OK copies the box back into m_MasterKey before the dialog
 * closes with DialogResult.OK.
 */
using System;
using System.Windows.Forms;

namespace Velravex
{
  /// <summary>
  /// Asks for a master key of up to 8 digits. m_MasterKey is shown when the dialog opens and
  /// holds the typed key after OK.
  /// </summary>
  public class MasterKeyForm : System.Windows.Forms.Form
  {
    public string m_MasterKey = "";

    private System.Windows.Forms.Label   labelMasterKey;
    private System.Windows.Forms.TextBox textBoxMasterKey;
    private System.Windows.Forms.Button  buttonOK;
    private System.Windows.Forms.Button  buttonCancel;

    public MasterKeyForm()
    {
      InitializeComponent();
      this.Text                = MainForm.GetResourceManager().Translate( "MK_TITLE", MainForm.g_Language );
      this.labelMasterKey.Text = MainForm.GetResourceManager().Translate( "MK_LABEL", MainForm.g_Language );
      this.buttonOK.Text       = MainForm.GetResourceManager().Translate( "MK_OK", MainForm.g_Language );
      this.buttonCancel.Text   = MainForm.GetResourceManager().Translate( "MK_CANCEL", MainForm.g_Language );
    }

    public string OKText
    {
      set{ this.buttonOK.Text = value; }
    }

    private void InitializeComponent()
    {
      this.labelMasterKey = new System.Windows.Forms.Label();
      this.textBoxMasterKey = new System.Windows.Forms.TextBox();
      this.buttonOK = new System.Windows.Forms.Button();
      this.buttonCancel = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // labelMasterKey
      // 
      this.labelMasterKey.Location = new System.Drawing.Point(8, 8);
      this.labelMasterKey.Name = "labelMasterKey";
      this.labelMasterKey.Size = new System.Drawing.Size(272, 32);
      this.labelMasterKey.TabIndex = 0;
      // 
      // textBoxMasterKey
      // 
      this.textBoxMasterKey.Location = new System.Drawing.Point(8, 44);
      this.textBoxMasterKey.MaxLength = 8;
      this.textBoxMasterKey.Name = "textBoxMasterKey";
      this.textBoxMasterKey.PasswordChar = '*';
      this.textBoxMasterKey.Size = new System.Drawing.Size(272, 20);
      this.textBoxMasterKey.TabIndex = 1;
      this.textBoxMasterKey.TextChanged += new System.EventHandler(this.textBoxMasterKey_TextChanged);
      // 
      // buttonOK
      // 
      this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.buttonOK.Location = new System.Drawing.Point(104, 76);
      this.buttonOK.Name = "buttonOK";
      this.buttonOK.Size = new System.Drawing.Size(84, 24);
      this.buttonOK.TabIndex = 2;
      this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
      // 
      // buttonCancel
      // 
      this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.buttonCancel.Location = new System.Drawing.Point(196, 76);
      this.buttonCancel.Name = "buttonCancel";
      this.buttonCancel.Size = new System.Drawing.Size(84, 24);
      this.buttonCancel.TabIndex = 3;
      // 
      // MasterKeyForm
      // 
      this.AcceptButton = this.buttonOK;
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.CancelButton = this.buttonCancel;
      this.ClientSize = new System.Drawing.Size(288, 108);
      this.Controls.Add(this.labelMasterKey);
      this.Controls.Add(this.textBoxMasterKey);
      this.Controls.Add(this.buttonOK);
      this.Controls.Add(this.buttonCancel);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "MasterKeyForm";
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Load += new System.EventHandler(this.MasterKeyForm_Load);
      this.ResumeLayout(false);
    }

    private void MasterKeyForm_Load(object sender, System.EventArgs e)
    {
      // Runs when the dialog first shows, so m_MasterKey must be set before ShowDialog for the
      // current key to appear.
      this.textBoxMasterKey.Text = m_MasterKey;
    }

    /// <summary>
    /// A codes.sec slot stores one decimal digit per 4 bits, so OK needs digits alone.
    /// </summary>
    private void textBoxMasterKey_TextChanged(object sender, System.EventArgs e)
    {
      this.buttonOK.Enabled = MainForm.isnumeric( this.textBoxMasterKey.Text );
    }

    private void buttonOK_Click(object sender, System.EventArgs e)
    {
      // Cancel skips this handler, leaving m_MasterKey at the value the caller preset.
      m_MasterKey = this.textBoxMasterKey.Text;
    }
  }
}
