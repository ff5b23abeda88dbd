/*
 * Couples a trailer to a semi tractor and manages the link while it lasts. When a collider tagged
 * "TrailerConector" enters this trigger, OnTriggerEnter attaches the trailer's ConfigurableJoint
 * to the tractor's root Rigidbody, marks both sides connected, widens the camera orbit and sets
 * the steering UI toggles. While connected, Update polls the tractor's one-shot disconectingTriger
 * and rampTriger flags, and it disconnects on its own when tractor and trailer turn too far apart.
 * Disconecting undoes each connection step. RampUpDown drives the lowbed ramp in two phases;
 * rampDown flips half a second after each move starts.
 */
using UnityEngine;
using UnityEngine.UI;

public class TrailerConector : MonoBehaviour 
{
    /// <summary>
    /// Added to the camera orbit distance on connect. For example, a distance of 8 becomes 18, and
    /// disconnecting restores the 8 saved in originCamDist.
    /// </summary>
    public float camAddedDistance = 10f;

    /// <summary>
    /// Chooses the joint anchor height on connect, and stops Update from handling ramp requests for
    /// this trailer.
    /// </summary>
    public bool flatbed;
    /// <summary>
    /// Ramp requests are accepted only when this flag agrees with the ramp animator's "Prepare"
    /// bool. During the 0.5 s before SetRampDownTo runs, Prepare is true and rampDown is false, so
    /// both branches of RampUpDown are skipped.
    /// </summary>
    public bool rampDown;

    public bool pseudoRampDown;

    public bool conected = false;

    public Rigidbody rbOfLowbed;
    public Rigidbody rbOfTractor;

    public ConfigurableJoint jointOfTrailer;
    public Animator trialerFootAnimator;
    public Animator trialerRampAnimator;

    public SemiTractor tractorScript;
    public FlatbedTrailer2 flatbedTrailerScript;

    public Trailer trailer;

    public TrailerCheckBoxes checkBoxScript;
    public Transform semiTractorTransform;
    public bool open;

    public LowbedExcavatorTrigger exTrigg;

    public Trailer TrailerScript;

    public EVP.VehicleCameraController camCtrl;
    private float originCamDist;

    public Rigidbody baseConnector;
    public SemiTractor vehicle;

    public CargoContainer cargoContainer;

    void Start()
    {
        // The camera controller is found scene-wide. It must exist before a connection, because
        // OnTriggerEnter reads its orbit distance without a null check.
        conected = false;
        camCtrl = FindObjectOfType<EVP.VehicleCameraController>();
        trailer = GetComponentInParent<Trailer>();
    }

