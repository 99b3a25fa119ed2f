/*
 * Each frame, casts a ray from this object along CarTr's forward for Dis units against three named
 * layers. HitName gives the hit object's CheckName.NowName, or null on a miss or when that
 * component is absent.
 */
using UnityEngine;

public class ForwardCheck : MonoBehaviour {
	public Transform CarTr;
	private bool isHit;
	private RaycastHit hit;
	public float Dis = 5;
	void Start () {
	}
	void Update () {
		isHit = Physics.Raycast(transform.position, CarTr.forward, out hit, Dis, LayerMask.GetMask("modelname", "light", "pickup"));
		Debug.DrawLine(transform.position, transform.position + CarTr.forward * Dis, Color.green);
	}
	public RaycastHit HitInfo {
		get {
			return hit;
		}
	}
	public string HitName {
		get {
			if (Hit && hit.transform != null) {
				var checkName = hit.transform.GetComponent<CheckName>();
				if (checkName == null) {
					return null;
				}
				return checkName.NowName;
			}
			else return null;
		}
	}
	public bool Hit {
		get {
			return isHit;
		}
	}
}
