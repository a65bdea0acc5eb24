using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

using System.Drawing;

namespace Editor
{
    /// <summary>
    /// This class is responsible for recording the translation from a method (which is defined in Editor::Logic)
    /// to a method in C++ land, which performs it.
    /// </summary>
    public class LogicObjectLinker
    {
        /// <summary>
        /// Grabs whether or not its dragging the linker icon.
        /// </summary>
        bool         m_Dragging;
        /// <summary>
        /// Mirrors whether the handle and title are shown; Save writes it as the VISIBLE metadata
        /// and Load restores it through SetVisible.
        /// </summary>
        public bool  m_Visible;
        /// <summary>
        /// The name of this specific output/input logic method
        /// </summary>
        public string m_OutputInputName;
        /// <summary>
        /// The panel that represents this logic
        /// </summary>
        public Panel m_MethodPanel;
        /// <summary>
        /// The panel of the LogicObject that contains this logic
        /// </summary>
        public Panel m_ParentPanel;
        /// <summary>
        /// the panel relative to which we're linking (and scaling) Output/Input methods
        /// </summary>
        public Panel m_RelativePanel;
        /// <summary>
        /// a label displaying what this linker is
        /// </summary>
        Label        m_ObjectTitle;
        /// <summary>
        /// Unscaled handle size; Scale always multiplies this base, so repeated zooms never
        /// compound rounding.
        /// </summary>
        Size         m_OriginalSize;
        /// <summary>
        /// Unscaled title label size, the base Scale multiplies for the label.
        /// </summary>
        Size         m_OriginalTitleSize;
        /// <summary>
        /// True for handles placed left of the object, which never start a drag; only the other
        /// side can begin a link.
        /// </summary>
        bool         m_LeftSide;
        ColorDialog  m_ColorDialog;
        /// <summary>
        /// the line being dragged around currently. This is in the logic view.
        /// </summary>
        LogicDragLine       m_DragLine;
        /// <summary>
        /// Cursor position inside the handle when the drag began, so the handle keeps its grab
        /// offset while moving.
        /// </summary>
        Point        m_DragStart;
        /// <summary>
        /// this method belongs to whatever object it is "in". This is part of the tree view in Editor::Logic 
        /// </summary>
        public LogicObject  m_ParentObject;
        /// <summary>
        /// The logic I'm linking to, (it uses this method)
        /// </summary>
        public ArrayList    m_LinkingTo;
        /// <summary>
        /// The logic linked to this logic, where it listens for a method to be called (thus this will "use" another objects method)
        /// </summary>
        public ArrayList    m_LinkedTo;    
        /// <summary>
        /// Contains LogicLinkDiamond objects which have a LogicObjectLinker reference to this object somewhere there in
        /// </summary>
        public ArrayList    m_LinksLogic;
        /// <summary>
        /// Vertical offset from the centre of m_RelativePanel, already multiplied by (1 - scale) in
        /// Scale.
        /// </summary>
        int m_OffsetY;

        /// <summary>
        /// A handle with its title on the canvas, beside the parent object's box: inputs on the
        /// left, outputs on the right.
        /// </summary>
        public LogicObjectLinker(LogicObject parentObject, string name, bool leftSide)
        {
            m_ParentObject = parentObject;
            m_OutputInputName = name;
            m_LeftSide = leftSide;
            m_Visible = true;
            m_ParentPanel = parentObject.m_LogicManager.m_Background;
            m_RelativePanel = parentObject.m_LogicPanel;
            m_ColorDialog = parentObject.m_LogicManager.m_ColorDialog;
            m_DragLine = parentObject.m_LogicManager.m_DragPanel;
            m_LinkingTo = new ArrayList();
            m_LinkedTo = new ArrayList();
            m_LinksLogic = new ArrayList();

            m_OriginalSize = new Size(10, 10);
            m_MethodPanel = new Panel();
            m_MethodPanel.Size = m_OriginalSize;
            m_MethodPanel.BorderStyle = BorderStyle.FixedSingle;
            m_MethodPanel.BackColor = leftSide ? Color.Red : Color.Blue;
            m_MethodPanel.MouseDown += new MouseEventHandler(m_MethodPanel_MouseDown);
            m_MethodPanel.MouseMove += new MouseEventHandler(m_MethodPanel_MouseMove);
            m_MethodPanel.MouseUp += new MouseEventHandler(m_MethodPanel_MouseUp);

            m_OriginalTitleSize = new Size(70, 14);
            m_ObjectTitle = new Label();
            m_ObjectTitle.Size = m_OriginalTitleSize;
            m_ObjectTitle.Text = name;
            m_ObjectTitle.TextAlign = leftSide ? ContentAlignment.MiddleRight : ContentAlignment.MiddleLeft;

            m_ParentPanel.Controls.Add(m_MethodPanel);
            m_ParentPanel.Controls.Add(m_ObjectTitle);
        }

