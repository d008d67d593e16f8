using LitJson;

/// <summary>
/// A JSON object, to fill by key.
/// </summary>
public class LitDictionary : JsonData
{
	public LitDictionary()
	{
		SetJsonType(JsonType.Object);
	}
}
