// Framework.cpp: a plain stand-in of the engine's native Framework.dll, which is not to be had.
// Built as libFramework.so, it lets the editor run under Mono. It is no renderer and draws
// nothing: it keeps the built-in classes, the scene (objects, names, parents, values, selection),
// metadata, imported assets and classes, logic groups and timelines that the editor sends, saves
// and loads them in a text file of its own, and gives them back through the calls that
// src/UIFramework.cs declares. Strings passed in may be null and are read as "". A returned string
// stays valid until the next call; lists are joined with ':'.
#include <algorithm>
#include <cmath>
#include <cstdio>
#include <cstdlib>
#include <ctime>
#include <dirent.h>
#include <fstream>
#include <locale>
#include <map>
#include <random>
#include <sstream>
#include <string>
#include <sys/stat.h>
#include <unistd.h>
#include <vector>

using namespace std;

struct Property
{
	string name, type, category, description, def, custom;
};

struct Class
{
	string name, category, editor;
	vector<Property> props;
	vector<string> inputs, outputs;
	bool custom;
};

struct Object
{
	string cls, name, parent;
	vector<string> children;
	map<string, string> values;
};

struct Link
{
	string src, output, dst, input, text;
};

struct Group
{
	vector<pair<string, string>> instances; // logic instance id, object id
	vector<Link> links;
};

struct Track
{
	string property, interpolation;
	map<float, string> keys;
};

struct TimelineObject
{
	string object;
	vector<Track> tracks;
};

static vector<Class> g_Classes;
static map<string, Object> g_Objects;
static vector<string> g_Order;
static vector<string> g_Selection;
static map<string, map<string, string>> g_MetaData;
static map<string, vector<string>> g_CustomTypes;
static map<string, Group> g_Groups;
static map<string, vector<TimelineObject>> g_Timelines;
static map<string, float> g_TimelineTimes;
static map<string, string> g_EditorProperties;
static string g_WorkingPath;
static string g_Result;
static int g_Flags = 0;
static bool g_LeftDown = false;
static int g_MouseX = 0, g_MouseY = 0;
static unsigned g_NextId = 0;
static string g_IdPrefix;

static const char* S(const char* text)
{
	return text ? text : "";
}

static const char* Return(const string& text)
{
	g_Result = text;
	return g_Result.c_str();
}

static string Join(const vector<string>& list)
{
	string result;
	for(size_t i = 0; i < list.size(); i++)
	{
		if(i > 0) result += ":";
		result += list[i];
	}
	return result;
}

static string FormatNumber(double value)
{
	ostringstream out;
	out.imbue(locale::classic());
	out.precision(9);
	out << value;
	return out.str();
}

static bool ParseNumber(const string& text, double& value)
{
	istringstream in(text);
	in.imbue(locale::classic());
	in >> value;
	return !text.empty() && !in.fail() && in.eof();
}

static string FileName(const string& path)
{
	size_t slash = path.find_last_of("/\\");
	return slash == string::npos ? path : path.substr(slash + 1);
}

// ------------------------------------------------------------------------------------------------
// Classes

static Property MakeProperty(const string& name, const string& type, const string& category, const string& def, const string& custom = "")
{
	Property p;
	p.name = name;
	p.type = type;
	p.category = category;
	p.description = "The " + name + " of the object.";
	p.def = def;
	p.custom = custom;
	return p;
}

static void AddVisualProperties(Class& c)
{
	c.props.push_back(MakeProperty("X", "Int32", "Layout", "0"));
	c.props.push_back(MakeProperty("Y", "Int32", "Layout", "0"));
	c.props.push_back(MakeProperty("Width", "Int32", "Layout", "64"));
	c.props.push_back(MakeProperty("Height", "Int32", "Layout", "64"));
	c.props.push_back(MakeProperty("Visible", "Boolean", "Appearance", "True"));
}

static void InitClasses()
{
	g_Classes.clear();

	Class sprite = { "Sprite", "Visuals", "" };
	AddVisualProperties(sprite);
	sprite.props.push_back(MakeProperty("Image", "String", "Appearance", "", "Images"));
	sprite.inputs = { "Show", "Hide" };
	sprite.outputs = { "Clicked" };
	g_Classes.push_back(sprite);

	Class text = { "Text", "Visuals", "" };
	AddVisualProperties(text);
	text.props.push_back(MakeProperty("Text", "String", "Appearance", "Text"));
	text.props.push_back(MakeProperty("Font", "String", "Appearance", "", "Fonts"));
	text.inputs = { "Show", "Hide", "SetText" };
	text.outputs = { "Clicked" };
	g_Classes.push_back(text);

	Class sound = { "Sound", "Audio", "" };
	sound.props.push_back(MakeProperty("Sound", "String", "Audio", "", "Sounds"));
	sound.props.push_back(MakeProperty("Volume", "Decimal", "Audio", "1"));
	sound.props.push_back(MakeProperty("Loop", "Boolean", "Audio", "False"));
	sound.props.push_back(MakeProperty("Playing", "Boolean", "Audio", "False"));
	sound.inputs = { "Play", "Stop" };
	sound.outputs = { "Finished" };
	g_Classes.push_back(sound);

	Class group = { "LogicGroup", "Logic", "Logic" };
	g_Classes.push_back(group);

	Class timeline = { "Timeline", "Animation", "Timeline" };
	timeline.props.push_back(MakeProperty("Playing", "Boolean", "Animation", "False"));
	timeline.inputs = { "Start", "Stop" };
	timeline.outputs = { "TimelineStarted", "TimelineEnded" };
	g_Classes.push_back(timeline);
}

