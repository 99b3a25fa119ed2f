/*
 * Holds a RouteCar and a coroutine that, after one second, switches the car to physics and running
 * state, sets buoyancy just below its weight, and turns on blue-tinted fog.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Sea : MonoBehaviour
{
    public RouteCar RouteCar;

    void Start()
    {
        
    }

    IEnumerator TestPush()
    {
        yield return new WaitForSeconds(1);
        RouteCar.NowRg.isKinematic = false;
        RouteCar.NowRg.useGravity = true;
        RouteCar.CarState = 1;
        // Weight of the body; for example, mass 2 gives 19.62, so the buoyancy set is 9.62.
        float floatPower = RouteCar.NowRg.mass * -Physics.gravity.y;
        RouteCar.SetCarBuoyancyPower(floatPower - 10 );


        RenderSettings.fog = true;
        RenderSettings.fogColor = new Color(0, 0.4f, 0.7f, 0.6f);
        RenderSettings.fogDensity = 0.02f;
    }

     private void OnTriggerStay()
     {
         
     }
}