        /// <summary>
        /// Fires this output event on the object through UIFramework, keyed by group, logic name
        /// and event name.
        /// </summary>
        public void Invoke(object sender, EventArgs e)
        {
            UIFramework.InvokeObjectOutputEvent(m_ParentObject.m_LogicManager.m_GroupName, m_ParentObject.m_LogicName, m_OutputInputName);
        }

        public void Save()
        {
            // Metadata key is group, logic name and event name joined with no separator; Load must
            // build the same string.
            string objectTitle = m_ParentObject.m_LogicManager.m_GroupName + m_ParentObject.m_LogicName + m_OutputInputName;

            // Empty-string concatenation turns the bool and colour bytes into text; Load reads
            // them back with Convert.
            UIFramework.SetObjectMetaData(objectTitle, "VISIBLE", "" + m_Visible);
            UIFramework.SetObjectMetaData(objectTitle, "R", "" + m_MethodPanel.BackColor.R);
            UIFramework.SetObjectMetaData(objectTitle, "G", "" + m_MethodPanel.BackColor.G);
            UIFramework.SetObjectMetaData(objectTitle, "B", "" + m_MethodPanel.BackColor.B);
            if (m_LinkingTo != null)
            {
                // Links are stored on the receiving side, so this loop writes nothing.
                for (int i = 0; i < m_LinkingTo.Count; i++)
                {
                // we dont save this, here... we save it with the thing we're linking to.
                }
            }
            
            // the state is blank. make sure the next time we reload that it gets reloaded.
            UIFramework.SetObjectMetaData(objectTitle, "SAVED", "1");
        }

        /// <summary>
        /// Restores visibility and colour only if SAVED is "1"; links are always rebuilt, even for
        /// never-saved handles.
        /// </summary>
        public void Load()
        {
            string objectTitle = m_ParentObject.m_LogicManager.m_GroupName + m_ParentObject.m_LogicName + m_OutputInputName;

            // if this hasnt been saved, then we should leave it alone.
            if (UIFramework.GetObjectMetaData(objectTitle, "SAVED") == "1")
            {
                // A SAVED flag with a missing or malformed VISIBLE, R, G or B value makes Convert
                // throw here.
                SetVisible(Convert.ToBoolean(UIFramework.GetObjectMetaData(objectTitle, "VISIBLE")));
                m_MethodPanel.BackColor = Color.FromArgb(Convert.ToInt32(UIFramework.GetObjectMetaData(objectTitle, "R")),
                                          Convert.ToInt32(UIFramework.GetObjectMetaData(objectTitle, "G")),
                                          Convert.ToInt32(UIFramework.GetObjectMetaData(objectTitle, "B")));
            }

            // Null means no stored links; each entry names the target as "object.event".
            string[] links = UIFramework.GetObjectEventLinks(m_ParentObject.m_LogicManager.m_GroupName, m_ParentObject.m_LogicName, m_OutputInputName);
            if (links != null)
            {
                for (int i = 0; i < links.Length; i++)
                {
                    string link = links[i];
                    // format is like this: objname.eventname
                    string[] parts = link.Split('.');

                    // An entry without a '.' leaves parts one element long, and parts[1] then
                    // throws.
                    LogicObject obj = m_ParentObject.m_LogicManager.GetObjectByLogicInstanceID(parts[0]);

                    // Targets that no longer resolve to an object or event are skipped without
                    // error.
                    if (obj != null)
                    {
                        LogicObjectLinker targetLinker = obj.GetLogicLinker(parts[1]);

                        // we dont check saved here, because saved only refers to visiblity and color changes. we'll check for this in the save everything part, later.
                        {
                            if (targetLinker != null)
                            {
                                // Both sides are recorded plus one diamond, the same three steps
                                // as a drag link; LogicLinkDiamond.Delete undoes them.
                                m_LinkingTo.Add(targetLinker);
                                targetLinker.m_LinkedTo.Add(this);
                                m_LinksLogic.Add(new LogicLinkDiamond(this, targetLinker));
                            }
                        }
                    }
                }       
            }

            // Repositions the link diamonds once all restored links are in place.
            Refresh();
        }

