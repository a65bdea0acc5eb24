/*
 * Base class for the generated types: it reads and writes their m_-prefixed fields by property
 * name as strings and copies state between instances.
 */
using System;
using System.Reflection;


namespace Editor
{
	/// <summary>
	/// Summary description for ObjectProxy.
	/// </summary>
	public class ObjectProxy
	{
		public string	objectId="";
		public ClassProxy classProxy;

		public void SetProperty(string name, string val)
		{
			try {
				FieldInfo f=this.GetType().GetField("m_"+name);
				string type = f.FieldType.Name;
				// Enum fields whose type name starts with enum_ are parsed by member name. Missing
				// fields, unlisted types and parse errors are ignored without notice.
				if (type.StartsWith("enum_")) {
					f.SetValue(this, Enum.Parse(f.FieldType, val));
					return;
				}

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
					case "Decimal":
						f.SetValue(this, Decimal.Parse(val));
						break;

          default:

						break;
				}
			} catch (System.Exception ) {
			}
		}

		public string GetProperty(string name)
		{
			try {
				FieldInfo f=this.GetType().GetField("m_"+name);
				// A null value concatenates to an empty string, and a missing field also yields
				// one through the catch.
				return ""+f.GetValue(this);
			} catch (System.Exception ) {
				return "";
			}
		}

		public ObjectProxy Clone() 
		{
			ObjectProxy o=classProxy.CreateObject();
			o.CopyState(this);
			return o;
		}

		public void CopyState(ObjectProxy obj)
		{
			// Uses the source's field list, so both objects should share one generated type.
			FieldInfo[] fi=obj.GetType().GetFields();
			foreach (FieldInfo f in fi) {
				f.SetValue(this, f.GetValue(obj));
			}
			this.objectId=obj.objectId;
		}

	}
}
