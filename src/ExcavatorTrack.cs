/*
 * Animates tank-style tracks from a rigidbody's motion. Every framesPerRefresh frames it turns
 * local forward, sideways and turning velocity into a speed for each track. It then scrolls each
 * track renderer's texture vertically and passes both speeds to the animator.
 */
using UnityEngine;

public class ExcavatorTrack : MonoBehaviour {

    public MeshRenderer[]   leftTrack;
    public string           leftTrackAnimatorParameter;
    public MeshRenderer[]   rightTrack;
    public string           rightTrackAnimatorParameter;

    public Animator         a;
    public Rigidbody        r;

    public float            leftTrackSpeed;
    public float            rightTrackSpeed;

    public float            trackAngleFactor;
    public float            trackForwardFactor;
    public float            trackRightFactor;
    public float            trackTilingFactor = 0.0395f;

    public float            offsetResetFactor;

    public int              framesPerRefresh = 1;
	// Update is called once per frame
	public void Update ()
    {
        if (Time.frameCount % framesPerRefresh == 0)
        {
            // Velocities are taken in the body's local space, so forward is z and sideways is x
            // whatever the heading.
            var tempActualAngularVelocity = r.transform.InverseTransformDirection(r.angularVelocity).y;
            var tempActualVelocityZ = r.transform.InverseTransformDirection(r.velocity).z;
            var tempActualVelocityX = r.transform.InverseTransformDirection(r.velocity).x;
            // Turning adds to one track and subtracts from the other, and sideways motion does the
            // same. Straight driving gives both tracks trackForwardFactor·vz.
            leftTrackSpeed = trackAngleFactor * (-tempActualAngularVelocity) + trackForwardFactor * tempActualVelocityZ + trackRightFactor * tempActualVelocityX;
            rightTrackSpeed = trackAngleFactor * (tempActualAngularVelocity) + trackForwardFactor * tempActualVelocityZ + trackRightFactor * (-tempActualVelocityX);

            foreach (var item in leftTrack)
            {
                // Reading .material gives each renderer its own material instance, so the offsets
                // are per renderer.
                var temp = item.material.GetTextureOffset("_MainTex");
                // Wraps the scroll: with offsetResetFactor 1 and a y offset of 1.02, y becomes
                // 0.02. The same step sets x to 0.
                if (!(temp.y < offsetResetFactor))
                    item.material.mainTextureOffset -= new Vector2(temp.x, offsetResetFactor);
                // Scroll speed is trackTilingFactor units of texture per unit of track speed per
                // second.
                item.material.mainTextureOffset += leftTrackSpeed * trackTilingFactor * new Vector2(0, 1) * Time.deltaTime;
            }
            foreach (var item in rightTrack)
            {
                var temp = item.material.GetTextureOffset("_MainTex");
                if (!(temp.y < offsetResetFactor))
                    item.material.mainTextureOffset -= new Vector2(temp.x, offsetResetFactor);
                item.material.mainTextureOffset += rightTrackSpeed * trackTilingFactor * new Vector2(0, 1) * Time.deltaTime;
            }

            a.SetFloat(leftTrackAnimatorParameter, leftTrackSpeed);
            a.SetFloat(rightTrackAnimatorParameter, rightTrackSpeed);
        }
    }
}
