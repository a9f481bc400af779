/*
 * A fixed-size dialog whose message is filled from four properties the caller sets before showing
 * it. Its two buttons close it with OK or Cancel, and Escape acts as Cancel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace jalriRen
{
    /// <summary>
    /// Asked when the catalogue's scan lock was written by another run: OK (continue anyway)
    /// takes the lock over, Cancel leaves it and ends the run.
    /// </summary>
    internal class DlgCatalogFileLocked : Form
    {
        /// <summary>
        /// Kept so that OnLoad can translate the message once the properties are set.
        /// </summary>
        private readonly Translation _translation;

        public DlgCatalogFileLocked(Color backColor, Color buttonBackColor, Translation translation)
        {
            InitializeComponent();
            _translation = translation;
            BackColor = backColor;
            btnContinue.BackColor = buttonBackColor;
            btnCancel.BackColor = buttonBackColor;
            Text = translation.Translate(Properties.Resources.CatalogFileIsLockedCaption);
            btnContinue.Text = translation.Translate(Properties.Resources.btnContinueAnywayText);
            btnCancel.Text = translation.Translate(Properties.Resources.btnCancelText);
        }

        /// <summary>
        /// These are read only in OnLoad; changing them after the form has loaded does not update
        /// the text.
        /// </summary>
        public string Filename { get; set; }
        public string Computer { get; set; }
        public string Date { get; set; }
        public string User { get; set; }

        /// <summary>
        /// The values are set after construction, so the text is filled in only now. The stored
        /// text writes its line breaks as \n.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            // The arguments go in the order Filename, Computer, User, Date, so the translated
            // text's {0} to {3} must follow that order; for example, {2} is the user.
            lbMessage.Text = string.Format(_translation.Translate(Properties.Resources.CatalogFileIsLockedText).Replace("\\n", "\n"),
                Filename, Computer, User, Date);
            base.OnLoad(e);
        }

        #region Designer generated code

        private Label lbMessage;
        private Button btnContinue;
        private Button btnCancel;

        /// <summary>
        /// Must run first in the constructor, because the controls it creates are null until then.
        /// </summary>
        private void InitializeComponent()
        {
            this.lbMessage = new System.Windows.Forms.Label();
            this.btnContinue = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lbMessage
            // 
            this.lbMessage.Location = new System.Drawing.Point(12, 12);
            this.lbMessage.Name = "lbMessage";
            this.lbMessage.Size = new System.Drawing.Size(436, 120);
            this.lbMessage.TabIndex = 0;
            // 
            // btnContinue
            // 
            this.btnContinue.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnContinue.Location = new System.Drawing.Point(242, 140);
            this.btnContinue.Name = "btnContinue";
            this.btnContinue.Size = new System.Drawing.Size(120, 23);
            this.btnContinue.TabIndex = 1;
            this.btnContinue.UseVisualStyleBackColor = false;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(373, 140);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.UseVisualStyleBackColor = false;
            // 
            // DlgCatalogFileLocked
            // 
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(460, 175);
            this.Controls.Add(this.lbMessage);
            this.Controls.Add(this.btnContinue);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DlgCatalogFileLocked";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
        }

        #endregion Designer generated code
    }
}
