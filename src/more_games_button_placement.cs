/// <summary>
/// Lists three placements, main, menu and exit; total_length follows them and equals their count,
/// 3.
/// </summary>
public enum more_games_button_placement
{
	main,
	menu,
	exit,
	
	total_length
};
