/*
 * Ground whose vertex heights can be saved and restored, and which tracks the cement it has
 * received. LoadHeightsCoroutine writes saved heights into vertex z values capped at
 * maxLoadHeight, and GetVertsHeights reads them back in the same vertex order. LoadVariables
 * restores receivedCargo from plot data, and Finish adds it to the building's stats.
 */
using UnityEngine;
using System.Collections;

public class CementParentGround : Ground {
	[HideInInspector]
	protected float maxLoadHeight;
	[HideInInspector]
	public float receivedCargo;
	protected float vertDensityPerSqMeter;
	public static float literToMeterConverter = 40;
	public float spaceBetweenVerts = -1;

	/// <summary>
	/// Does nothing when heights is null. Otherwise it waits until the mesh, filter and vertices
	/// exist and the vertex count equals the saved count, so the indexes line up, then waits one
	/// frame more. Each height is capped: with maxLoadHeight 0.5, a saved 0.7 becomes 0.5.
	/// </summary>
	protected override IEnumerator LoadHeightsCoroutine(float[] heights){
		if (heights == null)
			yield break;
		
		while(mesh == null || filter == null || verts == null || verts.Length != heights.Length)
			yield return new WaitForEndOfFrame();
		
		yield return new WaitForEndOfFrame();
		if(heights.Length>0){
			for(int i = 0; i<verts.Length; i++){
				if (heights[i] < this.maxLoadHeight) {
					verts[i].z = heights[i];
				} else {
					verts[i].z = this.maxLoadHeight;
				}
			}
		}
		mesh.vertices=verts;
		mesh.RecalculateNormals();
		mesh.OptimizeIndexBuffers();
		filter.mesh=mesh;
		hasChanges= true;
		loaded =true;
	}
		
	/// <summary>
	/// Returns vertex z values in vertex order, the same layout LoadHeightsCoroutine consumes.
	/// </summary>
	public virtual float[] GetVertsHeights() {
		float[] ret = new float[verts.Length];
		for (int i = 0; i < verts.Length; i++) {
			ret [i] = verts[i].z;
		}
		return ret;
	}

	/// <summary>
	/// When the default target is the building and the current vehicle is a required CargoVehicle,
	/// this points to the building if the vehicle carries this product. Otherwise it points to the
	/// first store stocking the product, and if none does, it keeps the default.
	/// </summary>
	public override Transform GetQuestTarget(){
		Transform targetDefault = base.GetQuestTarget ();
		CargoVehicle cargoVehicle = null;
		if (targetDefault == build.transform && IsRequiredVehicle (GameController.getInstance ().currentVehicle) && GameController.getInstance ().currentVehicle is CargoVehicle) {
			cargoVehicle = GameController.getInstance ().currentVehicle as CargoVehicle;
			if (cargoVehicle.cargo > 0 && cargoVehicle.currentProductType == product)
				return build.transform;
			for (int i = 0; i < GameController.getInstance ().stores.Count; i++) {
				if (GameController.getInstance ().stores [i].productsStore.products.Contains (product))
					return GameController.getInstance ().stores [i].GetProductSpawnPoint (product).transform;
			}
		}
		return targetDefault;
	}

	public override void Finish (bool skipped = false)
	{
		build.stats.cementUsed += receivedCargo;
	}

	public override void LoadVariables (PlotData pd)
	{
		receivedCargo = pd.currentPhaseCementUsed;
		base.LoadVariables (pd);
	}
}
