// Step 4: the game starts.
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void first_run_starts_a_new_player_then_a_second_run_restores_the_saved_coins()
	{
		// Case A of the regen limit study: a limit of 45.
		string prefs = Play.start(Play.prefs(("case_study_LevelBonusRegenLimit", 0)));
		Play.no_exceptions();
		Assert.True(State.is_new_player);
		Assert.Equal(45, State.state_script.get_regen_limit());
		Assert.Equal(45, State.player_coins);
		string screen = Play.screen();
		Assert.Contains("m_version_textmesh: Version 5.4.4229", screen);
		// The board's first coins: 45 gold coins in rows, and the silver, red and blue coins that a new player finds.
		Assert.Equal(3, State.spawner_script.get_special_coins_in_game().Count);
		Assert.Equal(48, Object.FindObjectsOfType(typeof(Coin)).Length);

		Play.run("tap Drop_Zone", "quit");

		Play.start(prefs);
		Play.no_exceptions();
		Assert.False(State.is_new_player);
		Assert.Equal(44, State.player_coins);
	}
}