static Class* FindClass(const string& name)
{
	for(size_t i = 0; i < g_Classes.size(); i++)
	{
		if(g_Classes[i].name == name) return &g_Classes[i];
	}
	return NULL;
}

static Property* FindProperty(const string& className, const string& propertyName)
{
	Class* c = FindClass(className);
	if(!c) return NULL;
	for(size_t i = 0; i < c->props.size(); i++)
	{
		if(c->props[i].name == propertyName) return &c->props[i];
	}
	return NULL;
}

static void AddCustomClass(const string& name)
{
	if(name.empty() || FindClass(name)) return;
	Class c = { name, "Custom", "" };
	c.custom = true;
	AddVisualProperties(c);
	g_Classes.push_back(c);
}

static void AddCustomTypeValue(const string& type, const string& value)
{
	vector<string>& values = g_CustomTypes[type];
	if(!value.empty() && find(values.begin(), values.end(), value) == values.end())
	{
		values.push_back(value);
	}
}

// ------------------------------------------------------------------------------------------------
// Objects

static Object* FindObject(const string& id)
{
	map<string, Object>::iterator it = g_Objects.find(id);
	return it == g_Objects.end() ? NULL : &it->second;
}

static bool NameTaken(const string& name, const string& exceptId)
{
	for(map<string, Object>::iterator it = g_Objects.begin(); it != g_Objects.end(); ++it)
	{
		if(it->first != exceptId && it->second.name == name) return true;
	}
	return false;
}

static string FreeName(const string& className)
{
	for(int n = 1; ; n++)
	{
		string name = className + to_string(n);
		if(!NameTaken(name, "")) return name;
	}
}

static string NewId()
{
	if(g_IdPrefix.empty())
	{
		mt19937 generator((unsigned)time(NULL) ^ ((unsigned)getpid() << 16) ^ random_device()());
		char prefix[16];
		snprintf(prefix, sizeof(prefix), "o%08x_", (unsigned)generator());
		g_IdPrefix = prefix;
	}
	string id;
	do
	{
		id = g_IdPrefix + to_string(++g_NextId);
	} while(FindObject(id));
	return id;
}

static bool IsInSubtree(const string& id, const string& rootId)
{
	for(string cur = id; !cur.empty(); )
	{
		if(cur == rootId) return true;
		Object* o = FindObject(cur);
		if(!o) return false;
		cur = o->parent;
	}
	return false;
}

static void Detach(const string& id)
{
	Object* o = FindObject(id);
	if(!o || o->parent.empty()) return;
	Object* parent = FindObject(o->parent);
	if(parent)
	{
		vector<string>& c = parent->children;
		c.erase(remove(c.begin(), c.end(), id), c.end());
	}
	o->parent = "";
}

static void SetValue(const string& id, const string& property, const string& value)
{
	Object* o = FindObject(id);
	if(o && o->values.count(property)) o->values[property] = value;
}

static void RemoveFromSelection(const string& id)
{
	g_Selection.erase(remove(g_Selection.begin(), g_Selection.end(), id), g_Selection.end());
}

static void DropLogicInstance(Group& group, const string& instance)
{
	vector<Link>& links = group.links;
	for(size_t i = links.size(); i-- > 0; )
	{
		if(links[i].src == instance || links[i].dst == instance) links.erase(links.begin() + i);
	}
	for(size_t i = group.instances.size(); i-- > 0; )
	{
		if(group.instances[i].first == instance) group.instances.erase(group.instances.begin() + i);
	}
}

// Removes what logic groups and timelines hold of an object that leaves the scene.
static void DropObjectReferences(const string& id)
{
	g_Groups.erase(id);
	g_Timelines.erase(id);
	g_TimelineTimes.erase(id);
	for(map<string, Group>::iterator it = g_Groups.begin(); it != g_Groups.end(); ++it)
	{
		vector<pair<string, string>> instances = it->second.instances;
		for(size_t i = 0; i < instances.size(); i++)
		{
			if(instances[i].second == id) DropLogicInstance(it->second, instances[i].first);
		}
	}
	for(map<string, vector<TimelineObject>>::iterator it = g_Timelines.begin(); it != g_Timelines.end(); ++it)
	{
		vector<TimelineObject>& entries = it->second;
		for(size_t i = entries.size(); i-- > 0; )
		{
			if(entries[i].object == id) entries.erase(entries.begin() + i);
		}
	}
}

static void Delete(const string& id)
{
	Object* o = FindObject(id);
	if(!o) return;
	vector<string> children = o->children;
	for(size_t i = 0; i < children.size(); i++)
	{
		Delete(children[i]);
	}
	Detach(id);
	g_Objects.erase(id);
	g_Order.erase(remove(g_Order.begin(), g_Order.end(), id), g_Order.end());
	RemoveFromSelection(id);
	DropObjectReferences(id);
}

static void ResetScene()
{
	g_Objects.clear();
	g_Order.clear();
	g_Selection.clear();
	g_MetaData.clear();
	g_CustomTypes.clear();
	g_Groups.clear();
	g_Timelines.clear();
	g_TimelineTimes.clear();
	InitClasses();
}

// ------------------------------------------------------------------------------------------------
// Logic groups and timelines

static Group* FindGroup(const string& group)
{
	map<string, Group>::iterator it = g_Groups.find(group);
	return it == g_Groups.end() ? NULL : &it->second;
}

static string InstanceObject(Group* group, const string& instance)
{
	if(group)
	{
		for(size_t i = 0; i < group->instances.size(); i++)
		{
			if(group->instances[i].first == instance) return group->instances[i].second;
		}
	}
	return "";
}

