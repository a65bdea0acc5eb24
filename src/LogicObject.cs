/*
 * Shows one logic instance as a draggable, scalable box on the group's canvas, with
 * LogicObjectLinker handles for the object's input and output events. Each box keeps its unscaled
 * size and position. Scale derives the panel's on-screen bounds and font from them and the
 * manager's current scale, and UpdateProperties then places each visible handle in alternating
 * slots above and below the box's middle. Paint draws stubs, spines and link lines using the same
 * slot pattern, so the two must stay in step. Load and SaveData keep position, colour and handle
 * state in UIFramework metadata under the group name joined to the logic instance id.
 */
namespace Editor
{	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
using System.Collections.Generic;


	public class LogicObject
	{
		/// <summary>
		/// Object id in UIFramework; the display name and the event lists are looked up with it.
		/// </summary>
		public string m_Name;
		/// <summary>
		/// Logic instance id within the group; used for lookup, selection and metadata keys.
		/// </summary>
		public string m_LogicName;
        public string m_ClassName;
        public string m_VisualName;
		/// <summary>
		/// Colour when not highlighted; the highlight colour is derived from it, and it is what
		/// SaveData stores.
		/// </summary>
		public System.Drawing.Color m_ColorStateNormal;

		public System.Windows.Forms.Panel m_LogicPanel;
		/// <summary>
		/// Set to m_LogicPanel between a left-button press and its release; non-null means a drag
		/// is in progress.
		/// </summary>
		private System.Windows.Forms.Panel m_DraggingPanel;
        private System.Windows.Forms.Label m_ObjectTitle;		

		/// <summary>
		/// Press point in the panel's own coordinates.
		/// </summary>
		private System.Drawing.Point m_DraggingStart;
		private System.Collections.ArrayList m_EventsSet;
		private System.Collections.ArrayList m_EventsOn;

        public System.Collections.ArrayList m_OutputMethods;
        public System.Collections.ArrayList m_InputMethods;

		/// <summary>
		/// Size at scale 0, fixed at 120 by 90; every Scale call starts from it, so repeated calls
		/// do not shrink the box further.
		/// </summary>
		private System.Drawing.Size m_OriginalSize;
		/// <summary>
		/// Position at scale 0, changed by dragging and by Load; it is what SaveData stores.
		/// </summary>
		public System.Drawing.Point m_OriginalPosition;

		public LogicManager m_LogicManager;

		/// <summary>
		/// Linker set through SetObjectLinking whose line Paint draws in the handle's colour; null
		/// draws none.
		/// </summary>
		private LogicObjectLinker m_ObjectLinking;
		/// <summary>
		/// One pen is reused for every output line, with its colour changed before each line.
		/// </summary>
		private System.Drawing.Pen m_PenToDraw;

