/*
 * A fixed-size dialog with three buttons that close it with Yes, No or Cancel. When the run is a
 * sync, a second paragraph is added to the message.
 */
using System.Drawing;
using System.Windows.Forms;

namespace jalriRen
{
    /// <summary>
    /// Asked when a running scan or sync is stopped: Save answers Yes (keep what was done so far),
    /// Discard answers No (roll it back) and Cancel answers Cancel (the run goes on).
    /// </summary>
    internal class DlgSuspendOrStopScan : Form
    {
        /// <summary>
        /// isSync only adds the extra paragraph; the buttons and their results are the same either
        /// way.
        /// </summary>
        public DlgSuspendOrStopScan(Color backColor, Color buttonBackColor, Translation translation, bool isSync)
        {
            InitializeComponent();
            BackColor = backColor;
            btnSave.BackColor = buttonBackColor;
            btnDiscard.BackColor = buttonBackColor;
            btnCancel.BackColor = buttonBackColor;
            Text = translation.Translate(Properties.Resources.OperationInProgress);
            // A sync that is saved half-way leaves the catalogue only partly updated, so the user
            // is told so as well.
            lbMessage.Text = translation.Translate(Properties.Resources.SuspendOrStopScanning);
            if (isSync)
                lbMessage.Text += "\n\n" + translation.Translate(Properties.Resources.IncompleteSaveConfirm);
            btnSave.Text = translation.Translate(Properties.Resources.btnSaveText);
            btnDiscard.Text = translation.Translate(Properties.Resources.btnDiscardText);
            btnCancel.Text = translation.Translate(Properties.Resources.btnCancelText);
        }

        #region Designer generated code

        private Label lbMessage;
        private Button btnSave;
        private Button btnDiscard;
        private Button btnCancel;

        /// <summary>
        /// Each button's DialogResult closes the form with that value. CancelButton makes Escape
        /// give Cancel, just as the Cancel button does.
        /// </summary>
        private void InitializeComponent()
        {
            this.lbMessage = new System.Windows.Forms.Label();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnDiscard = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lbMessage
            // 
            this.lbMessage.Location = new System.Drawing.Point(12, 12);
            this.lbMessage.Name = "lbMessage";
            this.lbMessage.Size = new System.Drawing.Size(356, 60);
            this.lbMessage.TabIndex = 0;
            // 
            // btnSave
            // 
            this.btnSave.DialogResult = System.Windows.Forms.DialogResult.Yes;
            this.btnSave.Location = new System.Drawing.Point(131, 80);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(75, 23);
            this.btnSave.TabIndex = 1;
            this.btnSave.UseVisualStyleBackColor = false;
            // 
            // btnDiscard
            // 
            this.btnDiscard.DialogResult = System.Windows.Forms.DialogResult.No;
            this.btnDiscard.Location = new System.Drawing.Point(212, 80);
            this.btnDiscard.Name = "btnDiscard";
            this.btnDiscard.Size = new System.Drawing.Size(75, 23);
            this.btnDiscard.TabIndex = 2;
            this.btnDiscard.UseVisualStyleBackColor = false;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(293, 80);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.UseVisualStyleBackColor = false;
            // 
            // DlgSuspendOrStopScan
            // 
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(380, 115);
            this.Controls.Add(this.lbMessage);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.btnDiscard);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DlgSuspendOrStopScan";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
        }

        #endregion Designer generated code
    }
}
