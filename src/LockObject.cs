/*
 * Counts nested locks: Lock adds one, Unlock removes one but never below zero, a forced Unlock
 * clears all, and IsLock reports whether any remain.
 */
using UnityEngine;

public class LockObject : SingletonMonoBehaviour<LockObject>
{
    private int lockCount = 0;


    protected override void Awake()
    {
        lockCount = 0;
    }

    public void Lock()
    {
        lockCount++;
    }

    public void Unlock(bool force = false)
    {
        if (force)
        {
            lockCount = 0;
        }
        else
        {
            lockCount--;
            if (lockCount < 0)
            {
                lockCount = 0;
            }
        }
    }

    public bool IsLock()
    {
        return lockCount > 0;
    }
}