		/// <summary>
		/// Puts the box on the canvas at x, y with a handle for each input event of the object on
		/// its left and each output event on its right. name is the object id, logicName the logic
		/// instance id in the group.
		/// </summary>
		public LogicObject(LogicManager manager, string name, string logicName, string className, Panel background, int x, int y)
		{
			m_LogicManager = manager;
			m_Name = name;
			m_LogicName = logicName;
			m_ClassName = className;
			m_VisualName = UIFramework.GetObjectName(name);
			m_ColorStateNormal = Color.LightSteelBlue;
			m_PenToDraw = new Pen(Color.Blue, 2);
			m_EventsSet = new ArrayList();
			m_EventsOn = new ArrayList();
			m_OutputMethods = new ArrayList();
			m_InputMethods = new ArrayList();
			m_OriginalPosition = new Point(x, y);
			m_OriginalSize = new Size(120, 90);

			m_LogicPanel = new Panel();
			m_LogicPanel.BorderStyle = BorderStyle.FixedSingle;
			m_LogicPanel.BackColor = m_ColorStateNormal;
			m_LogicPanel.Location = m_OriginalPosition;
			m_LogicPanel.Size = m_OriginalSize;

			m_ObjectTitle = new Label();
			m_ObjectTitle.Location = new Point(0, 0);
			// The title is 16 pixels tall and as wide as the box; Scale keeps its width matched to
			// the panel.
			m_ObjectTitle.Size = new Size(m_OriginalSize.Width, 16);
			m_ObjectTitle.TextAlign = ContentAlignment.MiddleCenter;
			m_ObjectTitle.Text = m_VisualName;
			m_LogicPanel.Controls.Add(m_ObjectTitle);

			// The title covers the top of the panel, so it gets the same mouse handlers. Because
			// it sits at 0,0, its mouse coordinates equal the panel's, and drag offsets agree
			// whichever control is pressed.
			foreach(Control control in new Control[] { m_LogicPanel, m_ObjectTitle })
			{
				control.MouseDown += new MouseEventHandler(LogicPanelObjectInstance_MouseDown);
				control.MouseMove += new MouseEventHandler(LogicPanelObjectInstance_MouseMove);
				control.MouseUp += new MouseEventHandler(LogicPanelObjectInstance_MouseUp);
				control.MouseEnter += new EventHandler(LogicPanelObjectInstance_MouseEnter);
			}
			background.Controls.Add(m_LogicPanel);

			// A null event list leaves the box with no handles on that side.
			string[] inputs = UIFramework.GetObjectInputEvents(name);
			if (inputs != null)
			{
				foreach (string input in inputs)
				{
					m_InputMethods.Add(new LogicObjectLinker(this, input, true));
				}
			}
			string[] outputs = UIFramework.GetObjectOutputEvents(name);
			if (outputs != null)
			{
				foreach (string output in outputs)
				{
					m_OutputMethods.Add(new LogicObjectLinker(this, output, false));
				}
			}

			// Applies the manager's current scale so a box added while zoomed matches the others.
			Scale(m_LogicManager.m_CurrentScale);
		}


        public void MenuInvoke_Output(System.Object sender, System.EventArgs e)
        {
            // Every output is invoked in list order, whether visible or hidden.
            for (int i = 0; i < m_OutputMethods.Count; i++)
            {              
                ((LogicObjectLinker)m_OutputMethods[i]).Invoke(sender, e);
            }
        }



        //------------------------------------------------------------------------------------------------------------------------

        public void deleteMe()
        {
            // Handles are deleted before the lists are cleared; then the panel leaves the canvas
            // and the instance is removed from the group in UIFramework.
            for (int i = 0; i < m_OutputMethods.Count; i++)
            {
                ((LogicObjectLinker)m_OutputMethods[i]).delete();
            }
            for (int i = 0; i < m_InputMethods.Count; i++)
            {
                ((LogicObjectLinker)m_InputMethods[i]).delete();
            }

            m_OutputMethods.Clear();
            m_InputMethods.Clear();

            this.m_LogicManager.m_Background.Controls.Remove(this.m_LogicPanel);
            UIFramework.RemoveLogicGroupObject(this.m_LogicManager.m_GroupName, this.m_LogicName);
        }

        //------------------------------------------------------------------------------------------------------------------------

        public void Scale(float scaleAmount)
		{
			m_LogicPanel.SuspendLayout();
			// Example at scale 0.475: width 120 - 57 = 63, height 90 - (int)42.75 = 48; a box
			// stored at x 200 appears at 200 - 95 = 105 before the scroll offset below is added.
			m_LogicPanel.Width = this.m_OriginalSize.Width - (int)(this.m_OriginalSize.Width * scaleAmount);
			m_LogicPanel.Height = this.m_OriginalSize.Height - (int)(this.m_OriginalSize.Height * scaleAmount);

			m_LogicPanel.Left = this.m_OriginalPosition.X - (int)(this.m_OriginalPosition.X * scaleAmount);
			m_LogicPanel.Top = this.m_OriginalPosition.Y - (int)(this.m_OriginalPosition.Y * scaleAmount);

			// The canvas's DisplayRectangle moves with its scroll position, so adding it keeps
			// boxes in place on the scrolled content.
			m_LogicPanel.Left += this.m_LogicManager.m_Background.DisplayRectangle.X;
			m_LogicPanel.Top += this.m_LogicManager.m_Background.DisplayRectangle.Y;

			// 8.25 points at scale 0, shrinking linearly; 0.475 gives about 4.33, and from about
			// 0.515 upward the 4-point floor applies.
			float fontSize =  (float)( (8.25 - ( scaleAmount * 8.25) ) );
			fontSize = fontSize < 4 ? 4 : fontSize; 
			System.Drawing.Font oldFont = m_LogicPanel.Font;
			m_LogicPanel.Font = new System.Drawing.Font("Microsoft Sans Serif", fontSize, FontStyle.Bold, GraphicsUnit.Point, ((System.Byte)(0)));
			// Until the first Scale the panel shows the canvas's own font, which stays.
			if (oldFont != m_LogicPanel.Parent.Font) oldFont.Dispose();
		
			m_ObjectTitle.Width = this.m_LogicPanel.Size.Width;
			// Handles are placed after the panel has its new bounds; UpdateProperties also asks
			// the manager for a refresh.
			UpdateProperties();
			m_LogicPanel.ResumeLayout();
		}

