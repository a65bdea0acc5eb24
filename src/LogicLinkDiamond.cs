/*
 * Places a small clickable square on the canvas halfway between an output linker's handle and an
 * input linker's panel. The square takes its colour from the output's panel. Refresh recomputes
 * its size, colour, border and position from the manager's current scale. Clicking it highlights
 * the link through the manager and tells the editor which two ends it joins; a right click also
 * opens the link context menu. Delete removes the link only from the two linkers and the canvas,
 * while Unlink also calls UIFramework.UnlinkObjects.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using System.Drawing;

namespace Editor
{
    /// <summary>
    /// This button represents the link between two methods.
    /// </summary>
    public class LogicLinkDiamond
    {
        bool m_Highlighted;
        LogicObjectLinker m_OutputObj;
        LogicObjectLinker m_InputObj;
        public Panel m_ClickPanel;
        Size  m_OriginalSize;

        public LogicLinkDiamond(LogicObjectLinker outputObj, LogicObjectLinker inputObj)
        {
            m_OutputObj = outputObj;
            m_InputObj = inputObj;
            // The square starts at 12 by 12. It joins the output's parent panel, is brought to the
            // front and is placed at once by Refresh.
            m_OriginalSize = new Size(12, 12);
            m_ClickPanel = new Panel();
            m_ClickPanel.Size = m_OriginalSize;
            m_ClickPanel.MouseDown += new MouseEventHandler(LogicLinkDiamond_MouseDown);
            m_OutputObj.m_ParentPanel.Controls.Add(m_ClickPanel);
            m_ClickPanel.BringToFront();
            Refresh();
        }

        public void Refresh()
        {
            // The scale shrinks sizes by multiplying them by 1 - scale: a scale of 0.25 turns 12
            // into (int)(12 * 0.75) = 9 pixels.
            float scale = m_OutputObj.m_ParentObject.m_LogicManager.m_CurrentScale;

            // The output end uses the handle's resting position, not its current Left and Top,
            // which move while it is dragged. The input end uses its panel's actual position. Both
            // add half a panel to reach the centre.
            int OutputX = m_OutputObj.GetXToDrawTo() + (m_OutputObj.m_MethodPanel.Width/2);
            int OutputY = m_OutputObj.GetYToDrawTo() + (m_OutputObj.m_MethodPanel.Height/2);

            int InputX  = m_InputObj.m_MethodPanel.Left + (m_InputObj.m_MethodPanel.Width/2);
            int InputY  = m_InputObj.m_MethodPanel.Top + (m_InputObj.m_MethodPanel.Height/2);

            m_ClickPanel.SuspendLayout();

            if (m_Highlighted)
            {
                int r, g, b;
                // Each channel is raised by 15% and clamped: an R of 200 becomes 230, while 240
                // gives 276, which is clamped to 255.
                r = (int)(m_OutputObj.m_MethodPanel.BackColor.R * 1.15f);
                g = (int)(m_OutputObj.m_MethodPanel.BackColor.G * 1.15f);
                b = (int)(m_OutputObj.m_MethodPanel.BackColor.B * 1.15f);
                if (r > 255) r = 255;
                if (g > 255) g = 255;
                if (b > 255) b = 255;
                m_ClickPanel.BackColor = Color.FromArgb(r, g, b);

                m_OutputObj.m_ParentObject.m_LogicManager.SetBorderStyle(m_ClickPanel, BorderStyle.Fixed3D);
            }
            else
            {
                m_OutputObj.m_ParentObject.m_LogicManager.SetBorderStyle(m_ClickPanel, BorderStyle.FixedSingle);
                m_ClickPanel.BackColor = m_OutputObj.m_MethodPanel.BackColor;
            }

            m_ClickPanel.Width = (int)(m_OriginalSize.Width *(1 - scale));
            m_ClickPanel.Height = (int)(m_OriginalSize.Height * (1 - scale));

            // The square is centred on the midpoint. With OutputX 100, InputX 200 and width 12,
            // Left is 100 + 50 - 6 = 144.
            m_ClickPanel.Left = OutputX + ((InputX - OutputX) / 2) - (m_ClickPanel.Width/2);
            m_ClickPanel.Top  = InputY  + ((OutputY - InputY) / 2) - (m_ClickPanel.Height / 2);
            m_ClickPanel.ResumeLayout();
        }

        private void LogicLinkDiamond_MouseDown(object sender, MouseEventArgs e)
        {
	        if (e.Button == MouseButtons.Left || e.Button == MouseButtons.Right)
	        {
		        // An already highlighted link skips this block, so a repeated click does not tell
		        // the manager or the editor again.
		        if (!m_Highlighted)
		        {
			        m_OutputObj.m_ParentObject.m_LogicManager.SetLinkHighlighted(this);
			        m_Highlighted = true;
			        Refresh();
		
			        m_OutputObj.m_ParentObject.m_LogicManager.m_Editor.SetHighlightedLink(	m_OutputObj.m_ParentObject.m_LogicName, m_OutputObj.m_OutputInputName,
																							m_InputObj.m_ParentObject.m_LogicName, m_InputObj.m_OutputInputName, true);
		        }

                if (e.Button == MouseButtons.Right)
                {
                    m_OutputObj.m_ParentObject.m_LogicManager.ShowContextMenuForLinks(this, m_ClickPanel, new Point(e.X, e.Y));
                }
	        }
        }

        public void Unhighlight()
        {
            m_Highlighted = false;
            Refresh();
        }

        public void deleteFromMenu(object sender, EventArgs e)
        {
            Unlink();
            m_OutputObj.m_ParentObject.m_LogicManager.RefreshRequested();
        }

        public void Unlink()
        {
            // The canvas links are removed before the framework is asked to unlink the same group,
            // object and method names.
            Delete();
            UIFramework.UnlinkObjects(m_OutputObj.m_ParentObject.m_LogicManager.m_GroupName, m_OutputObj.m_ParentObject.m_LogicName, m_OutputObj.m_OutputInputName, m_InputObj.m_ParentObject.m_LogicName, m_InputObj.m_OutputInputName);            
        }
        
        public void Delete()
        {
            // The manager's highlight is cleared first when it points at this link.
            if (m_Highlighted)
            {
                m_OutputObj.m_ParentObject.m_LogicManager.RemoveHighlight();
            }

            // Removes both directions of the link from the output and input linkers.
            m_OutputObj.m_LinkingTo.Remove(m_InputObj);
            m_InputObj.m_LinkedTo.Remove(m_OutputObj);

            m_OutputObj.m_ParentPanel.Controls.Remove(m_ClickPanel);
            m_ClickPanel.Dispose();

            // LogicObjectLinker.delete keeps deleting the first entry until this list is empty, so
            // this removal is what ends that loop.
            m_OutputObj.m_LinksLogic.Remove(this);
        }

        public void Invoke(object sender, EventArgs e)
        {
        }
    }
}
