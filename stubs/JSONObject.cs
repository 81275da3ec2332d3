// Stand-in for the JSON parsing plugin used by the game, built on System.Text.Json.
using System.Text.Json;

public class JSONObject
{
    public float n;
    public string str;
    private JsonElement element;

    public JSONObject(string json) : this(JsonDocument.Parse(json).RootElement)
    {
    }

    private JSONObject(JsonElement element)
    {
        this.element = element;
        if (element.ValueKind == JsonValueKind.Number)
        {
            n = (float)element.GetDouble();
        }
        else if (element.ValueKind == JsonValueKind.String)
        {
            str = element.GetString();
        }
    }

    public JSONObject this[string key]
    {
        get
        {
            JsonElement value;
            if (element.ValueKind == JsonValueKind.Object && element.TryGetProperty(key, out value))
            {
                return new JSONObject(value);
            }
            return null;
        }
    }

    public JSONObject this[int index]
    {
        get
        {
            if (element.ValueKind == JsonValueKind.Array && index >= 0 && index < element.GetArrayLength())
            {
                return new JSONObject(element[index]);
            }
            if (element.ValueKind == JsonValueKind.Object)
            {
                int i = 0;
                foreach (JsonProperty property in element.EnumerateObject())
                {
                    if (i++ == index)
                    {
                        return new JSONObject(property.Value);
                    }
                }
            }
            return null;
        }
    }

    public bool HasField(string name)
    {
        JsonElement value;
        return element.ValueKind == JsonValueKind.Object && element.TryGetProperty(name, out value);
    }
}