static bool HasEvent(const string& objectId, const string& eventName, bool input)
{
	Object* o = FindObject(objectId);
	Class* c = o ? FindClass(o->cls) : NULL;
	if(!c) return false;
	const vector<string>& events = input ? c->inputs : c->outputs;
	return find(events.begin(), events.end(), eventName) != events.end();
}

static Link* FindLink(const char* group, const char* src, const char* output, const char* dst, const char* input)
{
	Group* g = FindGroup(S(group));
	if(!g) return NULL;
	for(size_t i = 0; i < g->links.size(); i++)
	{
		Link& l = g->links[i];
		if(l.src == S(src) && l.output == S(output) && l.dst == S(dst) && l.input == S(input)) return &l;
	}
	return NULL;
}

static TimelineObject* FindTimelineObject(const string& timeline, const string& object)
{
	map<string, vector<TimelineObject>>::iterator it = g_Timelines.find(timeline);
	if(it == g_Timelines.end()) return NULL;
	for(size_t i = 0; i < it->second.size(); i++)
	{
		if(it->second[i].object == object) return &it->second[i];
	}
	return NULL;
}

static Track* FindTrack(const char* timeline, const char* object, const char* property)
{
	TimelineObject* entry = FindTimelineObject(S(timeline), S(object));
	if(!entry) return NULL;
	for(size_t i = 0; i < entry->tracks.size(); i++)
	{
		if(entry->tracks[i].property == S(property)) return &entry->tracks[i];
	}
	return NULL;
}

// The value of a track at a time: numbers between two keys interpolate linearly unless the track
// is Discrete; anything else takes the earlier key.
static string TrackValue(const Track& track, float time, const string& type)
{
	map<float, string>::const_iterator next = track.keys.upper_bound(time);
	if(next == track.keys.begin()) return next->second;
	map<float, string>::const_iterator prev = next;
	--prev;
	double a, b;
	if(next == track.keys.end() || track.interpolation == "Discrete" || !ParseNumber(prev->second, a) || !ParseNumber(next->second, b))
	{
		return prev->second;
	}
	double value = a + (b - a) * (time - prev->first) / (next->first - prev->first);
	return type == "Int32" ? to_string(llround(value)) : FormatNumber(value);
}

static void ApplyTimeline(const string& timeline, float time)
{
	g_TimelineTimes[timeline] = time;
	vector<TimelineObject>& entries = g_Timelines[timeline];
	for(size_t i = 0; i < entries.size(); i++)
	{
		Object* o = FindObject(entries[i].object);
		if(!o) continue;
		for(size_t k = 0; k < entries[i].tracks.size(); k++)
		{
			const Track& track = entries[i].tracks[k];
			Property* p = FindProperty(o->cls, track.property);
			if(!p || track.keys.empty()) continue;
			SetValue(entries[i].object, track.property, TrackValue(track, time, p->type));
		}
	}
	g_Flags |= 2;
}

// ------------------------------------------------------------------------------------------------
// Save and load: one record a line, fields split by tabs, with \, tab and line breaks escaped.

static const char* FILE_HEADER = "FRAMEWORK-SCENE 1";

static string Escape(const string& text)
{
	string result;
	for(size_t i = 0; i < text.size(); i++)
	{
		char c = text[i];
		if(c == '\\') result += "\\\\";
		else if(c == '\t') result += "\\t";
		else if(c == '\n') result += "\\n";
		else if(c == '\r') result += "\\r";
		else result += c;
	}
	return result;
}

static string Unescape(const string& text)
{
	string result;
	for(size_t i = 0; i < text.size(); i++)
	{
		if(text[i] == '\\' && i + 1 < text.size())
		{
			char c = text[++i];
			result += c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c;
		}
		else result += text[i];
	}
	return result;
}

static void WriteRecord(ofstream& out, const vector<string>& fields)
{
	for(size_t i = 0; i < fields.size(); i++)
	{
		if(i > 0) out << '\t';
		out << Escape(fields[i]);
	}
	out << '\n';
}

static vector<string> ReadRecord(const string& line)
{
	vector<string> fields;
	size_t start = 0;
	for(;;)
	{
		size_t tab = line.find('\t', start);
		fields.push_back(Unescape(line.substr(start, tab == string::npos ? string::npos : tab - start)));
		if(tab == string::npos) return fields;
		start = tab + 1;
	}
}

