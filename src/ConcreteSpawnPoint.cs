// Game component: a concrete pour point (plant) where a concrete mixer parks and is filled.
using UnityEngine;

/// <summary>
/// A concrete filling spot. A concrete mixer entering its trigger connects the spot to the mixer
/// UI (UICementDistributor.ConnectDeler / TurnOnOff); the UI toggle then calls AddCement and
/// StopAddingCement. While adding, the mixer receives fillRate units of product per second until
/// it takes no more; then the UI toggle is switched off (StopConcrete).
/// </summary>
public class ConcreteSpawnPoint : MonoBehaviour
{
	/// <summary>
	/// Concrete product poured into the mixer; null pours the mixer's first product.
	/// </summary>
	public Product product;

	/// <summary>
	/// Units per second.
	/// </summary>
	public float fillRate = 100f;

	public ParticleSystem pourParticles;

	/// <summary>
	/// The mixer standing at the spot, or null.
	/// </summary>
	public ConcreteMixer connectedMixer;

	public bool isAdding = false;

	private UICementDistributor distributor;

	private UICementDistributor Distributor
	{
		get
		{
			if (distributor == null)
			{
				distributor = FindObjectOfType<UICementDistributor>();
			}
			return distributor;
		}
	}

	private void OnTriggerEnter(Collider col)
	{
		ConcreteMixer mixer = col.GetComponentInParent<ConcreteMixer>();
		if (mixer == null || mixer == connectedMixer)
		{
			return;
		}
		connectedMixer = mixer;
		if (Distributor != null)
		{
			Distributor.ConnectDeler(true, this);
			Distributor.TurnOnOff(true);
		}
	}

	private void OnTriggerExit(Collider col)
	{
		ConcreteMixer mixer = col.GetComponentInParent<ConcreteMixer>();
		if (mixer == null || mixer != connectedMixer)
		{
			return;
		}
		StopAddingCement();
		connectedMixer = null;
		if (Distributor != null)
		{
			Distributor.StopConcrete();
			Distributor.ConnectDeler(false, this);
			Distributor.TurnOnOff(false);
		}
	}

	public void AddCement()
	{
		if (connectedMixer == null)
		{
			return;
		}
		isAdding = true;
		if (pourParticles != null && !pourParticles.isPlaying)
		{
			pourParticles.Play();
		}
	}

	public void StopAddingCement()
	{
		isAdding = false;
		if (pourParticles != null && pourParticles.isPlaying)
		{
			pourParticles.Stop();
		}
	}

	private void Update()
	{
		if (!isAdding)
		{
			return;
		}
		if (connectedMixer == null)
		{
			StopAddingCement();
			return;
		}
		float amount = fillRate * Time.deltaTime;
		float accepted = product != null ? connectedMixer.ReceiveLoad(amount, product) : connectedMixer.ReceiveLoad(amount);
		// A full mixer (or one that cannot take this product) ends the pour and resets the toggle.
		if (accepted <= 0f)
		{
			StopAddingCement();
			if (Distributor != null)
			{
				Distributor.StopConcrete();
			}
		}
	}
}
