/*
 * On its first Update, deactivates every GameObject in ToDisable, then does nothing on later
 * frames.
 */
using System.Collections.Generic;
using UnityEngine;

public class scrNikoDeactivateMenus : MonoBehaviour
{
    public List<GameObject> ToDisable;
    
    bool _isFinished;
    void Update()
    {
        if (_isFinished)
        {
            return;
        }
        
        ToDisable.ForEach(x => x.SetActive(false));
        _isFinished = true;
    }
}
