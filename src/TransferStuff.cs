/*
 * Holds references to a key object and a platform, and does no work in Start or Update.
 */
using UnityEngine;

public class TransferStuff: MonoBehaviour
{
    public GameObject Key;  // 钥匙
    public GameObject Platform;  // 平台

    void Start()
    {
    }

    void Update()
    {

    }
}
