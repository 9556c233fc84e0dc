/// <summary>
/// PlayerPrefs keys, used by name.
/// </summary>
public enum StringKeys {
	LastPlayDate,
}
