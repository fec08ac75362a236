/*
 * Counts a cooldown down each frame once Init arms it, sending the remaining time for index num to
 * GameManager's label.
 */
using UnityEngine;

public class CoolTime : MonoBehaviour
{
    float maxtime, time;
    int num;
    bool checktime = false;
    private void Start()
    {
        
    }
    public void Init(int _num, float cool)
    {
        num = _num;
        time = cool;
        maxtime = cool;
        checktime = true;
    }

    void Update()
    {
        if(checktime)
        {
            time -= Time.deltaTime;
            // The label updates before the stop check, so the last value sent may be slightly
            // below zero.
            GameManager.Instance.SetSolidierCardLabel(num, time);
            if (time <= 0)
            {
                checktime = false;
            }
        }
    }
}