		public void SetObjectLinking(LogicObjectLinker obj)
		{
			m_ObjectLinking = obj;
		}

		public void RefreshHard()
		{
			// Rescales first, then rereads the display name so renames show, then refreshes the
			// output handles; input handles are not refreshed here.
			Scale(m_LogicManager.m_CurrentScale);
            this.m_VisualName = UIFramework.GetObjectName(this.m_Name);
            this.m_ObjectTitle.Text = this.m_VisualName;

            for (int i = 0; i < this.m_OutputMethods.Count; i++)
            {
                ((LogicObjectLinker)this.m_OutputMethods[i]).Refresh();
            }
		}

		public void Paint(PaintEventArgs e)
		{
            
            // Only visible outputs take part, so hidden ones leave no gap in the slot pattern.
            ArrayList visibleMethods = new ArrayList();

            for (int i = 0; i < this.m_OutputMethods.Count; i++)
            {
                if (((LogicObjectLinker)this.m_OutputMethods[i]).m_Visible == true)
                {
                    visibleMethods.Add(m_OutputMethods[i]);
                }
            }

 
            int numVisibleMethods = visibleMethods.Count;

			//------------------------------
            // Draw Output Methods
            //------------------------------
			if( numVisibleMethods > 0 )
			{
                System.Drawing.Graphics graphicsObj = e.Graphics;

                m_PenToDraw.Color = Color.Blue;

				// Fraction of full size that remains, for example 0.525 at scale 0.475; the stub
				// length, spine and slot spacing are all multiplied by it.
				float scaleActual = (1f - m_LogicManager.m_CurrentScale);
				int startingPosX = this.m_LogicPanel.Right;	
				int startingPosY = this.m_LogicPanel.Top + (this.m_LogicPanel.Height / 2);

				// A 5-pixel stub at scale 0 leaves the right edge at the box's vertical middle.
				int drawPosX2 = startingPosX + (int)(5f * scaleActual);
				int drawPosY2 = startingPosY;
				graphicsObj.DrawLine(m_PenToDraw, startingPosX, startingPosY, drawPosX2, drawPosY2);

				numVisibleMethods--;

				startingPosX = drawPosX2;

				if (numVisibleMethods > 0)
				{
					// The spine covers the slots after the first. Odd slots go up and even ones go
					// down, so n visible handles need ceil((n-1)/2) steps of 25 above and the rest
					// below; with 4 handles at scale 0 that is 50 above and 25 below.
					int spineAbove = (int)((System.Math.Ceiling((double)numVisibleMethods / 2.0f) * 25.0) * scaleActual);
					int spineBelow = (int)(((numVisibleMethods - (int)System.Math.Ceiling((double)numVisibleMethods / 2.0f)) * 25) * scaleActual);
					graphicsObj.DrawLine(m_PenToDraw, drawPosX2, startingPosY - spineAbove, drawPosX2, drawPosY2 + spineBelow);
				}

				for (int numLinkNodes = 0; numLinkNodes < visibleMethods.Count; numLinkNodes++)
				{
					LogicObjectLinker link = (LogicObjectLinker)visibleMethods[numLinkNodes];
					drawPosX2 = link.GetXToDrawTo();

					// Slot offsets at scale 0 are 0, -25, +25, -50, +50 and so on, matching
					// UpdateProperties and the spine; negative is up on screen.
					int  offset = (int)( ( numLinkNodes%2 == 0 ) ? (System.Math.Ceiling( (double)((float)numLinkNodes / 2.0f)  ) * 25.0) : (System.Math.Ceiling((double)((float)numLinkNodes / 2.0f)) * -25.0));
					offset = (int)( offset  * scaleActual);

					m_PenToDraw.Color = Color.Blue;
					graphicsObj.DrawLine(m_PenToDraw, startingPosX, startingPosY + offset, drawPosX2, startingPosY + offset);

					// Each link runs from this handle's row to the centre of the target handle's
					// panel, in this handle's colour.
					if (link.m_LinkingTo != null)
					{
						for (int numLinked = 0; numLinked < link.m_LinkingTo.Count; numLinked++)
						{
							LogicObjectLinker linking_to = (LogicObjectLinker)link.m_LinkingTo[numLinked];
							m_PenToDraw.Color = link.m_MethodPanel.BackColor; 
							graphicsObj.DrawLine(m_PenToDraw, drawPosX2 + linking_to.m_MethodPanel.Width / 2, startingPosY + offset, linking_to.m_MethodPanel.Left + linking_to.m_MethodPanel.Width / 2, linking_to.m_MethodPanel.Top + linking_to.m_MethodPanel.Height / 2);
						}
					}
				}
				// This line is drawn only inside the outputs block, so it appears only while the
				// box has at least one visible output.
				if (m_ObjectLinking != null)
				{
					m_PenToDraw.Color = m_ObjectLinking.m_MethodPanel.BackColor;
					graphicsObj.DrawLine(m_PenToDraw, m_ObjectLinking.GetXToDrawTo() + m_ObjectLinking.m_MethodPanel.Width / 2, m_ObjectLinking.GetYToDrawTo() + m_ObjectLinking.m_MethodPanel.Height / 2, m_ObjectLinking.m_MethodPanel.Left + m_ObjectLinking.m_MethodPanel.Width / 2, m_ObjectLinking.m_MethodPanel.Top + m_ObjectLinking.m_MethodPanel.Height / 2);
				}

			}


            visibleMethods.Clear();
            for (int i = 0; i < this.m_InputMethods.Count; i++)
            {
                if (((LogicObjectLinker)this.m_InputMethods[i]).m_Visible == true)
                {
                    visibleMethods.Add(m_InputMethods[i]);
                }
            }
            numVisibleMethods = visibleMethods.Count;

            //------------------------------
            // Draw Input Methods
            //------------------------------

			if (numVisibleMethods > 0)
            {
                System.Drawing.Graphics graphicsObj = e.Graphics;

                // Inputs draw in red, with a pen that is created and disposed on each paint.
                Pen pen1 = new Pen(Color.Red, 2);


                float scaleActual = (1f - m_LogicManager.m_CurrentScale);
                int startingPosX = this.m_LogicPanel.Left;
                int startingPosY = this.m_LogicPanel.Top + (this.m_LogicPanel.Height / 2);

                // Mirrors the output side, going left from the left edge; each row's line ends at
                // that handle panel's left edge.
                int drawPosX2 = startingPosX - (int)(5f * (1f - m_LogicManager.m_CurrentScale));
                int drawPosY2 = startingPosY;
                graphicsObj.DrawLine(pen1, startingPosX, startingPosY, drawPosX2, drawPosY2);

                numVisibleMethods--;

                startingPosX = drawPosX2;

                if (numVisibleMethods > 0)
                {
					int spineAbove = (int)((System.Math.Ceiling((double)numVisibleMethods / 2.0f) * 25.0) * scaleActual);
					int spineBelow = (int)(((numVisibleMethods - (int)System.Math.Ceiling((double)numVisibleMethods / 2.0f)) * 25) * scaleActual);
                    graphicsObj.DrawLine(pen1, drawPosX2, startingPosY - spineAbove, drawPosX2, drawPosY2 + spineBelow);
                }


                for (int i = 0; i < visibleMethods.Count; i++)
                {
                    System.Windows.Forms.Panel panelToDraw = ((LogicObjectLinker)visibleMethods[i]).m_MethodPanel;
                    drawPosX2 = panelToDraw.Left;
                    // Same slot pattern as the outputs, so each row meets its handle where
                    // UpdateProperties placed it.
                    int offset = (int)((i % 2 == 0) ? (System.Math.Ceiling((float)i / 2.0f) * 25.0) : (System.Math.Ceiling((float)i / 2.0f) * -25.0));
					offset = (int)(offset * scaleActual);
                    graphicsObj.DrawLine(pen1, startingPosX, startingPosY + offset, drawPosX2, startingPosY + offset);
                }
                pen1.Dispose();
            }

        }
        //------------------------------------------------------------------------------------------------------------------------

