/// <summary>
/// Screens the game can show; Default is the first value.
/// </summary>
public enum ScreenType {
	Default,
	Main,
	Puzzle,
	Prize,
	Welcome,
	Shop,
	Menu,
	Info,
	Quit,
	DozerDollars,
	MoreGames
}
