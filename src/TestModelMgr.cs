using UnityEngine;

public class TestModelMgr : MonoBehaviour
{

    public Rigidbody target;
    public float Rate = 1;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnGUI() {
        // Button at the screen's top-left. Each click applies a local-left force of 10 × Rate to
        // target once.
        if(GUI.Button(new Rect(0, 0, 100, 50), "left addforce")) {
            target.AddRelativeForce(Vector3.left * 10 * Rate, ForceMode.Force);
        }
    }
}