        private void UpdateProperties()
        {
            // count numbers visible handles only, separately for each side, so slots close up when
            // a handle is hidden; with the second of three outputs hidden, the third takes slot 1
            // at -25.
            int count = 0;

            //-----------------------------
            // UPDATE OUTPUTS
            //-----------------------------

            for (int i = 0; i < this.m_OutputMethods.Count; i++)
            {
                LogicObjectLinker linker = ((LogicObjectLinker)this.m_OutputMethods[i]);
                if (linker.m_Visible == true)
                {
                    // The slot offset is passed at scale 0, together with the manager's current
                    // scale.
                    linker.Scale(m_LogicManager.m_CurrentScale,(int)((count % 2 == 0) ? (System.Math.Ceiling((float)count / 2.0f) * 25.0) : (System.Math.Ceiling((float)count / 2.0f) * -25.0)));
                    count++;
                }
            }

            count = 0;

            //-----------------------------
            // UPDATE INPUTS
            //-----------------------------

            for (int i = 0; i < this.m_InputMethods.Count; i++)
            {
                LogicObjectLinker linker = ((LogicObjectLinker)this.m_InputMethods[i]);
                if (linker.m_Visible == true)
                {
                    linker.Scale(m_LogicManager.m_CurrentScale, (int)((count % 2 == 0) ? (System.Math.Ceiling((float)count / 2.0f) * 25.0) : (System.Math.Ceiling((float)count / 2.0f) * -25.0)));
                    count++;
                }
            }

            // Ends with a refresh request, which is dropped while a manager refresh is already
            // running.
            m_LogicManager.RefreshRequested();
        }