        //objectparentpanel's left with an edge
        public int GetXToDrawTo()
        {
            // Left-side handles sit just outside the title's left edge, one handle width further
            // left; right-side ones start at the title's right edge.
            if (m_LeftSide)
            {
                return (m_ObjectTitle.Left - m_MethodPanel.Width);
            }
            else
                return (m_ObjectTitle.Left + m_ObjectTitle.Width);
        }
 
        //panel's midway in y
        public int GetYToDrawTo()
        {
            // Centres the handle vertically on the relative panel's middle plus m_OffsetY.
            return m_RelativePanel.Top + (m_RelativePanel.Height / 2) + m_OffsetY - (m_MethodPanel.Height / 2);
        }

        public void SetVisible(bool vis)
        {
            m_Visible = vis;
            m_MethodPanel.Visible = vis;
            m_ObjectTitle.Visible = vis;
        }

        /// <summary>
        /// Right and Bottom are exclusive, so a point on the far edge counts as outside.
        /// </summary>
        public bool PointInside(Point pt)
        {
            if (pt.X < m_MethodPanel.Left)  return false;
            if (pt.X >= m_MethodPanel.Right) return false;
            if (pt.Y < m_MethodPanel.Top) return false;
            if (pt.Y >= m_MethodPanel.Bottom) return false;
            return true;
        }

        /// <summary>
        /// scale is the zoom-out amount, so sizes use (1 - scale); e.g. scale 0.2 gives font
        /// 8.25*0.8 = 6.6pt and a 20px handle becomes 16px.
        /// </summary>
        public void Scale(float scale, int offSetY)
        {
            float negScale = 1 - scale;
            offSetY = (int)(offSetY * negScale);

            m_OffsetY = offSetY;
            float newFont = (float)(8.25 * negScale);

            // Keeps the title legible at strong zoom-out; 8.25*(1-scale) drops below 6 once scale
            // exceeds about 0.27.
            if (newFont < 6) newFont = 6;

            Font oldFont = m_ObjectTitle.Font;
            m_ObjectTitle.Font = new Font("Microsoft Sans Serif", newFont, FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0))); 
            if (oldFont != m_ParentPanel.Font) oldFont.Dispose();
            
            m_ObjectTitle.Width = (int)(m_OriginalTitleSize.Width  * negScale);
            m_ObjectTitle.Height = (int)(m_OriginalTitleSize.Height * negScale);

            m_MethodPanel.Width = (int)(m_OriginalSize.Width * negScale);
            m_MethodPanel.Height = (int)(m_OriginalSize.Height * negScale);

            // The title sits one pixel above the row's centre line and the handle is centred on
            // it.
            m_ObjectTitle.Top = m_RelativePanel.Top + (m_RelativePanel.Height / 2) + offSetY - m_ObjectTitle.Height - 1;
            // Must follow the size changes above, since GetYToDrawTo uses the new handle height.
            m_MethodPanel.Top = GetYToDrawTo();

            if (m_LeftSide)
                m_ObjectTitle.Left = m_RelativePanel.Left - (int)(negScale*7) - m_ObjectTitle.Width;
            else
                m_ObjectTitle.Left = (int)(negScale*7) + m_RelativePanel.Left + m_RelativePanel.Width;
            // Must follow the title's Left, since GetXToDrawTo measures from the title.
            m_MethodPanel.Left = GetXToDrawTo();

            m_MethodPanel.BringToFront();
            m_ObjectTitle.BringToFront();
 
