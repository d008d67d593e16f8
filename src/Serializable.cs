using LitJson;

/// <summary>
/// An object that writes itself to JSON and reads itself back.
/// </summary>
public abstract class Serializable
{
	public abstract JsonData Serialize();

	public abstract void Deserialize(JsonData d);
}
