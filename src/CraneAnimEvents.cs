/*
 * Animation events call these to toggle the parent Crane's rigidbody kinematic flag and to attach
 * or detach its pull hook.
 */
using UnityEngine;

public class CraneAnimEvents : MonoBehaviour {
    Crane crane;
	
	void Start () { crane = GetComponentInParent<Crane>(); }

	public void setKinematicOn() { crane._rigidbody.isKinematic = true; }
	public void setKinematicOff() { crane._rigidbody.isKinematic = false; }
	public void AttachTheHook() { crane.pullObj.Pull(); }
    public void DetachTheHook() { crane.pullObj.Detach(); }
}
