/*
 * Builds a fixed three-column window in which each column shows a caption above a list that fills
 * the middle row, with a Close button in the bottom row under the third list. The window never
 * fills or clears the lists itself: they are public so that callers load and empty them directly.
 */
using System.Windows.Forms;
using Act.UI;

namespace ElviLin
{
    /// <summary>
    /// The ACL window of both BlankTheContact add-ins: the teams, the users and the selected entries,
    /// each in a labelled list, and a button that closes it.
    /// </summary>
    public class ACLWindow : Form
    {
        /// <summary>
        /// Never set in this class; the code that creates the window assigns it.
        /// </summary>
        public ActApplication ACTAPP;
        public ListBox listTeams = new ListBox();
        public ListBox listUsers = new ListBox();
        public ListBox listSelected = new ListBox();

        public ACLWindow()
        {
            Text = "ACL Whitelister";
            ClientSize = new System.Drawing.Size(480, 300);
            TableLayoutPanel layout = new TableLayoutPanel();
            layout.Dock = DockStyle.Fill;
            layout.ColumnCount = 3;
            // Equal percent columns make the three lists share any added width when the window is
            // resized.
            for (int column = 0; column < 3; column++)
            {
                layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.3f));
            }
            // Rows 0 and 2 size to the captions and the button, so row 1 with the lists takes all
            // remaining height.
            layout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            layout.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
            layout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            AddList(layout, 0, "Teams", listTeams);
            AddList(layout, 1, "Users", listUsers);
            AddList(layout, 2, "Selected", listSelected);
            Button close = new Button();
            close.Text = "Close";
            // When the window is shown modally, a click closes it with OK, and AcceptButton below
            // lets Enter do the same.
            close.DialogResult = DialogResult.OK;
            layout.Controls.Add(close, 2, 2);
            Controls.Add(layout);
            AcceptButton = close;
        }

        /// <summary>
        /// Places the caption in row 0 and the list in row 1 of the given column, and docks the
        /// list to fill its cell.
        /// </summary>
        static void AddList(TableLayoutPanel layout, int column, string caption, ListBox list)
        {
            Label label = new Label();
            label.Text = caption;
            list.Dock = DockStyle.Fill;
            layout.Controls.Add(label, column, 0);
            layout.Controls.Add(list, column, 1);
        }
    }
}
