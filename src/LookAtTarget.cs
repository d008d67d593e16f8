/*
 * Turns the object to face target. Start snaps straight to it, LateUpdate eases toward it with
 * Slerp after the frame's Update movement, and a red gizmo line shows the link while the object is
 * selected in the editor.
 */
using UnityEngine;

public class LookAtTarget : MonoBehaviour
{
	public Transform target;
	public float speed = 8f;
	
	private Transform mTrans;

    private void Start()
    {
        mTrans = transform;

        if (target != null)
        {
		    Vector3 dir = (target.position - mTrans.position);
		    float mag = dir.magnitude;
    				
		    if (mag > 0.001f)
		    {
			    Quaternion rot = Quaternion.LookRotation(dir);
			    mTrans.rotation = rot;
		    }
        }
	}
    
    private void LateUpdate()
    {
		if (target != null)
		{
			Vector3 dir = (target.position - mTrans.position);
			float mag = dir.magnitude;
					
			if (mag > 0.001f)
			{
				Quaternion rot = Quaternion.LookRotation(dir);
				// Each frame covers speed times deltaTime of the remaining turn, e.g. 8 × 0.016 s
				// turns 12.8% of the angle that is left.
				mTrans.rotation = Quaternion.Slerp(mTrans.rotation, rot, Mathf.Clamp01(speed * Time.deltaTime));
			}
		}
	}

    private void OnDrawGizmosSelected()
    {
        if (target != null)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawLine(this.transform.position, target.position);
        }
    }
}
