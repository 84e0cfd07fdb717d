// Stand-in for the store clients (Google Play billing, Amazon in-app purchasing), shared by
// InAppPurchaseGoogle and InAppPurchaseAmazon. It reaches no store: it reports no prices, and after
// mAnswerDelay seconds a purchase fails as unpaid and a restore finds nothing bought. The public
// callbacks are those a store client gets from its native side, so only a caller's own call
// reports a purchase; such a call made while a purchase waits answers it instead.
using System;
using UnityEngine;

public abstract class StoreClientStandIn : MonoBehaviour, IInAppService
{
    public event Action<string> SuccessEvent;
    public event Action<string> OnRestoreEvent;
    public event Action<string> OnRestoreFailedEvent;
    public event Action<string> CanceledEvent;
    public event Action<string> FailedEvent;
    public event Action<string> OnIAPInfoEvent;

    /// <summary>
    /// The store's name in the log.
    /// </summary>
    protected abstract string StoreName { get; }

    /// <summary>
    /// Seconds, of real time, the store takes to answer.
    /// </summary>
    public float mAnswerDelay = 0.5f;

    private string mPendingProductId = null;
    private bool mRestorePending = false;
    private float mAnswerTime;

    public void Init()
    {
        Debug.Log(StoreName + ": store client started");
    }

    public void UnInit()
    {
        Debug.Log(StoreName + ": store client closed");
    }

    public void Buy(string _productId)
    {
        Debug.Log(StoreName + ": buy " + _productId);
        mPendingProductId = _productId;
        mAnswerTime = Time.realtimeSinceStartup + mAnswerDelay;
    }

    public void Restore()
    {
        Debug.Log(StoreName + ": restore");
        mRestorePending = true;
        mAnswerTime = Time.realtimeSinceStartup + mAnswerDelay;
    }

    public void Update()
    {
        if (Time.realtimeSinceStartup < mAnswerTime)
            return;

        if (mPendingProductId != null)
        {
            Failed(mPendingProductId + " not paid");
        }
        if (mRestorePending)
        {
            OnRestore("");
        }
    }

    public void OnRestore(string _ids)
    {
        mRestorePending = false;
        if (OnRestoreEvent != null)
        {
            OnRestoreEvent(_ids);
        }
    }

    public void OnRestoreFailed(string _e)
    {
        mRestorePending = false;
        if (OnRestoreFailedEvent != null)
        {
            OnRestoreFailedEvent(_e);
        }
    }

    public void Canceled(string _e)
    {
        mPendingProductId = null;
        if (CanceledEvent != null)
        {
            CanceledEvent(_e);
        }
    }

    public void Success(string _e)
    {
        mPendingProductId = null;
        if (SuccessEvent != null)
        {
            SuccessEvent(_e);
        }
    }

    public void Failed(string _e)
    {
        mPendingProductId = null;
        if (FailedEvent != null)
        {
            FailedEvent(_e);
        }
    }

    public void OnIAPInfo(string _data)
    {
        if (OnIAPInfoEvent != null)
        {
            OnIAPInfoEvent(_data);
        }
    }
}
