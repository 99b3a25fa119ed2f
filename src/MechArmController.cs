using UnityEngine;

/// <summary>
/// The car's mechanical arm. RouteCar only keeps a reference to it (SetMechArmCtrl).
/// </summary>
public class MechArmController : MonoBehaviour
{
}
