/*
 * Builds a new class at run time with Reflection.Emit, derived from ObjectProxy, and makes
 * instances of it. Callers construct it with a module, call AddProperty for each property, then
 * call Create once. After that, CreateObject returns new instances linked back to this proxy, and
 * GetClassObject returns the single instance made during Create.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;
using System.ComponentModel;

namespace Editor
{
  /// <summary>
  /// Summary description for ClassProxy.
  /// </summary>
  public class ClassProxy
  {
    private TypeBuilder typeBuilder;
    private ModuleBuilder moduleBuilder;
    private Type objectType;
    private ObjectProxy classObject;
    private string name;

    public ClassProxy(ModuleBuilder mb, string className)
    {
      moduleBuilder=mb;
 			Type parentType=Type.GetType("Editor.ObjectProxy");
      // The generated class is non-public but inherits ObjectProxy, so its instances are handled
      // through that base type and its reflection-based accessors.
      typeBuilder=moduleBuilder.DefineType(className, TypeAttributes.NotPublic,  parentType);
      name=className;
    }

    public void AddProperty(string fieldName, Type fieldType, string Category, string Description)
    {
      //generate a public field 
      FieldBuilder fieldBuilder = typeBuilder.DefineField("m_"+fieldName, fieldType, FieldAttributes.Public);

      //generate a public property
      PropertyBuilder propertyBuilder = typeBuilder.DefineProperty(fieldName, 
        PropertyAttributes.HasDefault, fieldType, new Type[0]);

			// The Description and Category attributes are each built from their single-string
			// constructor and attached to the generated property.
			Type[] paramTypes = { typeof(string) }; 
			ConstructorInfo c=typeof(DescriptionAttribute).GetConstructor(paramTypes);
			object[] descriptionValues = { Description };
			CustomAttributeBuilder descriptionAttribute = new CustomAttributeBuilder(c, descriptionValues);
			propertyBuilder.SetCustomAttribute(descriptionAttribute);
			
			c=typeof(CategoryAttribute).GetConstructor(paramTypes);
			object[] categoryValues = { Category };
			CustomAttributeBuilder categoryAttribute = new CustomAttributeBuilder(c, categoryValues);
			propertyBuilder.SetCustomAttribute(categoryAttribute);

			//generate get and set methods
      MethodBuilder methodBuilderGet = typeBuilder.DefineMethod("Get"+fieldName, MethodAttributes.Public, fieldType, new Type[0]);
      ILGenerator getILGenerator = methodBuilderGet.GetILGenerator();
      getILGenerator.Emit(OpCodes.Ldarg_0);
      getILGenerator.Emit(OpCodes.Ldfld, fieldBuilder);
      getILGenerator.Emit(OpCodes.Ret);

      // The setter returns void and takes one argument of the field's type, which it stores into
      // this instance's m_ backing field.
      MethodBuilder methodBuilderSet = typeBuilder.DefineMethod("Set"+fieldName, MethodAttributes.Public, null, new Type[] {fieldType});
      ILGenerator setILGenerator = methodBuilderSet.GetILGenerator();
      setILGenerator.Emit(OpCodes.Ldarg_0);
      setILGenerator.Emit(OpCodes.Ldarg_1);
      setILGenerator.Emit(OpCodes.Stfld, fieldBuilder);
      setILGenerator.Emit(OpCodes.Ret);

      //link the get and set methods with the properties
      propertyBuilder.SetGetMethod(methodBuilderGet);
      propertyBuilder.SetSetMethod(methodBuilderSet);

    }

    public string GetName()
    {
      return name;
    }

		public void Create()
		{
			// CreateType finalizes the builder, so every AddProperty call must come before this
			// one.
			objectType=this.typeBuilder.CreateType();
			classObject=CreateObject();
			classObject.objectId="";
		}

		public ObjectProxy GetClassObject()
		{
			return classObject;
		}

    public  ObjectProxy CreateObject()
    {
      // Create must have run first, because objectType is only assigned there; the instance is
      // created by type name from the dynamic assembly.
      ObjectProxy o=(ObjectProxy)Assembly.GetAssembly(objectType).CreateInstance(objectType.Name);
			// This back-reference lets ObjectProxy.Clone create another instance of the same
			// generated class.
			o.classProxy=this;
			return o;
    }

  }
}