static bool SaveScene(const string& path)
{
	ofstream out(path.c_str(), ios::binary);
	if(!out) return false;
	out << FILE_HEADER << '\n';
	for(size_t i = 0; i < g_Classes.size(); i++)
	{
		const Class& c = g_Classes[i];
		if(c.custom) WriteRecord(out, { "class", c.name });
		for(size_t k = 0; k < c.props.size(); k++)
		{
			WriteRecord(out, { "default", c.name, c.props[k].name, c.props[k].def });
		}
	}
	for(map<string, vector<string>>::iterator it = g_CustomTypes.begin(); it != g_CustomTypes.end(); ++it)
	{
		for(size_t i = 0; i < it->second.size(); i++)
		{
			WriteRecord(out, { "asset", it->first, it->second[i] });
		}
	}
	for(size_t i = 0; i < g_Order.size(); i++)
	{
		const Object& o = g_Objects[g_Order[i]];
		WriteRecord(out, { "object", g_Order[i], o.cls, o.name, o.parent });
		for(map<string, string>::const_iterator v = o.values.begin(); v != o.values.end(); ++v)
		{
			WriteRecord(out, { "value", g_Order[i], v->first, v->second });
		}
	}
	for(size_t i = 0; i < g_Order.size(); i++)
	{
		vector<string> fields = { "children", g_Order[i] };
		const vector<string>& children = g_Objects[g_Order[i]].children;
		fields.insert(fields.end(), children.begin(), children.end());
		WriteRecord(out, fields);
	}
	for(map<string, map<string, string>>::iterator it = g_MetaData.begin(); it != g_MetaData.end(); ++it)
	{
		for(map<string, string>::iterator v = it->second.begin(); v != it->second.end(); ++v)
		{
			WriteRecord(out, { "meta", it->first, v->first, v->second });
		}
	}
	for(map<string, Group>::iterator it = g_Groups.begin(); it != g_Groups.end(); ++it)
	{
		WriteRecord(out, { "group", it->first });
		for(size_t i = 0; i < it->second.instances.size(); i++)
		{
			WriteRecord(out, { "instance", it->first, it->second.instances[i].first, it->second.instances[i].second });
		}
		for(size_t i = 0; i < it->second.links.size(); i++)
		{
			const Link& l = it->second.links[i];
			WriteRecord(out, { "link", it->first, l.src, l.output, l.dst, l.input, l.text });
		}
	}
	for(map<string, vector<TimelineObject>>::iterator it = g_Timelines.begin(); it != g_Timelines.end(); ++it)
	{
		WriteRecord(out, { "timeline", it->first });
		for(size_t i = 0; i < it->second.size(); i++)
		{
			const TimelineObject& entry = it->second[i];
			WriteRecord(out, { "timelineobject", it->first, entry.object });
			for(size_t k = 0; k < entry.tracks.size(); k++)
			{
				const Track& track = entry.tracks[k];
				WriteRecord(out, { "track", it->first, entry.object, track.property, track.interpolation });
				for(map<float, string>::const_iterator key = track.keys.begin(); key != track.keys.end(); ++key)
				{
					WriteRecord(out, { "key", it->first, entry.object, track.property, FormatNumber(key->first), key->second });
				}
			}
		}
	}
	out.close();
	return !out.fail();
}

static bool LoadScene(const string& path)
{
	ifstream in(path.c_str(), ios::binary);
	string line;
	if(!in || !getline(in, line) || line != FILE_HEADER) return false;

	while(getline(in, line))
	{
		vector<string> f = ReadRecord(line);
		const string& kind = f[0];
		if(kind == "class" && f.size() >= 2)
		{
			AddCustomClass(f[1]);
		}
		else if(kind == "default" && f.size() >= 4)
		{
			Property* p = FindProperty(f[1], f[2]);
			if(p) p->def = f[3];
		}
		else if(kind == "asset" && f.size() >= 3)
		{
			AddCustomTypeValue(f[1], f[2]);
		}
		else if(kind == "object" && f.size() >= 5)
		{
			if(FindObject(f[1]))
			{
				Detach(f[1]);
				DropObjectReferences(f[1]);
			}
			else g_Order.push_back(f[1]);
			Object& o = g_Objects[f[1]];
			o = Object();
			o.cls = f[2];
			o.name = NameTaken(f[3], f[1]) ? FreeName(f[2]) : f[3];
			o.parent = f[4];
		}
		else if(kind == "value" && f.size() >= 4)
		{
			Object* o = FindObject(f[1]);
			if(o) o->values[f[2]] = f[3];
		}
		else if(kind == "children" && f.size() >= 2)
		{
			Object* o = FindObject(f[1]);
			if(o) o->children.assign(f.begin() + 2, f.end());
		}
		else if(kind == "meta" && f.size() >= 4)
		{
			g_MetaData[f[1]][f[2]] = f[3];
		}
		else if(kind == "group" && f.size() >= 2)
		{
			g_Groups[f[1]] = Group();
		}
		else if(kind == "instance" && f.size() >= 4)
		{
			g_Groups[f[1]].instances.push_back(make_pair(f[2], f[3]));
		}
		else if(kind == "link" && f.size() >= 7)
		{
			Link l = { f[2], f[3], f[4], f[5], f[6] };
			g_Groups[f[1]].links.push_back(l);
		}
		else if(kind == "timeline" && f.size() >= 2)
		{
			g_Timelines[f[1]].clear();
		}
		else if(kind == "timelineobject" && f.size() >= 3)
		{
			TimelineObject entry;
			entry.object = f[2];
			g_Timelines[f[1]].push_back(entry);
		}
		else if(kind == "track" && f.size() >= 5)
		{
			TimelineObject* entry = FindTimelineObject(f[1], f[2]);
			Track track;
			track.property = f[3];
			track.interpolation = f[4];
			if(entry) entry->tracks.push_back(track);
		}
		else if(kind == "key" && f.size() >= 6)
		{
			double time;
			Track* track = FindTrack(f[1].c_str(), f[2].c_str(), f[3].c_str());
			if(track && ParseNumber(f[4], time)) track->keys[(float)time] = f[5];
		}
	}
	g_Flags |= 4;
	return true;
}

// ------------------------------------------------------------------------------------------------
// Imports

static bool IsImageFile(const string& name)
{
	string lower = name;
	transform(lower.begin(), lower.end(), lower.begin(), ::tolower);
	const char* extensions[] = { ".png", ".jpg", ".jpeg", ".bmp", ".gif", ".tga", ".dds" };
	for(size_t i = 0; i < sizeof(extensions) / sizeof(extensions[0]); i++)
	{
		string ext = extensions[i];
		if(lower.size() > ext.size() && lower.compare(lower.size() - ext.size(), ext.size(), ext) == 0) return true;
	}
	return false;
}

