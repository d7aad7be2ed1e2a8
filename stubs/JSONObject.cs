// Stand-in for the JSONObject library: a small JSON object of named numbers. Parsing and printing
// are handed to System.Text.Json; an empty or unreadable string gives an empty object.
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

public class JSONObject
{
	JsonNode node;

	JSONObject(JsonNode node_)
	{
		node = node_;
	}

	public JSONObject(string str) : this(str, -2, false, false) { }

	public JSONObject(string str, int maxDepth, bool storeExcessLevels, bool strict)
	{
		try { node = JsonNode.Parse(str) as JsonObject; } catch (JsonException) { }
		if (node == null) node = new JsonObject();
	}

	public bool HasField(string name)
	{
		return node is JsonObject o && o.ContainsKey(name);
	}

	public JSONObject GetField(string name)
	{
		return new JSONObject(node[name]);
	}

	public void SetField(string name, int value)
	{
		node[name] = value;
	}

	public void AddField(string name, int value)
	{
		node.AsObject().Add(name, value);
	}

	public string print()
	{
		return print(false);
	}

	public string print(bool pretty)
	{
		return node.ToJsonString(new JsonSerializerOptions { WriteIndented = pretty, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
	}

	public override string ToString()
	{
		return print();
	}
}
