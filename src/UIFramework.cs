/*
 * Exposes the native editor engine in Framework.dll to the managed editor as static P/Invoke
 * imports, plus one Shell32 import for launching files. Native calls that produce text return a
 * pointer to an ANSI string, and a thin public wrapper copies it into a managed string with
 * Marshal.PtrToStringAnsi. Calls that produce several names return one colon-separated string,
 * which the wrapper splits into an array, giving null instead of an empty array when there is
 * nothing. Objects, classes, properties, logic groups, events and timelines are all addressed by
 * string ids, and the class itself keeps no state between calls.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

namespace Editor
{
    /// <summary>
    /// Has no fields and no instance members; every member is static, so the class only groups the
    /// imports and their converting wrappers.
    /// </summary>
    public class UIFramework
    {

        /// <summary>
        /// The string arguments are marshalled as LPTStr pointers and nShowCmd is a Win32
        /// show-window code; the IntPtr result is returned as is and nothing in this class inspects
        /// it.
        /// </summary>
        [DllImport("shell32.dll")]
        unsafe public static extern IntPtr ShellExecute(
            IntPtr hwnd,
            [MarshalAs(UnmanagedType.LPTStr)] string lpOperation,
            [MarshalAs(UnmanagedType.LPTStr)] string lpFile,
            [MarshalAs(UnmanagedType.LPTStr)] string lpParameters,
            [MarshalAs(UnmanagedType.LPTStr)] string lpDirectory,
            int nShowCmd);

        /// <summary>
        /// The instance handle is passed by value as a 32-bit integer, but the window handle goes
        /// through a raw Int32 pointer, which is why this import needs unsafe code: the caller must
        /// pass the address of an Int32 it owns, and that storage must remain valid for the whole
        /// call.
        /// </summary>
        [DllImport("Framework.dll", CharSet = CharSet.Ansi)]
        unsafe public static extern void Init(Int32 hinst, Int32* hwnd);
        /// <summary>
        /// Takes and returns nothing, so any effect it has lives entirely inside the native engine.
        /// </summary>
        [DllImport("Framework.dll", CharSet = CharSet.Ansi)]
        unsafe public static extern void Reset();
        /// <summary>
        /// All arguments are plain integers; the current window width and height travel with every
        /// event, so the native side receives the coordinate space alongside each position. The
        /// meaning of Z and of the EventType codes is defined natively, not here.
        /// </summary>
        [DllImport("Framework.dll", CharSet = CharSet.Ansi)] 
        unsafe public static extern void HandleMouseEvent(Int32 X, Int32 Y, Int32 Z, Int32 EventType, Int32 WindowWidth, Int32 WindowHeight);
        /// <summary>
        /// Down separates a press from a release; with no MarshalAs attribute, bool crosses the
        /// boundary in the default four-byte Win32 BOOL layout.
        /// </summary>
        [DllImport("Framework.dll", CharSet = CharSet.Ansi)]
        unsafe public static extern void HandleKeyEvent(Int32 Key, bool Down);
        /// <summary>
        /// EntryPoint lets the managed name carry the Internal prefix while still binding to the
        /// native GetWorkingPath export.
        /// </summary>
        [DllImport("Framework.dll", EntryPoint = "GetWorkingPath", CharSet = CharSet.Ansi)]
        public static extern IntPtr InternalGetWorkingPath();
        /// <summary>
        /// The native pointer is copied into a new managed string; a zero pointer makes
        /// PtrToStringAnsi return null, so callers can receive null rather than an empty path.
        /// </summary>
        public static String GetWorkingPath() {
          IntPtr ptr = InternalGetWorkingPath();
          return Marshal.PtrToStringAnsi(ptr);
        }
        /// <summary>
        /// Because of CharSet.Ansi the path is converted to the system ANSI code page on the way
        /// out, so characters outside that code page may be replaced during conversion.
        /// </summary>
        [DllImport("Framework.dll", CharSet = CharSet.Ansi)]
        unsafe public static extern void SetWorkingPath(String Path);
        [DllImport("Framework.dll", CharSet = CharSet.Ansi)]
        unsafe public static extern void SetWorkingPathForce(String Path);
        /// <summary>
        /// Returns an int whose meaning is defined by the native engine; nothing in this class
        /// interprets it.
        /// </summary>
        [DllImport("Framework.dll", CharSet = CharSet.Ansi)]
        unsafe public static extern int  Update();
        [DllImport("Framework.dll", CharSet = CharSet.Ansi)]
        unsafe public static extern void SetEditorProperty(String property, String propValue);
        /// <summary>
        /// Binds to the native Save export under a different managed name; Binary selects the
        /// output format, and the result is read as a four-byte BOOL.
        /// </summary>
        [DllImport("Framework.dll", EntryPoint = "Save", CharSet = CharSet.Ansi)]
        unsafe public static extern Boolean SaveToFile(String path, bool Binary);
        /// <summary>
        /// Binds to the native Load export; the Boolean result is read the same way as
        /// SaveToFile's.
        /// </summary>
        [DllImport("Framework.dll", EntryPoint = "Load", CharSet = CharSet.Ansi)]
        unsafe public static extern Boolean LoadEditorFile(String path);
        /// <summary>
        /// The file name and the path it is loaded from are passed as two separate strings rather
        /// than one combined path.
        /// </summary>
        [DllImport("Framework.dll", CharSet = CharSet.Ansi)]
        unsafe public static extern void LoadImageData(String FileName, String Path);
        [DllImport("Framework.dll", CharSet = CharSet.Ansi)]
        unsafe public static extern void LoadCustomObject(String File);
        [DllImport("Framework.dll", CharSet = CharSet.Ansi)]
        unsafe public static extern void LoadSound(String File);
        /// <summary>
        /// Argument order is parent first, then child, which is the reverse of AddObject and
        /// RemoveObject below, where the child id comes first.
        /// </summary>
        [DllImport("Framework.dll", CharSet = CharSet.Ansi)]
        unsafe public static extern bool CanAddChildToObject(String parentID, String objectID);
        /// <summary>
        /// Takes three strings: a font name, an XML file and an image path.
        /// </summary>
        [DllImport("Framework.dll", CharSet = CharSet.Ansi)]
        unsafe public static extern void LoadFontData(String FontName, String XmlFile, String ImagePath);
        /// <summary>
        /// Import and export both take a file path plus the id of the parent object the operation
        /// is scoped to.
        /// </summary>
        [DllImport("Framework.dll", CharSet = CharSet.Ansi)]
        unsafe public static extern void ImportObjectsFromFile(String Path, String ParentObjectId);
        [DllImport("Framework.dll", CharSet = CharSet.Ansi)]
        unsafe public static extern void ExportObjectsToFile(String Path, String ParentObjectId);
        /// <summary>
        /// The list-returning raw imports are private, so callers can only reach these lists
        /// through the splitting wrappers.
        /// </summary>
        [DllImport("Framework.dll", EntryPoint = "GetClassNames", CharSet = CharSet.Ansi)]
        private static extern IntPtr InternalGetClassNames();
        /// <summary>
        /// Example: a native result of "A:B:C" becomes a three-element array, "A" becomes a
        /// one-element array, and a zero pointer or an empty string becomes null, never a
        /// zero-length array, so callers must null-check before iterating.
        /// </summary>
        public static String[] GetClassNames()
        {
            IntPtr ptr = InternalGetClassNames();
            String Result = Marshal.PtrToStringAnsi(ptr);

            // String.Split keeps empty entries, so a native string such as "A::B" yields three
            // elements with an empty middle one, and a name that itself contained a colon would
            // come back as two entries.
            return Result != null && Result.Length >= 1 ? Result.Split(':'):null;
        }
        [DllImport("Framework.dll", EntryPoint = "GetClassPropertyNames", CharSet = CharSet.Ansi)]
        private static extern IntPtr InternalGetClassPropertyNames(String ClassName);
        /// <summary>
        /// Same conversion as GetClassNames, applied to the property list of a single class.
        /// </summary>
        public static String[] GetClassPropertyNames(String ClassName)
        {
            IntPtr ptr = InternalGetClassPropertyNames(ClassName);
            String Result = Marshal.PtrToStringAnsi(ptr);
            return Result != null && Result.Length >= 1 ? Result.Split(':'):null;
        }
        [DllImport("Framework.dll", EntryPoint = "GetRootObjectIds", CharSet = CharSet.Ansi)]
        private static extern IntPtr InternalGetRootObjectIds();
        /// <summary>
        /// GetRootObjectIds and GetObjectIds below use the same colon-split conversion and differ
        /// only in which native export they call.
        /// </summary>
        public static String[] GetRootObjectIds()
        {
            IntPtr ptr = InternalGetRootObjectIds();
            String Result = Marshal.PtrToStringAnsi(ptr);
            return Result != null && Result.Length >= 1 ? Result.Split(':'):null;
        }
        [DllImport("Framework.dll", EntryPoint = "GetObjectIds", CharSet = CharSet.Ansi)]
        private static extern IntPtr InternalGetObjectIds();
        public static String[] GetObjectIds()
        {
            IntPtr ptr = InternalGetObjectIds();
            String Result = Marshal.PtrToStringAnsi(ptr);
            return Result != null && Result.Length >= 1 ? Result.Split(':'):null;
        }
        /// <summary>
        /// Unlike the list imports, the single-string raw imports are public, so code can skip the
        /// wrapper and receive the bare pointer instead of a managed string.
        /// </summary>
        [DllImport("Framework.dll", EntryPoint = "GetClassPropertyType", CharSet = CharSet.Ansi)]
        public static extern IntPtr InternalGetClassPropertyType(String ClassName, String PropertyName);
        /// <summary>
        /// Like every single-string wrapper here, returns null when the native pointer is zero.
        /// </summary>
        public static String GetClassPropertyType(String ClassName, String PropertyName)
        {
            IntPtr ptr = InternalGetClassPropertyType(ClassName, PropertyName);
            return Marshal.PtrToStringAnsi(ptr);
        }
        [DllImport("Framework.dll", EntryPoint = "GetObjectPropertyDescription", CharSet = CharSet.Ansi)]
        public static extern IntPtr InternalGetObjectPropertyDescription(String ClassName, String PropertyName);
        
        /// <summary>
        /// Keyed by class name and property name, like the other property metadata queries, even
        /// though this one is named after objects.
        /// </summary>
        public static String GetObjectPropertyDescription(String ClassName, String PropertyName)
        {
            IntPtr ptr = InternalGetObjectPropertyDescription(ClassName, PropertyName);
            return Marshal.PtrToStringAnsi(ptr);
        }
        [DllImport("Framework.dll", EntryPoint = "GetObjectPropertyCustomType", CharSet = CharSet.Ansi)]
        public static extern IntPtr InternalGetObjectPropertyCustomType(String ClassName, String PropertyName);

        public static String GetObjectPropertyCustomType(String ClassName, String PropertyName)
        {
            IntPtr ptr = InternalGetObjectPropertyCustomType(ClassName, PropertyName);
            return Marshal.PtrToStringAnsi(ptr);
        }
        [DllImport("Framework.dll", EntryPoint = "GetCustomTypeValues", CharSet = CharSet.Ansi)]
        private static extern IntPtr InternalGetCustomTypeValues(String TypeId);
        /// <summary>
        /// Returns the colon-split values for one type id, or null when the native side returns a
        /// zero pointer or an empty string.
        /// </summary>
        public static String[] GetCustomTypeValues(String TypeId)
        {
            IntPtr ptr = InternalGetCustomTypeValues(TypeId);
            String Result = Marshal.PtrToStringAnsi(ptr);
            return Result != null && Result.Length >= 1  ? Result.Split(':'):null;
        }
        [DllImport("Framework.dll", EntryPoint = "GetCustomTypes", CharSet = CharSet.Ansi)]
        private static extern IntPtr InternalGetCustomTypes();
        public static String[] GetCustomTypes()
        {
            IntPtr ptr = InternalGetCustomTypes();
            String Result = Marshal.PtrToStringAnsi(ptr);
            return Result != null && Result.Length >= 1 ? Result.Split(':'):null;
        }
        [DllImport("Framework.dll", EntryPoint = "GetObjectPropertyCategory", CharSet = CharSet.Ansi)]
        public static extern IntPtr InternalGetObjectPropertyCategory(String ClassName, String PropertyName);
        public static String GetObjectPropertyCategory(String ClassName, String PropertyName)
        {
            IntPtr ptr = InternalGetObjectPropertyCategory(ClassName, PropertyName);
            return Marshal.PtrToStringAnsi(ptr);
        }
        [DllImport("Framework.dll", EntryPoint = "GetObjectPropertyValue", CharSet = CharSet.Ansi)]
        public static extern IntPtr InternalGetObjectPropertyValue(String ObjectId, String PropertyName);
        /// <summary>
        /// Property values cross the boundary as text in both directions: this getter returns a
        /// string and SetObjectPropertyValue takes one, so numeric or other values travel in their
        /// string form.
        /// </summary>
        public static String GetObjectPropertyValue(String ObjectId, String PropertyName)
        {
            IntPtr ptr = InternalGetObjectPropertyValue(ObjectId, PropertyName);
            return Marshal.PtrToStringAnsi(ptr);
        }
        [DllImport("Framework.dll", EntryPoint = "GetObjectClassName", CharSet = CharSet.Ansi)]
        public static extern IntPtr InternalGetObjectClassName(String ObjectId);
        public static String GetObjectClassName(String ObjectId)
        {
            IntPtr ptr = InternalGetObjectClassName(ObjectId);
            return Marshal.PtrToStringAnsi(ptr);
        }
        [DllImport("Framework.dll", EntryPoint = "GetClassCategory", CharSet = CharSet.Ansi)]
        public static extern IntPtr InternalGetClassCategory(String ClassId);
        public static String GetClassCategory(String ClassId)
        {
            IntPtr ptr = InternalGetClassCategory(ClassId);
            return Marshal.PtrToStringAnsi(ptr);
        }
        [DllImport("Framework.dll", EntryPoint = "GetObjectChildren", CharSet = CharSet.Ansi)]
        private static extern IntPtr InternalGetObjectChildren(String ObjectId);
        /// <summary>
        /// Returns the child ids of one object as a colon-split array, or null when the native side
        /// reports none.
        /// </summary>
        public static String[] GetObjectChildren(String ObjectId)
        {
            IntPtr ptr = InternalGetObjectChildren(ObjectId);
            String Result = Marshal.PtrToStringAnsi(ptr);
            return Result != null && Result.Length >= 1 ? Result.Split(':'):null;
        }
        /// <summary>
        /// Returns nothing, so this call gives no sign of whether the value was accepted; reading
        /// it back with GetObjectPropertyValue shows what the native side stored.
        /// </summary>
        [DllImport("Framework.dll", CharSet = CharSet.Ansi)]
        unsafe public static extern void SetObjectPropertyValue(String ObjectId, String PropertyName, String PropertyValue);
        /// <summary>
        /// The default-value setter and getter are keyed by class name, not object id, so they act
        /// on the class-level entry rather than on one instance.
        /// </summary>
        [DllImport("Framework.dll", CharSet = CharSet.Ansi)]
        unsafe public static extern void SetPropertyDefaultValue(String ClassName, String PropertyName, String PropertyValue);
        [DllImport("Framework.dll", EntryPoint = "GetPropertyDefaultValue", CharSet = CharSet.Ansi)]
        unsafe public static extern IntPtr InternalGetPropertyDefaultValue(String ClassName, String PropertyName);
        public static String GetPropertyDefaultValue(String ClassName, String PropertyName)
        {
            IntPtr ptr = InternalGetPropertyDefaultValue(ClassName, PropertyName);
            return Marshal.PtrToStringAnsi(ptr);
        }
        [DllImport("Framework.dll", EntryPoint = "GetObjectParent", CharSet = CharSet.Ansi)]
        public static extern IntPtr InternalGetObjectParent(String ObjectId);
        /// <summary>
        /// Returns the native string for the parent, or null for a zero pointer.
        /// </summary>
        public static String GetObjectParent(String ObjectId)
        {
            IntPtr ptr = InternalGetObjectParent(ObjectId);
            return Marshal.PtrToStringAnsi(ptr);
        }
        /// <summary>
        /// Child id first, parent id second; the result is read as a four-byte BOOL.
        /// </summary>
        [DllImport("Framework.dll", CharSet = CharSet.Ansi)]
        unsafe public static extern bool AddObject(String ChildObjectId, String ParentObjectId);
        [DllImport("Framework.dll", CharSet = CharSet.Ansi)]
        unsafe public static extern bool RemoveObject(String ChildObjectId, String ParentObjectId);
        /// <summary>
        /// The rename reports its outcome as a BOOL; GetObjectName below reads the name back as a
        /// string.
        /// </summary>
        [DllImport("Framework.dll", CharSet = CharSet.Ansi)]
        unsafe public static extern bool SetObjectName(String ObjectId, String NewName);
        [DllImport("Framework.dll", EntryPoint = "GetObjectName", CharSet = CharSet.Ansi)]
        public static extern IntPtr InternalGetObjectName(String ObjectId);
        public static String GetObjectName(String ObjectId)
        {
            IntPtr ptr = InternalGetObjectName(ObjectId);
            return Marshal.PtrToStringAnsi(ptr);
        }
        /// <summary>
        /// Selection is held on the native side: these imports add, remove, test and clear it, and
        /// GetSelectedObjects reads it back.
        /// </summary>
        [DllImport("Framework.dll", CharSet = CharSet.Ansi)]
        unsafe public static extern void AddObjectToSelection(String ObjectId);
        [DllImport("Framework.dll", CharSet = CharSet.Ansi)]
        unsafe public static extern void RemoveObjectFromSelection(String ObjectId);
        [DllImport("Framework.dll", CharSet = CharSet.Ansi)]
        unsafe public static extern bool IsObjectSelected(String ObjectId);
        [DllImport("Framework.dll", CharSet = CharSet.Ansi)]
        unsafe public static extern void ClearSelection();
        [DllImport("Framework.dll", EntryPoint = "GetSelectedObjects", CharSet = CharSet.Ansi)]
        private static extern IntPtr InternalGetSelectedObjects();
        /// <summary>
        /// Returns null rather than an empty array when nothing comes back, so code that loops over
        /// the selection must check for null first.
        /// </summary>
        public static String[] GetSelectedObjects()
        {
            IntPtr ptr = InternalGetSelectedObjects();
            String Result = Marshal.PtrToStringAnsi(ptr);
            return Result != null && Result.Length >= 1 ? Result.Split(':'):null;
        }
        [DllImport("Framework.dll", EntryPoint = "CreateObject", CharSet = CharSet.Ansi)]
        public static extern IntPtr InternalCreateObject(String ClassName, String ObjectId);
        /// <summary>
        /// Returns whatever string the native CreateObject produces, copied to managed memory; a
        /// zero pointer becomes null.
        /// </summary>
        public static String CreateObject(String ClassName, String ObjectId)
        {
            IntPtr ptr = InternalCreateObject(ClassName, ObjectId);
            return Marshal.PtrToStringAnsi(ptr);
        }
        [DllImport("Framework.dll", CharSet = CharSet.Ansi)]
        unsafe public static extern void DeleteObject(String ObjectId);
        [DllImport("Framework.dll", EntryPoint = "CloneObject", CharSet = CharSet.Ansi)]
        public static extern IntPtr InternalCloneObject(String ObjectId, String ObjectName);
        /// <summary>
        /// Takes the source object id and a name and returns the native string result under the
        /// same null rule.
        /// </summary>
        public static String CloneObject(String ObjectId, String ObjectName) 
        {
            IntPtr ptr = InternalCloneObject(ObjectId, ObjectName);
            return Marshal.PtrToStringAnsi(ptr);
        }
        [DllImport("Framework.dll", EntryPoint = "GetEditorType", CharSet = CharSet.Ansi)]
        public static extern IntPtr InternalGetEditorType(String ClassName);
        /// <summary>
        /// Looked up by class name and returned as a string.
        /// </summary>
        public static String GetEditorType(String ClassName)
        {
            IntPtr ptr = InternalGetEditorType(ClassName);
            return Marshal.PtrToStringAnsi(ptr);
        }
        [DllImport("Framework.dll", EntryPoint = "GetObjectInputEvents", CharSet = CharSet.Ansi)]
        private static extern IntPtr InternalGetObjectInputEvents(String ObjectId);
        /// <summary>
        /// Input and output event lists are fetched per object id and use the same colon-split,
        /// null-when-empty conversion.
        /// </summary>
        public static String[] GetObjectInputEvents(String ObjectId)
        {
            IntPtr ptr = InternalGetObjectInputEvents(ObjectId);
            String Result = Marshal.PtrToStringAnsi(ptr);
            return Result != null && Result.Length >= 1 ? Result.Split(':'):null;
        }
        [DllImport("Framework.dll", EntryPoint = "GetObjectOutputEvents", CharSet = CharSet.Ansi)]
        private static extern IntPtr InternalGetObjectOutputEvents(String ObjectId);
        public static String[] GetObjectOutputEvents(String ObjectId)
        {
            IntPtr ptr = InternalGetObjectOutputEvents(ObjectId);
            String Result = Marshal.PtrToStringAnsi(ptr);
            return Result != null && Result.Length >= 1 ? Result.Split(':'):null;
        }
        [DllImport("Framework.dll", EntryPoint = "GetLogicObjectInstanceIds", CharSet = CharSet.Ansi)]
        private static extern IntPtr InternalGetLogicObjectInstanceIds(String LogicGroupId);
        /// <summary>
        /// Takes a logic group id and returns the colon-split ids reported for that group.
        /// </summary>
        public static String[] GetLogicObjectInstanceIds(String LogicGroupId)
        {
            IntPtr ptr = InternalGetLogicObjectInstanceIds(LogicGroupId);
            String Result = Marshal.PtrToStringAnsi(ptr);
            return Result != null && Result.Length >= 1 ? Result.Split(':'):null;
        }
        [DllImport("Framework.dll", EntryPoint = "GetObjectEventLinks", CharSet = CharSet.Ansi)]
        private static extern IntPtr InternalGetObjectEventLinks(String LogicGroupId, String SourceLogicInstanceId, String SourceOutputEventId);
        /// <summary>
        /// Names one outgoing event by logic group, source instance and output event id, and
        /// returns the colon-split list the native side reports for it.
        /// </summary>
        public static String[] GetObjectEventLinks(String LogicGroupId, String SourceLogicInstanceId, String SourceOutputEventId)
        {
            IntPtr ptr = InternalGetObjectEventLinks(LogicGroupId, SourceLogicInstanceId, SourceOutputEventId);
            String Result = Marshal.PtrToStringAnsi(ptr);
            return Result != null && Result.Length >= 1 ? Result.Split(':'):null;
        }
        [DllImport("Framework.dll", EntryPoint = "GetObjectIdByLogicInstanceId", CharSet = CharSet.Ansi)]
        public static extern IntPtr InternalGetObjectIdByLogicInstanceId(String LogicGroupID, String LogicInstanceId);        
        /// <summary>
        /// Takes a logic group id and a logic instance id and returns one string, or null for a
        /// zero pointer.
        /// </summary>
        public static String GetObjectIdByLogicInstanceId(String LogicGroupID, String LogicInstanceId)
        {
            IntPtr ptr =  InternalGetObjectIdByLogicInstanceId(LogicGroupID, LogicInstanceId);
            return Marshal.PtrToStringAnsi(ptr);
        }
        [DllImport("Framework.dll", EntryPoint = "AddLogicGroupObject", CharSet = CharSet.Ansi)]
        unsafe public static extern IntPtr InternalAddLogicGroupObject(String LogicGroupId, String ObjectId);
        /// <summary>
        /// Unlike RemoveLogicGroupObject, which returns a BOOL, adding returns a string produced by
        /// the native side, converted under the usual null rule.
        /// </summary>
        public static String AddLogicGroupObject(String LogicGroupId, String ObjectId)
        {
            IntPtr ptr = InternalAddLogicGroupObject(LogicGroupId, ObjectId);
            return Marshal.PtrToStringAnsi(ptr);
        }
        [DllImport("Framework.dll", CharSet = CharSet.Ansi)]
        unsafe public static extern bool RemoveLogicGroupObject(String LogicGroupId, String ObjectId);
        /// <summary>
        /// A link is named by five strings in a fixed order: group, source instance, source output
        /// event, target instance, target input event. UnlinkObjects, GetObjectInputEventData and
        /// SetObjectInputEventDataValue take the same five values in the same order.
        /// </summary>
        [DllImport("Framework.dll", CharSet = CharSet.Ansi)]
        unsafe public static extern bool LinkObjects(String LogicGroupId, String SourceLogicInstanceId, String SourceOutputEventId, String TargetLogicInstanceId, String TargetInputEventId);
        [DllImport("Framework.dll", CharSet = CharSet.Ansi)]
        unsafe public static extern bool UnlinkObjects(String LogicGroupId, String SourceLogicInstanceId, String SourceOutputEventId, String TargetLogicInstanceId, String TargetInputEventId);
        /// <summary>
        /// Takes only the first three values of the link tuple, so it addresses an output event
        /// rather than a single link.
        /// </summary>
        [DllImport("Framework.dll", CharSet = CharSet.Ansi)]
        unsafe public static extern bool InvokeObjectOutputEvent(String LogicGroupId, String SourceLogicInstanceId, String SourceOutputEventId);
        /// <summary>
        /// Metadata is stored per object as tag and value string pairs; GetObjectMetaData reads
        /// back one tag at a time.
        /// </summary>
        [DllImport("Framework.dll", CharSet = CharSet.Ansi)]
        unsafe public static extern void SetObjectMetaData(String ObjectId, String DataTag, String DataValue);
        [DllImport("Framework.dll", EntryPoint = "GetObjectMetaData", CharSet = CharSet.Ansi)]
        public static extern IntPtr InternalGetObjectMetaData(String ObjectId, String DataTag);
        public static String GetObjectMetaData(String ObjectId, String DataTag)
        {
            IntPtr ptr = InternalGetObjectMetaData(ObjectId, DataTag);
            return Marshal.PtrToStringAnsi(ptr);
        }
        [DllImport("Framework.dll", EntryPoint = "GetObjectInputEventData", CharSet = CharSet.Ansi)]
        public static extern IntPtr InternalGetObjectInputEventData(String LogicGroupId, String SourceLogicObjectId, String SourceOutputEventId, String TargetLogicObjectId, String TargetInputEventId);
        /// <summary>
        /// Uses the same five-part link identity as LinkObjects and returns the stored data as a
        /// string, or null for a zero pointer.
        /// </summary>
        public static String GetObjectInputEventData(String LogicGroupId, String SourceLogicObjectId, String SourceOutputEventId, String TargetLogicObjectId, String TargetInputEventId)
        {
            IntPtr ptr = InternalGetObjectInputEventData(LogicGroupId, SourceLogicObjectId, SourceOutputEventId, TargetLogicObjectId, TargetInputEventId);
            return Marshal.PtrToStringAnsi(ptr);
        }
        /// <summary>
        /// Same five-part link identity plus the new value as a sixth string; the result is read as
        /// a BOOL.
        /// </summary>
        [DllImport("Framework.dll", CharSet = CharSet.Ansi)]
        unsafe public static extern bool SetObjectInputEventDataValue(String LogicGroupId, String SourceLogicObjectId, String SourceOutputEventId, String TargetLogicObjectId, String TargetInputEventId, String InputEventDataValue);
        /// <summary>
        /// Timeline queries nest: objects within a timeline, properties within an object, then key
        /// times and key values within a property, with each level adding one id argument.
        /// </summary>
        [DllImport("Framework.dll", EntryPoint = "GetTimelineObjects", CharSet = CharSet.Ansi)]
        private static extern IntPtr InternalGetTimelineObjects(String TimelineId);
        public static String[] GetTimelineObjects(String TimelineId)
        {
            IntPtr ptr = InternalGetTimelineObjects(TimelineId);
            String Result = Marshal.PtrToStringAnsi(ptr);
            return Result != null && Result.Length >= 1 ? Result.Split(':'):null;
        }
        [DllImport("Framework.dll", EntryPoint = "GetTimelineObjectProperties", CharSet = CharSet.Ansi)]
        private static extern IntPtr InternalGetTimelineObjectProperties(String TimelineId, String ObjectId);
        public static String[] GetTimelineObjectProperties(String TimelineId, String ObjectId)
        {
            IntPtr ptr = InternalGetTimelineObjectProperties(TimelineId, ObjectId);
            String Result = Marshal.PtrToStringAnsi(ptr);
            return Result != null && Result.Length >= 1 ? Result.Split(':'):null;
        }
        [DllImport("Framework.dll", EntryPoint = "GetTimelinePropertyKeyTimes", CharSet = CharSet.Ansi)]
        private static extern IntPtr InternalGetTimelinePropertyKeyTimes(String TimelineId, String ObjectId, String PropertyId);
        /// <summary>
        /// Key times come back as strings, while the key-editing imports below take the time as a
        /// float, so each time must be parsed before it can be passed back.
        /// </summary>
        public static String[] GetTimelinePropertyKeyTimes(String TimelineId, String ObjectId, String PropertyId)
        {
            IntPtr ptr = InternalGetTimelinePropertyKeyTimes(TimelineId, ObjectId, PropertyId);
            String Result = Marshal.PtrToStringAnsi(ptr);
            return Result != null && Result.Length >= 1 ? Result.Split(':'):null;
        }
        [DllImport("Framework.dll", EntryPoint = "GetTimelinePropertyKeyValues", CharSet = CharSet.Ansi)]
        private static extern IntPtr InternalGetTimelinePropertyKeyValues(String TimelineId, String ObjectId, String PropertyId);
        /// <summary>
        /// Returns the key values for the same timeline, object and property as a separate
        /// colon-split array, or null when empty.
        /// </summary>
        public static String[] GetTimelinePropertyKeyValues(String TimelineId, String ObjectId, String PropertyId)
        {
            IntPtr ptr = InternalGetTimelinePropertyKeyValues(TimelineId, ObjectId, PropertyId);
            String Result = Marshal.PtrToStringAnsi(ptr);
            return Result != null && Result.Length >= 1 ? Result.Split(':'):null;
        }
        [DllImport("Framework.dll", CharSet = CharSet.Ansi)]
        unsafe public static extern bool AddTimelineObject(String TimelineId, String ObjectId);
        [DllImport("Framework.dll", CharSet = CharSet.Ansi)]
        unsafe public static extern bool RemoveTimelineObject(String TimelineId, String ObjectId);
        [DllImport("Framework.dll", CharSet = CharSet.Ansi)]
        unsafe public static extern bool RemoveTimelineObjectProperty(String TimelineId, String ObjectId, String PropertyId);
        /// <summary>
        /// A key is located by its float time rather than by an id, so the same time value must be
        /// supplied that the key was stored with.
        /// </summary>
        [DllImport("Framework.dll", CharSet = CharSet.Ansi)]
        unsafe public static extern bool RemoveTimelinePropertyKey(String TimelineId, String ObjectId, String PropertyId, float Time);
        [DllImport("Framework.dll", CharSet = CharSet.Ansi)]
        unsafe public static extern bool AddTimelineObjectProperty(String TimelineId, String ObjectId, String PropertyId);
        /// <summary>
        /// Adding a key takes its time as a float and its value as a string, following the same
        /// text convention as object properties.
        /// </summary>
        [DllImport("Framework.dll", CharSet = CharSet.Ansi)]
        unsafe public static extern bool AddTimelinePropertyKey(String TimelineId, String ObjectId, String PropertyId, float Time, String Value);
        [DllImport("Framework.dll", CharSet = CharSet.Ansi)]
        unsafe public static extern bool SetTimelineKeyValue(String TimelineId, String ObjectId, String PropertyId, float Time, String Value);
        /// <summary>
        /// OldTime locates the existing key and NewTime is where it moves; for example, moving a
        /// key from 1.0 to 2.5 passes 1.0f, then 2.5f.
        /// </summary>
        [DllImport("Framework.dll", CharSet = CharSet.Ansi)]
        unsafe public static extern bool SetTimelineKeyTime(String TimelineId, String ObjectId, String PropertyId, float OldTime, float NewTime);
        /// <summary>
        /// Playback control is addressed by timeline id alone, and each call reports its outcome as
        /// a BOOL.
        /// </summary>
        [DllImport("Framework.dll", CharSet = CharSet.Ansi)]
        unsafe public static extern bool StartTimeline(String TimelineId);
        [DllImport("Framework.dll", CharSet = CharSet.Ansi)]
        unsafe public static extern bool StopTimeline(String TimelineId);
        /// <summary>
        /// Sets the timeline's current time as a float, in the same units as the key times.
        /// </summary>
        [DllImport("Framework.dll", CharSet = CharSet.Ansi)]
        unsafe public static extern bool SetTimelineTime(String TimelineId, float Time);
        /// <summary>
        /// The interpolation type is passed as a string; which names are accepted is decided by the
        /// native side.
        /// </summary>
        [DllImport("Framework.dll", CharSet = CharSet.Ansi)]
        unsafe public static extern bool SetTimelinePropertyInterpolationType(String TimelineId, String ObjectId, String PropertyId, String Type);
    }
}