        //------------------------------------------------------------------------------------------------------------------------

        public void Load()
        {
            // Keys are the group name followed directly by the logic instance id with no
            // separator, as in SaveData; nothing changes unless SAVED is 1.
            if (UIFramework.GetObjectMetaData(m_LogicManager.m_GroupName + "" + this.m_LogicName, "SAVED") == "1")
            {
                m_LogicPanel.SuspendLayout();
                // The stored values are unscaled; they set the original position, and the panel
                // holds them only until the next Scale places it.
                this.m_OriginalPosition.X = m_LogicPanel.Left = System.Convert.ToInt32(UIFramework.GetObjectMetaData(m_LogicManager.m_GroupName + "" + this.m_LogicName, "X"));
                this.m_OriginalPosition.Y = m_LogicPanel.Top = System.Convert.ToInt32(UIFramework.GetObjectMetaData(m_LogicManager.m_GroupName + "" + this.m_LogicName, "Y"));

                // Colour is rebuilt from separate R, G and B keys, with full alpha.
                this.m_ColorStateNormal = System.Drawing.Color.FromArgb( 
                    System.Convert.ToInt32(UIFramework.GetObjectMetaData(m_LogicManager.m_GroupName + "" + this.m_LogicName, "R")),
                    System.Convert.ToInt32(UIFramework.GetObjectMetaData(m_LogicManager.m_GroupName + "" + this.m_LogicName, "G")),
                    System.Convert.ToInt32(UIFramework.GetObjectMetaData(m_LogicManager.m_GroupName + "" + this.m_LogicName, "B")));
                m_LogicPanel.BackColor = this.m_ColorStateNormal;

                for (int i = 0; i < this.m_OutputMethods.Count; i++)
                {
                    ((LogicObjectLinker)this.m_OutputMethods[i]).Load();
                }

                for (int i = 0; i < this.m_InputMethods.Count; i++)
                {
                    ((LogicObjectLinker)this.m_InputMethods[i]).Load();
                }
                
                m_LogicPanel.ResumeLayout();
                // Handles are laid out only after their own saved state has loaded.
                UpdateProperties();
            }

                     
        }

        //------------------------------------------------------------------------------------------------------------------------

