// Game component: a concrete pour point (plant) where a concrete mixer parks and is filled.
using UnityEngine;

/// <summary>
/// A concrete filling spot. A concrete mixer entering its trigger connects the spot to the mixer
/// UI (UICementDistributor.ConnectDeler / TurnOnOff); the UI toggle then calls AddCement and
/// StopAddingCement. While adding, the mixer receives fillRate units of product per second until
/// it takes no more; then the UI toggle is switched off (StopConcrete). Each stop charges what was
/// poured; the plant's notices tell of the arrival, start, stop, full mixer, purchase and exit.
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

	/// <summary>
	/// Poured since AddCement; charged (coinPrice a unit) when the pour stops.
	/// </summary>
	public float poured = 0f;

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
		MGNotifications2.GetInstance().SendNotification(MGNotifications2.NotificationTypes.CEMENT_MIXER_IN_SHOP_ACTIVE);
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
		MGNotifications2.GetInstance().SendNotification(MGNotifications2.NotificationTypes.CEMENT_MIXER_EXIT_SHOP_ACTIVE);
	}

	public void AddCement()
	{
		if (connectedMixer == null)
		{
			return;
		}
		isAdding = true;
		MGNotifications2.GetInstance().SendNotification(MGNotifications2.NotificationTypes.CEMENT_MIXER_IN_SHOP_START);
		if (pourParticles != null && !pourParticles.isPlaying)
		{
			pourParticles.Play();
		}
	}

	public void StopAddingCement()
	{
		if (isAdding)
			MGNotifications2.GetInstance().SendNotification(MGNotifications2.NotificationTypes.CEMENT_MIXER_IN_SHOP_STOP);
		if (poured > 0f)
		{
			// The poured concrete is bought: its coinPrice a unit, rounded to whole coins.
			int price = Mathf.RoundToInt(poured * (product != null ? product : connectedMixer.availableProducts[0]).coinPrice);
			MGPaymentSystem.GetInstance().AddCoins(-price, ref GameController.getInstance().currentProfile.profileData.coins);
			MGNotifications2.GetInstance().SendNotification(MGNotifications2.NotificationTypes.CEMENT_MIXER_IN_SHOP_BUY_CONCRETE, new object[] { Mathf.RoundToInt(poured), price });
			poured = 0f;
		}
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
		poured += accepted;
		// A full mixer (or one that cannot take this product) ends the pour and resets the toggle.
		if (accepted <= 0f)
		{
			StopAddingCement();
			MGNotifications2.GetInstance().SendNotification(MGNotifications2.NotificationTypes.CEMENT_MIXER_IN_SHOP_FULL);
			if (Distributor != null)
			{
				Distributor.StopConcrete();
			}
		}
	}
}
