/*
 * A score check that opens a chest when an object on the "bullet" layer enters its trigger. The
 * hit disables the trigger, hides the closed box, shows the opening and coin objects and plays the
 * bloom animation. Reset reverses all of this and samples the clip at time 0 to restore its
 * first-frame pose.
 */
using DG.Tweening;
using UnityEngine;

public class ChestCheck : ScoreCheck
{

    public Animation BloomAni;
    public GameObject Box; //用于显示或隐藏
    public BoxCollider TriggerBox;
    public GameObject BoxAni;
    public GameObject BoxCoin;

	// Use this for initialization
	public override void Start () {
        base.Start();
	}

    void OnTriggerEnter(Collider other)
    {
        Debug.Log("other"+other.gameObject.name);
        if (other.gameObject.layer == LayerMask.NameToLayer("bullet"))
        {
            TriggerBox.enabled = false;
            Box.SetActive(false);
            BoxAni.SetActive(true);
            BoxCoin.SetActive(true);
            BloomAni.Play();
        }

    }

    public override void Reset(bool showCheck = false)
    {
        base.Reset(showCheck);
        TriggerBox.enabled = true;
        BloomAni.Stop();
        Box.SetActive(true);
        BoxAni.SetActive(false);
        BoxCoin.SetActive(false);
        BloomAni.clip.SampleAnimation(BloomAni.gameObject, 0);

    }
}
