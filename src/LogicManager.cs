/*
 * Keeps the logic boxes for one group on a background panel and coordinates them with the owning
 * LogicEditor. Load reads the group's saved editor bounds and scale from UIFramework metadata,
 * creates a LogicObject for each logic instance id, then lets each box apply its own saved state;
 * Save writes the same keys back. Scale, refresh and paint calls fan out to every box in the list,
 * and one shared flag stops nested refreshes from re-entering. Selecting a box clears any selected
 * link and the other way round, so only one box or link is highlighted at a time. A single
 * ContextMenu is rebuilt for every right-click menu.
 */
namespace Editor
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;

    public class LogicManager
    {
        /// <summary>
        /// Group name; it is the key for the group's metadata and for the instance id lookups in
        /// Load.
        /// </summary>
        public string m_GroupName;

        /// <summary>
        /// Canvas holding every box panel; its message queue also carries the deferred border
        /// changes made by SetBorderStyle.
        /// </summary>
        public Panel m_Background;

        /// <summary>
        /// Every LogicObject made by CreateNewObject, in creation order; scaling, painting, saving
        /// and hit tests walk it in this order.
        /// </summary>
        private ArrayList m_LogicObjects;

        /// <summary>
        /// Set from the background's size when the manager is built, and returned by GetExtents.
        /// </summary>
        private Size m_Extents;
        public LogicEditor m_Editor;
        /// <summary>
        /// Scale after the 0.95 factor and clamping, so it lies between 0 and 0.95; boxes remove
        /// this fraction of their size.
        /// </summary>
        public float m_CurrentScale;
        /// <summary>
        /// The scale last given to Scale, as the slider gives it, before the 0.95 factor.
        /// </summary>
        private float m_RequestedScale;
        public ColorDialog m_ColorDialog;

        public LogicDragLine m_DragPanel;
        /// <summary>
        /// The box shown brightened with a 3D border, or null; the Change Color and Delete menu
        /// entries act on it.
        /// </summary>
        private LogicObject m_HighlightedObject;
        public ContextMenu m_LogicObjectContextMenu;

        /// <summary>
        /// The link diamond last passed to SetLinkHighlighted; RemoveHighlight unhighlights it and
        /// clears it.
        /// </summary>
        private LogicLinkDiamond m_HighlightedLink;

        /// <summary>
        /// Needs the editor, the canvas and a shared colour dialog; the drag line is created on the
        /// same canvas.
        /// </summary>
        public LogicManager(LogicEditor editor, Panel background, ColorDialog colorDialog)
        {
            m_Editor = editor;
            m_Background = background;
            m_ColorDialog = colorDialog;
            m_LogicObjects = new ArrayList();
            m_Extents = background.Size;
            m_LogicObjectContextMenu = new ContextMenu();
            m_DragPanel = new LogicDragLine(this, background);
        }

        //------------------------------------------------------------------------------------------------------------------------

        public void SmartRefresh()
        {
           m_Editor.RefreshLayout();
        }
            

        //------------------------------------------------------------------------------------------------------------------------

        public void Load(string newName)
        {
            this.m_GroupName = newName;

            // Scale and editor bounds are restored only after Save has stored SAVED as 1 for this
            // group; otherwise the editor keeps its current layout.
            if (UIFramework.GetObjectMetaData(m_GroupName, "SAVED") == "1")
            {
                // Save writes these values with the current culture's formatting, and Convert
                // parses them back with the same culture.
                m_Editor.SetScale((float)System.Convert.ToDouble(UIFramework.GetObjectMetaData(m_GroupName, "scale")));
           
               m_Editor.Left = System.Convert.ToInt32( UIFramework.GetObjectMetaData(m_GroupName, "X") );
               m_Editor.Top = System.Convert.ToInt32(UIFramework.GetObjectMetaData(m_GroupName, "Y"));
		       m_Editor.Width = System.Convert.ToInt32(UIFramework.GetObjectMetaData(m_GroupName, "WIDTH"));
		       m_Editor.Height = System.Convert.ToInt32(UIFramework.GetObjectMetaData(m_GroupName, "HEIGHT"));
            }

            string[] objects = UIFramework.GetLogicObjectInstanceIds(m_GroupName);
            if (objects != null)
            {
                for (int i = 0; i < objects.Length; i++)
                {
                    // Empty ids are skipped but i still advances, so each skipped entry leaves a
                    // 125-pixel gap in the default row; ids at positions 0 and 2 start at x 0 and
                    // x 250, both at y 100.
                    if (objects[i] != "")
                    {
                        string logic_id = objects[i];
                        string object_id = UIFramework.GetObjectIdByLogicInstanceId(m_GroupName, logic_id);
                        string class_name = UIFramework.GetObjectClassName(object_id);
                        m_Editor.AddLogicInstance(
                            CreateNewObject(object_id, logic_id, class_name, i * 125, 100),
                            logic_id);
                    }
                }
            }


            // Saved state is applied only after every box exists, so boxes with saved data leave
            // the default row positions set above.
            for (int i = 0; i < m_LogicObjects.Count; i++)
            {
                ((LogicObject)m_LogicObjects[i]).Load();
            }

            // Calculate Extents of the Editor

            Point minPoint = new Point(99999, 99999);
            for (int i = 0; i < m_LogicObjects.Count; i++)
            {
                LogicObject obj = (LogicObject)m_LogicObjects[i];
                if (obj.m_LogicPanel.Left < minPoint.X)
                {
                    minPoint.X = obj.m_LogicPanel.Left;
                }
                if (obj.m_LogicPanel.Top < minPoint.Y)
                {
                    minPoint.Y = obj.m_LogicPanel.Top;
                }

            }

            RefreshRequested();
        }

        //------------------------------------------------------------------------------------------------------------------------

        public void Save()
        {

            // Each box saves under its own keys first; SAVED is written last, and it is the key
            // Load checks before reading the others.
            for (int i = 0; i < m_LogicObjects.Count; i++)
            {
                ((LogicObject)m_LogicObjects[i]).SaveData();
            }

            UIFramework.SetObjectMetaData(this.m_GroupName, "scale", "" + this.m_RequestedScale);
            UIFramework.SetObjectMetaData(this.m_GroupName, "X", "" + this.m_Editor.Left);
            UIFramework.SetObjectMetaData(this.m_GroupName, "Y", "" + this.m_Editor.Top);
            UIFramework.SetObjectMetaData(this.m_GroupName, "WIDTH", "" + this.m_Editor.Width);
            UIFramework.SetObjectMetaData(this.m_GroupName, "HEIGHT", "" + this.m_Editor.Height);
            UIFramework.SetObjectMetaData(this.m_GroupName, "SAVED", "1");

        }


        //------------------------------------------------------------------------------------------------------------------------

        private void MenuColorSelected_Click(System.Object sender, System.EventArgs e)
        {
            if (m_HighlightedObject != null)
            {
                // Cancelling leaves the colour unchanged. SetHighlighted on the same box first
                // restores the new normal colour, then brightens it, so the panel shows the new
                // colour in its highlighted form.
                if (m_ColorDialog.ShowDialog() != DialogResult.OK) return;
                m_HighlightedObject.m_ColorStateNormal = m_ColorDialog.Color;
                SetHighlighted(m_HighlightedObject); // Refresh
            }
        }

        //------------------------------------------------------------------------------------------------------------------------

        public LogicObject CreateNewObject(string name, string logicName, string className, int x, int y)
        {
            // The new box is selected at once, which unhighlights any previous box or link.
            LogicObject o = new LogicObject(this, name, logicName, className, m_Background, x, y);
            this.m_LogicObjects.Add(o);
            SetHighlighted(o);
            RefreshRequested();



            return o;
        }

        //------------------------------------------------------------------------------------------------------------------------

        public Size GetBackgroundSize()
        {
            // Reads the editor's current panel size, not m_Extents.
            return m_Editor.m_CurrentPanelSize;
        }

        //------------------------------------------------------------------------------------------------------------------------

        public ArrayList GetLogicObjects()
        {
            return m_LogicObjects;
        }


        //------------------------------------------------------------------------------------------------------------------------

        public Size GetExtents()
        {
            return m_Extents;
        }

        //------------------------------------------------------------------------------------------------------------------------

        public LogicObject GetObjectByLogicInstanceID(string id)
        {
            // Linear search by logic instance id; the first match wins, and null means no box has
            // that id.
            for (int i = 0; i < m_LogicObjects.Count; i++)
            {
                LogicObject obj = (LogicObject)m_LogicObjects[i];
                if (obj.m_LogicName == id)
                {
                    return obj;
                }
            }
            return null;
        }

        //------------------------------------------------------------------------------------------------------------------------

        public void Scale(float scaleTo)
        {
            m_RequestedScale = scaleTo;
            // Example: 0.5 gives 0.475, so boxes keep about 52.5% of their size, while 1.2 gives
            // 1.14 and is capped at 0.95. The cap keeps 1 - m_CurrentScale at 0.05 or more, and
            // LogicObject divides by that while dragging.
            scaleTo = .95f * scaleTo;
            if (scaleTo > .95f)
            {
                scaleTo = .95f;
            }
            if (scaleTo < 0f)
            {
                scaleTo = 0f;
            }
            m_CurrentScale = scaleTo;

            for (int i = 0; i < m_LogicObjects.Count; i++)
            {
                LogicObject ob = ((LogicObject)m_LogicObjects[i]);
                ob.Scale(m_CurrentScale);
            }
        }

        //------------------------------------------------------------------------------------------------------------------------

        public void Paint(PaintEventArgs e)
        {
            // Boxes paint in list order onto the same Graphics, each drawing its own handle lines.
            for (int i = 0; i < m_LogicObjects.Count; i++)
            {
                ((LogicObject)m_LogicObjects[i]).Paint(e);
            }
        }

        //------------------------------------------------------------------------------------------------------------------------

        private bool refreshing = false;
        public void RefreshHard()
        {
            if (refreshing == true) return;
            refreshing = true;
            this.m_Editor.SuspendLayout();
            
            // Layout stays suspended on the editor while every box rescales and rereads its name
            // and output links.
            for (int i = 0; i < m_LogicObjects.Count; i++)
            {
                ((LogicObject)m_LogicObjects[i]).RefreshHard();
            }

            this.m_Editor.ResumeLayout();
            // Scale runs after ResumeLayout and while the flag is still set, so the
            // RefreshRequested calls it causes in each box are dropped.
            Scale(m_RequestedScale);
            refreshing = false;
        }

        //------------------------------------------------------------------------------------------------------------------------

        public void RefreshRequested()
        {

            if (this.refreshing == true) return;
            this.refreshing = true;

            // Call Function To Refresh The Whole Frame
            m_Editor.RefreshHard();
            
            refreshing = false;
        }


        public LogicObjectLinker GetObjectAtPoint(Point pt)
        {

            for (int i = 0; i < m_LogicObjects.Count; i++)
            {
                // Only input handles are tested, box by box in list order; the first handle
                // containing pt is returned, otherwise null.
                LogicObjectLinker input = ((LogicObject)m_LogicObjects[i]).GetInputAtPoint(pt);
                if (input != null)
                {
                    return input;
                }
            }



            return null;
        }


        public void SetHighlighted(LogicObject obj)
        {
            // Clearing first restores the previous box's colour and border and drops any link
            // highlight.
            RemoveHighlight();

            m_HighlightedObject = obj;
            if (m_HighlightedObject != null)
            {
                m_Editor.SetSelected(obj.m_LogicName);           
                // Each channel is raised by 15% and capped at 255: 200 becomes 230, and 230
                // becomes 264, which is capped to 255. Only the panel colour changes, so
                // m_ColorStateNormal still holds the colour that RemoveHighlight restores.
                int red = (int)(m_HighlightedObject.m_ColorStateNormal.R*1.15f);
                int green = (int)(m_HighlightedObject.m_ColorStateNormal.G * 1.15f);
                int blue = (int)(m_HighlightedObject.m_ColorStateNormal.B * 1.15f);

                red = red > 255 ? 255 : red;
                green = green > 255 ? 255 : green;
                blue = blue > 255 ? 255 : blue;
                          
                m_HighlightedObject.m_LogicPanel.BackColor = Color.FromArgb(red, green, blue);
                SetBorderStyle(m_HighlightedObject.m_LogicPanel, BorderStyle.Fixed3D);
            }
            else
            {
                // With no box selected the editor's selection is cleared as well.
                m_Editor.SetSelected("");
            }
        }

        /// <summary>
        /// Under Mono a new border style recreates the panel's window, which loses the release of
        /// a click on it that is already queued. The style changes once the queued events are
        /// handled.
        /// </summary>
        public void SetBorderStyle(Panel panel, BorderStyle style)
        {
            // Posted changes run in the order they were posted, so an unhighlight followed by a
            // highlight of the same panel ends with the Fixed3D border.
            m_Background.BeginInvoke(new MethodInvoker(delegate { panel.BorderStyle = style; }));
        }

        public void SetLinkHighlighted(LogicLinkDiamond obj)
        {
            // Re-selecting the current link does nothing, so it is not cleared and set again.
            if (m_HighlightedLink == obj) return;
            RemoveHighlight();    
            m_HighlightedLink = obj;
        }

        public void RemoveHighlight()
        {
            if (m_HighlightedLink != null)
            {
                m_Editor.SetHighlightedLink("","","","",false);
                m_HighlightedLink.Unhighlight();
                m_HighlightedLink = null;
            }

            if (m_HighlightedObject != null)
            {
                // Puts the stored normal colour back, undoing the brightening from SetHighlighted.
                m_HighlightedObject.m_LogicPanel.BackColor = m_HighlightedObject.m_ColorStateNormal;
                SetBorderStyle(m_HighlightedObject.m_LogicPanel, BorderStyle.FixedSingle);
            }
            m_HighlightedObject = null;
        }


        public void ShowContextMenuForLinks(LogicLinkDiamond obj,Control control,Point pt)
        {

            // The one shared menu is rebuilt on every call; here it gets a single delete entry
            // bound to the clicked link.
            m_LogicObjectContextMenu.Dispose();

            m_LogicObjectContextMenu.MenuItems.AddRange(
                new MenuItem[]{
                              new MenuItem("delete",new EventHandler(obj.deleteFromMenu))
                               }
                );



            m_LogicObjectContextMenu.Show(control,pt);
            RefreshRequested();
        }

        public void ShowContextMenuForMethods(LogicObjectLinker obj, bool showInvoke, Control control, Point pt)
        {

            m_LogicObjectContextMenu.Dispose();

            MenuItem[] collection = null;

            // Invoke is offered only when showInvoke is set; Change Color is always present.
            if (showInvoke)
            {
                collection = new MenuItem[2];
                collection[0] = new MenuItem("Change Color", new EventHandler(obj.ChangeColor));
                collection[1] = new MenuItem("Invoke", new EventHandler(obj.Invoke));
            }
            else
            {
                collection = new MenuItem[1];
                collection[0] = new MenuItem("Change Color", new EventHandler(obj.ChangeColor));

            }
            m_LogicObjectContextMenu.MenuItems.AddRange(collection);

            

            m_LogicObjectContextMenu.Show(control, pt);
            RefreshRequested();
        }

        public ContextMenu ResetMenu(LogicObject editorObject, EventHandler input, EventHandler outputs, EventHandler invoke)
        {
            m_LogicObjectContextMenu.Dispose();

            // Top-level order matters: the input and output submenus are filled below by index 0
            // and 1. Change Color and Delete act on the highlighted box, and LogicObject selects
            // the clicked box before it asks for this menu.
            m_LogicObjectContextMenu.MenuItems.AddRange(
                new MenuItem[]{
                              new MenuItem("Input Events"),
                              new MenuItem("Output Events"),
                              new MenuItem("-"),
                              new MenuItem("Change Color", new EventHandler(MenuColorSelected_Click)),
                              new MenuItem("-"),
                              new MenuItem("Invoke Output", new EventHandler(invoke)),        
                              new MenuItem("-"),
                              new MenuItem("Delete", new EventHandler(MenuDelete_Click))
                               }
                );

            // One checkable item per input event, named after the handle; the check shows
            // visibility, and the item is disabled while the input has any link, so a linked
            // handle cannot be hidden.
            MenuItem[] input_mi = new MenuItem[editorObject.m_InputMethods.Count];

            for (int i = 0; i < input_mi.Length; i++)
            {
                LogicObjectLinker linker = (LogicObjectLinker)editorObject.m_InputMethods[i];
                input_mi[i] = new MenuItem(linker.m_OutputInputName, input);
                input_mi[i].Checked = linker.m_Visible;
                input_mi[i].Enabled = linker.m_LinkedTo.Count == 0;
            }
            ((MenuItem)m_LogicObjectContextMenu.MenuItems[0]).MenuItems.AddRange(input_mi);

            // Outputs follow the same rule, counting the links they make (m_LinkingTo) instead of
            // the links made to them.
            MenuItem[] output_mi = new MenuItem[editorObject.m_OutputMethods.Count];

            for (int i = 0; i < output_mi.Length; i++)
            {
                LogicObjectLinker linker = (LogicObjectLinker)editorObject.m_OutputMethods[i];
                output_mi[i] = new MenuItem(linker.m_OutputInputName, outputs);
                output_mi[i].Checked = linker.m_Visible;
                output_mi[i].Enabled = linker.m_LinkingTo.Count == 0;
            }
            ((MenuItem)m_LogicObjectContextMenu.MenuItems[1]).MenuItems.AddRange(output_mi);

            return m_LogicObjectContextMenu;
        }

        public void ShowContextMenu(LogicObject obj,Control controlObj,Point pt)
        {
            // The box's own handlers toggle handle visibility by item text and invoke every
            // output.
            ContextMenu editorObjectContextmenu = ResetMenu(obj, new EventHandler(obj.MenuInputOutput_Input),
                new EventHandler(obj.MenuInputOutput_Output), new EventHandler(obj.MenuInvoke_Output));

            editorObjectContextmenu.Show(controlObj, pt);

        }

        public void MenuDelete_Click(System.Object sender, System.EventArgs e)
        {       
            // Acts on the highlighted box; with none, DeleteLogicObject returns at once.
            DeleteLogicObject(m_HighlightedObject);
        }

        public LogicObject GetHighlightedObject()
        {
            return m_HighlightedObject;
        }

        public void DeleteLogicObject(LogicObject deleteMe)
        {
            if (deleteMe == null)
            {
                return;
            }

            // The highlight is removed first, so m_HighlightedObject does not keep pointing at the
            // deleted box.
            if (m_HighlightedObject == deleteMe)
            {
                RemoveHighlight();
            }

            // The box unlinks its handles, leaves the canvas and is removed from the group in
            // UIFramework before the editor's name list and this manager's list drop it.
            deleteMe.deleteMe();
            // The list holds logic instance ids, so the entry is the one equal to m_LogicName.
            this.m_Editor.VisualNames.Items.Remove(deleteMe.m_LogicName);
            this.m_LogicObjects.Remove(deleteMe);
            RefreshRequested();
        }
    }
}
