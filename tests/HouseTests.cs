/*
 * Tests of the small house on Riverside. StartHouse marks the lot owned in both the Plot and the
 * profile, then calls Init with the house project directly, skipping the map menus. From there,
 * tests push the building forward by delivering pieces into the area, calling JobProgress,
 * SkipTask or BricksDelivered. They check the current task, its percentage, the coins and the
 * warehouse. After SaveAndReenter, the building and its task are looked up again from the reloaded
 * scene.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The small house's site rules: deliveries, progress, pay, the finish and a reload.</summary>
public class HouseTests
{
	const string Area = "Plots/Riverside/SmallHouse(Clone)/DeliverMaterials/DeliveryArea";
	static ProfileData Data { get { return Game.Controller.currentProfile.profileData; } }
	static Plot Lot { get { return GameObject.Find("Plots/Riverside").GetComponent<Plot>(); } }
	static Product Product(string name) { return Resources.Load<Product>("Products/" + name); }
	/// <summary>
	/// Single throws unless exactly one task has that name.
	/// </summary>
	static MonoTask Step(Building building, string task) { return building.allTasks.Single(t => t.scriptableObject.name == task); }
	/// <summary>A piece of the product, one counted by a delivery first.</summary>
	static DragableProduct Piece(string product) { return Object.FindObjectsOfType<DragableProduct>().Where(p => p.product == Product(product)).OrderBy(p => !p.used).First(); }
	/// <summary>
	/// This adds up the amounts of every warehouse entry for the product.
	/// </summary>
	static int Warehouse(string product) { return Game.Controller.currentProfile.products.Where(p => p.product == Product(product) && p.location == ProductData.ProductLocation.WAREHOUSE).Sum(p => p.amount); }

	/// <summary>A new profile owns Riverside and starts the small house on it.</summary>
	static Building StartHouse(Game game, string company)
	{
		game.EnterWithNewProfile(company);
		var lot = Lot;
		lot.owned = true;
		Game.Controller.currentProfile.plots.Add(new PlotData { plotObject = lot.plotObj, owned = true });
		// The post-increment uses the current count as this building's id, then raises the count.
		lot.Init(Resources.Load<BuildingProject>("ScriptableObjects/BuildingProjects/" + Scenes.HousePrefabName), Data.constructionsStarted++);
		// One frame runs before lot.building is returned.
		game.Run("frames 1");
		return lot.building;
	}

	static void Deliver(Game game, params string[] pieces)
	{
		// Each piece is set down at 4480 57 2676, then touched against the area's trigger.
		foreach (var piece in pieces)
			game.Run("move " + piece + " 4480 57 2676", "touch " + Area + " " + piece);
	}

	static void Skip(Game game, Building building)
	{
		building.SkipTask(true);
		// The 1.5 s wait lets the next task become current.
		game.Run("wait 1.5");
	}

	static void SaveAndReenter(Game game, string company)
	{
		game.Run("click Canvas/PauseButton", "click Canvas/Pause/Content/SaveAndExit", "wait 1.5");
		game.Run("click \"Canvas/Profiles/Content/List/Profile " + company + "\"", "wait 3");
	}

	[Fact]
	public void ProgressIsScaledToTheTasksThresholdAndReachingItPaysTheWholePhasePrice()
	{
		using (var game = new Game())
		{
			var house = StartHouse(game, "Framers");
			Skip(game, house);
			Assert.Equal("WoodenWalls", house.currentTask.scriptableObject.name);
			house.currentTask.minRequiredPercent = 0.8f;
			int coins = Data.coins;

			house.JobProgress(0.4f, house.currentTask.task);
			// 0.4 against a threshold of 0.8 reads as 0.5.
			Assert.Equal(0.5f, house.currentTaskDonePercentage, 3);
			house.JobProgress(0.8f, house.currentTask.task);
			game.Run("wait 1.5");

			Assert.Equal("BuildWalls", house.currentTask.scriptableObject.name);
			// Reaching the threshold moves the house on to BuildWalls and pays the whole 2000.
			Assert.Equal(coins + 2000, Data.coins);
			Assert.Empty(Engine.Exceptions);
		}
	}

	[Fact]
	public void AProductLeavingTheAreaReopensAFinishedDelivery()
	{
		using (var game = new Game())
		{
			var house = StartHouse(game, "Carriers");
			var delivery = Step(house, "DeliverMaterials");
			// The Pipes keep the site waiting on the wooden walls, so the finished delivery stays current.
			Deliver(game, "Pipes", "Bricks1", "Bricks2", "RoofTiles", "Planks1", "Planks2");
			game.Run("wait 2");
			Assert.False(delivery.IsActive);
			Assert.Contains(delivery, house.finishedBuildTasks);

			// Parting Bricks2 from the area reopens the delivery, takes it out of finished tasks,
			// and leaves one brick counted.
			game.Run("part " + Area + " Bricks2");
			Assert.True(delivery.IsActive);
			Assert.DoesNotContain(delivery, house.finishedBuildTasks);
			Assert.Equal(0.8f, house.currentTaskDonePercentage, 3);
			Assert.Equal(1, house.products[Product(Scenes.BricksName)]);
		}
	}

	[Fact]
	public void TheFinishReturnsOnlyLoosePiecesNearTheSiteToTheWarehouseWhicheverSiteIsSelected()
	{
		using (var game = new Game())
		{
			var house = StartHouse(game, "Tidy");
			// Bricks2 is tied to the lot through plotObj, and Planks2 is moved 120 m away. Both
			// stay in the scene after the finish. Selecting Hilltop checks that the selected site
			// does not matter.
			GameObject.Find("Bricks2").GetComponent<DragableProduct>().plotObj = Lot.plotObj;
			game.Run("move Planks2 4600 57 2676");
			Game.Controller.SelectConstruction(GameObject.Find("Plots/Hilltop").GetComponent<Plot>());

			house.CallFinishedEvent();
			game.Run("frames 1");

			// One piece of each of the four products goes back to the warehouse.
			Assert.Equal(new[] { 1, 1, 1, 1 }, new[] { Scenes.BricksName, Scenes.RoofTilesName, Scenes.PlanksName, Scenes.PipesName }.Select(Warehouse));
			Assert.NotNull(GameObject.Find("Bricks2"));
			Assert.NotNull(GameObject.Find("Planks2"));
			Assert.Null(GameObject.Find("Pipes"));
		}
	}

	[Fact]
	public void AReloadRecountsTheDeliveryAndKeepsTheWallsTheirPhasePriceAndTheRoofsPieces()
	{
		using (var game = new Game())
		{
			StartHouse(game, "Reloaders");
			Deliver(game, "Bricks1", "Planks1", "RoofTiles");
			SaveAndReenter(game, "Reloaders");
			var house = Lot.building;
			Assert.Equal("DeliverMaterials", house.currentTask.scriptableObject.name);
			// Three delivered pieces read as 0.6 after the reload.
			Assert.Equal(0.6f, house.currentTaskDonePercentage, 3);

			Skip(game, house);
			Skip(game, house);
			var walls = (BuildingBrickWalls)house.currentTask.task;
			var brick = Piece(Scenes.BricksName);
			walls.BricksDelivered(brick);
			// The counted brick's object is destroyed, so the reload has to rebuild the wall state
			// from saved data.
			Object.Destroy(brick.gameObject);
			game.Run("wait 3");
			Assert.Equal(0.5f, house.currentTaskDonePercentage, 3);

			SaveAndReenter(game, "Reloaders");
			house = Lot.building;
			walls = (BuildingBrickWalls)house.currentTask.task;
			Assert.Equal(("BuildWalls", 0.5f), (house.currentTask.scriptableObject.name, house.currentTaskDonePercentage));
			// After the reload, exactly one brick trigger is disabled.
			Assert.Equal(1, walls.bricksTriggers.Count(t => !t.enabled));
			int coins = Data.coins;
			// The last brick lay outside the delivery area: counting it leaves the passed delivery below its mark.
			walls.BricksDelivered(Piece(Scenes.BricksName));
			game.Run("wait 3");
			// The second brick finishes the walls: it pays 2000, moves on to Roof, and spawns the
			// roof tiles.
			Assert.Equal(coins + 2000, Data.coins);
			Assert.Equal("Roof", house.currentTask.scriptableObject.name);
			Assert.NotNull(GameObject.Find(Scenes.RoofTilesName + "(Clone)"));
			Assert.Empty(Engine.Exceptions);
		}
	}

	[Fact]
	public void EachWallRisesToItsMarkAndSingleMaterialWallsReloadAndFinish()
	{
		using (var game = new Game())
		{
			var house = StartHouse(game, "Bricklayers");
			Skip(game, house);
			Skip(game, house);
			var walls = (BuildingBrickWalls)house.currentTask.task;
			// The first wall starts farther off than the second, which reaches its mark first.
			var materials = walls.walls.Select(w => w.GetComponentInChildren<Renderer>(true).material).ToArray();
			materials[0].SetFloat("_Cutoff", 0.95f);
			materials[1].SetFloat("_Cutoff", 0.65f);
			walls.BricksDelivered(Piece(Scenes.BricksName));
			game.Run("wait 3");
			// Walls starting at cutoffs of 0.95 and 0.65 both end at 0.325 after one brick.
			Assert.Equal(new[] { 0.325f, 0.325f }, materials.Select(m => (float)System.Math.Round(m.GetFloat("_Cutoff"), 3)));

			// Single-material walls (the code's default) are loaded and finished too.
			game.Run("click Canvas/PauseButton", "click Canvas/Pause/Content/GoToMenu");
			house = StartHouse(game, "Plasterers");
			walls = house.GetComponentInChildren<BuildingBrickWalls>(true);
			walls.singleMat = true;
			Skip(game, house);
			Skip(game, house);
			walls.BricksDelivered(Piece(Scenes.BricksName));
			game.Run("wait 3", "click Canvas/PauseButton", "click Canvas/Pause/Content/SaveAndExit", "wait 1.5", "click \"Canvas/Profiles/Content/List/Profile Plasterers\"");
			// The reload rebuilds the walls, so singleMat is set again before the wait lets the
			// task resume.
			Object.FindObjectOfType<BuildingBrickWalls>().singleMat = true;
			game.Run("wait 3");
			house = Lot.building;
			Assert.Equal(("BuildWalls", 0.5f), (house.currentTask.scriptableObject.name, house.currentTaskDonePercentage));
			((BuildingBrickWalls)house.currentTask.task).BricksDelivered(Piece(Scenes.BricksName));
			game.Run("wait 3");
			Assert.Equal("Roof", house.currentTask.scriptableObject.name);
			Assert.Empty(Engine.Exceptions);
		}
	}

	[Fact]
	public void AFinishedSiteDoesNotStartItsLastTaskAgain()
	{
		using (var game = new Game())
		{
			var house = StartHouse(game, "Finishers");
			Skip(game, house);
			Skip(game, house);
			var roof = Step(house, "Roof");

			// The roof drops out of the queue after the walls' check, during the fade.
			house.JobProgress(1f, house.currentTask.task);
			// The roof is deactivated right after the walls hit their mark, before the 1.5 s wait
			// runs out.
			roof.IsActive = false;
			game.Run("wait 1.5");

			Assert.True(house.finished);
			// The house ends finished, and the roof never becomes current.
			Assert.False(roof.isCurrent);
			Assert.Empty(Engine.Exceptions);
		}
	}

	[Fact]
	public void TheProgressLineShowsTheFirstTaskAgainAfterAReload()
	{
		using (var game = new Game())
		{
			StartHouse(game, "Returners");
			Deliver(game, "Bricks1", "Bricks2", "RoofTiles");
			SaveAndReenter(game, "Returners");
			string progress = game.Run("show Canvas/Progress");
			Assert.Contains("Deliver materials", progress);
			// After the reload, the progress line shows the first task, Deliver materials, at 60%.
			Assert.Contains("60%", progress);
		}
	}
}
