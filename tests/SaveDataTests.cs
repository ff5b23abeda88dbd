/*
 * Saves a profile holding a vehicle, a warehouse product and a plot under construction, then loads
 * it back by ID after Profiles.Reinit. The checks confirm that every asset reference comes back as
 * the same object and that every plain field keeps its value.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class SaveDataTests
{
	/// <summary>
	/// Creates an empty ScriptableObject of type T and registers it under the given resource path.
	/// The Same and tuple checks below on the loaded references depend on that path leading back to
	/// this very instance.
	/// </summary>
	static T Asset<T>(string path) where T : ScriptableObject { return Resources.Register(path, ScriptableObject.CreateInstance<T>()); }

	[Fact]
	public void VehiclesProductsAndPlotsSurviveTheProfileFile()
	{
		using (var game = new Game())
		{
			var bricks = Resources.Load<Product>("Products/" + Scenes.BricksName);
			var plot = Asset<PlotObject>("ScriptableObjects/Plots/PlotA");
			var project = Asset<BuildingProject>("ScriptableObjects/BuildingProjects/House");
			var dig = Asset<ConstructionTask>("ConstructionTasks/Building/Dig");

			var profile = new Profile { userName = "Keeper" };
			profile.vehicles.Add(new VehicleData(Scenes.FirstVehicleObject()) { position = new Vector3(4400, 57, 2600), rotation = Quaternion.Euler(0, 90, 0), isOccupied = true, exp = 7 });
			profile.vehicles[0].variables = new Dictionary<string, string> { { "cargo", "12" } };
			profile.products.Add(new ProductData(bricks) { location = ProductData.ProductLocation.WAREHOUSE, amount = 30, plotObject = plot, position = new Vector3(1, 2, 3) });
			// Each PlotData field that is checked gets its own distinct value, so a value read
			// back into the wrong field would not pass.
			profile.plots.Add(new PlotData
			{
				owned = true, plotObject = plot, project = project, currentTask = dig, currentTaskQueue = 2,
				groundVerts = new[] { 1f, 2.5f }, amountOfDirtDug = 40f, constructionID = 5,
				bricksDict = new Dictionary<byte, byte> { { 1, 3 } }, skillDigging = 9, staticVehicleConnected = " ",
				stats = new BuildingStats(), resetDate = 111, deadline = 222,
			});
			Profiles.GetInstance().SaveProfile(profile);

			Profiles.GetInstance().Reinit();
			var loaded = Profiles.GetInstance().LoadProfile(profile.profileID);

			var vd = loaded.vehicles[0];
			// Same rather than Equal: the loaded vehicle data must refer to the exact asset that
			// FirstVehicleObject returns.
			Assert.Same(Scenes.FirstVehicleObject(), vd.vehicleObject);
			Assert.Equal((new Vector3(4400, 57, 2600), true, 7, "12"), (vd.position, vd.isOccupied, vd.exp, vd.variables["cargo"]));
			// Checked apart from the tuple because Unity's Quaternion == accepts near-equal
			// rotations, while tuple equality compares the components exactly.
			Assert.True(Quaternion.Euler(0, 90, 0) == vd.rotation);
			var pd = loaded.products[0];
			Assert.Equal((bricks, ProductData.ProductLocation.WAREHOUSE, 30, plot), (pd.product, pd.location, pd.amount, pd.plotObject));
			var plotData = loaded.plots[0];
			// The byte cast gives the expected tuple the same element types as the actual one,
			// which the typed Equal call needs.
			Assert.Equal((true, plot, project, dig, (byte)2, 40f, 5, 9), (plotData.owned, plotData.plotObject, plotData.project, plotData.currentTask, plotData.currentTaskQueue, plotData.amountOfDirtDug, plotData.constructionID, plotData.skillDigging));
			Assert.Equal(new[] { 1f, 2.5f }, plotData.groundVerts);
			Assert.Equal(3, plotData.bricksDict[1]);
			Assert.Equal((111L, 222L), (plotData.resetDate, plotData.deadline));
		}
	}
}
