/*
 * Shows a copy of a source panel on a background panel while a drag is under way. The constructor
 * adds the copy to the background hidden, so it must run before any drag. StartDrag copies the
 * source's colour, size and position and shows it. StopDragging hides it again and asks the
 * manager to refresh.
 */
using System.Windows.Forms;

using System.Drawing;

namespace Editor
{
    public class LogicDragLine
    {
        public Panel m_DragPanel;
        public Panel m_DraggingFromPanel;
        private Point  m_StartDrag;

        private LogicManager m_LogicManager;

        /// <summary>
        /// The panel stays hidden on the canvas until a drag starts.
        /// </summary>
        public LogicDragLine(LogicManager manager, Panel background)
        {
            m_LogicManager = manager;
            m_DragPanel = new Panel();
            m_DragPanel.Visible = false;
            background.Controls.Add(m_DragPanel);
        }

        public void StartDrag(Panel dragFromPanel)
        {
            m_DragPanel.SuspendLayout();
            m_DragPanel.Visible = true;
            m_DragPanel.BackColor = dragFromPanel.BackColor;
            m_DragPanel.Size = new Size(dragFromPanel.Width, dragFromPanel.Height);
            m_DragPanel.Left = dragFromPanel.Left;
            m_DragPanel.Top = dragFromPanel.Top;
            m_DragPanel.ResumeLayout();
            // Sending it to the back keeps the copy behind the source panel, which stays on top.
            m_DragPanel.SendToBack();
        }

        public void StopDragging()
        {
            m_DragPanel.Visible = false;
            m_LogicManager.SmartRefresh();
        }
    }
}