        public LogicObjectLinker GetLogicLinker(string name)
        {
            // Outputs are searched before inputs, so a name found on both sides returns the
            // output; null when absent.
            for (int i = 0; i < m_OutputMethods.Count; i++)
            {
                if (((LogicObjectLinker)m_OutputMethods[i]).m_OutputInputName == name)
                {
                    return (LogicObjectLinker)m_OutputMethods[i];
                }
            }

            for (int i = 0; i < m_InputMethods.Count; i++)
            {
                if (((LogicObjectLinker)m_InputMethods[i]).m_OutputInputName == name)
                {
                    return (LogicObjectLinker)m_InputMethods[i];
                }
            }

            return null;
        }

        //------------------------------------------------------------------------------------------------------------------------

        public void SaveData()
        {

            // Stores the unscaled position, so a saved layout does not depend on the zoom at save
            // time.
            UIFramework.SetObjectMetaData(m_LogicManager.m_GroupName + "" + this.m_LogicName, "X", "" + this.m_OriginalPosition.X);
            UIFramework.SetObjectMetaData(m_LogicManager.m_GroupName + "" + this.m_LogicName, "Y", "" + this.m_OriginalPosition.Y);

            UIFramework.SetObjectMetaData(m_LogicManager.m_GroupName + "" + this.m_LogicName, "R", "" + this.m_ColorStateNormal.R);
            UIFramework.SetObjectMetaData(m_LogicManager.m_GroupName + "" + this.m_LogicName, "G", "" + this.m_ColorStateNormal.G);
            UIFramework.SetObjectMetaData(m_LogicManager.m_GroupName + "" + this.m_LogicName, "B", "" + this.m_ColorStateNormal.B);

            for (int i = 0; i < this.m_OutputMethods.Count; i++)
            {
                ((LogicObjectLinker)this.m_OutputMethods[i]).Save();
            }

            for (int i = 0; i < this.m_InputMethods.Count; i++)
            {
                ((LogicObjectLinker)this.m_InputMethods[i]).Save();
            }



            // SAVED is written last, after every handle has saved.
            UIFramework.SetObjectMetaData(m_LogicManager.m_GroupName + "" + this.m_LogicName, "SAVED", "1");
        }

        //------------------------------------------------------------------------------------------------------------------------

