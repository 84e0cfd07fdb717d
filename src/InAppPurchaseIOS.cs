/*
 * Implements the store service interface on top of native functions linked into the iOS player
 * under __Internal. Init registers the two product ids from OptionsManager, and Buy, Restore and
 * UnInit call straight into native code. The public result methods each raise their matching
 * private event only when it has subscribers, passing the string through unchanged. The explicit
 * add and remove accessors expose those events through the interface.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;

public class InAppPurchaseIOS : MonoBehaviour, IInAppService
{
    /// <summary>
    /// These bindings resolve only where the native code is statically linked into the player, as
    /// in an iOS build.
    /// </summary>
    [DllImport("__Internal")]
    public static extern void _storeBuy(string productID);

    [DllImport("__Internal")]
    public static extern void _storeClose();

    [DllImport("__Internal")]
    public static extern void _storeRestore();

    [DllImport("__Internal")]
    public static extern void _init(string[] productIdentifiers, int count);

    event System.Action<string> mSuccessEvent;
    event System.Action<string> mRestoreEvent;
    event System.Action<string> mRestoreFailedEvent;
    event System.Action<string> mCanceledEvent;
    event System.Action<string> mFailedEvent;
    event System.Action<string> mIAPInfoEvent;

    public event Action<string> SuccessEvent
    {
        add { mSuccessEvent += value; }
        remove { mSuccessEvent -= value; }
    }

    public event Action<string> OnRestoreEvent
    {
        add { mRestoreEvent += value; }
        remove { mRestoreEvent -= value; }
    }

    public event Action<string> OnRestoreFailedEvent
    {
        add { mRestoreFailedEvent += value; }
        remove { mRestoreFailedEvent -= value; }
    }

    public event Action<string> CanceledEvent
    {
        add { mCanceledEvent += value; }
        remove { mCanceledEvent -= value; }
    }

    public event Action<string> FailedEvent
    {
        add { mFailedEvent += value; }
        remove { mFailedEvent -= value; }
    }

    public event Action<string> OnIAPInfoEvent
    {
        add { mIAPInfoEvent += value; }
        remove { mIAPInfoEvent -= value; }
    }

    public void Init()
    {
        // The count must match the array length, because native code receives the array and its
        // size separately.
        string[] ids = { OptionsManager.LevelsOpenedId, OptionsManager.TimerUnlockedId };
        _init(ids, 2);
    }

    public void Buy(string _productId)
    {
        _storeBuy(_productId);
    }

    public void Restore()
    {
        _storeRestore();
    }

    public void OnRestore(string _ids)
    {
        // The null check keeps a result that arrives with no subscribers from throwing.
        if (mRestoreEvent != null)
        {
            mRestoreEvent(_ids);
        }
    }

    public void OnRestoreFailed(string _e)
    {
        if (mRestoreFailedEvent != null)
        {
            mRestoreFailedEvent(_e);
        }
    }

    public void UnInit()
    {
        // Closes the native store; InAppPurchase calls this from OnDestroy.
        _storeClose();
    }

    public void Canceled(string _e)
    {
        if (mCanceledEvent != null)
        {
            mCanceledEvent(_e);
        }
    }

    public void Success(string _e)
    {
        if (mSuccessEvent != null)
        {
            mSuccessEvent(_e);
        }
    }

    public void Failed(string _e)
    {
        if (mFailedEvent != null)
        {
            mFailedEvent(_e);
        }
    }

    public void OnIAPInfo(string _data)
    {
        if (mIAPInfoEvent != null)
        {
            mIAPInfoEvent(_data);
        }
    }
}
