/*
 * Models a concrete pour as a mesh whose vertices rise along local z, with x and y spanning the
 * ground. Start and SetVertsLinksWithTriangles measure the grid and build a vertex adjacency
 * table, and SetAvailableVerts chooses which vertices count toward progress. Each Revers call
 * raises the vertex nearest the drop point and then spreads height outward through that adjacency,
 * breadth first, in a cone that narrows with distance. GetPercentage averages how far the counted
 * vertices have risen and reports it as job progress. Init, LoadVariables and EnableColliders
 * switch the colliders and frame on, and Finish or Preview lock the ground and swap in the final
 * mesh.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ConcreteGround : CementParentGround
{
	[Header("ConcreteGround")]
	public float maxHeapHeight = 0.5f;

	public float maxHeapInnerRadious = 0.5f;

	public float maxHeapOuterRadious = 4.5f;

	public float percentage;

	/// <summary>
	/// Vertices already visited during one Revers spread; cleared at the end of each call.
	/// </summary>
	private HashSet<ushort> usedIndexes;

	private int lastClosestPoint;

	public bool doAnimatedFinish = true;

	public HashSet<ushort> availableVerts;

	public float radiousFactor = 1.0f;

	public bool rotate = true;

	public GameObject frame;

	public GameObject finalMesh;

	public bool allVertsAvailable;

	public int requeredConcreteAmount = 6;

	public float radiousIncreeseSpeed = 20f;

	private float cementAmountPerVert;

	private bool vertsSet;

	private bool initiated;

	private float defaultVertHeight;

	private Queue<ushort> vertsToRise;

	/// <summary>
	/// Distance from the drop point for the vertices inside the radius, filled at the start of each
	/// Revers call.
	/// </summary>
	private Dictionary<ushort, float> indexDic;

	/// <summary>
	/// The inspector value of maxHeapHeight, kept as the full-fill height before maxHeapHeight is
	/// made absolute in Start.
	/// </summary>
	private float defaultDistToRaise;

	private bool isFinishRunning;

	public VehicleCounter vc;

	private void Start()
	{
		if (initGround == false) 
		{
			return;
		}

		this.Setup();
		if (base.verts.Length > 0)
		{
			this.defaultVertHeight = base.verts[0].z;
		}
		if (this.allVertsAvailable)
		{
			this.availableVerts = new HashSet<ushort>(this.triangles);
		}
		// PrepareToUse runs for a ground with no build or one already initiated; otherwise the
		// renderer stays hidden until Init.
		if (this.build == null || this.initiated)
		{
			this.PrepareToUse();
		}
		if (!this.preview)
		{
			if (this.linkVerts)
			{
				base.StartCoroutine("SetVertsLinksWithTriangles");
			}
			this.usedIndexes = new HashSet<ushort>();
			if (this.build != null && !this.initiated)
			{
				base.GetComponent<Renderer>().enabled = false;
				this.meshCollider.enabled = true;
			}
		}
		if (this.indexDic == null)
		{
			this.indexDic = new Dictionary<ushort, float>(base.verts.Length);
		}
		if (this.usedIndexes == null)
		{
			this.usedIndexes = new HashSet<ushort>();
		}
		if (this.vertsToRise == null)
		{
			this.vertsToRise = new Queue<ushort>(base.verts.Length);
		}
		float edgeLength = 0f;
		// A value of -1 asks for the vertex spacing to be measured: each of the first 30 triangle
		// indices is paired with the next corner of its triangle, wrapping for the third corner
		// (index 2 pairs with 0), and the shortest positive edge is kept.
		if (this.spaceBetweenVerts == -1f)
		{
			this.spaceBetweenVerts = float.MaxValue;
			int sampledIndices = 30;
			for (int i = 0; i < sampledIndices; i++)
			{
				edgeLength = Vector3.Distance(base.verts[(int)this.triangles[i]], base.verts[(int)this.triangles[((i + 1) % 3 != 0) ? (i + 1) : (i - 2)]]);
				if (this.spaceBetweenVerts > edgeLength && edgeLength > 0f)
				{
					this.spaceBetweenVerts = edgeLength;
				}
			}
			this.spaceBetweenVerts *= base.transform.localScale.x;
		}
		if (this.monotask == null)
		{
			this.monotask = base.GetComponentInParent<MonoTask>();
		}
		// Vertices per square metre from the spacing; a spacing of 0.5 gives 4.
		this.vertDensityPerSqMeter = Mathf.Pow(1f / this.spaceBetweenVerts, 2f);
		float area = this.mesh.bounds.size.x * base.transform.lossyScale.x * (this.mesh.bounds.size.y * base.transform.lossyScale.y);
		this.defaultDistToRaise = this.maxHeapHeight;
		// Turns the cap into an absolute height by adding the base height of vertex 0.
		this.maxHeapHeight += base.verts[0].z;
		this.cementAmountPerVert = area * CementParentGround.literToMeterConverter / base.verts.Length;
	}

	/// <summary>
	/// Adds to availableVerts every vertex whose world position lies inside b in t's local space,
	/// after turning the ground once by t's yaw; with allVertsAvailable every index is added once
	/// and nothing else happens.
	/// </summary>
	public override void SetAvailableVerts(Bounds b, Transform t)
	{
		if (this.allVertsAvailable)
		{
			if (this.availableVerts == null)
			{
				this.availableVerts = new HashSet<ushort>();
				for (ushort vert = 0; vert < base.verts.Length; vert += 1)
				{
					this.availableVerts.Add(vert);
				}
			}
			return;
		}
		if (this.availableVerts == null)
		{
			this.availableVerts = new HashSet<ushort>();
		}
		if (this.rotate)
		{
			base.transform.Rotate(0f, 0f, t.rotation.eulerAngles.y);
			this.rotate = false;
		}
		for (int i = 0; i < base.verts.Length; i++)
		{
			if (b.Contains(t.InverseTransformPoint(base.transform.TransformPoint(base.verts[i]))))
			{
				this.availableVerts.Add((ushort)i);
			}
		}
		this.percentage = this.GetPercentage(true);
	}

	private IEnumerator SetVertsLinksWithTriangles()
	{
		this.meshCollider.enabled = true;
		int loopCount = base.verts.Length;
		List<ushort> prealocationList = new List<ushort>(7);
		for (int i = 0; i < loopCount; i++)
		{
			// Yields a frame and collects garbage at each third of the vertex count while the link
			// sets are allocated.
			if (i % (loopCount / 3) == 0)
			{
				GC.Collect();
				yield return new WaitForEndOfFrame();
			}
			this.vertsLinks[i] = new HashSet<ushort>(prealocationList);
		}
		if (this.availableVerts == null)
		{
			this.availableVerts = new HashSet<ushort>(this.triangles);
		}
		if (this.availableVerts.Count == 0)
		{
			for (ushort vert = 0; vert < base.verts.Length; vert += 1)
			{
				this.availableVerts.Add(vert);
			}
		}
		// Links each available corner of a triangle to its two other corners.
		for (int i = 0; i < this.triangles.Length; i += 3)
		{
			ushort[] tmpTab = new ushort[3];
			for (int j = 0; j < 3; j++)
			{
				tmpTab[j] = this.triangles[i + j];
			}
			for (int j = 0; j < tmpTab.Length; j++)
			{
				if (this.availableVerts.Contains(tmpTab[j]))
				{
					for (int k = 0; k < tmpTab.Length; k++)
					{
						if (k != j)
						{
							this.vertsLinks[(int)tmpTab[j]].Add(tmpTab[k]);
						}
					}
				}
			}
		}
		yield return new WaitForEndOfFrame();
		// Also links vertices at identical positions, so a rise can cross mesh seams where
		// vertices are duplicated.
		for (int i = 0; i < base.verts.Length; i++)
		{
			for (int j = i + 1; j < base.verts.Length; j++)
			{
				if (base.verts[i] == base.verts[j])
				{
					this.vertsLinks[i].Add((ushort)j);
					this.vertsLinks[j].Add((ushort)i);
				}
			}
		}
		yield return new WaitForEndOfFrame();
		this.isReady = true;
		if (this.build != null && !this.initiated)
		{
			this.meshCollider.enabled = false;
			base.gameObject.layer = LayerMask.NameToLayer("Default");
		}

		percentage = GetPercentage(true);

		this.vertsSet = true;
		yield break;
	}

	public override void Init()
	{
		base.Init();
		base.StartCoroutine("EnableColliders");
		this.initiated = true;
		base.gameObject.layer = this.defaultLayer;
	}

	public override void AddRequiredProducts()
	{
		base.AddRequiredProducts();
		// Skipped for loaded data; otherwise adds requeredConcreteAmount to the profile's entry
		// for this product, or creates a store entry with that amount.
		if (!((this.build.area as QuestArea).loadedData)) 
		{
			for (int i = 0; i < GameController.getInstance().currentProfile.products.Count; ++i) 
			{
				if (GameController.getInstance().currentProfile.products[i].product == product) 
				{
					GameController.getInstance().currentProfile.products[i].amount += requeredConcreteAmount;
					return;
				}
			}
			ProductData concreteData = new ProductData();
			concreteData.amount = requeredConcreteAmount;
			concreteData.location = ProductData.ProductLocation.STORE;
			concreteData.product = product;
			GameController.getInstance().currentProfile.products.Add(concreteData);
		}
	}

	public override void QuestEnd()
	{
		float minRequiredPercent = this.monotask.minRequiredPercent;
		for (int i = 0; i < GameController.getInstance().currentProfile.products.Count; ++i) 
		{
			if (GameController.getInstance().currentProfile.products[i].product == product) 
			{
				// Takes back the unpoured share: with percentage 0.5, a minimum of 1 and 6
				// required, floor(0.5 * 6) = 3 is removed; reaching the minimum removes nothing.
				GameController.getInstance().currentProfile.products[i].amount -= Mathf.FloorToInt((1.0f - Mathf.Clamp01(this.percentage / minRequiredPercent)) * this.requeredConcreteAmount);
				return;
			}
		}
		// Reached only when the profile holds no entry for the product, because the loop returns
		// once it finds one.
		LockGround();
	}

	private void Awake()
	{
		this.defaultLayer = base.gameObject.layer;
		if (finalMesh != null) 
		{
			finalMesh.SetActive(false);
		}
	}

	/// <summary>
	/// Returns the concrete used, or -1 when the ground is locked or the drop hits no usable peak;
	/// radious is updated with the spread radius for the next call.
	/// </summary>
	public override float Revers(Vector3 point, Vector3 sourcePosition, float vehilceDropSpeed, ref float radious, Collider hitCollider, float vehilcQuantity = -1f)
	{
		if (!IsUnlocked(ushort.MaxValue) || tmpemporaryLock) 
		{
			return -1f;
		}
		if (this.indexDic == null)
		{
			this.indexDic = new Dictionary<ushort, float>(base.verts.Length);
		}
		else
		{
			this.indexDic.Clear();
		}
		if (this.usedIndexes == null)
		{
			this.usedIndexes = new HashSet<ushort>();
		}
		// A quantity of -1 means there is no limit on what this call can use.
		if (vehilcQuantity == -1f)
		{
			vehilcQuantity = float.MaxValue;
		}
		this.usedIndexes.Clear();
		if (this.vertsToRise == null)
		{
			this.vertsToRise = new Queue<ushort>(base.verts.Length);
		}
		float peakAmount = vehilceDropSpeed;
		float usedAmount = 0f;
		int peakIndex = -1;
		Vector3 localPoint = base.transform.InverseTransformPoint(point);
		Vector2 localPoint2D = new Vector2(localPoint.x, localPoint.y);
		// Starts at -1, so one vertex inside the radius leaves it at 0 and the call returns -1;
		// two or more vertices are needed.
		int vertsInRadius = -1;
		float storedDistance = 0f;
		float closestDistance = float.MaxValue;
		float distance;
		for (ushort vert = 0; vert < base.verts.Length; vert += 1)
		{
			distance = Vector2.Distance(VectorUtils.xy(base.verts[vert]), VectorUtils.xy(localPoint)) * radiousFactor;
			if (distance <= radious)
			{
				vertsInRadius++;
				if (!this.indexDic.TryGetValue(vert, out storedDistance))
				{
					this.indexDic.Add(vert, distance);
				}
				if (distance < closestDistance)
				{
					closestDistance = distance;
					peakIndex = vert;
				}
			}
		}
		if (vertsInRadius == 0 || peakIndex == -1)
		{
			return -1f;
		}
		float riseStep = Mathf.Abs(this.stepDepthSize * vehilceDropSpeed);
		usedAmount = riseStep * CementParentGround.literToMeterConverter / this.vertDensityPerSqMeter;
		usedAmount = (peakAmount = Mathf.Abs(usedAmount));
		// Raises the peak by riseStep, clamped to maxHeapHeight; when it is clamped, peakAmount
		// becomes the remaining headroom.
		if (base.verts[peakIndex].z <= this.maxHeapHeight)
		{
			if (base.verts[peakIndex].z + riseStep > this.maxHeapHeight)
			{
				peakAmount = this.maxHeapHeight - base.verts[peakIndex].z;
				base.verts[peakIndex].z = this.maxHeapHeight;
			}
			else
			{
				base.verts[peakIndex].z = base.verts[peakIndex].z + riseStep;
				usedAmount += peakAmount;
			}
		}
		// The spread radius grows with the peak's height above the base: 0.1 above, a z scale of 1
		// and a speed of 20 give 2, clamped to between 1 and maxHeapOuterRadious.
		radious = Mathf.Clamp((base.verts[peakIndex].z - this.defaultVertHeight) * base.transform.lossyScale.z * this.radiousIncreeseSpeed, 1f, this.maxHeapOuterRadious);
		foreach (ushort item in this.vertsLinks[peakIndex])
		{
			this.vertsToRise.Enqueue(item);
		}
		bool raised = false;
		ushort nextVert;
		float maxFalloff = 0f;
		float maxHeight = 0f;
		float maxDistance = 0f;
		while (this.vertsToRise.Count > 0)
		{
			nextVert = this.vertsToRise.Dequeue();
			if (this.indexDic.ContainsKey(nextVert))
			{
				distance = this.indexDic[nextVert];
			}
			else
			{
				distance = Vector2.Distance(VectorUtils.xy(base.verts[nextVert]), localPoint2D);
			}
			// Cached distances already include radiousFactor, fresh ones do not; both are then
			// scaled by the x scale.
			distance *= base.transform.localScale.x;
			if (distance <= this.maxHeapOuterRadious)
			{
				if (distance > maxDistance)
				{
					maxDistance = distance;
				}
				this.usedIndexes.Add(nextVert);
				// Fraction of the step this vertex gets: radius 2 and distance 0.5 give 0.75, and
				// a vertex beyond the radius gets a negative value and is not raised.
				float falloff =  (radious - distance) / radious;
				float newHeight = base.verts[nextVert].z + falloff * riseStep;
				if (newHeight > maxHeight)
				{
					maxHeight = newHeight;
				}
				if (falloff > maxFalloff)
				{
					maxFalloff = falloff;
				}
				// A vertex rises only while its height above the base stays below the peak's
				// height times falloff, which keeps the heap shaped like a cone.
				if (newHeight > base.verts[nextVert].z && newHeight - defaultVertHeight < (base.verts[peakIndex].z - defaultVertHeight) * falloff)
				{
					falloff = newHeight - base.verts[nextVert].z;
					base.verts[nextVert].z = newHeight;
					usedAmount += this.cementAmountPerVert * falloff;
					raised = true;
					// The spread only continues past vertices that rose more than 0.003 above the
					// base.
					if (base.verts[nextVert].z - defaultVertHeight > 0.003f)
					{
						foreach (ushort item2 in this.vertsLinks[nextVert])
						{
							if (!this.usedIndexes.Contains(item2))
							{
								this.vertsToRise.Enqueue(item2);
							}
						}
					}
				}
				if (usedAmount >= vehilcQuantity)
				{
					break;
				}
			}
		}
		if (raised)
		{
			this.receivedCargo += vehilceDropSpeed;
		}
		else if (this.maxHeapOuterRadious <= radious)
		{
			base.verts[peakIndex].z = base.verts[peakIndex].z - riseStep;
		}

		percentage = GetPercentage(true);

		this.mesh.vertices = base.verts;
		this.mesh.RecalculateNormals();
		this.filter.mesh = this.mesh;
		this.lastClosestPoint = peakIndex;
		this.usedIndexes.Clear();
		return usedAmount;
	}

	/// <summary>
	/// Averages each counted vertex's rise as a fraction of defaultDistToRaise, clamped to 0..1 per
	/// vertex and overall; it returns 0 until Start has set that distance.
	/// </summary>
	public float GetPercentage(bool raport = true)
	{
		float fillSum = 0f;
		if (this.defaultDistToRaise == 0f)
		{
			return 0f;
		}
		if (this.availableVerts.Count == base.verts.Length)
		{
			for (int i = 0; i < base.verts.Length; i++)
			{
				fillSum += Mathf.Clamp01((base.verts[i].z - this.defaultVertHeight) / this.defaultDistToRaise);
			}
		}
		else
		{
			foreach (ushort current in this.availableVerts)
			{
				fillSum += Mathf.Clamp01((base.verts[current].z - this.defaultVertHeight) / this.defaultDistToRaise);
			}
		}
		if (this.build != null && raport)
		{
			this.JobProgress(Mathf.Clamp01(fillSum / this.availableVerts.Count));
		}
		return Mathf.Clamp01(fillSum / this.availableVerts.Count);
	}

	public override void Finish(bool skippded = false)
	{
		base.Finish(skippded);
		LockGround();
		base.StartCoroutine("FinishAnimation");
	}

	public override void Preview()
	{
		base.Preview();
		this.isReady = true;
		LockGround();
		base.GetComponent<Renderer>().enabled = true;
		if (!base.isActiveAndEnabled)
		{
			base.gameObject.SetActive(true);
		}
		base.StartCoroutine("FinishAnimation");
	}

	public override void ResetTask(Building build = null)
	{
		base.ResetTask(null);
		// Clears the guard so FinishAnimation can run again after a reset.
		this.isFinishRunning = false;
		if (finalMesh != null) 
		{
			finalMesh.SetActive(false);
		}
	}

	/// <summary>
	/// Runs at most once until ResetTask: it hides the poured mesh and the frame and shows
	/// finalMesh.
	/// </summary>
	private IEnumerator FinishAnimation()
	{
		if (this.isFinishRunning)
		{
			yield break;
		}
		this.isFinishRunning = true;
		base.GetComponent<MeshRenderer>().enabled = false;
		this.meshCollider.enabled = false;

		frame.SetActive(false);
		if (finalMesh != null)
		{
			finalMesh.SetActive(true);
		}
		yield return new WaitForEndOfFrame();
		yield break;
	}

	public override void PrepareToPreview()
	{
		base.PrepareToPreview();
		if (this.meshCollider != null)
		{
			this.meshCollider.enabled = false;
		}
		this.linkVerts = false;
	}

	public override void LoadVariables(PlotData pd)
	{
		// Loads the saved vertex heights with maxHeapHeight as the load cap, then recomputes
		// percentage without reporting it.
		float[] concreteVerts = pd.concreteVerts;
		base.LoadVariables(pd);
		this.maxLoadHeight = this.maxHeapHeight;
		base.LoadVariables(concreteVerts);
		if (this.availableVerts != null)
		{
			this.percentage = this.GetPercentage(false);
		}
		// Stops the wait for vehicles, since a loaded ground turns its frame and collider on at
		// once.
		base.StopCoroutine("EnableColliders");
		this.frame.SetActive(true);
		base.GetComponent<Renderer>().enabled = true;
		if (this.meshCollider == null)
		{
			this.Setup();
			if (base.verts.Length > 0)
			{
				this.defaultVertHeight = base.verts[0].z;
			}
		}
		this.meshCollider.enabled = true;
		if (this._rigidbody != null)
		{
			this._rigidbody.WakeUp();
		}
		this.loaded = true;
		this.JobProgress(this.percentage);
	}

	/// <summary>
	/// Does nothing once data has been loaded. Otherwise it shows the ground, and if vehicles are
	/// counted at the start it turns off the frame's solid colliders, checks once per second until
	/// the count reaches zero, and then turns them back on.
	/// </summary>
	private IEnumerator EnableColliders()
	{
		if (!loaded) 
		{
			Collider[] temporaryColliders = null;
			base.GetComponent<Renderer>().enabled = true;
			if (this.meshCollider == null)
			{
				this.Setup();
				if (base.verts.Length > 0)
				{
					this.defaultVertHeight = base.verts[0].z;
				}
			}
			this.meshCollider.enabled = true;
			if (this._rigidbody != null)
			{
				this._rigidbody.WakeUp();
			}
			if (this.frame != null)
			{
				this.frame.SetActive(true);
			}

			if (this.vc != null)
			{
				if (this.vc.count > 0)
				{
					temporaryColliders = this.frame.GetComponentsInChildren<Collider>();
					for (int i = 0; i < temporaryColliders.Length; i++)
					{
						if (!temporaryColliders[i].isTrigger)
						{
							temporaryColliders[i].enabled = false;
						}
					}
				}
				while (this.vc.count > 0)
				{
					yield return new WaitForSeconds(1f);
				}
			}
			if (temporaryColliders != null && temporaryColliders.Length > 0) 
			{
				for (int i = 0; i < temporaryColliders.Length; i++)
				{
					if (!temporaryColliders[i].isTrigger)
					{
						temporaryColliders[i].enabled = true;
					}
				}
			}
		}
		yield break;
	}
}
