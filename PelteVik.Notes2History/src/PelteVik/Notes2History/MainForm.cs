using System.Windows.Forms;

namespace PelteVik.Notes2History
{
    /// <summary>
    /// The add-in's window, opened by its register command; its button closes it.
    /// </summary>
    public class MainForm : Form
    {
        public MainForm()
        {
            Text = "Notes2History";
            Button close = new Button();
            close.Text = "Close";
            close.DialogResult = DialogResult.OK;
            close.Dock = DockStyle.Bottom;
            Controls.Add(close);
            AcceptButton = close;
        }
    }
}
