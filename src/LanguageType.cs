/// <summary>
/// The languages the game can show; ProjectGlobals.languageInfo gives each its codes.
/// </summary>
public enum LanguageType
{
	English,
	American,
	French,
	Italian,
	German,
	Spanish,
	Russian,
	Brazilian
}