// Adds the name attribute of every element of a sheet that has one.
static void LoadSheet(const string& path)
{
	ifstream in(path.c_str(), ios::binary);
	stringstream buffer;
	buffer << in.rdbuf();
	string xml = buffer.str();
	for(size_t open = xml.find('<'); open != string::npos; open = xml.find('<', open + 1))
	{
		size_t close = xml.find('>', open);
		if(close == string::npos) break;
		string tag = xml.substr(open, close - open);
		if(tag.size() < 2 || tag[1] == '/' || tag[1] == '?' || tag[1] == '!') continue;
		for(size_t at = tag.find("name"); at != string::npos; at = tag.find("name", at + 1))
		{
			size_t eq = tag.find_first_not_of(" \t\r\n", at + 4);
			if(!isspace((unsigned char)tag[at - 1]) || eq == string::npos || tag[eq] != '=') continue;
			size_t quote = tag.find_first_not_of(" \t\r\n", eq + 1);
			if(quote == string::npos || (tag[quote] != '"' && tag[quote] != '\'')) continue;
			size_t end = tag.find(tag[quote], quote + 1);
			if(end == string::npos) break;
			AddCustomTypeValue("Images", tag.substr(quote + 1, end - quote - 1));
			break;
		}
	}
}

// ------------------------------------------------------------------------------------------------
// Exports

