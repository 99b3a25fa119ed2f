/*
 * When executed, adds BulletCount bullets to the UAV controller of the linked check's route car,
 * and does nothing if any link in that chain is missing. Reset does nothing.
 */
using UnityEngine;

public class UAVBulletAction : BaseAction
{
    public  ScoreCheck SCheck;
    public int BulletCount = 1;

    private void Start()
    {
        
    }
    
    
    public override void Exe()
    {
        if(SCheck!=null&&SCheck.RouteCar!=null&& SCheck.RouteCar.UavController!=null)
        {
            SCheck.RouteCar.UavController.BulletCount += BulletCount;
        }
    }

    public override void Reset()
    {
        
    }
    
    
}
