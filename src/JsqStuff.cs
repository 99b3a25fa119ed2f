/*
 * Unity component holding two GameObject references, which can be assigned in the Inspector.
 */
using UnityEngine;


public class JsqStuff : MonoBehaviour
{
    public GameObject Jsq;
    public GameObject Door;
    private void Start()
    {
    }

    private void Update()
    {
    }
}
