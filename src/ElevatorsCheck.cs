/*
 * Moves an elevator floor back and forth between local Y 0 and -17.5 and renames the linked checks
 * according to where it is. Start takes the first check's name as the base and sets every name to
 * base-1. ChangeEleState then runs after StayTime seconds and repeats every StayTime+MoveTime
 * seconds. During each move the names are the bare base; on arrival they become base-2 at -17.5 or
 * base-1 at 0.
 */
using DG.Tweening;
using UnityEngine;

public class ElevatorsCheck : MonoBehaviour
{
    public CheckName[] CheckNames;
    public Transform ElebottomTr;
    //0:上，1：下 
    private int NowState;
    //等待的时间
    public float StayTime = 8;   
    //移动时间
    public float MoveTime = 10;
    private string m_StartCheckName = string.Empty;
	// Use this for initialization
	void Start () {

        m_StartCheckName = CheckNames[0].NowName;
        SetCheckName(StringUtil.AppendFormat("{0}-1", m_StartCheckName));
        //重复执行
        InvokeRepeating("ChangeEleState", StayTime, StayTime+MoveTime);
    }
	
	// Update is called once per frame
	void Update () {
		
	}

    void SetCheckName(string name)
    {
        for (int i = 0; i < CheckNames.Length; i++)
        {
            CheckNames[i].NowName = name;
        }
    }

    /// <summary>
    /// With StayTime 8 and MoveTime 10, the first move runs from 8 s to 18 s and the next starts at
    /// 26 s, leaving an 8 s pause at each end.
    /// </summary>
    void ChangeEleState()
    {
        if (NowState == 0)
        {
            SetCheckName(m_StartCheckName);
            //往上移
            ElebottomTr.DOLocalMoveY(-17.5f, MoveTime).SetEase(Ease.Linear).OnComplete(()=> {
                SetCheckName(StringUtil.AppendFormat("{0}-2", m_StartCheckName));
                NowState = 1;
            });
        }
        else
        {
            SetCheckName(m_StartCheckName);
            //往下移
            ElebottomTr.DOLocalMoveY(0f, MoveTime).SetEase(Ease.Linear).OnComplete(() => {
                SetCheckName(StringUtil.AppendFormat("{0}-1", m_StartCheckName));
                NowState = 0;
            });
        }
    }

    private void OnDestroy()
    {
        // Stops the repeating call so it does not fire on a destroyed object.
        CancelInvoke("ChangeEleState");
    }
}
