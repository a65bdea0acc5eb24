/*
 * Holds editor window layout, grid and display settings as public fields and persists them to an
 * XML file at m_Path plus m_FileName. Save writes every public field as an option element with id
 * and value attributes under root/options, stamped with m_Version. Load reads the options back and
 * matches each id to a field by name through SetOption. It skips the whole file when the stored
 * version is lower than m_Version. Because both directions use reflection, a new public int,
 * string, bool or float field is saved and loaded with no further code.
 */
using System;
using System.Reflection;
using System.Xml;
using System.Windows.Forms;

namespace Editor
{
	/// <summary>
	/// Summary description for EditorOptions.
	/// </summary>
	public class EditorOptions
	{
		/// <summary>
		/// The path and file name are public fields too, so they are written into the file and can
		/// be replaced when it is loaded.
		/// </summary>
		public string	m_Path			=System.Environment.CurrentDirectory+System.IO.Path.DirectorySeparatorChar;
		public string	m_FileName	="config.xml";

		public int 	m_MainWindowLeft		=0;
		public int 	m_MainWindowTop			=0;
		public int 	m_MainWindowWidth		=700;
		public int 	m_MainWindowHeight	=500;

		public bool m_DragWindowVis			=true;
		public int 	m_DragWindowLeft		=500;
		public int 	m_DragWindowTop			=300;
		public int 	m_DragWindowWidth		=380;
		public int 	m_DragWindowHeight	=330;
		public int 	m_DragWindowZoom		=0;
		
		public int 	m_PropertyWindowSize=150;
 
 		public int 	m_RenderWindowWidth	=1024;
 		public int 	m_RenderWindowHeight=768;
 		public int 	m_RenderWindowLeft	=0;
 		public int 	m_RenderWindowTop		=0;
		public bool m_GridSnapEnabled		=false;
		public bool m_GridVisual				=false;
		public int 	m_GridSize					=32;

		public bool m_AttachObjectsWindow	=true;
 		public int 	m_ObjectsWindowLeft		=800;
 		public int 	m_ObjectsWindowTop		=0;
 		public int 	m_ObjectsWindowWidth	=200;
 		public int 	m_ObjectsWindowHeight	=640;

 		public bool m_AttachPropertiesWindow	=true;
 		public int 	m_PropertiesWindowLeft	=1000;
 		public int 	m_PropertiesWindowTop		=0;
 		public int 	m_PropertiesWindowWidth	=200;
 		public int 	m_PropertiesWindowHeight=640;

 		public bool m_AttachRenderWindow	=true;

		public bool m_FullScreenWindow=true;
		public bool m_RenderWindowFullscreen	=false;

		public int m_Version=1;

		/// <summary>
		/// For an unknown id, GetField returns null, and a bad value makes Parse throw; both end in
		/// the catch and show a message. Fields of any other type are left unchanged without a
		/// message.
		/// </summary>
		public void SetOption(string id, string val)
		{
			try {
				FieldInfo f=this.GetType().GetField(id);
				string type = f.FieldType.Name;
				switch (type) {
					case "Int32":
						f.SetValue(this, Int32.Parse(val));
						break;
					case "String":
						f.SetValue(this, val);
						break;
					case "Boolean":
						f.SetValue(this, Boolean.Parse(val));
						break;
					case "Single":
						f.SetValue(this, float.Parse(val));
						break;
				}
			} catch (System.Exception ) 
			{
				MessageBox.Show("Error setting option: "+id+" = "+val,"ERROR");
			}
		}

		public void Load()
		{
			try {
				//Create XML version DOM object
				XmlDocument xmld=new XmlDocument();
				// With no resolver, external resources referenced by the file are not fetched.
				xmld.XmlResolver=null;
			
				//Load project XML 
				xmld.Load(m_Path+m_FileName);

				//Get root element
				XmlNodeList nl=xmld.GetElementsByTagName("options");

				//options
				XmlElement xl1=(XmlElement)nl[0];

				//check version
				int v=0;
				// A missing or non-numeric Version attribute leaves v at 0, which is below the
				// default m_Version of 1, so the file is ignored and the defaults stay.
				try 
				{
					string ver=xl1.GetAttribute("Version");
					v=Convert.ToInt32(ver,10);
				} catch {}
				
				if (v<m_Version)
					return;

				// Each child is cast to XmlElement and read for its id and value; for example, an
				// option with id m_GridSize and value 32 sets m_GridSize to 32.
				foreach (XmlElement el in xl1.ChildNodes) 
				{
					try 
					{
						string id=this.GetAttribute(el,"id","");
						string val=this.GetAttribute(el,"value","");
				
						SetOption(id, val);

					} catch(System.Exception ) 
					{
						MessageBox.Show("Error parsing config xml","ERROR");
					}
				}
			} catch (System.Exception ) 
			{
			}

		}

		public void Save()
		{
			try {
				//Create XML version DOM object
				XmlDocument xmld=new XmlDocument();
			
				XmlElement xe=xmld.CreateElement("","root","");
				xmld.AppendChild(xe);

				//options
				XmlElement xoptions=xmld.CreateElement("","options","");
				xoptions.SetAttribute("Version", ""+m_Version);
				xe.AppendChild(xoptions);

				FieldInfo[] fi=this.GetType().GetFields();

				for (int i=0; i<fi.Length;i++) {
					XmlElement o=this.AddNode(xmld, xoptions, "option", "id", fi[i].Name);
					object oval=fi[i].GetValue(this);
					// Values are written with ToString, so bools become True or False, which
					// Boolean.Parse reads back.
					this.SetAttribute(xmld, o,"value",oval.ToString());
				}

				//Save the document to a file. Overwrites if it exists
				xmld.Save(m_Path+m_FileName);

			} catch (System.Exception ) 
			{
				MessageBox.Show("Error saving config xml","ERROR");
      }
		}

    private void SetAttribute(XmlDocument doc, XmlElement el, string tag, string val)
    {
      XmlAttribute attr = doc.CreateAttribute("", tag, "");
      attr.Value=val;
      el.Attributes.Append(attr);
    }

    private XmlElement AddNode(XmlDocument doc, XmlElement el,string name, string tag, string val)
    {
      XmlElement node = doc.CreateElement("", name, "");
      el.AppendChild(node);
      if (tag.Length>0) 
      {
        SetAttribute(doc, node, tag, val);
      }
      return node;
    }

    private string GetAttribute(XmlNode el, string tag, string def)
    {
      // Returns def when no attribute has exactly that name.
      foreach (XmlAttribute attr in el.Attributes) 
      {
        if (attr.Name==tag) 
          return attr.Value;

      }
      return def;
    }


	}
}
