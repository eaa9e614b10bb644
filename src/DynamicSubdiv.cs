/*
 * Decides each frame whether its CubeGen patch should split or its parent should merge, based on
 * where the ship will be secondsAhead seconds from now.
 */
using UnityEngine;

public class DynamicSubdiv : MonoBehaviour
{
	public Camera cam;
	CubeGen gen;
	ShipControl ship;
	
	void Start()
	{
		cam = Camera.main;
		gen = GetComponent<CubeGen>();
		ship = cam.gameObject.GetComponent<SmoothCamFollow>().target.gameObject.GetComponent<ShipControl>();
	}
	
	void Update()
	{
		if(!gen.enabled)
		{
			return;
		}
		// Only ready, visible patches act. Ready means the mesh was applied, which is when CubeGen
		// adds the BoxCollider used below.
		if(!gen.Ready)
		{
			return;
		}
		if(!gen.renderer.enabled)
		{
			return;
		}
		var pos = ship.GetPositionIn(RenderSettings.Instance.secondsAhead);
		if (gameObject.collider.bounds.Contains(pos) || gameObject.collider.bounds.Contains(ship.transform.position)) {
			gen.SubDivide();
		}else
		{
			
			var distance = Vector3.Distance(gameObject.collider.ClosestPointOnBounds(pos), pos);
			int mod = 1;
			// The patch splits when the predicted point is within half its bounds' extents
			// magnitude. For example, extents magnitude 100 splits within 50, while a parent with
			// 200 merges beyond 300.
			if(distance < (gameObject.collider.bounds.extents.magnitude / 2f ) * mod)
			{
				gen.SubDivide();
			}
			if(gen.SubDivs > 1)
			{
				if(distance > (((gen.transform.parent.collider.bounds.extents.magnitude/2) * 3) * mod))
				{
					var par = gen.transform.parent.GetComponent<CubeGen>();
					if(par != null)
					{
						par.Reduce();
					}
				}
			}
		}
	}
}
