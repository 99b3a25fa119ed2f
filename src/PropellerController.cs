/*
 * Turns the up/down and forward/back thrust settings that RouteCar passes in into one Z angle for
 * the propeller model, then tweens AniRootTr to that angle over half a second with DOTween.
 */
using DG.Tweening;
using UnityEngine;

public class PropellerController : MonoBehaviour
{
    public Transform AniRootTr;
    public Transform BottomRotTr;

    void Start()
    {

    }

    public void ChangeForceAni(int udDir, int udPower, int fbDir, int fbPower)
    {
        // Starts at 0, so any input that no branch matches also turns the root back to 0, for
        // example both powers zero or an unknown direction code.
        int rotZ = 0;
        // Direction codes follow RouteCar.SetPropellerPower: 0 up, 1 down, 2 forward, 3 back. A
        // diagonal lands halfway between its two axes, so up plus forward gives 315, between up's
        // 270 and forward's 0 (360).
        if (udDir == 0 && udPower > 0 && fbPower <= 0)
        {
            rotZ = 270;
        }
        else if (udDir == 0 && udPower > 0 && fbDir == 2 && fbPower > 0)
        {
            rotZ = 315;
        }
        else if (udDir == 0 && udPower > 0 && fbDir == 3 && fbPower > 0)
        {
            rotZ = 225;
        }
        else if (udDir == 1 && udPower > 0 && fbPower <= 0)
        {
            rotZ = 90;
        }
        else if (udDir == 1 && udPower > 0 && fbDir == 2 && fbPower > 0)
        {
            rotZ = 45;
        }
        else if (udDir == 1 && udPower > 0 && fbDir == 3 && fbPower > 0)
        {
            rotZ = 135;
        }
        else if (udPower <= 0 && fbDir == 2 && fbPower > 0)
        {
            rotZ = 0;
        }
        else if (udPower <= 0 && fbDir == 3 && fbPower > 0)
        {
            rotZ = 180;
        }
        if (AniRootTr != null)
        {
            AniRootTr.DOLocalRotate(new Vector3(0, 0, rotZ), 0.5f);
        }
    }

    void Update()
    {

    }
}