            Refresh();
        }

        /// <summary>
        /// Each diamond's Delete removes itself from m_LinksLogic, which is why this loop always
        /// takes index 0 until the list is empty.
        /// </summary>
        public void delete()
        {
            if (m_LinksLogic != null)
                while (m_LinksLogic.Count > 0)
                {
                    ((LogicLinkDiamond)m_LinksLogic[0]).Delete();
                }

            m_ParentPanel.Controls.Remove(m_MethodPanel);
            m_ParentPanel.Controls.Remove(m_ObjectTitle);
        }

        /// <summary>
        /// Refreshing the linked senders first lets their diamonds follow this handle when it
        /// moves.
        /// </summary>
        public void Refresh()
        {
            if (m_LinkedTo != null)
            {
                for (int i = 0; i < m_LinkedTo.Count; i++)
                {
                    LogicObjectLinker linker = (LogicObjectLinker)m_LinkedTo[i];
                    linker.Refresh();
                }
            }
            m_MethodPanel.BringToFront();

            if (m_LinksLogic != null)
            {
                for (int i = 0; i < m_LinksLogic.Count; i++)
                {
                    ((LogicLinkDiamond)m_LinksLogic[i]).Refresh();
                }
            }
        }

        /// <summary>
        /// The handle itself follows the mouse; subtracting m_DragStart keeps the grab point under
        /// the cursor.
        /// </summary>
        private void m_MethodPanel_MouseMove(object sender, MouseEventArgs e)
        {
	        if (m_Dragging)
	        {
		        m_MethodPanel.Left += (e.X - m_DragStart.X);
		        m_MethodPanel.Top  += (e.Y - m_DragStart.Y);
		        
                // refresh will take care of updating the links.
                Refresh();
                // Asks the manager to redraw the view so the moved handle and its links show.
                m_ParentObject.m_LogicManager.RefreshRequested();
	        }
        }

        private void m_MethodPanel_MouseUp(object sender, MouseEventArgs e)
        {
	        // only continue if we re actually dragging
	        if (m_Dragging)
	        {
		        // check to see if we let go over another one of these panels, thus creating a link
		        LogicObjectLinker targetLinker = m_ParentObject.m_LogicManager.GetObjectAtPoint(new Point(m_MethodPanel.Left+e.X, m_MethodPanel.Top+e.Y));
		        if (targetLinker != null)
		        {
                    // A drop on another handle of the same instance is refused; a different
                    // instance with the same m_Name gets a separate message.
                    if (targetLinker.m_ParentObject != this.m_ParentObject)
                    {
                        if (targetLinker.m_ParentObject.m_Name == m_ParentObject.m_Name)
                        {
                            MessageBox.Show(m_ParentObject.m_LogicManager.m_Editor,
                                            "An Object may not link to its self.", "Unable to link", 
                                            MessageBoxButtons.OK, 
                                            MessageBoxIcon.Information);
                        }
                        else
                        {
                            // The link is recorded locally only if UIFramework accepts it, keeping
                            // the editor and engine in step.
                            bool result = UIFramework.LinkObjects(m_ParentObject.m_LogicManager.m_GroupName, m_ParentObject.m_LogicName, m_OutputInputName, targetLinker.m_ParentObject.m_LogicName, targetLinker.m_OutputInputName);
                            if (result == true)
                            {
                                m_LinkingTo.Add(targetLinker);
                                targetLinker.m_LinkedTo.Add(this);
                                m_LinksLogic.Add(new LogicLinkDiamond(this, targetLinker));
                                Refresh();
                            }
                        }
                    }
                    else
                    {
                        MessageBox.Show("Error - unable to link to the same instance of an object");
                    }
		        }

                // Whether or not a link was made, the drag ends and the handle snaps back to its
                // slot.
                m_DragLine.StopDragging();

		        // start the box off moving back
                m_MethodPanel.Left = GetXToDrawTo();
                m_MethodPanel.Top = GetYToDrawTo();

                // Clears the object's linking state set on mouse down.
                m_ParentObject.SetObjectLinking(null);
                m_ParentObject.m_LogicManager.RefreshRequested();
	        }

            m_ParentObject.m_LogicManager.SmartRefresh();

	        // Reset after the checks above so only a drag begun in MouseDown is finished.
	        m_Dragging = false;
        }

        public void ChangeColor(object sender, EventArgs e)
        {
            if (m_ColorDialog.ShowDialog() != DialogResult.OK) return;
            m_MethodPanel.BackColor = m_ColorDialog.Color;

            m_ParentObject.m_LogicManager.RefreshRequested();
        }

        private void m_MethodPanel_MouseDown(object sender, MouseEventArgs e)
        {
	        if (e.Button == MouseButtons.Right)
	        {
                // The flag is true whenever the diamond list exists, even if it is empty.
                m_ParentObject.m_LogicManager.ShowContextMenuForMethods(this, !(m_LinksLogic == null), m_MethodPanel, new Point(e.X, e.Y));
	        }
	        else if (e.Button == MouseButtons.Left)
	        {
		        if (m_LeftSide == false)
		        {
			        m_Dragging = true;
			        m_DragStart.X = e.X;
			        m_DragStart.Y = e.Y;

			        // make this thing show up 'on top'
			        m_MethodPanel.BringToFront();
			
			        // set up the drag line
			        // the start dragging is the thing we're dragging from.
                    m_DragLine.StartDrag(m_MethodPanel);

                    // Marks this handle as the source of the link being dragged until MouseUp
                    // clears it.
                    m_ParentObject.SetObjectLinking(this);
		        }
	        }
        }
    }
}
