/*
 * Switches between two display sets. When Exe gets true, NoAuxObjs are shown and AuxRenders are
 * disabled, and false reverses both. The state is stored in Aux after the base call.
 */
using UnityEngine;

public class XJFYAuxiliary : AuxiliaryBase
{
    public GameObject[] NoAuxObjs = new GameObject[0];
    public Renderer[] AuxRenders = new Renderer[0];
    // Start is called before the first frame update
    void Start()
    {

    }

    public override void Exe(bool state)
    {
        // The base class runs first, and Aux is updated only after both loops finish.
        base.Exe(state);
        //普通状态/透视
        if (state)
        {
            for (int i = 0; i < NoAuxObjs.Length; i++)
            {
                NoAuxObjs[i].SetActive(true);
            }
            for (int i = 0; i < AuxRenders.Length; i++)
            {
                AuxRenders[i].enabled = false;
            }
        }
        //辅控状态/线框
        else
        {
            for (int i = 0; i < NoAuxObjs.Length; i++)
            {
                NoAuxObjs[i].SetActive(false);
            }
            for (int i = 0; i < AuxRenders.Length; i++)
            {
                AuxRenders[i].enabled = true;
            }
        }
        Aux = state;
    }
}