    void Update()
    {
        if (conected)
        {
            // In the same frame, a disconnect request wins over a ramp request.
            if (tractorScript.disconectingTriger)
            {
                Disconecting();
            }
            else if (tractorScript.rampTriger && !flatbed)
            {
                RampUpDown();
                // Clears the one-shot request so the ramp moves once per press.
                tractorScript.rampTriger = false;
            }

            if (semiTractorTransform != null)
            {
                // Quaternion.Angle returns 0 to 180 degrees between the tractor root and the
                // trailer root. For example, a 120 degree jackknife exceeds 110, which disconnects
                // the trailer and switches the UI disconnect toggle off.
                float angle = Quaternion.Angle(semiTractorTransform.rotation, transform.root.transform.rotation);

                if (Mathf.Abs(angle) > 110.0f)
                {
                    Disconecting();
                    GameObject.Find("Canvas/SteeringCotainer/SemiTractor/DisconectButton").GetComponent<Toggle>().isOn = false;
                }
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        // Ignored while already connected, so a second coupler entering the trigger cannot steal
        // the joint.
        if (other.CompareTag("TrailerConector") && conected == false)
        {
            rbOfTractor = other.transform.root.GetComponent<Rigidbody>();
            tractorScript = other.transform.GetComponentInParent<SemiTractor>();
            // Both the root Rigidbody and a SemiTractor in the coupler's parents are required.
            // Otherwise no state changes.
            if (rbOfTractor != null && tractorScript != null)
            {
                jointOfTrailer.connectedBody = rbOfTractor;

                // Anchor auto configuration is turned off only when the GUI is loaded. Otherwise
                // it stays as it was set on the joint.
                if(GameController.getInstance().isGUILoaded)
                    jointOfTrailer.autoConfigureConnectedAnchor = false;

                if (flatbed)
                {
                    // The flatbed anchor is 1.7 high and the lowbed anchor is 1.8. The ramp toggle
                    // is forced off for a flatbed. For a lowbed it is turned on only when the ramp
                    // is up.
                    jointOfTrailer.connectedAnchor = new Vector3(0f, 1.7f, -2.9f);
                    if (GameObject.Find("Canvas/SteeringCotainer/SemiTractor/RampButton") != null)
                        GameObject.Find("Canvas/SteeringCotainer/SemiTractor/RampButton").GetComponent<Toggle>().isOn = false;
                }
                else
                {
                    jointOfTrailer.connectedAnchor = new Vector3(0f, 1.8f, -2.9f);

                    if (rampDown == false)
                    {
                        if (GameObject.Find("Canvas/SteeringCotainer/SemiTractor/RampButton") != null)
                            GameObject.Find("Canvas/SteeringCotainer/SemiTractor/RampButton").GetComponent<Toggle>().isOn = true;
                    }
                }
                tractorScript.conected = true;
                
                // Must be read before the distance is increased, so Disconecting can restore the
                // pre-connect value.
                originCamDist = camCtrl.orbitSettings.distance;
                
                camCtrl.orbitSettings.distance+=camAddedDistance;
                
                trialerFootAnimator.SetBool("Prepare", true);

                if(trailer)
                    trailer.ConnectionChange(true);

                // The tractor's SemiTractor gets a reference back to this connector.
                semiTractorTransform = other.transform.root.transform;
                vehicle = semiTractorTransform.GetComponent<SemiTractor>();
                vehicle.conector = this;
                conected = true;
                
                if(cargoContainer!=null)
                    cargoContainer.vehicle = tractorScript;

                MGNotifications2.GetInstance().SendNotification(MGNotifications2.NotificationTypes.TRAILER_CONNECTED, null, null);

                if (GameObject.Find("Canvas/SteeringCotainer/SemiTractor/RampButton") != null)
                {
                    GameObject.Find("Canvas/SteeringCotainer/SemiTractor/DisconectButton").GetComponent<Toggle>().isOn = true;
                }
            }
        }
    }

    void OnTriggerStay(Collider other)
    {
    }
    
    public void Disconecting()
    {
        // Returns without effect unless connected, so calls from both the angle check and the
        // tractor's flag run the teardown once.
        if (conected == true)
        {
            if (tractorScript != null)
            { 
                // Resetting disconectingTriger keeps Update from requesting another disconnect.
                // After tractorScript is cleared here, Update is not reached again, because
                // conected is set false below.
                tractorScript.typeOfTrailer = string.Empty;
                tractorScript.disconectingTriger = false;
                tractorScript = null;
            }

            if (jointOfTrailer != null)
            {
                // Auto configuration is restored here. The next OnTriggerEnter turns it off again
                // if the GUI is loaded.
                jointOfTrailer.autoConfigureConnectedAnchor = true;
                jointOfTrailer.connectedBody = null;
            }

            if (trialerFootAnimator != null)
            {
                trialerFootAnimator.SetBool("Prepare", false);
                          
            }

            if(trailer)
                trailer.ConnectionChange(false);
            
            semiTractorTransform = null;

            if (rbOfTractor != null)
            {
                rbOfTractor = null;
            }

            conected = false;

            if(cargoContainer!=null)
                cargoContainer.vehicle = null;
            
            if(camCtrl!=null)
                camCtrl.orbitSettings.distance = originCamDist;

            GameObject rampButton = GameObject.Find("Canvas/SteeringCotainer/SemiTractor/RampButton");
            if (rampButton != null)
                rampButton.GetComponent<Toggle>().isOn = false;

            // When a baseConnector is assigned, the joint is reattached to it. Otherwise the joint
            // is left without a connected body.
            if(baseConnector!=null)
                if (jointOfTrailer != null)
                    jointOfTrailer.connectedBody = baseConnector;
        }
    }

    public void RampUpDown()
    {
        if (tractorScript == null)
            return;
        tractorScript.rampTriger = false;
        if (trialerRampAnimator != null)
        {
            // This is the lowering phase. It starts the animation, unblocks blocked cargo and
            // raises the trailer, and it makes the lowbed body kinematic.
            if (trialerRampAnimator.GetBool("Prepare") == false && rampDown == false)
            {
                trialerRampAnimator.SetBool("Prepare", true);

                if (checkBoxScript != null)
                    if (checkBoxScript.isBlocked == true)
                    {
                        checkBoxScript.UnBlockCargo();
                        if (TrailerScript == null)
                            TrailerScript = GetComponentInParent<Trailer>();
                        if (TrailerScript != null)
                            TrailerScript.Raise(true);
                    }

                // Lazily found as the first Rigidbody in the trailer's hierarchy. That search
                // includes the trailer's own object.
                if (rbOfLowbed == null)
                {
                    if (trailer == null)
                        trailer = GetComponentInParent<Trailer>();

                    if (trailer != null)
                        rbOfLowbed = trailer.GetComponentInChildren<Rigidbody>();

                }

                if(rbOfLowbed!=null)
                    rbOfLowbed.isKinematic = true;

                // Invoke is called by method name. If SetRampDownTo is renamed, the flag stops
                // flipping and the ramp locks up.
                Invoke("SetRampDownTo", 0.5f);
            }
            else if (trialerRampAnimator.GetBool("Prepare") == true && rampDown == true)
            {
                // This is the raising phase. It plays the "Prepare 1" state right away, lowers the
                // trailer via Raise(false) only if TrailerScript was found while lowering,
                // restores physics and shrinks the excavator trigger.
                trialerRampAnimator.Play("Prepare 1");
                trialerRampAnimator.SetBool("Prepare", false);
                
                if (TrailerScript != null)
                    TrailerScript.Raise(false);

                if (rbOfLowbed == null)
                {
                    if (trailer == null)
                        trailer = GetComponentInParent<Trailer>();

                    if (trailer != null)
                        rbOfLowbed = trailer.GetComponentInChildren<Rigidbody>();

                }

                if(rbOfLowbed!=null)
                    rbOfLowbed.isKinematic = false;

                if (exTrigg != null)
                    exTrigg.SizeColliderDown();

                Invoke("SetRampDownTo", 0.5f);
            }
        }
    }

    public void CargoConect()
    {
        // A closed container drops all its joints, and an open one reconnects them.
        if (cargoContainer != null)
        {
            if (!cargoContainer.isOpen)
            {
                cargoContainer.DisconectAllJoints();
            }
            else
            {
                cargoContainer.ConnectJoints();
            }
        }
    }

    /// <summary>
    /// Flips the flag. It is called only through Invoke, 0.5 s after each ramp phase starts.
    /// </summary>
    public void SetRampDownTo()
    {
        if (rampDown == true)
            rampDown = false;
        else
            rampDown = true;
    }

    public void CreateJoint()
    {

    }

    public void DestroyJoint()
    {

    }
}