extern "C" {

void Init(int hinst, int* hwnd)
{
	if(g_Classes.empty()) InitClasses();
}

void Reset()
{
	ResetScene();
}

int Update()
{
	int flags = g_Flags;
	g_Flags = 0;
	return flags;
}

void SetEditorProperty(const char* property, const char* value)
{
	g_EditorProperties[S(property)] = S(value);
}

// A left press (2) selects the last created visible object whose X, Y, Width, Height box holds
// the point, or clears the selection; moves (1) with the left button down move the selected
// objects; a release (3) ends that.
void HandleMouseEvent(int x, int y, int z, int eventType, int windowWidth, int windowHeight)
{
	if(eventType == 2)
	{
		vector<string> selection;
		for(size_t i = g_Order.size(); i-- > 0; )
		{
			map<string, string>& v = g_Objects[g_Order[i]].values;
			if(!v.count("X") || !v.count("Y") || !v.count("Width") || !v.count("Height") || v["Visible"] == "False") continue;
			int left = atoi(v["X"].c_str()), top = atoi(v["Y"].c_str());
			if(x >= left && y >= top && x < left + atoi(v["Width"].c_str()) && y < top + atoi(v["Height"].c_str()))
			{
				selection.push_back(g_Order[i]);
				break;
			}
		}
		if(selection != g_Selection) g_Flags |= 1;
		g_Selection = selection;
		g_LeftDown = true;
	}
	else if(eventType == 1 && g_LeftDown && (x != g_MouseX || y != g_MouseY))
	{
		for(size_t i = 0; i < g_Selection.size(); i++)
		{
			map<string, string>& v = g_Objects[g_Selection[i]].values;
			if(!v.count("X") || !v.count("Y")) continue;
			v["X"] = to_string(atoi(v["X"].c_str()) + x - g_MouseX);
			v["Y"] = to_string(atoi(v["Y"].c_str()) + y - g_MouseY);
			g_Flags |= 2;
		}
	}
	else if(eventType == 3)
	{
		g_LeftDown = false;
	}
	g_MouseX = x;
	g_MouseY = y;
}

void HandleKeyEvent(int key, int down)
{
}

const char* GetWorkingPath()
{
	return Return(g_WorkingPath);
}

void SetWorkingPath(const char* path)
{
	g_WorkingPath = S(path);
}

void SetWorkingPathForce(const char* path)
{
	g_WorkingPath = S(path);
}

int Save(const char* path, int binary)
{
	g_Flags |= 8;
	return SaveScene(S(path));
}

int Load(const char* path)
{
	return LoadScene(S(path));
}

void LoadImageData(const char* fileName, const char* path)
{
	string file = S(fileName);
	if(S(path)[0])
	{
		LoadSheet(file);
		return;
	}
	struct stat info;
	DIR* dir = stat(file.c_str(), &info) == 0 && S_ISDIR(info.st_mode) ? opendir(file.c_str()) : NULL;
	if(!dir)
	{
		AddCustomTypeValue("Images", FileName(file));
		return;
	}
	vector<string> names;
	for(struct dirent* entry = readdir(dir); entry; entry = readdir(dir))
	{
		if(IsImageFile(entry->d_name)) names.push_back(entry->d_name);
	}
	closedir(dir);
	sort(names.begin(), names.end());
	for(size_t i = 0; i < names.size(); i++)
	{
		AddCustomTypeValue("Images", names[i]);
	}
}

void LoadFontData(const char* fontName, const char* xmlFile, const char* imagePath)
{
	AddCustomTypeValue("Fonts", S(fontName));
}

void LoadSound(const char* file)
{
	AddCustomTypeValue("Sounds", FileName(S(file)));
}

void LoadCustomObject(const char* file)
{
	string name = FileName(S(file));
	AddCustomClass(name.substr(0, name.find_last_of('.')));
}

const char* GetClassNames()
{
	vector<string> names;
	for(size_t i = 0; i < g_Classes.size(); i++)
	{
		names.push_back(g_Classes[i].name);
	}
	return Return(Join(names));
}

const char* GetClassCategory(const char* className)
{
	Class* c = FindClass(S(className));
	return Return(c ? c->category : "");
}

const char* GetEditorType(const char* className)
{
	Class* c = FindClass(S(className));
	return Return(c ? c->editor : "");
}

const char* GetClassPropertyNames(const char* className)
{
	vector<string> names;
	Class* c = FindClass(S(className));
	for(size_t i = 0; c && i < c->props.size(); i++)
	{
		names.push_back(c->props[i].name);
	}
	return Return(Join(names));
}

const char* GetClassPropertyType(const char* className, const char* propertyName)
{
	Property* p = FindProperty(S(className), S(propertyName));
	return Return(p ? p->type : "");
}

const char* GetObjectPropertyDescription(const char* className, const char* propertyName)
{
	Property* p = FindProperty(S(className), S(propertyName));
	return Return(p ? p->description : "");
}

const char* GetObjectPropertyCategory(const char* className, const char* propertyName)
{
	Property* p = FindProperty(S(className), S(propertyName));
	return Return(p ? p->category : "");
}

const char* GetObjectPropertyCustomType(const char* className, const char* propertyName)
{
	Property* p = FindProperty(S(className), S(propertyName));
	return Return(p ? p->custom : "");
}

const char* GetPropertyDefaultValue(const char* className, const char* propertyName)
{
	Property* p = FindProperty(S(className), S(propertyName));
	return Return(p ? p->def : "");
}

void SetPropertyDefaultValue(const char* className, const char* propertyName, const char* value)
{
	Property* p = FindProperty(S(className), S(propertyName));
	if(p) p->def = S(value);
}

// Only the custom types that hold values are listed.
const char* GetCustomTypes()
{
	vector<string> types;
	for(map<string, vector<string>>::iterator it = g_CustomTypes.begin(); it != g_CustomTypes.end(); ++it)
	{
		if(!it->second.empty()) types.push_back(it->first);
	}
	return Return(Join(types));
}

const char* GetCustomTypeValues(const char* type)
{
	map<string, vector<string>>::iterator it = g_CustomTypes.find(S(type));
	return Return(it == g_CustomTypes.end() ? "" : Join(it->second));
}

const char* CreateObject(const char* className, const char* objectId)
{
	Class* c = FindClass(S(className));
	if(!c) return Return("");
	string id = S(objectId);
	if(id.empty() || FindObject(id) || id.find_first_of(":.") != string::npos) id = NewId();
	Object o;
	o.cls = c->name;
	o.name = FreeName(c->name);
	for(size_t i = 0; i < c->props.size(); i++)
	{
		o.values[c->props[i].name] = c->props[i].def;
	}
	g_Objects[id] = o;
	g_Order.push_back(id);
	return Return(id);
}

const char* CloneObject(const char* objectId, const char* objectName)
{
	Object* source = FindObject(S(objectId));
	if(!source) return Return("");
	string id = NewId();
	Object o;
	o.cls = source->cls;
	o.values = source->values;
	string name = S(objectName);
	o.name = name.empty() || NameTaken(name, "") ? FreeName(o.cls) : name;
	g_Objects[id] = o;
	g_Order.push_back(id);
	return Return(id);
}

void DeleteObject(const char* objectId)
{
	Delete(S(objectId));
}

const char* GetObjectIds()
{
	return Return(Join(g_Order));
}

const char* GetRootObjectIds()
{
	vector<string> roots;
	for(size_t i = 0; i < g_Order.size(); i++)
	{
		if(g_Objects[g_Order[i]].parent.empty()) roots.push_back(g_Order[i]);
	}
	return Return(Join(roots));
}

const char* GetObjectChildren(const char* objectId)
{
	Object* o = FindObject(S(objectId));
	return Return(o ? Join(o->children) : "");
}

const char* GetObjectParent(const char* objectId)
{
	Object* o = FindObject(S(objectId));
	return Return(o ? o->parent : "");
}

const char* GetObjectClassName(const char* objectId)
{
	Object* o = FindObject(S(objectId));
	return Return(o ? o->cls : "");
}

const char* GetObjectName(const char* objectId)
{
	Object* o = FindObject(S(objectId));
	return Return(o ? o->name : "");
}

int SetObjectName(const char* objectId, const char* newName)
{
	Object* o = FindObject(S(objectId));
	string name = S(newName);
	if(!o || name.empty() || name.find_first_of(":.") != string::npos || NameTaken(name, S(objectId))) return 0;
	o->name = name;
	return 1;
}

const char* GetObjectPropertyValue(const char* objectId, const char* propertyName)
{
	Object* o = FindObject(S(objectId));
	if(!o || !o->values.count(S(propertyName))) return Return("");
	return Return(o->values[S(propertyName)]);
}

void SetObjectPropertyValue(const char* objectId, const char* propertyName, const char* value)
{
	SetValue(S(objectId), S(propertyName), S(value));
}

int CanAddChildToObject(const char* parentId, const char* objectId)
{
	string parent = S(parentId);
	if(parent.empty()) return 1;
	return FindObject(parent) && FindObject(S(objectId)) && !IsInSubtree(parent, S(objectId));
}

int AddObject(const char* childId, const char* parentId)
{
	string child = S(childId), parent = S(parentId);
	if(!CanAddChildToObject(parentId, childId) || !FindObject(child)) return 0;
	Detach(child);
	if(!parent.empty())
	{
		FindObject(child)->parent = parent;
		FindObject(parent)->children.push_back(child);
	}
	return 1;
}

int RemoveObject(const char* childId, const char* parentId)
{
	Object* o = FindObject(S(childId));
	if(!o || o->parent.empty() || o->parent != S(parentId)) return 0;
	Detach(S(childId));
	return 1;
}

void AddObjectToSelection(const char* objectId)
{
	string id = S(objectId);
	if(FindObject(id) && find(g_Selection.begin(), g_Selection.end(), id) == g_Selection.end()) g_Selection.push_back(id);
}

void RemoveObjectFromSelection(const char* objectId)
{
	RemoveFromSelection(S(objectId));
}

int IsObjectSelected(const char* objectId)
{
	return find(g_Selection.begin(), g_Selection.end(), string(S(objectId))) != g_Selection.end();
}

void ClearSelection()
{
	g_Selection.clear();
}

const char* GetSelectedObjects()
{
	return Return(Join(g_Selection));
}

void SetObjectMetaData(const char* key, const char* tag, const char* value)
{
	g_MetaData[S(key)][S(tag)] = S(value);
}

const char* GetObjectMetaData(const char* key, const char* tag)
{
	map<string, map<string, string>>::iterator it = g_MetaData.find(S(key));
	if(it == g_MetaData.end() || !it->second.count(S(tag))) return Return("");
	return Return(it->second[S(tag)]);
}

const char* GetObjectInputEvents(const char* objectId)
{
	Object* o = FindObject(S(objectId));
	Class* c = o ? FindClass(o->cls) : NULL;
	return Return(c ? Join(c->inputs) : "");
}

const char* GetObjectOutputEvents(const char* objectId)
{
	Object* o = FindObject(S(objectId));
	Class* c = o ? FindClass(o->cls) : NULL;
	return Return(c ? Join(c->outputs) : "");
}

const char* AddLogicGroupObject(const char* groupId, const char* objectId)
{
	Object* o = FindObject(S(objectId));
	if(!o || !FindObject(S(groupId))) return Return("");
	Group& group = g_Groups[S(groupId)];
	string instance;
	for(int n = 1; instance.empty() || !InstanceObject(&group, instance).empty(); n++)
	{
		instance = o->name + "_" + to_string(n);
	}
	group.instances.push_back(make_pair(instance, string(S(objectId))));
	return Return(instance);
}

int RemoveLogicGroupObject(const char* groupId, const char* instanceId)
{
	Group* group = FindGroup(S(groupId));
	if(!group || InstanceObject(group, S(instanceId)).empty()) return 0;
	DropLogicInstance(*group, S(instanceId));
	return 1;
}

const char* GetLogicObjectInstanceIds(const char* groupId)
{
	vector<string> ids;
	Group* group = FindGroup(S(groupId));
	for(size_t i = 0; group && i < group->instances.size(); i++)
	{
		ids.push_back(group->instances[i].first);
	}
	return Return(Join(ids));
}

const char* GetObjectIdByLogicInstanceId(const char* groupId, const char* instanceId)
{
	return Return(InstanceObject(FindGroup(S(groupId)), S(instanceId)));
}

int LinkObjects(const char* groupId, const char* src, const char* output, const char* dst, const char* input)
{
	Group* group = FindGroup(S(groupId));
	string srcObject = InstanceObject(group, S(src)), dstObject = InstanceObject(group, S(dst));
	if(srcObject.empty() || dstObject.empty() || !HasEvent(srcObject, S(output), false) || !HasEvent(dstObject, S(input), true)) return 0;
	if(FindLink(groupId, src, output, dst, input)) return 0;
	Link l = { S(src), S(output), S(dst), S(input), "" };
	group->links.push_back(l);
	return 1;
}

int UnlinkObjects(const char* groupId, const char* src, const char* output, const char* dst, const char* input)
{
	Link* l = FindLink(groupId, src, output, dst, input);
	if(!l) return 0;
	vector<Link>& links = FindGroup(S(groupId))->links;
	links.erase(links.begin() + (l - &links[0]));
	return 1;
}

const char* GetObjectEventLinks(const char* groupId, const char* src, const char* output)
{
	vector<string> entries;
	Group* group = FindGroup(S(groupId));
	for(size_t i = 0; group && i < group->links.size(); i++)
	{
		const Link& l = group->links[i];
		if(l.src == S(src) && l.output == S(output)) entries.push_back(l.dst + "." + l.input);
	}
	return Return(Join(entries));
}

const char* GetObjectInputEventData(const char* groupId, const char* src, const char* output, const char* dst, const char* input)
{
	Link* l = FindLink(groupId, src, output, dst, input);
	return Return(l ? l->text : "");
}

int SetObjectInputEventDataValue(const char* groupId, const char* src, const char* output, const char* dst, const char* input, const char* value)
{
	Link* l = FindLink(groupId, src, output, dst, input);
	if(l) l->text = S(value);
	return l != NULL;
}

// Applies each input linked to the output to its target object.
int InvokeObjectOutputEvent(const char* groupId, const char* src, const char* output)
{
	Group* group = FindGroup(S(groupId));
	if(!group || InstanceObject(group, S(src)).empty()) return 0;
	for(size_t i = 0; i < group->links.size(); i++)
	{
		const Link& l = group->links[i];
		if(l.src != S(src) || l.output != S(output)) continue;
		string target = InstanceObject(group, l.dst);
		if(l.input == "Show" || l.input == "Hide") SetValue(target, "Visible", l.input == "Show" ? "True" : "False");
		else if(l.input == "SetText") SetValue(target, "Text", l.text);
		else if(l.input == "Play" || l.input == "Start") SetValue(target, "Playing", "True");
		else if(l.input == "Stop") SetValue(target, "Playing", "False");
	}
	g_Flags |= 2;
	return 1;
}

const char* GetTimelineObjects(const char* timelineId)
{
	vector<string> ids;
	map<string, vector<TimelineObject>>::iterator it = g_Timelines.find(S(timelineId));
	for(size_t i = 0; it != g_Timelines.end() && i < it->second.size(); i++)
	{
		ids.push_back(it->second[i].object);
	}
	return Return(Join(ids));
}

const char* GetTimelineObjectProperties(const char* timelineId, const char* objectId)
{
	vector<string> properties;
	TimelineObject* entry = FindTimelineObject(S(timelineId), S(objectId));
	for(size_t i = 0; entry && i < entry->tracks.size(); i++)
	{
		properties.push_back(entry->tracks[i].property);
	}
	return Return(Join(properties));
}

const char* GetTimelinePropertyKeyTimes(const char* timelineId, const char* objectId, const char* propertyId)
{
	vector<string> times;
	Track* track = FindTrack(timelineId, objectId, propertyId);
	if(track)
	{
		for(map<float, string>::iterator it = track->keys.begin(); it != track->keys.end(); ++it)
		{
			times.push_back(FormatNumber(it->first));
		}
	}
	return Return(Join(times));
}

const char* GetTimelinePropertyKeyValues(const char* timelineId, const char* objectId, const char* propertyId)
{
	vector<string> values;
	Track* track = FindTrack(timelineId, objectId, propertyId);
	if(track)
	{
		for(map<float, string>::iterator it = track->keys.begin(); it != track->keys.end(); ++it)
		{
			values.push_back(it->second);
		}
	}
	return Return(Join(values));
}

int AddTimelineObject(const char* timelineId, const char* objectId)
{
	if(!FindObject(S(timelineId)) || !FindObject(S(objectId)) || FindTimelineObject(S(timelineId), S(objectId))) return 0;
	TimelineObject entry;
	entry.object = S(objectId);
	g_Timelines[S(timelineId)].push_back(entry);
	return 1;
}

int RemoveTimelineObject(const char* timelineId, const char* objectId)
{
	if(!FindTimelineObject(S(timelineId), S(objectId))) return 0;
	vector<TimelineObject>& entries = g_Timelines[S(timelineId)];
	for(size_t i = entries.size(); i-- > 0; )
	{
		if(entries[i].object == S(objectId)) entries.erase(entries.begin() + i);
	}
	return 1;
}

int AddTimelineObjectProperty(const char* timelineId, const char* objectId, const char* propertyId)
{
	TimelineObject* entry = FindTimelineObject(S(timelineId), S(objectId));
	if(!entry || FindTrack(timelineId, objectId, propertyId)) return 0;
	Track track;
	track.property = S(propertyId);
	track.interpolation = "Linear";
	entry->tracks.push_back(track);
	return 1;
}

int RemoveTimelineObjectProperty(const char* timelineId, const char* objectId, const char* propertyId)
{
	TimelineObject* entry = FindTimelineObject(S(timelineId), S(objectId));
	if(!entry || !FindTrack(timelineId, objectId, propertyId)) return 0;
	for(size_t i = entry->tracks.size(); i-- > 0; )
	{
		if(entry->tracks[i].property == S(propertyId)) entry->tracks.erase(entry->tracks.begin() + i);
	}
	return 1;
}

int AddTimelinePropertyKey(const char* timelineId, const char* objectId, const char* propertyId, float time, const char* value)
{
	Track* track = FindTrack(timelineId, objectId, propertyId);
	if(!track) return 0;
	track->keys[time] = S(value);
	return 1;
}

int RemoveTimelinePropertyKey(const char* timelineId, const char* objectId, const char* propertyId, float time)
{
	Track* track = FindTrack(timelineId, objectId, propertyId);
	return track && track->keys.erase(time) > 0;
}

int SetTimelineKeyValue(const char* timelineId, const char* objectId, const char* propertyId, float time, const char* value)
{
	Track* track = FindTrack(timelineId, objectId, propertyId);
	if(!track || !track->keys.count(time)) return 0;
	track->keys[time] = S(value);
	return 1;
}

int SetTimelineKeyTime(const char* timelineId, const char* objectId, const char* propertyId, float oldTime, float newTime)
{
	Track* track = FindTrack(timelineId, objectId, propertyId);
	if(!track || !track->keys.count(oldTime) || (newTime != oldTime && track->keys.count(newTime))) return 0;
	string value = track->keys[oldTime];
	track->keys.erase(oldTime);
	track->keys[newTime] = value;
	return 1;
}

int SetTimelinePropertyInterpolationType(const char* timelineId, const char* objectId, const char* propertyId, const char* type)
{
	Track* track = FindTrack(timelineId, objectId, propertyId);
	if(!track) return 0;
	track->interpolation = S(type);
	if(g_TimelineTimes.count(S(timelineId))) ApplyTimeline(S(timelineId), g_TimelineTimes[S(timelineId)]);
	return 1;
}

int SetTimelineTime(const char* timelineId, float time)
{
	if(!FindObject(S(timelineId))) return 0;
	ApplyTimeline(S(timelineId), time);
	return 1;
}

int StartTimeline(const char* timelineId)
{
	if(!SetTimelineTime(timelineId, 0)) return 0;
	SetValue(S(timelineId), "Playing", "True");
	return 1;
}

int StopTimeline(const char* timelineId)
{
	if(!FindObject(S(timelineId))) return 0;
	SetValue(S(timelineId), "Playing", "False");
	g_Flags |= 2;
	return 1;
}

}
