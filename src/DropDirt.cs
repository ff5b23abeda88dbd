/*
 * Connects a digging or dropping tool to the ground and to the DirtDropper and CementDropper on
 * the same object. Collisions with ground dig at the contact point, and Dig and Dig2 dig at the
 * point hit by a ray cast straight down. Each ground hit records the construction ID on the dirt
 * dropper. Drop and DropConcrete pass requests on to the two droppers.
 */
using UnityEngine;

public class DropDirt : MonoBehaviour
{

    private DirtDropper dd;
    private CementDropper cd;
    /// <summary>
    /// Radius used by Dig and Dig2. Drop replaces it with every positive drop result.
    /// </summary>
    public float rad = 3;
    public float pRad = 3;
    public float quantity = 100;
    public float cementQuantity = 100;
    /// <summary>
    /// Fixed at 100 in the shown code. It is the quantity passed to each Dig and to each dirt drop.
    /// </summary>
    private float tmpQuantity = 100;
    public float q = 5000;
    public bool isEnabled = true;

    /// <summary>
    /// Receives the radius returned by the previous Ground.Dig call and passes it into the next
    /// stay collision.
    /// </summary>
    private float frad = 1;
	void Start ()
	{

	    dd = GetComponent<DirtDropper>();
	    cd = GetComponent<CementDropper>();
    }

    private float lastRadious;
    /// <summary>
    /// Only objects tagged BuildingGround are dug. The first contact point is used, with the depth
    /// limit set one unit below this object.
    /// </summary>
    void OnCollisionStay(Collision col)
    {
        if (!col.gameObject.CompareTag("BuildingGround"))
            return;
        var ground = col.gameObject.GetComponent<Ground>();
        if (ground != null)
        {
            if (ground.build != null)
            {
                dd.building = ground.build.constructionID;
            }
            frad = ground.Dig(col.contacts[0].point, transform.position, 0, tmpQuantity, transform.position.y-1, frad);
        }
    }

    /// <summary>
    /// Unlike the stay handler, this one does not check the tag, and it starts each contact with a
    /// radius of 0.6.
    /// </summary>
    void OnCollisionEnter(Collision col)
    {
        var ground = col.gameObject.GetComponent<Ground>();
        if (ground != null)
        {
            if (ground.build != null)
            {
                dd.building = ground.build.constructionID;
            }
            frad = ground.Dig(col.contacts[0].point, transform.position, 0, tmpQuantity, transform.position.y - 1, 0.6f);
        }
    }

    public void Dig()
    {
        RaycastHit hit;
        hit = new RaycastHit();
        // The ray has no length limit. If nothing is hit, no dig happens.
        if (!Physics.Raycast(new Ray(transform.position, Vector3.up* (-1)), out hit))
            return;
        var ground = hit.collider.GetComponent<Ground>();
        if (ground != null)
        {
            if (ground.build != null)
            {
                dd.building = ground.build.constructionID;
            }
            // Passes 1 where the collision handlers pass 0, and uses a fixed depth of -8 with the
            // current rad.
            ground.Dig(hit.point, transform.position, 1, tmpQuantity, -8, rad);
        }
    }

    public void Dig2()
    {
        RaycastHit hit;
        hit = new RaycastHit();
        if (!Physics.Raycast(new Ray(transform.position, Vector3.up* (-1)), out hit))
            return;
        // Looks for BuildingGround on the hit collider or any of its parents.
        var ground = hit.collider.GetComponentInParent<BuildingGround>();
        if (ground != null)
        {
            ground.Dig2(transform, rad);
        }
    }



    public float Drop()
    {
        dd.isDropping = true;
        dd.quantityPerDrop = tmpQuantity;
        float res = dd.DoADrop();
        // Only a positive result replaces rad, so a failed drop leaves the last radius in place
        // for later digs.
        if(res> 0)
            rad = res;
        return res;
    }

    public void DropConcrete()
    {
        // cementQuantity is a rate per second, scaled by the frame time.
        cd.DoADrop(cementQuantity * Time.deltaTime);
    } 


}
