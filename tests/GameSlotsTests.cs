/*
 * Checks slot bookkeeping in the data folder: two new slots get visible numbers 1 and 2, a coin
 * change survives a save and a restart, and after the first slot is removed a new slot takes
 * visible number 1 while its slot number goes on to 3.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class GameSlotsTests
{
	[Fact]
	public void SlotsAreCreatedLoadedSavedAndRemovedInTheDataFolder()
	{
		using (var game = new Game())
		{
			var slots = new GameSlots();
			var first = slots.CreateSlot();
			var second = slots.CreateSlot();
			Assert.Equal((1, 2), (first.visibleSlotNumber, second.visibleSlotNumber));
			Assert.True(File.Exists(Path.Combine(game.Data, "gameslots.mg")));

			first.coins = 777;
			Assert.True(slots.SaveSlots());
			game.Restart();
			var loaded = new GameSlots();
			Assert.Equal(new[] { 777, 10000 }, loaded.GetSlots().ConvertAll(s => s.coins));
			Assert.Equal(2, PlayerPrefs.GetInt("gameslots_counter"));

			loaded.RemoveSlot(loaded.GetSlots()[0]);
			var third = loaded.CreateSlot();
			Assert.Equal((3, 1), (third.slotNumber, third.visibleSlotNumber));
			Assert.Equal(2, new GameSlots().GetSlots().Count);
		}
	}
}
