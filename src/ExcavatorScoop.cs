// Game component: the excavator bucket; holds the dug load and empties it into a truck or container or onto the ground.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The bucket on the excavator arm. ExcavatorShovelDig adds dug dirt to curQuantity (up to
/// capacity) and records the construction id and product. When the bucket opens past dumpAngle
/// (lastAngle above it; digging is below digAngle) outside the ground, the load pours out: into an
/// IResourceContainer below (truck, container, dirt factory), back into a ground below, or,
/// with nothing below, onto the terrain. Once a load from a construction is emptied, that
/// construction's Building.ScoopEmpty is called, which lets the dig task advance.
/// lastAngle is the angle in degrees between the bucket opening (openingAxis, local) and world
/// down: 0 opening straight down, 180 opening straight up.
/// </summary>
public class ExcavatorScoop : MonoBehaviour
{
	[Header("Load")]
	public float curQuantity = 0f;
	/// <summary>
	/// The most the bucket holds.
	/// </summary>
	public float capacity = 10f;
	public int building = -1;
	public Product currentProduct;

	[Header("State")]
	public bool connected = true;
	public bool paused = true;
	public float lastAngle = 180f;

	[Header("Emptying")]
	public Vector3 openingAxis = Vector3.up;
	public float dumpAngle = 60f;
	/// <summary>
	/// Share of capacity poured per second.
	/// </summary>
	public float emptyingSpeed = 1f;
	public Transform dropPoint;
	public float maxDropDistance = 30f;

	[Header("Layers")]
	/// <summary>
	/// The layer the bucket is moved to while it sinks into digging ground; ignoreGroundLayer is the
	/// same layer as a number.
	/// </summary>
	public string ignoreGroundLayerName = "IgnoreGround";
	public int ignoreGroundLayer = -1;
	public MeshCollider meshCol;

	/// <summary>
	/// Collisions reported since the excavator's last Update, which clears them.
	/// </summary>
	public List<Collision> collisions = new List<Collision>();

	private int normalLayer;
	private int meshColLayer;
	private Dictionary<GameObject, int> childLayers = new Dictionary<GameObject, int>();
	private float dropRadious = 5f;
	private Excavator excavator;

	private void Awake()
	{
		ignoreGroundLayer = LayerMask.NameToLayer(ignoreGroundLayerName);
		normalLayer = gameObject.layer;
		if (meshCol == null)
		{
			meshCol = GetComponentInChildren<MeshCollider>();
		}
		if (meshCol != null)
		{
			meshColLayer = meshCol.gameObject.layer;
		}
		ExcavatorShovelEnter[] enters = GetComponentsInChildren<ExcavatorShovelEnter>(true);
		for (int i = 0; i < enters.Length; i++)
		{
			childLayers[enters[i].gameObject] = enters[i].gameObject.layer;
		}
		excavator = GetComponentInParent<Excavator>();
	}

	private void OnCollisionEnter(Collision col)
	{
		collisions.Add(col);
	}

	private void OnCollisionStay(Collision col)
	{
		if (!collisions.Contains(col))
		{
			collisions.Add(col);
		}
	}

	/// <summary>
	/// False when a current contact pushes against moving along localDir (bucket space).
	/// </summary>
	public bool canMoveInDirection(Vector3 localDir)
	{
		Vector3 dir = localDir.normalized;
		for (int i = 0; i < collisions.Count; i++)
		{
			if (collisions[i] == null || collisions[i].contacts == null)
			{
				continue;
			}
			for (int j = 0; j < collisions[i].contacts.Length; j++)
			{
				Vector3 n = transform.InverseTransformDirection(collisions[i].contacts[j].normal);
				if (Vector3.Dot(n, dir) < -0.5f)
				{
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Back from the ignore-ground layer to the bucket's normal layers (bucket and its collider).
	/// </summary>
	public void ChangeLayers()
	{
		gameObject.layer = normalLayer;
		if (meshCol != null)
		{
			meshCol.gameObject.layer = meshColLayer;
		}
	}

	/// <summary>
	/// Full reset when the machine is moved: every bucket part gets its normal layer back and the
	/// contacts are forgotten.
	/// </summary>
	public void ResetLayers()
	{
		ChangeLayers();
		foreach (KeyValuePair<GameObject, int> pair in childLayers)
		{
			if (pair.Key != null)
			{
				pair.Key.layer = pair.Value;
			}
		}
		collisions.Clear();
	}

	private void Update()
	{
		lastAngle = Vector3.Angle(transform.TransformDirection(openingAxis), Vector3.down);

		if (paused || curQuantity <= 0f || gameObject.layer == ignoreGroundLayer || lastAngle <= dumpAngle)
		{
			return;
		}

		float amount = Mathf.Min(curQuantity, capacity * emptyingSpeed * Time.deltaTime);
		if (amount <= 0f)
		{
			return;
		}
		curQuantity -= Pour(amount);

		if (curQuantity <= 0.0001f)
		{
			curQuantity = 0f;
			Emptied();
		}
	}

	/// <summary>
	/// Returns the amount that left the bucket.
	/// </summary>
	private float Pour(float amount)
	{
		Transform from = dropPoint != null ? dropPoint : transform;
		RaycastHit[] hits = Physics.RaycastAll(from.position, Vector3.down, maxDropDistance, -1, QueryTriggerInteraction.Ignore);
		RaycastHit hit = new RaycastHit();
		bool found = false;
		for (int i = 0; i < hits.Length; i++)
		{
			if (hits[i].collider == null || hits[i].collider.transform.IsChildOf(transform))
			{
				continue;
			}
			if (excavator != null && hits[i].collider.GetComponentInParent<Excavator>() == excavator)
			{
				continue;
			}
			if (!found || hits[i].distance < hit.distance)
			{
				hit = hits[i];
				found = true;
			}
		}

		if (!found)
		{
			// Nothing below that takes the load: it spills onto the terrain.
			return amount;
		}

		IResourceContainer container = hit.collider.GetComponentInParent<IResourceContainer>();
		if (container != null)
		{
			return currentProduct != null ? container.ReceiveLoad(amount, currentProduct, building) : container.ReceiveLoad(amount);
		}

		BuildingGround ground = hit.collider.GetComponentInParent<BuildingGround>();
		if (ground != null)
		{
			float r = ground.Revers(hit.point, from.position, 1f, amount, from.position.y - 1f, dropRadious);
			if (r > 0f)
			{
				dropRadious = r;
				return amount;
			}
			return -r;
		}

		return amount;
	}

	/// <summary>
	/// Tells the construction the load came from that the bucket has been emptied.
	/// </summary>
	private void Emptied()
	{
		if (building == -1)
		{
			return;
		}
		Building[] buildings = FindObjectsOfType<Building>();
		for (int i = 0; i < buildings.Length; i++)
		{
			if (buildings[i].constructionID == building && buildings[i].currentTask != null)
			{
				buildings[i].ScoopEmpty();
				break;
			}
		}
		building = -1;
	}
}
