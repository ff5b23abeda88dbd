// Game component: drops bulk dirt from a truck bed or tool onto the ground or into a container below it.
using UnityEngine;

/// <summary>
/// DoADrop casts a ray down and puts quantityPerDrop of product on whatever is below: a resource
/// container (IResourceContainer.ReceiveLoad) or a building ground (BuildingGround.Revers). The return value
/// follows BuildingGround.Revers: the radius for the next drop (&gt; 0) when the whole quantity was placed,
/// minus the amount placed (&lt; 0) when only part of it was, and 0 when nothing was placed (the
/// dump truck stops unloading then). A dropper on a rolling tool (RollingTool, Roller) instead
/// returns the amount dropped, as those tools subtract it from their load.
/// </summary>
public class DirtDropper : MonoBehaviour
{
	public float quantityPerDrop = 1f;
	/// <summary>
	/// Drop rate factor set by the dump truck (tip progress 0..1); also scales the particles.
	/// </summary>
	public float frequency = 1f;
	public bool isDropping = false;
	public Product product;
	/// <summary>
	/// Construction id the load came from, -1 for none.
	/// </summary>
	public int building = -1;

	public float maxDropDistance = 50f;
	public LayerMask targetLayer = -1;
	public ParticleSystem dropParticles;

	private float dropRadious = 3f;
	private Vehicle ownVehicle;
	private bool ownLookedUp = false;
	private bool returnsAmount = false;

	private void LookUpOwner()
	{
		if (ownLookedUp)
		{
			return;
		}
		ownLookedUp = true;
		ownVehicle = GetComponentInParent<Vehicle>();
		returnsAmount = GetComponentInParent<RollingTool>() != null || GetComponentInParent<Roller>() != null;
	}

	public float DoADrop()
	{
		LookUpOwner();
		if (!isDropping || quantityPerDrop <= 0f)
		{
			return 0f;
		}

		RaycastHit[] hits = Physics.RaycastAll(transform.position, Vector3.down, maxDropDistance, targetLayer, QueryTriggerInteraction.Ignore);
		// The nearest hit that is not part of the dropping vehicle itself takes the load.
		RaycastHit hit = new RaycastHit();
		bool found = false;
		for (int i = 0; i < hits.Length; i++)
		{
			if (hits[i].collider == null)
			{
				continue;
			}
			if (ownVehicle != null && hits[i].collider.GetComponentInParent<Vehicle>() == ownVehicle)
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
			return 0f;
		}

		float result = 0f;
		IResourceContainer container = hit.collider.GetComponentInParent<IResourceContainer>();
		if (container != null)
		{
			float accepted = product != null ? container.ReceiveLoad(quantityPerDrop, product, building) : container.ReceiveLoad(quantityPerDrop);
			if (accepted <= 0f)
			{
				result = 0f;
			}
			else if (accepted >= quantityPerDrop - 0.0001f)
			{
				result = dropRadious;
			}
			else
			{
				result = -accepted;
			}
		}
		else
		{
			BuildingGround ground = hit.collider.GetComponentInParent<BuildingGround>();
			if (ground != null)
			{
				result = ground.Revers(hit.point, transform.position, 1f, quantityPerDrop, transform.position.y - 1f, dropRadious);
				if (result > 0f)
				{
					dropRadious = result;
				}
			}
		}

		if (dropParticles != null)
		{
			if (result != 0f && !dropParticles.isPlaying)
			{
				dropParticles.Play();
			}
			else if (result == 0f && dropParticles.isPlaying)
			{
				dropParticles.Stop();
			}
		}

		if (returnsAmount)
		{
			if (result > 0f)
			{
				return quantityPerDrop;
			}
			return -result;
		}
		return result;
	}
}
