/*
 * Maps keyboard keys to a RouteCar's propellers. Pressing a key sets a fixed power on one
 * propeller, and releasing it sets that propeller back to 0. W and S drive propellers 2 and 3 and
 * the arrow keys drive 0 and 1, all through SetPropellerPower. A and D drive indices 1 and 0
 * through SetPropellerRoutePower.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CarContrlS : MonoBehaviour
{
    float carG;

    Rigidbody rigid;

    public RouteCar routeCar;

    private bool keyPressedW = false;
    private bool keyPressedA = false;
    private bool keyPressedS = false;
    private bool keyPressedD = false;
    private bool keyPressedArrowUp = false;
    private bool keyPressedArrowDown = false;

    private bool keyClearW = false;
    private bool keyClearA = false;
    private bool keyClearS = false;
    private bool keyClearD = false;
    private bool keyClearArrowUp = false;
    private bool keyClearArrowDown = false;

    void Start()
    {
        // routeCar.NowRg must already be assigned when Start runs, because its mass is read here
        // to compute the weight.
        rigid = routeCar.NowRg;
        carG = rigid.mass * 9.81f;
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.W))
        {
            routeCar.SetPropellerPower(2, 30f);
        }
        if (Input.GetKeyDown(KeyCode.S))
        {
            routeCar.SetPropellerPower(3, 30f);
        }
        if (Input.GetKeyDown(KeyCode.A))
        {
            routeCar.SetPropellerRoutePower(1, 20f);
        }
        if (Input.GetKeyDown(KeyCode.D))
        {
            routeCar.SetPropellerRoutePower(0, 30f);
        }
        if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            routeCar.SetPropellerPower(0, 70f);
        }
        if (Input.GetKeyDown(KeyCode.DownArrow))
        {
            routeCar.SetPropellerPower(1, 10f);
        }


        // Each release writes 0 to the same method and index that its key press used, so a key
        // affects its propeller only while it is held.
        if (Input.GetKeyUp(KeyCode.W))
        {
            routeCar.SetPropellerPower(2, 0f);
        }
        if (Input.GetKeyUp(KeyCode.A))
        {
            routeCar.SetPropellerRoutePower(1, 0f);
        }
        if (Input.GetKeyUp(KeyCode.S))
        {
            routeCar.SetPropellerPower(3, 0f);
        }
        if (Input.GetKeyUp(KeyCode.D))
        {
            routeCar.SetPropellerRoutePower(0, 0f);
        }
        if (Input.GetKeyUp(KeyCode.UpArrow))
        {
            routeCar.SetPropellerPower(0, 0f);
        }
        if (Input.GetKeyUp(KeyCode.DownArrow))
        {
            routeCar.SetPropellerPower(1, 0f);
        }
    }
}
