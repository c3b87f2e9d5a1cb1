// Stand-in for the JSONObject plug-in class: not its code. It builds the JSON the game sends and
// carries what it receives, handing on to LitJson; ToString() gives the JSON text.
using System.Globalization;
using LitJson;

public class JSONObject
{
	public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

	readonly JsonData data;

	public JSONObject() { data = new JsonData(); data.SetJsonType(JsonType.Object); }
	public JSONObject(Type type)
	{
		data = new JsonData();
		data.SetJsonType(type == Type.ARRAY ? JsonType.Array : JsonType.Object);
	}
	/// <summary>A received value, from its JSON text.</summary>
	public JSONObject(string json) { data = JsonMapper.ToObject(json); }

	public void AddField(string name, string value) { data[name] = value; }
	public void AddField(string name, int value) { data[name] = value; }
	public void SetField(string name, string value) { data[name] = value; }
	public void SetField(string name, int value) { data[name] = value; }

	/// <summary>Adds a value; in an object it goes under its position as the key.</summary>
	public void Add(JSONObject obj)
	{
		if (data.IsArray) data.Add(obj.data);
		else data[data.Count.ToString(CultureInfo.InvariantCulture)] = obj.data;
	}

	public override string ToString() { return data.ToJson(); }
}