        private void LogicPanelObjectInstance_MouseDown(System.Object sender, System.Windows.Forms.MouseEventArgs e)
        {

            // A second press during a drag, such as another button, is ignored.
            if (m_DraggingPanel != null)
                return;

            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                // The press point is kept for the drag, and the box is raised above the others and
                // selected.
                this.m_DraggingStart.X = e.X;
                this.m_DraggingStart.Y = e.Y;

                m_DraggingPanel = m_LogicPanel;
                m_DraggingPanel.SuspendLayout();
                m_DraggingPanel.BringToFront();
                UpdateProperties();

                m_LogicManager.SetHighlighted(this);
                m_DraggingPanel.ResumeLayout();
            }
            else if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                // Selecting before showing the menu makes this box the highlighted one that Change
                // Color and Delete act on.
                m_LogicManager.SetHighlighted(this);
                m_LogicManager.ShowContextMenu(this,this.m_LogicPanel,new System.Drawing.Point(e.X,e.Y));
            }
        }

        public void MenuInputOutput_Input(System.Object sender, System.EventArgs e)
        {
            // The item text is the event name and identifies the handle; the check is toggled
            // first, and the new value becomes the handle's visibility.
            MenuItem menu_sender = (MenuItem)sender;
            menu_sender.Checked = !menu_sender.Checked;

            for (int i = 0; i < m_InputMethods.Count; i++)
            {
                LogicObjectLinker linker = (LogicObjectLinker)m_InputMethods[i];
                if (linker.m_OutputInputName == menu_sender.Text)
                {                
                    linker.SetVisible(menu_sender.Checked);
                    // Re-laying the handles opens or closes a slot for the toggled one; only the
                    // first handle with that name changes.
                    UpdateProperties();
                    m_LogicManager.RefreshRequested();
                    return;
                }
            }
        }

        public void MenuInputOutput_Output(System.Object sender, System.EventArgs e)
        {
            MenuItem menu_sender = (MenuItem)sender;
            // Same as the input handler, for output handles.
            menu_sender.Checked = !menu_sender.Checked;

            for (int i = 0; i < m_OutputMethods.Count; i++)
            {
                LogicObjectLinker linker = (LogicObjectLinker)m_OutputMethods[i];
                if (linker.m_OutputInputName == menu_sender.Text)
                {
                    linker.SetVisible(menu_sender.Checked);
                    UpdateProperties();
                    m_LogicManager.RefreshRequested();
                    return;
                }
            }      
        }


        private void LogicPanelObjectInstance_MouseEnter(System.Object sender, System.EventArgs e)
        {
        }
        
        //------------------------------------------------------------------------------------------------------------------------

        private void UpdatePosDueToMouse(System.Windows.Forms.MouseEventArgs e)
        {

            // Acts only during a left-button drag, so plain mouse moves change nothing here.
            if (m_DraggingPanel == null)
                return;

			// The panel moves by the mouse offset in scaled pixels, while the stored original
			// position moves by the offset divided by (1 - scale); at scale 0.5 it moves twice as
			// far.
			int positionX = (e.X - m_DraggingStart.X) + m_DraggingPanel.Left;
			int positionY = (e.Y - m_DraggingStart.Y) + m_DraggingPanel.Top;

			// The panel follows the mouse, so the press point stays under the cursor and each
			// event's offset is only the movement since the previous event; that is why the offset
			// is added to the stored position instead of being measured from the press. At scale
			// 0.75 a 10-pixel move adds 40.
			int diffx = (int)(((e.X - m_DraggingStart.X) / (1.0f - m_LogicManager.m_CurrentScale) )  );
			int diffy = (int)(((e.Y - m_DraggingStart.Y) / (1.0f - m_LogicManager.m_CurrentScale)));


			m_OriginalPosition.X = diffx + m_OriginalPosition.X;
			m_OriginalPosition.Y = diffy + m_OriginalPosition.Y;   

			// Stored position and panel position are kept at 0 or more on each axis, so a box
			// cannot be dragged past the top or left edge.
			if (m_OriginalPosition.X < 0)
			{
				m_OriginalPosition.X = 0;
			}
			if (m_OriginalPosition.Y < 0)
			{
				m_OriginalPosition.Y = 0;
			}
			if (positionX < 0)
			{
				positionX = 0;
			}
			if (positionY < 0)
			{
				positionY = 0;
			}

            m_DraggingPanel.Left = positionX;
            m_DraggingPanel.Top = positionY;
            // Handles are re-placed to follow the moved box.
            UpdateProperties();
        }

        //------------------------------------------------------------------------------------------------------------------------

        private void LogicPanelObjectInstance_MouseMove(System.Object sender, System.Windows.Forms.MouseEventArgs e)
        {
            UpdatePosDueToMouse(e);

            // Input handles refresh on every move over the box, whether or not a drag is in
            // progress.
            for (int i = 0; i < this.m_InputMethods.Count; i++)
            {
                ((LogicObjectLinker)this.m_InputMethods[i]).Refresh();
            }

        }

        //------------------------------------------------------------------------------------------------------------------------

        private void LogicPanelObjectInstance_MouseUp(System.Object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // The release position is applied before the drag ends; a release with no drag in
            // progress changes nothing.
            UpdatePosDueToMouse(e);

            m_DraggingPanel = null;
        }

        //------------------------------------------------------------------------------------------------------------------------

        public void AddSetEvent(string eventName)
        {
            m_EventsSet.Add(eventName);
        }

        //------------------------------------------------------------------------------------------------------------------------

        public void AddOnEvent(string eventName)
        {
            m_EventsOn.Add(eventName);
        }

        //------------------------------------------------------------------------------------------------------------------------

        public string[] GetEventsSet()
        {
            // ToArray copies into a new string array, so the caller gets a snapshot rather than
            // the live list.
            return (string[])m_EventsSet.ToArray(typeof(string));
        }

        //------------------------------------------------------------------------------------------------------------------------

        public string[] GetEventsOn()
        {
            return (string[])m_EventsOn.ToArray(typeof(string));
        }


        //------------------------------------------------------------------------------------------------------------------------

        public LogicObjectLinker GetInputAtPoint(Point pt)
        {
            // Every input is tested in list order, visible or hidden; the first hit is returned,
            // otherwise null.
            for (int i = 0; i < this.m_InputMethods.Count; i++)
            {
                if (((LogicObjectLinker)this.m_InputMethods[i]).PointInside(pt))
                {
                    return (LogicObjectLinker)this.m_InputMethods[i];
                }
            }

            return null;
        }
    }
}
