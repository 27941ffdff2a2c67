/*
 * A fixed-size dialog that shows one centred message, has no close box, and belongs to the form
 * passed in.
 */
using System.Drawing;
using System.Windows.Forms;

namespace RTXDataSyncService
{
    /// <summary>
    /// The "please wait" window shown over its owner while a sync runs.
    /// </summary>
    public class ProcessForm : Form
    {
        private Label lblMessage;

        public ProcessForm(string message, Form owner)
        {
            this.lblMessage = new Label();
            // Filling the client area with a centred label keeps the message in the middle
            // whatever its length.
            this.lblMessage.Dock = DockStyle.Fill;
            this.lblMessage.TextAlign = ContentAlignment.MiddleCenter;
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Text = message;
            this.ClientSize = new Size(300, 80);
            this.Controls.Add(this.lblMessage);
            // With no control box the user cannot close the window, so the code that shows it must
            // also close it.
            this.ControlBox = false;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterParent;
            // An owned form stays in front of its owner and is minimised along with it.
            this.Owner = owner;
            this.Text = "数据同步";
        }
    }
}
